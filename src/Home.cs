/*
 * Acts as the start screen and calls Install.CheckDB when it loads. Its buttons open a blank
 * editor for a new expense, income or transfer, a table view for operations, accounts, income
 * categories, currencies or rates, or the expense category tree. Each window a button opens is
 * shown modally inside a using block and is disposed before control returns. The menu refreshes
 * exchange rates through Currency.UpdateData, calls Install.Reinstall after a Yes, or closes the
 * form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElleNia
{
	/// <summary>
	/// Главный экран: новые операции и списки
	/// </summary>
	public class Home : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MenuItem menuMenu;
		private System.Windows.Forms.MenuItem menuRates;
		private System.Windows.Forms.MenuItem menuReset;
		private System.Windows.Forms.Button btnExpense;
		private System.Windows.Forms.Button btnProfit;
		private System.Windows.Forms.Button btnTransfer;
		private System.Windows.Forms.Button btnOperations;
		private System.Windows.Forms.Button btnAccount;
		private System.Windows.Forms.Button btnCategory;
		private System.Windows.Forms.Button btnProfitCategory;
		private System.Windows.Forms.Button btnCurrency;
		private System.Windows.Forms.Button btnRate;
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
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuMenu = new System.Windows.Forms.MenuItem();
			this.menuRates = new System.Windows.Forms.MenuItem();
			this.menuReset = new System.Windows.Forms.MenuItem();
			this.btnExpense = new System.Windows.Forms.Button();
			this.btnProfit = new System.Windows.Forms.Button();
			this.btnTransfer = new System.Windows.Forms.Button();
			this.btnOperations = new System.Windows.Forms.Button();
			this.btnAccount = new System.Windows.Forms.Button();
			this.btnCategory = new System.Windows.Forms.Button();
			this.btnProfitCategory = new System.Windows.Forms.Button();
			this.btnCurrency = new System.Windows.Forms.Button();
			this.btnRate = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuExit);
			this.mainMenu1.MenuItems.Add(this.menuMenu);
			// 
			// menuExit
			// 
			this.menuExit.Text = "Выход";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// menuMenu
			// 
			this.menuMenu.MenuItems.Add(this.menuRates);
			this.menuMenu.MenuItems.Add(this.menuReset);
			this.menuMenu.Text = "Меню";
			// 
			// menuRates
			// 
			this.menuRates.Text = "Обновить курсы";
			this.menuRates.Click += new System.EventHandler(this.menuRates_Click);
			// 
			// menuReset
			// 
			this.menuReset.Text = "Очистить базу";
			this.menuReset.Click += new System.EventHandler(this.menuReset_Click);
			// 
			// btnExpense
			// 
			this.btnExpense.Location = new System.Drawing.Point(20, 8);
			this.btnExpense.Name = "btnExpense";
			this.btnExpense.Size = new System.Drawing.Size(440, 50);
			this.btnExpense.TabIndex = 0;
			this.btnExpense.Text = "Расход";
			this.btnExpense.Click += new System.EventHandler(this.btnExpense_Click);
			// 
			// btnProfit
			// 
			this.btnProfit.Location = new System.Drawing.Point(20, 66);
			this.btnProfit.Name = "btnProfit";
			this.btnProfit.Size = new System.Drawing.Size(440, 50);
			this.btnProfit.TabIndex = 1;
			this.btnProfit.Text = "Доход";
			this.btnProfit.Click += new System.EventHandler(this.btnProfit_Click);
			// 
			// btnTransfer
			// 
			this.btnTransfer.Location = new System.Drawing.Point(20, 124);
			this.btnTransfer.Name = "btnTransfer";
			this.btnTransfer.Size = new System.Drawing.Size(440, 50);
			this.btnTransfer.TabIndex = 2;
			this.btnTransfer.Text = "Перевод";
			this.btnTransfer.Click += new System.EventHandler(this.btnTransfer_Click);
			// 
			// btnOperations
			// 
			this.btnOperations.Location = new System.Drawing.Point(20, 182);
			this.btnOperations.Name = "btnOperations";
			this.btnOperations.Size = new System.Drawing.Size(440, 50);
			this.btnOperations.TabIndex = 3;
			this.btnOperations.Text = "Операции";
			this.btnOperations.Click += new System.EventHandler(this.btnOperations_Click);
			// 
			// btnAccount
			// 
			this.btnAccount.Location = new System.Drawing.Point(20, 240);
			this.btnAccount.Name = "btnAccount";
			this.btnAccount.Size = new System.Drawing.Size(440, 50);
			this.btnAccount.TabIndex = 4;
			this.btnAccount.Text = "Счета";
			this.btnAccount.Click += new System.EventHandler(this.btnAccount_Click);
			// 
			// btnCategory
			// 
			this.btnCategory.Location = new System.Drawing.Point(20, 298);
			this.btnCategory.Name = "btnCategory";
			this.btnCategory.Size = new System.Drawing.Size(440, 50);
			this.btnCategory.TabIndex = 5;
			this.btnCategory.Text = "Статьи расходов";
			this.btnCategory.Click += new System.EventHandler(this.btnCategory_Click);
			// 
			// btnProfitCategory
			// 
			this.btnProfitCategory.Location = new System.Drawing.Point(20, 356);
			this.btnProfitCategory.Name = "btnProfitCategory";
			this.btnProfitCategory.Size = new System.Drawing.Size(440, 50);
			this.btnProfitCategory.TabIndex = 6;
			this.btnProfitCategory.Text = "Статьи доходов";
			this.btnProfitCategory.Click += new System.EventHandler(this.btnProfitCategory_Click);
			// 
			// btnCurrency
			// 
			this.btnCurrency.Location = new System.Drawing.Point(20, 414);
			this.btnCurrency.Name = "btnCurrency";
			this.btnCurrency.Size = new System.Drawing.Size(440, 50);
			this.btnCurrency.TabIndex = 7;
			this.btnCurrency.Text = "Валюты";
			this.btnCurrency.Click += new System.EventHandler(this.btnCurrency_Click);
			// 
			// btnRate
			// 
			this.btnRate.Location = new System.Drawing.Point(20, 472);
			this.btnRate.Name = "btnRate";
			this.btnRate.Size = new System.Drawing.Size(440, 50);
			this.btnRate.TabIndex = 8;
			this.btnRate.Text = "Курсы";
			this.btnRate.Click += new System.EventHandler(this.btnRate_Click);
			// 
			// Home
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(480, 536);
			this.Controls.Add(this.btnRate);
			this.Controls.Add(this.btnCurrency);
			this.Controls.Add(this.btnProfitCategory);
			this.Controls.Add(this.btnCategory);
			this.Controls.Add(this.btnAccount);
			this.Controls.Add(this.btnOperations);
			this.Controls.Add(this.btnTransfer);
			this.Controls.Add(this.btnProfit);
			this.Controls.Add(this.btnExpense);
			this.Location = new System.Drawing.Point(0, 52);
			this.Menu = this.mainMenu1;
			this.Name = "Home";
			this.Text = "ElleNia";
			this.Load += new System.EventHandler(this.Home_Load);
			this.ResumeLayout(false);
		}

		public Home()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private void Home_Load(object sender, EventArgs e)
		{
			// A new database gets its tables, triggers and the rouble row here.
			Install.CheckDB();
		}

		/// <summary>
		/// Interface.GetInstance picks the editor by class name. Setting ID to 0 puts that editor
		/// in new-row mode, where OK runs an INSERT.
		/// </summary>
		private void NewOperation(string sClass)
		{
			using (EditorForm oWnd = Interface.GetInstance(sClass))
			{
				oWnd.Class = sClass;
				oWnd.ID = 0;
				oWnd.ShowDialog();
			}
		}

		/// <summary>
		/// Table receives its class, header and query text, and the using block disposes it once
		/// the modal dialog closes.
		/// </summary>
		private void ShowTable(string sClass, string sHeader, string sSQL)
		{
			using (Table oWnd = new Table())
			{
				oWnd.Class = sClass;
				oWnd.Header = sHeader;
				oWnd.SQL = sSQL;
				oWnd.ShowDialog();
			}
		}

		private void btnExpense_Click(object sender, EventArgs e)
		{
			NewOperation("Expense");
		}

		private void btnProfit_Click(object sender, EventArgs e)
		{
			NewOperation("Profit");
		}

		private void btnTransfer_Click(object sender, EventArgs e)
		{
			NewOperation("Transfer");
		}

		/// <summary>
		/// LEFT JOIN keeps an operation whose category or account row is gone, showing a null name.
		/// For dates stored as yyyy-MM-dd text, the DESC sort puts the newest day first, and within
		/// one day the higher ID comes first.
		/// </summary>
		private void btnOperations_Click(object sender, EventArgs e)
		{
			// Column 1 is the kind that Table switches on (Д income, Р expense, П transfer) and
			// column 5 the sum; a transfer shows the account it left as its category.
			ShowTable("Operations", "Операции", @"
				SELECT p.ID AS ID, 'Д' AS MType, p.ExDate AS ExDate, c.Name AS Category, a.Name AS Account, p.Sum AS Sum
				FROM Profit p LEFT JOIN ProfitCategory c ON c.ID = p.ProfitCategory LEFT JOIN Account a ON a.ID = p.Account
				UNION ALL
				SELECT e.ID, 'Р', e.ExDate, c.Name, a.Name, e.Sum
				FROM Expense e LEFT JOIN Category c ON c.ID = e.Category LEFT JOIN Account a ON a.ID = e.Account
				UNION ALL
				SELECT t.ID, 'П', t.ExDate, f.Name, a.Name, t.Sum
				FROM Transfer t LEFT JOIN Account f ON f.ID = t.AccountFrom LEFT JOIN Account a ON a.ID = t.AccountTo
				ORDER BY ExDate DESC, ID DESC");
		}

		private void btnAccount_Click(object sender, EventArgs e)
		{
			// Shows the currency code in place of its ID; an account whose currency row is missing
			// still appears, with a null code.
			ShowTable("Account", "Счета", "SELECT a.ID, a.Name, c.Code AS Currency, a.Sum FROM Account a LEFT JOIN Currency c ON c.ID = a.Currency ORDER BY a.Name");
		}

		private void btnCategory_Click(object sender, EventArgs e)
		{
			using (CategoryTree oWnd = new CategoryTree())
			{
				oWnd.ShowDialog();
			}
		}

		private void btnProfitCategory_Click(object sender, EventArgs e)
		{
			ShowTable("ProfitCategory", "Статьи доходов", "SELECT ID, Name FROM ProfitCategory ORDER BY Name");
		}

		private void btnCurrency_Click(object sender, EventArgs e)
		{
			ShowTable("Currency", "Валюты", "SELECT ID, Code, Name FROM Currency ORDER BY Code");
		}

		private void btnRate_Click(object sender, EventArgs e)
		{
			ShowTable("Rate", "Курсы", "SELECT r.ID, r.RateDate, c.Name, r.Nominal, r.Rate FROM Rate r LEFT JOIN Currency c ON c.ID = r.Currency ORDER BY r.RateDate DESC, c.Name");
		}

		private void menuRates_Click(object sender, EventArgs e)
		{
			// A new Currency object is created for each refresh and used only for this one call.
			new Currency().UpdateData();
		}

		private void menuReset_Click(object sender, EventArgs e)
		{
			// Button2 (No) is the default, so clearing the database needs an explicit Yes.
			if (DialogResult.Yes == MessageBox.Show("Все счета, статьи и операции будут удалены. Вы уверены?", "Очистка базы", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2))
				Install.Reinstall();
		}

		private void menuExit_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
