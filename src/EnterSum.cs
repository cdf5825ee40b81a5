using System;
using System.Drawing;
using System.Windows.Forms;
using ElleNia.Properties;
namespace ElleNia
{
	public class EnterSum : System.Windows.Forms.Form
	{
        private MainMenu mainMenu1;
       
		private System.Windows.Forms.Label Sum;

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
            this.Sum = new System.Windows.Forms.Label();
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
            //_1
            //
            ImageButtonPDA _1 = Interface.AddButton(this, Resources._1,120, 120,28,0);
            // Attach event handler to it:
            _1.Click += new EventHandler(Button_Click);
            //Its Name tells the buttons apart in a shared handler:
            _1.Name = "n_1";
            //
            //_2
            //

            ImageButtonPDA _2 = Interface.AddButton(this, Resources._2, 120, 120, 184, 0);
            // Attach event handler to it:
            _2.Click += new EventHandler(Button_Click);
            //Its Name tells the buttons apart in a shared handler:
            _2.Name = "n_2";
            //
            //_3
            //

            ImageButtonPDA _3 = Interface.AddButton(this, Resources._3, 120, 120, 330, 0);
            // Attach event handler to it:
            _3.Click += new EventHandler(Button_Click);
            //Its Name tells the buttons apart in a shared handler:
            _3.Name = "n_3";
            //
            //_4
            //

            ImageButtonPDA _4 = Interface.AddButton(this, Resources._4, 120, 120, 28,120);
            // Attach event handler to it:
            _4.Click += new EventHandler(Button_Click);
            //Its Name tells the buttons apart in a shared handler:
            _4.Name = "n_4";
            //
            //_5
            //

            ImageButtonPDA _5 = Interface.AddButton(this, Resources._5, 120, 120, 184, 120);
            // Attach event handler to it:
            _5.Click += new EventHandler(Button_Click);
            //Its Name tells the buttons apart in a shared handler:
            _5.Name = "n_5";
            //
            //_6
            //
            ImageButtonPDA _6 = Interface.AddButton(this, Resources._6, 120, 120, 330, 120);
            // Attach event handler to it:
            _6.Click += new EventHandler(Button_Click);
            //Its Name tells the buttons apart in a shared handler:
            _6.Name = "n_6";
            //
            //_7
            //

            ImageButtonPDA _7 = Interface.AddButton(this, Resources._7, 120, 120, 28,240);
            // Attach event handler to it:
            _7.Click += new EventHandler(Button_Click);
            //Its Name tells the buttons apart in a shared handler:
            _7.Name = "n_7";
            //
            //_8
            //

            ImageButtonPDA _8 = Interface.AddButton(this, Resources._8, 120, 120, 184, 240);
            // Attach event handler to it:
            _8.Click += new EventHandler(Button_Click);
            //Its Name tells the buttons apart in a shared handler:
            _8.Name = "n_8";
            //
            //_9
            //

            ImageButtonPDA _9 = Interface.AddButton(this, Resources._9, 120, 120, 330, 240);
            // Attach event handler to it:
            _9.Click += new EventHandler(Button_Click);
            //Its Name tells the buttons apart in a shared handler:
            _9.Name = "n_9";

            //
            //dot
            //

            ImageButtonPDA dot = Interface.AddButton(this, Resources.dot, 120, 120, 28, 360);
            // Attach event handler to it:
            dot.Click += new EventHandler(Button_Click);
            //Its Name tells the buttons apart in a shared handler:
            dot.Name = "n_dot";
            //
            //_0
            //

            ImageButtonPDA _0 = Interface.AddButton(this, Resources._0, 120, 120, 184, 360);
            // Attach event handler to it:
            _0.Click += new EventHandler(Button_Click);
            //Its Name tells the buttons apart in a shared handler:
            _0.Name = "n_0";

            // back
            // 

            ImageButtonPDA back = Interface.AddButton(this, Resources.back, 120, 120, 330, 360);
            // Attach event handler to it:
            back.Click += new EventHandler(this.back_Click);
            //Its Name tells the buttons apart in a shared handler:
            back.Name = "n_back";
            // 
            // Sum
            // 
            this.Sum.Font = new System.Drawing.Font("Tahoma", 13F, System.Drawing.FontStyle.Bold);
           
            this.Sum.Location = new System.Drawing.Point(7, 480);
            this.Sum.Name = "Sum";
            this.Sum.Size = new System.Drawing.Size(473, 48);
            this.Sum.TextAlign = System.Drawing.ContentAlignment.TopCenter;
          
            // 
            // EnterSum
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(480, 588);
            this.ControlBox = false;
            this.Controls.Add(this.Sum);

            this.Font = new System.Drawing.Font("Tahoma", 24F, System.Drawing.FontStyle.Regular);
            this.ForeColor = System.Drawing.Color.Navy;
            this.Location = new System.Drawing.Point(0, 52);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "EnterSum";
            this.ResumeLayout(false);

		}

		private System.ComponentModel.IContainer components = null;

		public EnterSum()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
        

		private void OKClick(object sender, EventArgs e)
		{
            if (Sum.Text == string.Empty) MessageBox.Show("Введите сумму, пожалуйста.");
            else
            {
                Return = Sum.Text;
                this.Close();
            }
		}

		private void CancelClick(object sender, EventArgs e)
		{
			// "CANCEL" in Return marks a cancelled entry apart from a typed sum.
			Return = "CANCEL";
			this.Close();
		}

		private void Button_Click(object sender, EventArgs e)
		{
			ImageButtonPDA button = (ImageButtonPDA) sender;

            // The text after '_' is the key: "n_7" gives "7", "n_dot" gives "dot", shown as ".".
            string buttonName = button.Name.Split('_')[1];
            buttonName = buttonName == "dot" ? "." : buttonName;
			if (
                (buttonName == ".") && 
                (Sum.Text.Split('.').Length > 1)
                )
                return;
            // Once a dot is present, two fraction digits block every key: "12.34" ignores a
            // further "5".
            if (Sum.Text.Split('.').Length > 1)
                if (Sum.Text.Split('.')[1].Length > 1)
                    return;
            Sum.Text += buttonName;
		}

        private void back_Click(object sender, EventArgs e)
        {
            // The empty check keeps Substring from getting a negative length.
            if (Sum.Text != string.Empty)
                Sum.Text = Sum.Text.Substring(0, Sum.Text.Length - 1);
        }
    }
}
