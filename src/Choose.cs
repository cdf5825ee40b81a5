/*
 * Shows a list of accounts or expense categories in a modal form and reports the picked row
 * through Return. The caller sets Class and Header before the form loads. Class "Account" lists
 * accounts by name; any other value lists expense categories in the order
 * Database.ExpenseCategoryOrder gives. OK stores the selected item's Value and closes; Cancel
 * stores "CANCEL".
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace ElleNia
{
	/// <summary>
	/// Выбор счета или статьи расходов
	/// </summary>
	public class Choose : System.Windows.Forms.Form
	{
		private MainMenu mainMenu1;
		private System.Windows.Forms.ListBox List;

		/// <summary>
		/// These are read only in Choose_Load, so they must be set before the form is shown.
		/// </summary>
		public string Class;
		public string Header;
		// The chosen row's ID, or "CANCEL".
		public string Return;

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
			this.List = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			System.Windows.Forms.MenuItem ok;
			ok = new MenuItem();
			ok.Text = "OK";
			ok.Click += new EventHandler(OKClick);
			this.mainMenu1.MenuItems.Add(ok);

			System.Windows.Forms.MenuItem can;
			can = new MenuItem();
			can.Text = "Отмена";
			can.Click += new EventHandler(CancelClick);
			this.mainMenu1.MenuItems.Add(can);
			// 
			// List
			// 
			this.List.Location = new System.Drawing.Point(0, 0);
			this.List.Name = "List";
			this.List.Size = new System.Drawing.Size(480, 536);
			this.List.TabIndex = 0;
			// 
			// Choose
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(480, 536);
			this.ControlBox = false;
			this.Controls.Add(this.List);
			this.Location = new System.Drawing.Point(0, 52);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "Choose";
			this.Load += new System.EventHandler(this.Choose_Load);
			this.ResumeLayout(false);
		}

		private System.ComponentModel.IContainer components = null;

		public Choose()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private void Choose_Load(object sender, EventArgs e)
		{
			this.Text = Header;
			if (Class == "Account")
			{
				foreach (DataRow row in Database.ExecuteDataTable("SELECT ID,Name FROM Account ORDER BY Name").Rows)
					AddItem(row[0].ToString(), row[1].ToString());
			}
			else
			{
				// Rebuilt here, so the list follows a reset or edited database; most used first,
				// each by its full name ("Дом > Еда").
				Database.RebuildExpenseCategory();
				foreach (string sID in Database.ExpenseCategoryOrder)
					AddItem(sID, Database.ExpenseCategory[sID].ToString());
			}
		}

		private void AddItem(string sValue, string sText)
		{
			ComboItem ci = new ComboItem();
			ci.Text = sText;
			ci.Value = sValue;
			List.Items.Add(ci);
		}

		/// <summary>
		/// With no row selected, the form stays open and Return keeps its previous value, which is
		/// null until OK or Cancel sets it.
		/// </summary>
		private void OKClick(object sender, EventArgs e)
		{
			if (List.SelectedItem == null) MessageBox.Show("Выберите строку, пожалуйста.", "Ошибка");
			else
			{
				Return = ((ComboItem)List.SelectedItem).Value;
				this.Close();
			}
		}

		private void CancelClick(object sender, EventArgs e)
		{
			Return = "CANCEL";
			this.Close();
		}
	}
}
