/*
 * Edits one row of the Account table. On load it fills the name and sum from the row whose key is
 * the inherited ID, where 0 means a new account, and it lists every currency with the stored one
 * preselected. OK checks the name, currency and sum, then inserts or updates the row and closes
 * the form; Cancel closes without writing. Each currency is held as a ComboItem whose Value is the
 * currency ID as text.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Data;

namespace ElleNia
{
	/// <summary>
	/// Форма добавления счета
	/// </summary>
	public class AddAccount : EditorForm
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox CurrList;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textSum;
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Sizes are in 96-DPI units, and AutoScaleMode.Dpi scales them to the screen, so at 192
		/// DPI the 240x268 client becomes 480x536, the size the other editors declare directly.
		/// </summary>
		private void InitializeComponent()
		{
			mainMenu1 = new System.Windows.Forms.MainMenu();
			menuItem1 = new System.Windows.Forms.MenuItem();
			menuItem2 = new System.Windows.Forms.MenuItem();
			label1 = new System.Windows.Forms.Label();
			textBox1 = new System.Windows.Forms.TextBox();
			label2 = new System.Windows.Forms.Label();
			CurrList = new System.Windows.Forms.ComboBox();
			label3 = new System.Windows.Forms.Label();
			textSum = new System.Windows.Forms.TextBox();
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
			label1.Location = new Point(3, 20);
			label1.Name = "label1";
			label1.Size = new Size(65, 20);
			label1.Text = "Название:";
			label1.TextAlign = ContentAlignment.TopRight;
			// 
			// textBox1
			// 
			textBox1.Location = new Point(75, 20);
			textBox1.Name = "textBox1";
			textBox1.Size = new Size(155, 21);
			textBox1.TabIndex = 1;
			// 
			// label2
			// 
			label2.Location = new Point(3, 56);
			label2.Name = "label2";
			label2.Size = new Size(65, 20);
			label2.Text = "Валюта:";
			label2.TextAlign = ContentAlignment.TopRight;
			// 
			// CurrList
			// 
			CurrList.Location = new Point(75, 54);
			CurrList.Name = "CurrList";
			CurrList.Size = new Size(155, 22);
			CurrList.TabIndex = 3;
			// 
			// label3
			// 
			label3.Location = new Point(3, 92);
			label3.Name = "label3";
			label3.Size = new Size(65, 20);
			label3.Text = "Сумма:";
			label3.TextAlign = ContentAlignment.TopRight;
			// 
			// textSum
			// 
			textSum.Location = new Point(75, 90);
			textSum.Name = "textSum";
			textSum.Size = new Size(155, 21);
			textSum.TabIndex = 5;
			// 
			// AddAccount
			// 
			AutoScaleDimensions = new SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScroll = true;
			ClientSize = new Size(240, 268);
			Controls.Add(textSum);
			Controls.Add(label3);
			Controls.Add(CurrList);
			Controls.Add(label2);
			Controls.Add(textBox1);
			Controls.Add(label1);
			Menu = mainMenu1;
			Name = "AddAccount";
			Text = "Счет";
			Load += new EventHandler(AddAccount_Load);
			ResumeLayout(false);
		}

		public AddAccount()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private void AddAccount_Load(object sender, EventArgs e)
		{
			// Starts as an empty table so the currency loop can refer to it; it is only read when
			// ID is not 0, and then ID must match a stored row because Rows[0] is read at once.
			DataTable data = new DataTable();
			if (ID != 0) //редактирование записи
			{
				data = Database.ExecuteDataTable("SELECT ID,Name,Currency,Sum FROM Account WHERE ID=?", ID);
				textBox1.Text = data.Rows[0][1].ToString();
				textSum.Text = data.Rows[0][3].ToString();
			}
			DataTable dataCurrency = Database.ExecuteDataTable("SELECT ID,Name FROM Currency");
			foreach (DataRow row in dataCurrency.Rows)
			{
				ComboItem item = new ComboItem();
				item.Text = row[1].ToString();
				item.Value = row[0].ToString();
				CurrList.Items.Add(item);
				if (ID != 0) //редактирование записи
					if (row[0].ToString() == data.Rows[0][2].ToString())
						CurrList.SelectedItem = item;
			}
		}

		private void menuItem1_Click(object sender, System.EventArgs e) //Сохранить
		{
			// The checks run in order and stop at the first failure. A comma is turned into a
			// point before the invariant-culture parse, so "12,50" is stored as 12.50.
			decimal sum;
			if (textBox1.Text == string.Empty)
				MessageBox.Show("Название счета не может быть пустым.", "Ошибка");
			else if (CurrList.SelectedItem == null)
				MessageBox.Show("Валюта счета не может быть пустой.", "Ошибка");
			else if (!Decimal.TryParse(textSum.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out sum))
				MessageBox.Show("Неверная сумма (возможно вы вводите запятую вместо точки).", "Ошибка");
			else
			{
				if (ID == 0)
					Database.ExecuteNonQuery("INSERT INTO Account (Name, Currency, Sum) VALUES (?,?,?)",
						textBox1.Text, ((ComboItem)CurrList.SelectedItem).Value, sum);
				else
					Database.ExecuteNonQuery("UPDATE Account SET Name=?, Currency=?, Sum=? WHERE ID=?",
						textBox1.Text, ((ComboItem)CurrList.SelectedItem).Value, sum, ID);
				Close();
			}
		}

		private void menuItem2_Click(object sender, System.EventArgs e) //Отмена
		{
			Close();
		}
	}
}
