/*
 * Edits the name of one income category. On load, an existing row named by the inherited ID fills
 * the text box. OK rejects an empty name, then inserts a new row when ID is 0 or renames the
 * existing row, and closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace ElleNia
{
	/// <summary>
	/// Форма добавления статьи доходов
	/// </summary>
	public class AddProfitCategory : EditorForm
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox1;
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
			// AddProfitCategory
			// 
			AutoScaleDimensions = new SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScroll = true;
			ClientSize = new Size(240, 268);
			Controls.Add(textBox1);
			Controls.Add(label1);
			Menu = mainMenu1;
			Name = "AddProfitCategory";
			Text = "Статья доходов";
			Load += new EventHandler(AddProfitCategory_Load);
			ResumeLayout(false);
		}

		public AddProfitCategory()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private void AddProfitCategory_Load(object sender, EventArgs e)
		{
			if (ID != 0) //редактирование записи
			{
				// Rows[0] is read at once, so a nonzero ID must match a stored row; column 1 is
				// the name.
				DataTable data = Database.ExecuteDataTable("SELECT ID,Name FROM ProfitCategory WHERE ID=?", ID);
				textBox1.Text = data.Rows[0][1].ToString();
			}
		}

		private void menuItem1_Click(object sender, System.EventArgs e) //Сохранить
		{
			// Only the exact empty string is refused; a name made of spaces passes and is stored
			// as typed.
			if (textBox1.Text == string.Empty)
				MessageBox.Show("Название статьи не может быть пустым.", "Ошибка");
			else
			{
				if (ID == 0)
					Database.ExecuteNonQuery("INSERT INTO ProfitCategory (Name) VALUES (?)", textBox1.Text);
				else
					Database.ExecuteNonQuery("UPDATE ProfitCategory SET Name=? WHERE ID=?", textBox1.Text, ID);
				Close();
			}
		}

		private void menuItem2_Click(object sender, System.EventArgs e) //Отмена
		{
			Close();
		}
	}
}
