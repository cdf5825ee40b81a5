/*
 * Edits one currency record. On load, a nonzero ID fills the code and name boxes from the Currency
 * table. On OK, both boxes must be non-empty; the form then inserts a new row when ID is 0, or
 * updates the row with that ID, and closes. Single quotes in both fields are doubled so the text
 * stays inside the SQL string literals.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace ElleNia
{
	/// <summary>
	/// Форма добавления валюты
	/// </summary>
	public class AddCurrency : EditorForm
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.Label label2;
		private System.ComponentModel.IContainer components = null;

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
			label1 = new System.Windows.Forms.Label();
			textBox1 = new System.Windows.Forms.TextBox();
			textBox2 = new System.Windows.Forms.TextBox();
			label2 = new System.Windows.Forms.Label();
			menuItem1 = new System.Windows.Forms.MenuItem();
			menuItem2 = new System.Windows.Forms.MenuItem();
			SuspendLayout();
			// 
			// mainMenu1
			// 
			mainMenu1.MenuItems.Add(menuItem1);
			mainMenu1.MenuItems.Add(menuItem2);
			// 
			// label1
			// 
			label1.Location = new Point(21, 20);
			label1.Name = "label1";
			label1.Size = new Size(47, 20);
			label1.Text = "Код:";
			label1.TextAlign = ContentAlignment.TopRight;
			// 
			// textBox1
			// 
			textBox1.Location = new Point(75, 20);
			textBox1.Name = "textBox1";
			textBox1.Size = new Size(155, 21);
			textBox1.TabIndex = 1;
			// 
			// textBox2
			// 
			textBox2.Location = new Point(74, 64);
			textBox2.Name = "textBox2";
			textBox2.Size = new Size(155, 21);
			textBox2.TabIndex = 3;
			// 
			// label2
			// 
			label2.Location = new Point(3, 65);
			label2.Name = "label2";
			label2.Size = new Size(65, 20);
			label2.Text = "Название:";
			label2.TextAlign = ContentAlignment.TopRight;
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
			// AddCurrency
			// 
			AutoScaleDimensions = new SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScroll = true;
			ClientSize = new Size(240, 268);
			Controls.Add(textBox2);
			Controls.Add(label2);
			Controls.Add(textBox1);
			Controls.Add(label1);
			Menu = mainMenu1;
			Name = "AddCurrency";
			Text = "Валюта";
			Load += new EventHandler(AddCurrency_Load);
			ResumeLayout(false);
		}

		public AddCurrency()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private void AddCurrency_Load(object sender, EventArgs e)
		{
			if (ID != 0) //редактирование записи
			{
				DataTable data=Database.ExecuteDataTable("SELECT ID,Code,Name FROM Currency WHERE ID="+ID);
				// Columns are read by position, 1 for Code and 2 for Name, to match the SELECT
				// order. If no row has this ID, Rows[0] throws.
				textBox1.Text=data.Rows[0][1].ToString();
				textBox2.Text=data.Rows[0][2].ToString();
			}
		}
		
		private void menuItem1_Click(object sender, System.EventArgs e) //Сохранить
		{
			if (textBox1.Text == string.Empty)
				MessageBox.Show("Код валюты не может быть пустым.", "Ошибка");
			else
				if (textBox2.Text == string.Empty)
				MessageBox.Show("Название валюты не может быть пустой.", "Ошибка");
			else
			{
				if (ID == 0)
					Database.ExecuteNonQuery(string.Format("INSERT INTO Currency (Code, Name) VALUES ('{0}','{1}')",textBox1.Text.Replace("'", "''"),textBox2.Text.Replace("'", "''")));
				else
					Database.ExecuteNonQuery(string.Format
						("UPDATE Currency SET  Code = '{0}', Name='{1}' WHERE ID={2}",textBox1.Text.Replace("'", "''"),textBox2.Text.Replace("'", "''"),ID));
				// Close is reached only after a write. A failed check shows a message and keeps
				// the form open with the typed text.
				Close();
			}
		}

		private void menuItem2_Click(object sender, System.EventArgs e) //Отмена
		{
			Close();
		}

	}
}
