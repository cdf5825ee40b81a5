/*
 * A form for entering one expense. On load it fills the account and category lists from the
 * database. When the inherited ID is non-zero, it also prefills the date, the sum and the selected
 * account and category from that Expense row. The OK menu item checks for a category, an account
 * and a sum that parses. It then inserts a new Expense row when ID is 0, or updates the row with
 * that ID, and closes the form. Cancel closes without writing.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Data;
using ElleNia.Properties;

namespace ElleNia
{
	public class AddExpense : ElleNia.EditorForm
	{
        private MainMenu mainMenu1;
		private System.Windows.Forms.DateTimePicker ExDate;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox accCombo;
		private System.Windows.Forms.ComboBox catCombo;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textSum;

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
            this.ExDate = new System.Windows.Forms.DateTimePicker();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.accCombo = new System.Windows.Forms.ComboBox();
            this.catCombo = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.textSum = new System.Windows.Forms.TextBox();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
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
            this.label2.Text = "Счет:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // accCombo
            // 
            this.accCombo.Location = new System.Drawing.Point(171, 79);
            this.accCombo.Name = "accCombo";
            this.accCombo.Size = new System.Drawing.Size(279, 41);
            this.accCombo.TabIndex = 4;
            // 
            // catCombo
            // 
            this.catCombo.Location = new System.Drawing.Point(171, 139);
            this.catCombo.Name = "catCombo";
            this.catCombo.Size = new System.Drawing.Size(279, 41);
            this.catCombo.TabIndex = 6;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(0, 139);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(145, 40);
            this.label3.Text = "Статья:";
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
            // AddExpense
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 536);
            this.ControlBox = false;
            this.Controls.Add(this.textSum);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.catCombo);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.accCombo);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ExDate);
            this.Location = new System.Drawing.Point(0, 52);
            this.Menu = this.mainMenu1;
            this.Name = "AddExpense";
            this.Text = "Расход";
            this.Load += new System.EventHandler(this.AddExpense_Load);
            this.ResumeLayout(false);

		}

		private System.ComponentModel.IContainer components = null;
		

		public AddExpense()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}


		System.Windows.Forms.MenuItem menuItem1;
        System.Windows.Forms.MenuItem menuItem2;
		
		private void AddExpense_Load(object sender, System.EventArgs e)
		{	
			DataTable dt = new DataTable();
			// ID 0 means a new expense, so nothing is prefilled and dt stays empty. The later ID
			// checks keep dt.Rows[0] from being read in that case.
			if (ID != 0) 
			{
				// Assumes the ID matches a row. Column 4 holds the date, 3 the sum, 2 the account
				// ID and 1 the category ID.
				dt = Database.ExecuteDataTable("SELECT * FROM Expense WHERE ID=" + ID);	
				ExDate.Value = DateTime.Parse(dt.Rows[0][4].ToString());
				textSum.Text = dt.Rows[0][3].ToString();
			}
			
			DataTable list = Database.ExecuteDataTable("SELECT * FROM Account ORDER BY Name");	
			// Each account becomes a ComboItem showing column 1 and keeping column 0, the ID, as
			// its Value. The item whose ID equals the expense's account ID is selected.
			foreach(DataRow row in list.Rows)
			{
				ComboItem ci = new ComboItem();
				ci.Text = row[1].ToString();
				ci.Value = row[0].ToString();
				accCombo.Items.Add(ci);
				if (ID != 0) if (dt.Rows[0][2].ToString() == row[0].ToString()) accCombo.SelectedItem = ci;
			}

			// Same scheme as the accounts, matched against the expense's category ID in column 1.
			list = Database.ExecuteDataTable("SELECT * FROM Category ORDER BY Name");	
			foreach(DataRow row in list.Rows)
			{
				ComboItem ci = new ComboItem();
				ci.Text = row[1].ToString();
				ci.Value = row[0].ToString();
				catCombo.Items.Add(ci);
                if (ID != 0) if (dt.Rows[0][1].ToString() == row[0].ToString()) catCombo.SelectedItem = ci;
			}
		}

		/// <summary>
		/// Validation checks category, then account, then sum. It stops at the first failure with a
		/// message and leaves the form open.
		/// </summary>
		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			//Обработка ошибок
			if (catCombo.SelectedItem == null || ((ComboItem)catCombo.SelectedItem).Value == string.Empty)
			{
				MessageBox.Show("Статья расходов должна быть задана", "Ошибка");
				return;
			}
            if (accCombo.SelectedItem == null || ((ComboItem)accCombo.SelectedItem).Value == string.Empty)
			{
				MessageBox.Show("Счет должен быть задан", "Ошибка");
				return;
			}
            // The sum must first parse under the current culture with dots turned to commas, and
            // then parse under the invariant culture with commas turned to dots. For "12,5" the
            // second step reads "12.5", so sum becomes 12.5.
            try
            {
                Convert.ToDecimal(textSum.Text.Replace('.', ','));
            }
            catch
            {
                MessageBox.Show("Неверная сумма (возможно вы вводите запятую вместо точки).", "Ошибка");
                return;
            }
            decimal sum;
            if (!Decimal.TryParse(textSum.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out sum))
            {
                MessageBox.Show("Неверная сумма (возможно вы вводите запятую вместо точки).", "Ошибка");
                return;
            }
			
			if (ID == 0)
			{
                // The date goes in as yyyy-MM-dd in quotes and the ComboItem values as bare IDs.
                // The sum is written with the invariant culture, so its separator is a dot.
                String sql =
                    "INSERT INTO Expense (ExDate, Category, Account, Sum) VALUES ('{0}',{1},{2},{3})";
				Database.ExecuteNonQuery(String.Format
					(sql,this.ExDate.Value.ToString("yyyy-MM-dd"), 
					((ComboItem)catCombo.SelectedItem).Value, 
					((ComboItem)accCombo.SelectedItem).Value, 
					sum.ToString(CultureInfo.InvariantCulture)));
			}
			else
			{
                String sql =
                    "UPDATE Expense SET  ExDate = '{0}', Category={1}, Account={2}, Sum={3} WHERE ID={4}";
				Database.ExecuteNonQuery(String.Format(sql,this.ExDate.Value.ToString("yyyy-MM-dd"), 
					((ComboItem)catCombo.SelectedItem).Value, 
					((ComboItem)accCombo.SelectedItem).Value, 
					sum.ToString(CultureInfo.InvariantCulture),
					ID));
			}

			this.Close();
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
