/*
 * Edits one exchange rate: a currency chosen from a combo box, a date, a nominal of 1, 10, 100 or
 * 1000, and the rate itself. ComboItem pairs each currency's display name with its ID string, and
 * ToString returns the name so the combo box shows it. On load, a nonzero ID fills the controls
 * from the Rate row and selects the matching currency as the list is filled. On OK, the form
 * validates the input, inserts or updates the row, and closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace ElleNia
{
	public class ComboItem
	{
		public string Text;
		public string Value;
		public override string ToString()
		{
			return Text;
		}
	}
	/// <summary>
	/// Форма добавления курса
	/// </summary>
	public class AddRate : EditorForm
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox CurrList;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.DateTimePicker dtRate;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.RadioButton rb1;
		private System.Windows.Forms.RadioButton rb10;
		private System.Windows.Forms.RadioButton rb100;
		private System.Windows.Forms.RadioButton rb1000;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox ratenum;
		private System.ComponentModel.IContainer components = null;

		public AddRate()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}


		private void menuItem1_Click(object sender, System.EventArgs e) //Сохранить
		{
			if (CurrList.SelectedItem==null)
                MessageBox.Show("Валюта счета не может быть пустой.", "Ошибка");
			else
			{
				try
				{
					// This parse only validates: a rate that is no number, or not above zero, is
					// refused. Dots become commas because the parse follows the current culture,
					// which must then use a comma as the decimal separator.
					if (Convert.ToDecimal(ratenum.Text.Replace('.',',')) <= 0) throw new FormatException();
				}
				catch
				{
                    MessageBox.Show("Курс не является положительным числом.", "Ошибка");
					return;
				}
				// Nominal defaults to 1. The radio buttons share one container, so only one can be
				// checked and at most one of the ifs below changes the value.
				string nom="1";
				if (rb10.Checked)
					nom="10";
				if (rb100.Checked)
					nom="100";
				if (rb1000.Checked)
					nom="1000";

			
				if (ID==0)
				{
					string sql = "INSERT INTO Rate (Currency,Nominal,Rate,RateDate) VALUES ({0},{1},{2},'{3}')";
					// Commas in the rate become dots, so 12,5 is written as the SQL number 12.5.
					// The date is written as yyyy-MM-dd text.
					Database.ExecuteNonQuery(string.Format(sql, ((ComboItem)CurrList.SelectedItem).Value, nom,
						ratenum.Text.Replace(',','.') , dtRate.Value.ToString("yyyy-MM-dd")));
				}
				else
				{
					string sql="UPDATE Rate SET  Currency = {0}, Nominal={1}, Rate={2}, RateDate='{3}' WHERE ID={4}";
					Database.ExecuteNonQuery(string.Format(sql, ((ComboItem)CurrList.SelectedItem).Value, nom, 
						ratenum.Text.Replace(',','.'), dtRate.Value.ToString("yyyy-MM-dd"), ID));
				}
				Close();
			}
		}

		private void menuItem2_Click(object sender, System.EventArgs e) //Отмена
		{
			Close();
		}

		private void AddRate_Load(object sender, EventArgs e)
		{
			// data stays empty for a new record. It is read only under ID != 0, here and in the
			// loop below.
			DataTable data=new DataTable();
			if (ID!=0) //редактирование записи
			{
				data=Database.ExecuteDataTable("SELECT * FROM Rate WHERE ID=" + ID);
				// From SELECT *, the code reads column 1 as the currency ID, 2 as the nominal, 3
				// as the rate and 4 as the date.
				dtRate.Value=DateTime.Parse(data.Rows[0][4].ToString());
				ratenum.Text=data.Rows[0][3].ToString();
				string nom=data.Rows[0][2].ToString();
				// A stored nominal outside the four values leaves every radio button unchecked,
				// and saving then writes 1.
				switch (nom)
				{
					case "1":rb1.Checked=true;
						break;
					case "10":rb10.Checked=true;
						break;
					case "100":rb100.Checked=true;
						break;
					case "1000":rb1000.Checked=true;
						break;
				}
			}
			else
				rb1.Checked=true;
			DataTable dataCurrency=Database.ExecuteDataTable("SELECT ID,Name FROM Currency");
			foreach (DataRow row in dataCurrency.Rows)
			{
				ComboItem item=new ComboItem();
				item.Text=row[1].ToString();
				item.Value=row[0].ToString(); 
				CurrList.Items.Add(item);
				if (ID!=0) //редактирование записи
					if (row[0].ToString()==data.Rows[0][1].ToString())
						CurrList.SelectedItem=item;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			mainMenu1 = new System.Windows.Forms.MainMenu();
			menuItem1 = new System.Windows.Forms.MenuItem();
			menuItem2 = new System.Windows.Forms.MenuItem();
			label1 = new System.Windows.Forms.Label();
			CurrList = new System.Windows.Forms.ComboBox();
			label2 = new System.Windows.Forms.Label();
			dtRate = new System.Windows.Forms.DateTimePicker();
			label3 = new System.Windows.Forms.Label();
			rb1 = new System.Windows.Forms.RadioButton();
			rb10 = new System.Windows.Forms.RadioButton();
			rb100 = new System.Windows.Forms.RadioButton();
			rb1000 = new System.Windows.Forms.RadioButton();
			label4 = new System.Windows.Forms.Label();
			ratenum = new System.Windows.Forms.TextBox();
			SuspendLayout();
			// 
			// mainMenu1
			// 
			mainMenu1.MenuItems.Add(menuItem1);
			mainMenu1.MenuItems.Add(menuItem2);
			// 
			// menuItem1
			// 
			menuItem1.Text = "OK";
			menuItem1.Click += new EventHandler(menuItem1_Click);
			// 
			// menuItem2
			// 
			menuItem2.Text = "Отмена";
			menuItem2.Click += new EventHandler(menuItem2_Click);
			// 
			// label1
			// 
			label1.Location = new Point(3, 13);
			label1.Name = "label1";
			label1.Size = new Size(59, 20);
			label1.Text = "Валюта:";
			label1.TextAlign = ContentAlignment.TopRight;
			// 
			// CurrList
			// 
			CurrList.Location = new Point(69, 10);
			CurrList.Name = "CurrList";
			CurrList.Size = new Size(157, 22);
			CurrList.TabIndex = 1;
			// 
			// label2
			// 
			label2.Location = new Point(3, 48);
			label2.Name = "label2";
			label2.Size = new Size(59, 20);
			label2.Text = "Дата:";
			label2.TextAlign = ContentAlignment.TopRight;
			// 
			// dtRate
			// 
			dtRate.Location = new Point(69, 46);
			dtRate.Name = "dtRate";
			dtRate.Size = new Size(157, 22);
			dtRate.TabIndex = 4;
			dtRate.Format = DateTimePickerFormat.Short;
			// 
			// label3
			// 
			label3.Location = new Point(3, 86);
			label3.Name = "label3";
			label3.Size = new Size(59, 20);
			label3.Text = "Номинал:";
			label3.TextAlign = ContentAlignment.TopRight;
			// 
			// rb1
			// 
			rb1.Location = new Point(69, 85);
			rb1.Name = "rb1";
			rb1.Size = new Size(36, 20);
			rb1.TabIndex = 7;
			rb1.Text = "1";
			// 
			// rb10
			// 
			rb10.Location = new Point(102, 86);
			rb10.Name = "rb10";
			rb10.Size = new Size(45, 20);
			rb10.TabIndex = 8;
			rb10.Text = "10";
			// 
			// rb100
			// 
			rb100.Location = new Point(141, 86);
			rb100.Name = "rb100";
			rb100.Size = new Size(49, 20);
			rb100.TabIndex = 9;
			rb100.Text = "100";
			// 
			// rb1000
			// 
			rb1000.Location = new Point(186, 85);
			rb1000.Name = "rb1000";
			rb1000.Size = new Size(54, 20);
			rb1000.TabIndex = 10;
			rb1000.Text = "1000";
			// 
			// label4
			// 
			label4.Location = new Point(3, 121);
			label4.Name = "label4";
			label4.Size = new Size(59, 20);
			label4.Text = "Курс:";
			label4.TextAlign = ContentAlignment.TopRight;
			// 
			// ratenum
			// 
			ratenum.Location = new Point(69, 119);
			ratenum.Name = "ratenum";
			ratenum.Size = new Size(157, 21);
			ratenum.TabIndex = 13;
			// 
			// AddRate
			// 
			AutoScaleDimensions = new SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScroll = true;
			ClientSize = new Size(240, 268);
			Controls.Add(ratenum);
			Controls.Add(label4);
			Controls.Add(rb1000);
			Controls.Add(rb100);
			Controls.Add(rb10);
			Controls.Add(rb1);
			Controls.Add(label3);
			Controls.Add(dtRate);
			Controls.Add(label2);
			Controls.Add(CurrList);
			Controls.Add(label1);
			Menu = mainMenu1;
			Name = "AddRate";
			Text = "Курс";
			Load += new EventHandler(AddRate_Load);
			ResumeLayout(false);
		}
	}
}
