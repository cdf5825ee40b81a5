/*
 * Shows the rows of a caller-supplied SQL query in a grid and lets the user add, edit, delete or
 * split them through dialogs. Table_Load and every action that changes data call RebuildGrid,
 * which re-runs SQL and rebinds the grid. GetSelected maps the highlighted grid rows back to
 * DataRows. For Class "Operations", column 1 of a row holds a type letter that picks the table an
 * action works on (Profit, Expense or Transfer), and column 0 holds the record ID. EditorForm is
 * the base type through which the add and edit dialogs receive Class and ID.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using ElleNia.Properties;
using Microsoft.WindowsCE.Forms;
using ScreenOrientation = Microsoft.WindowsCE.Forms.ScreenOrientation;

namespace ElleNia
{
	/// <summary>
	/// Table view of records with add, edit and delete buttons.
	/// </summary>
	public class Table : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.DataGrid Grid;
		/// <summary>
		/// Header, Class and SQL must be set before the form is shown, because Table_Load is the
		/// first code that reads them.
		/// </summary>
		public string Header;
		public string Class;
		public string SQL;
		/// <summary>
		/// Replaced on each RebuildGrid; GetSelected finds the grid's view of it through
		/// BindingContext, so it must stay the object bound to Grid.
		/// </summary>
		private DataTable oData;
		/// <summary>
		/// Kept as a field so Table_Load can hide the split button.
		/// </summary>
		private ImageButtonPDA oBranch;

		#region Код, автоматически созданный конструктором форм Windows

		protected override void Dispose(bool disposing)
		{
			if (disposing)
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
			this.Grid = new System.Windows.Forms.DataGrid();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			System.Windows.Forms.MenuItem menuScreen = new System.Windows.Forms.MenuItem();
			menuScreen.Text = "Экран";
			menuScreen.Click += new System.EventHandler(this.menuScreen_Click);
			this.mainMenu1.MenuItems.Add(menuScreen);
			System.Windows.Forms.MenuItem menuCancel = new System.Windows.Forms.MenuItem();
			menuCancel.Text = "Отмена";
			menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
			this.mainMenu1.MenuItems.Add(menuCancel);
			// 
			// Grid
			// 
			this.Grid.BackgroundColor = Color.White;
			this.Grid.Location = new System.Drawing.Point(0, 60);
			this.Grid.Name = "Grid";
			this.Grid.Size = new System.Drawing.Size(Interface.WindowWidth,Interface.WindowHeight-165);
			this.Grid.TabIndex = 0;
			// 
			// addButton
			// 
			ImageButtonPDA addButton = Interface.AddButton(this, Interface.IsNonVGA ? Resources.add : Resources.add_vga, 48, 48, 5, 6);
			addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// editButton
			// 
			ImageButtonPDA editButton = Interface.AddButton(this, Interface.IsNonVGA ? Resources.edit : Resources.edit_vga, 48, 48, 66, 6);
			editButton.Click += new System.EventHandler(this.editButton_Click);
			// 
			// deleteButton
			// 
			ImageButtonPDA deleteButton = Interface.AddButton(this, Interface.IsNonVGA ? Resources.delete : Resources.delete_vga, 48, 48, 137, 6);
			deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
			// 
			// oBranch
			// 
			oBranch = Interface.AddButton(this, Interface.IsNonVGA ? Resources.branch : Resources.branch_vga, 48, 48, 210, 6);
			oBranch.Click += new System.EventHandler(this.Branch_Click);
			// 
			// Table
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = false;
			// Location and Menu come before ClientSize: set after it, Mono shortens the client area
			// of a form without a control box.
			this.Location = new System.Drawing.Point(0, 52);
			this.Menu = this.mainMenu1;
			this.ClientSize = new System.Drawing.Size(Interface.WindowWidth,536);
			this.ControlBox = false;
			this.Controls.Add(this.Grid);
			this.Name = "Table";
			this.Text = "Table";
			this.Load += new System.EventHandler(this.Table_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private System.ComponentModel.IContainer components = null;

		public Table()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private void Table_Load(object sender, System.EventArgs e)
		{
			this.Text = Header;
			RebuildGrid();
			Interface.SetListStyle(Grid, Class);
			// Split is offered only for Operations, since Branch_Click reads column 1 as the
			// operation's type letter.
			oBranch.Visible = (Class == "Operations");
		}

		private void Branch_Click(object sender, System.EventArgs e)
		{
			ArrayList oSelected = GetSelected();

			if (oSelected.Count != 1)
			{
				MessageBox.Show("Для разбиения записи нужно выделить одну строку");
			}
			else if (((DataRow)oSelected[0])[1].ToString()!="Р")
			{
				MessageBox.Show("Разбивать на несколько частей можно только расходы");
			}
			else 
			{
				string Sum="0";
				bool mustrepeat=true;
				// Asks again until the new sum is strictly below the original in column 5; with an
				// original of 100, an entry of 100 is rejected and 40 is accepted.
				while (mustrepeat)
				{
					mustrepeat=false;
					// Выбор новой суммы
					using (EnterSum oSelSum=new EnterSum())
					{
						oSelSum.ShowDialog();
						// Cancelling any of the three dialogs ends the split before anything is
						// written.
						if (oSelSum.Return == "CANCEL") return;
						Sum = oSelSum.Return;
					}
					if (Convert.ToDecimal(Sum)>=Convert.ToDecimal(((DataRow)oSelected[0])[5].ToString()))
					{
						MessageBox.Show("Сумма нового расхода должна быть меньше суммы разбиваемого расхода.");
						mustrepeat=true;
					}
				}
				// Выбор новой статьи расхода
				string Category;
				string Account;
				using (Choose oSel=new Choose())
				{
					oSel.Class="Account";
					oSel.Header="Выберите счет";
					oSel.ShowDialog();
					if (oSel.Return == "CANCEL") return;
					Account = oSel.Return;
				}

				using (Choose oSel=new Choose())
				{
					oSel.Class="Category";
					oSel.Header="Выберите статью расходов";
					oSel.ShowDialog();
					if (oSel.Return == "CANCEL") return;
					Category = oSel.Return;
				}

				// И делаем этот сплит
				string sql=@"
                        UPDATE Expense SET Sum = Sum - {2} WHERE ID={3};
                        INSERT INTO Expense (Category,Account,Sum) VALUES({0},{1},{2})";
				// {0} is Category, {1} is Account, {2} is Sum and {3} is the row ID. The original
				// expense loses Sum and a new expense gets it, so the total is unchanged: 100
				// split with 40 becomes 60 plus 40.
				Database.ExecuteNonQuery(string.Format(sql,Category,Account,Sum,((DataRow)oSelected[0])[0]));
				
				// Обновляем список
				GC.Collect();
				this.Enabled = true;
				RebuildGrid();
			}
		}

		private void addButton_Click(object sender, System.EventArgs e)
		{
			// Operations rows cannot be added from this table.
			if (Class == "Operations")
			{
				// Новые операции сюды не добавляются
				MessageBox.Show("Извините, но для данной таблицы режим добавления не предусмотрен. Используйте кнопки на главном экране.");
			}
			else
			{
				// Запускаем диалог редактирования
				using (EditorForm oWnd = Interface.GetInstance(Class))
				{
					oWnd.Class = Class;
					// ID 0 is passed here, whereas editButton_Click passes the selected row's ID
					// from column 0.
					oWnd.ID = 0;
					oWnd.ShowDialog();
				}
				// И таки перезагружаем список
				GC.Collect();
				this.Enabled = true;
				RebuildGrid();
			}
		}

		private void RebuildGrid()
		{
			// The query is re-run on every reload, and AllowNew false keeps the grid from offering
			// a blank new row.
			oData = Database.ExecuteDataTable(SQL);
			oData.TableName = Class;
			oData.DefaultView.AllowNew = false;
			Grid.DataSource=oData;
		}

		private void editButton_Click(object sender, System.EventArgs e)
		{
            ArrayList oSelected = GetSelected();
			if (oSelected.Count != 1)
				MessageBox.Show("Для редактирования записи нужно выделить одну строку");
			else 
			{
				string EditorClass="";
				if (this.Class == "Operations")
				{
					// The type letter picks the editor: Д is Profit, Р is Expense and П is
					// Transfer.
					switch (((DataRow)oSelected[0])[1].ToString())
					{
						case("Д"):
							EditorClass="Profit";
							break;
						case("Р"):
							EditorClass="Expense";
							break;
						case("П"):
							EditorClass="Transfer";
							break;
					}
				}
				else EditorClass=this.Class;
				using (EditorForm oWnd = Interface.GetInstance(EditorClass))
				{
					oWnd.Class = EditorClass;
					oWnd.ID = Convert.ToInt32(((DataRow)oSelected[0])[0]);
					oWnd.ShowDialog();
				}
				GC.Collect();
				this.Enabled = true;
				RebuildGrid();
			}
		}

		public ArrayList GetSelected()
		{
			ArrayList oReturn = new ArrayList();
			// Indexes the CurrencyManager's view rather than oData.Rows, so index i follows the
			// order of the rows as the grid shows them.
			DataView oView = (DataView)((CurrencyManager)this.BindingContext[oData]).List;
			int Count = oView.Count;
			// When nothing is selected, the empty list makes each caller show its message.
			for (int i=0; i<Count; i++)
				if (Grid.IsSelected(i)) oReturn.Add(oView[i].Row);

			return oReturn;
		}

		private void deleteButton_Click(object sender, System.EventArgs e)
		{
			ArrayList oSelected = GetSelected();
			if (oSelected.Count == 0)
			{
				System.Windows.Forms.MessageBox.Show("Для удаления записи нужно выделить хотя бы одну строку");
			}	
			else if (System.Windows.Forms.DialogResult.Yes == MessageBox.Show("Вы уверены?", "Удаление записи", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2))
			{
				// Before deleting each operation, its effect on balances is reversed. A Profit's
				// Sum leaves its Account, an Expense's Sum returns to its Account, and a
				// Transfer's Sum returns to AccountFrom and leaves AccountTo. For example,
				// deleting a 30 expense from an account at 70 brings it to 100. The UPDATE comes
				// first because its subqueries read the row that the DELETE removes.
				if (Class == "Operations")
				{
					// Каждую операцию удаляем по отдельности. Может сложиться ситуация, когда нужно удалить несколько операций за раз.
					foreach (DataRow row in oSelected)
					{
						switch (row[1].ToString())
						{
							case("Д"):
								Database.ExecuteNonQuery(@"
                                    UPDATE Account SET Sum = Sum - (SELECT Sum FROM Profit WHERE ID="+row[0]+@") WHERE ID = (SELECT Account FROM Profit WHERE ID="+row[0]+@"); DELETE FROM Profit WHERE ID="+row[0]);
								break;
							case("Р"):
								Database.ExecuteNonQuery(@"
                                    UPDATE Account SET Sum = Sum + (SELECT Sum FROM Expense WHERE ID="+row[0]+@") WHERE ID = (SELECT Account FROM Expense WHERE ID="+row[0]+@"); DELETE FROM Expense WHERE ID="+row[0]);
								break;
							case("П"):
								Database.ExecuteNonQuery(@"
                                    UPDATE Account SET Sum = Sum + (SELECT Sum FROM Transfer WHERE ID="+row[0]+@") WHERE ID = (SELECT AccountFrom FROM Transfer WHERE ID="+row[0]+@"); UPDATE Account SET Sum = Sum - (SELECT Sum FROM Transfer WHERE ID="+row[0]+@") WHERE ID = (SELECT AccountTo FROM Transfer WHERE ID="+row[0]+@"); DELETE FROM Transfer WHERE ID="+row[0]);
								break;
						}
					}				
				}
				else
					// Для других просто идет непосредственное удаление
					foreach (DataRow row in oSelected)
						Database.ExecuteNonQuery("DELETE FROM "+Class+" WHERE ID="+row[0]);
				
				RebuildGrid();
			}
		}

		private void menuCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void menuScreen_Click(object sender, System.EventArgs e)
		{
			// The controls are rebuilt from scratch, so sizes taken from Interface.WindowWidth
			// follow the new orientation; the old controls and menu are disposed. The grid is
			// then reloaded through Table_Load.
			while (this.Controls.Count > 0) this.Controls[0].Dispose();
			this.mainMenu1.Dispose();
			// Switches between Angle90 and Angle0; any orientation other than Angle90 becomes
			// Angle90.
			SystemSettings.ScreenOrientation = (SystemSettings.ScreenOrientation == ScreenOrientation.Angle90) ? ScreenOrientation.Angle0 : ScreenOrientation.Angle90;
			InitializeComponent();
			// Called directly so the rebuilt controls get the header, list style and split-button
			// visibility again.
			Table_Load(new object(),new EventArgs());
		}
	}

	/// <summary>
	/// Interface.GetInstance returns this type; callers set Class and ID on it before ShowDialog.
	/// </summary>
	public class EditorForm:System.Windows.Forms.Form
	{
		public string Class;
		public int ID;
	}
}
