/*
 * Edits one row of the Transfer table: a date, the source and target accounts, and a sum. Load
 * reads the row for a nonzero inherited ID, then adds each account, sorted by name, to both lists
 * and selects the stored source and target by comparing IDs as text. OK requires both accounts and
 * a sum that parses, then inserts for ID 0 or updates otherwise, writing the date as yyyy-MM-dd,
 * and closes; Cancel closes without writing.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Data;

namespace ElleNia
{
	/// <summary>
	/// Форма добавления перевода
	/// </summary>
	public class AddTransfer : ElleNia.EditorForm
	{
		private MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.DateTimePicker ExDate;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox accFromCombo;
		private System.Windows.Forms.ComboBox accToCombo;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textSum;
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.ExDate = new System.Windows.Forms.DateTimePicker();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.accFromCombo = new System.Windows.Forms.ComboBox();
			this.accToCombo = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.textSum = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "OK";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "Отмена";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// ExDate
			// 
			this.ExDate.CustomFormat = "dd.MM.yyyy";
			this.ExDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.ExDate.Location = new System.Drawing.Point(171, 28);
			this.ExDate.Name = "ExDate";
			this.ExDate.Size = new System.Drawing.Size(279, 36);
			this.ExDate.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(3, 28);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(145, 40);
			this.label1.Text = "Дата:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(0, 79);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(145, 40);
			this.label2.Text = "Со счета:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// accFromCombo
			// 
			this.accFromCombo.Location = new System.Drawing.Point(171, 79);
			this.accFromCombo.Name = "accFromCombo";
			this.accFromCombo.Size = new System.Drawing.Size(279, 41);
			this.accFromCombo.TabIndex = 4;
			// 
			// accToCombo
			// 
			this.accToCombo.Location = new System.Drawing.Point(171, 139);
			this.accToCombo.Name = "accToCombo";
			this.accToCombo.Size = new System.Drawing.Size(279, 41);
			this.accToCombo.TabIndex = 6;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(0, 139);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(145, 40);
			this.label3.Text = "На счет:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(3, 202);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(145, 40);
			this.label4.Text = "Сумма:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textSum
			// 
			this.textSum.Location = new System.Drawing.Point(171, 202);
			this.textSum.Name = "textSum";
			this.textSum.Size = new System.Drawing.Size(279, 41);
			this.textSum.TabIndex = 10;
			// 
			// AddTransfer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(480, 536);
			this.ControlBox = false;
			this.Controls.Add(this.textSum);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.accToCombo);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.accFromCombo);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.ExDate);
			this.Location = new System.Drawing.Point(0, 52);
			this.Menu = this.mainMenu1;
			this.Name = "AddTransfer";
			this.Text = "Перевод";
			this.Load += new System.EventHandler(this.AddTransfer_Load);
			this.ResumeLayout(false);
		}

		public AddTransfer()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private void AddTransfer_Load(object sender, System.EventArgs e)
		{
			DataTable dt = new DataTable();
			// ID 0 means a new transfer; otherwise the stored row fills the fields.
			if (ID != 0)
			{
				// The columns are read by position below: 1 source account, 2 target account, 3
				// sum, 4 date.
				dt = Database.ExecuteDataTable("SELECT ID,AccountFrom,AccountTo,Sum,ExDate FROM Transfer WHERE ID=?", ID);
				ExDate.Value = DateTime.Parse(dt.Rows[0][4].ToString());
				textSum.Text = dt.Rows[0][3].ToString();
			}

			// Both lists hold every account.
			DataTable list = Database.ExecuteDataTable("SELECT * FROM Account ORDER BY Name");
			foreach (DataRow row in list.Rows)
			{
				ComboItem ci = new ComboItem();
				ci.Text = row[1].ToString();
				ci.Value = row[0].ToString();
				accFromCombo.Items.Add(ci);
				// The same ComboItem object goes into both lists. Each list keeps its own
				// selection, and the item's Value is the account ID that either list saves.
				accToCombo.Items.Add(ci);
				if (ID != 0) if (dt.Rows[0][1].ToString() == row[0].ToString()) accFromCombo.SelectedItem = ci;
				if (ID != 0) if (dt.Rows[0][2].ToString() == row[0].ToString()) accToCombo.SelectedItem = ci;
			}
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			decimal sum;
			// One message covers a missing source or a missing target. The sum uses the same
			// comma-to-point conversion as the other editors, so "1000,5" saves as 1000.5.
			if (accFromCombo.SelectedItem == null || accToCombo.SelectedItem == null)
				MessageBox.Show("Счет должен быть задан", "Ошибка");
			else if (!Decimal.TryParse(textSum.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out sum))
				MessageBox.Show("Неверная сумма (возможно вы вводите запятую вместо точки).", "Ошибка");
			else
			{
				if (ID == 0)
					Database.ExecuteNonQuery("INSERT INTO Transfer (ExDate, AccountFrom, AccountTo, Sum) VALUES (?,?,?,?)",
						ExDate.Value.ToString("yyyy-MM-dd"), ((ComboItem)accFromCombo.SelectedItem).Value,
						((ComboItem)accToCombo.SelectedItem).Value, sum);
				else
					Database.ExecuteNonQuery("UPDATE Transfer SET ExDate=?, AccountFrom=?, AccountTo=?, Sum=? WHERE ID=?",
						ExDate.Value.ToString("yyyy-MM-dd"), ((ComboItem)accFromCombo.SelectedItem).Value,
						((ComboItem)accToCombo.SelectedItem).Value, sum, ID);
				this.Close();
			}
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
