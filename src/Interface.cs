/*
 * Chooses DataGrid column layouts and window sizes for a Windows CE device from its screen width
 * and current orientation, turns those layouts into grid table styles, maps a class name to an
 * editor form, and places image buttons on forms. SetListStyle reads its layouts from oLists,
 * which is rebuilt on every access, so rotating the screen between calls changes the styles
 * produced. The static constructor records the orientation seen when the class is first used.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using Microsoft.WindowsCE.Forms;
using ScreenOrientation = Microsoft.WindowsCE.Forms.ScreenOrientation;
using System.Xml.Serialization;

namespace ElleNia
{
	/// <summary>
	/// Class for supporting different screen orientation
	/// </summary>
	internal static class Interface
	{
		/// <summary>
		/// Remember first screen orientation.
		/// </summary>
		public static ScreenOrientation InitialScreen;

		/// <summary>
		/// creates Screen oriented list styles
		/// </summary>
		public static Hashtable oLists
		{
			get
			{
				// A fresh table is built on every get, so it always follows the current
				// orientation and resolution.
				Hashtable oLsts = new Hashtable();
				if (IsNonVGA == true)
				{
					//low resolution screen
					if (SystemSettings.ScreenOrientation == ScreenOrientation.Angle90)
					{
						//landscape
						oLsts.Add("Account", "ID,20;Название,124;Валюта,70;Сумма,80");
						// Each value is a list of "header,width" pairs separated by semicolons,
						// with widths in pixels; a width of 0, as for ID here, hides that column.
						oLsts.Add("Operations", "ID,0;*,25;Дата,62;Статья,75;Счет,88;Сумма,40");
						oLsts.Add("ProfitCategory", "ID,0;Название,295");
						oLsts.Add("Currency", "ID,0;Код,50;Название,245");
						oLsts.Add("Rate", "ID,0;Дата,32;Название,148;За,30;Курс,70");
					}
					else
					{
						//portrait
						oLsts.Add("Account", "ID,20;Название,94;Валюта,60;Сумма,40");
						oLsts.Add("Operations", "ID,0;*,10;Дата,62;Статья,57;Счет,52;Сумма,30");
						oLsts.Add("ProfitCategory", "ID,0;Название,214");
						oLsts.Add("Currency", "ID,0;Код,50;Название,164");
						oLsts.Add("Rate", "ID,0;Дата,32;Название,88;За,30;Курс,50");
					}
				}
				else
				{
					//VGA screen
					if (SystemSettings.ScreenOrientation == ScreenOrientation.Angle90)
					{
						//landscape
						oLsts.Add("Account", "ID,40;Название,366;Валюта,100;Сумма,80");
						oLsts.Add("Operations", "ID,0;*,25;Дата,110;Статья,176;Счет,165;Сумма,81");
						oLsts.Add("ProfitCategory", "ID,0;Название,600");
						oLsts.Add("Currency", "ID,0;Код,50;Название,550");
						oLsts.Add("Rate", "ID,0;Дата,60;Название,358;За,52;Курс,90");
					}
					else
					{
						//portrait
						oLsts.Add("Account", "ID,40;Название,206;Валюта,100;Сумма,80");
						oLsts.Add("Operations", "ID,0;*,25;Дата,110;Статья,113;Счет,100;Сумма,75");
						oLsts.Add("ProfitCategory", "ID,0;Название,420");
						oLsts.Add("Currency", "ID,0;Код,50;Название,370");
						oLsts.Add("Rate", "ID,0;Дата,60;Название,200;За,52;Курс,90");
					}
				}
				
				
				return oLsts;
			}
		}

		public static bool IsNonVGA
		{
			get
			{
				// Any width below 480 counts as low resolution, for example 240 or 320 pixels.
				if (Screen.PrimaryScreen.Bounds.Width < 480)
					return true;
				else
					return false;
			}
		}


		
		public static int WindowWidth
		{
			get
			{
				// Only Angle90 is treated as landscape (640x480); every other orientation,
				// including Angle180 and Angle270, gets portrait 480x640.
				if (SystemSettings.ScreenOrientation == ScreenOrientation.Angle90)
					return 640;
				else
					return 480;
			}
		}
		
		public static int WindowHeight
		{
			get
			{
				if (SystemSettings.ScreenOrientation == ScreenOrientation.Angle90)
					return 480;
				else
					return 640;
			}
		}

		static Interface()
		{
			InitialScreen = SystemSettings.ScreenOrientation;
		}

		
		public static void SetListStyle(DataGrid oGrid, string sClass)
		{
			//each Grid (i.e. Operations) is identified by Class name
			if (oLists[sClass] != null)
			{
				//if need default settings for this class exist then...
				DataGridTableStyle oTableStyle = new DataGridTableStyle();

				// The style applies only when the bound table's name equals sClass.
				oTableStyle.MappingName = sClass;
				// For "Operations" this yields six pairs, the first being ID with width 0.
				string[] sTable = oLists[sClass].ToString().Split(';');

				foreach (string sDetails in sTable)
				{						
					DataGridTextBoxColumn oCol = new DataGridTextBoxColumn();
					// The header word is also the mapping name, so the bound data must have
					// columns named exactly like the headers.
					oCol.HeaderText = oCol.MappingName = sDetails.Split(',')[0];
					// A pair without a comma throws IndexOutOfRangeException; a non-numeric width
					// throws FormatException.
					oCol.Width = Convert.ToInt32(sDetails.Split(',')[1]);

					oTableStyle.GridColumnStyles.Add(oCol);
				}
				//add this list style to oGrid styles
				oGrid.TableStyles.Add(oTableStyle);
			}		
		}

		
		public static EditorForm GetInstance(string sClass)
		{
			switch (sClass)
			{
				case "Account": 
					return new AddAccount();
				case "Expense": 
					return new AddExpense();
				case "Profit": 
					return new AddProfit();
				case "Transfer": 
					return new AddTransfer();
				case "ProfitCategory": 
					return new AddProfitCategory();
				case "Currency":
					return new AddCurrency();
				case "Rate":
					return new AddRate();
			}
			// Any unmatched name gets a plain EditorForm instead of null.
			return new EditorForm();
		}

		public static ImageButtonPDA AddButton(Control oForm, Image oImage, int nWidth, int nHeight, int nX, int nY)
		{
			ImageButtonPDA oBtn = new ImageButtonPDA();
			oBtn.Image = oImage;
			oBtn.Size = new Size(nWidth, nHeight);
			oBtn.Location = new Point(nX, nY);
			oBtn.BackColor = Color.Transparent;
			oForm.Controls.Add(oBtn);
			// The button goes behind controls already on the form, so controls that overlap it
			// stay visible on top.
			oBtn.SendToBack();
			return oBtn;
		}
	}
}
