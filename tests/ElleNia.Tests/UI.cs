using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElleNia.Tests
{
    /// <summary>What a message box said, filled in when the test answers it.</summary>
    public class Said
    {
        public string Caption;
        public string Text;
    }

    /// <summary>
    /// Drives the program's forms as a user does, each test in a fresh working folder, where the
    /// program makes its database. A modal dialog is handled by a timer that runs in its loop.
    /// </summary>
    public abstract class UI : IDisposable
    {
        private Exception failure;
        private readonly Timer guard = new Timer();
        private readonly List<Timer> waiting = new List<Timer>();
        private readonly DateTime deadline = DateTime.Now.AddSeconds(20);

        protected UI()
        {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ElleNia-" + Guid.NewGuid())).FullName;
            // A dialog that nothing answers would hang the run: past the deadline it is closed.
            guard.Interval = 1000;
            guard.Tick += delegate
            {
                if (DateTime.Now < deadline) return;
                Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal);
                if (f == null) return;
                Fail(new TimeoutException("left open: " + f.Text + " " + MessageText(f)));
                f.DialogResult = DialogResult.Cancel;
            };
            guard.Start();
        }

        public void Dispose()
        {
            guard.Dispose();
            foreach (Timer t in waiting) t.Dispose();
            foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Dispose();
            Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation = Microsoft.WindowsCE.Forms.ScreenOrientation.Angle0;
            if (failure != null) throw new Exception("in a dialog", failure);
        }

        private void Fail(Exception ex)
        {
            if (failure == null) failure = ex;
        }

        private static string MessageText(Form f)
        {
            FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return text == null ? "" : (string)text.GetValue(f);
        }

        /// <summary>Runs act on the next shown form of type T (a dialog waits in its own loop).</summary>
        protected void When<T>(Action<T> act) where T : Form
        {
            When(f => f is T, f => act((T)f));
        }

        private void When(Func<Form, bool> which, Action<Form> act)
        {
            Timer t = new Timer();
            waiting.Add(t);
            t.Interval = 50;
            t.Tick += delegate
            {
                Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Visible && which(x));
                if (f == null) return;
                t.Dispose();
                try { act(f); }
                catch (Exception ex)
                {
                    Fail(ex);
                    if (f.Modal) f.DialogResult = DialogResult.Cancel;
                }
            };
            t.Start();
        }

        /// <summary>Answers the next message box with the button.</summary>
        protected Said Answer(DialogResult button)
        {
            Said said = new Said();
            When(f => f.GetType().Name == "MessageBoxForm", f =>
            {
                said.Caption = f.Text;
                said.Text = MessageText(f);
                f.DialogResult = button;
            });
            return said;
        }

        protected Home Start()
        {
            Home home = new Home();
            home.Show();
            return home;
        }

        protected static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        protected static void Click(Control form, string name)
        {
            Find<Button>(form, name).PerformClick();
        }

        protected static void Menu(Form form, string text)
        {
            Func<Menu.MenuItemCollection, MenuItem> search = null;
            search = items => items.Cast<MenuItem>().Select(i => i.Text == text ? i : search(i.MenuItems)).FirstOrDefault(i => i != null);
            search(form.Menu.MenuItems).PerformClick();
        }

        /// <summary>Taps an image button, which has no PerformClick of its own.</summary>
        protected static void Tap(Control button)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty });
        }

        /// <summary>The visible image buttons from the left: add, edit, delete, split.</summary>
        protected static ImageButtonPDA[] Buttons(Form form)
        {
            return form.Controls.OfType<ImageButtonPDA>().Where(b => b.Visible).OrderBy(b => b.Left).ToArray();
        }

        protected static void Type(Form form, string name, string text)
        {
            Find<TextBox>(form, name).Text = text;
        }

        protected static void Pick(Form form, string name, string text)
        {
            Control list = form.Controls.Find(name, true).Single();
            ComboBox combo = list as ComboBox;
            IList items = combo != null ? (IList)combo.Items : ((ListBox)list).Items;
            int i = items.Cast<object>().Select(x => x.ToString()).ToList().IndexOf(text);
            Assert.True(i >= 0, text + " is not in " + name);
            ((ListControl)list).SelectedIndex = i;
        }

        /// <summary>The rows that a Table shows, by the row index, with the headings as names.</summary>
        protected static DataTable Rows(Table table)
        {
            return (DataTable)Find<DataGrid>(table, "Grid").DataSource;
        }

        /// <summary>Selects just these rows, as a tap and shift-taps do.</summary>
        protected static void Select(Table table, params int[] rows)
        {
            DataGrid grid = Find<DataGrid>(table, "Grid");
            for (int i = 0; i < Rows(table).Rows.Count; i++) grid.UnSelect(i);
            foreach (int row in rows) grid.Select(row);
        }

        protected static string Scalar(string sql)
        {
            return Convert.ToString(Database.ExecuteScalar(sql), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Two accounts (Кошелек 1000, Карта 0) and a category of each kind.</summary>
        protected static void Accounts()
        {
            Database.ExecuteNonQuery("INSERT INTO Account (Name, Sum) VALUES ('Кошелек', 1000); INSERT INTO Account (Name) VALUES ('Карта');" +
                "INSERT INTO Category (Name) VALUES ('Еда'); INSERT INTO Category (Name) VALUES ('Кафе'); INSERT INTO ProfitCategory (Name) VALUES ('Зарплата')");
        }

        /// <summary>The accounts, with an expense of 100, an income of 50 and a transfer of 200 from Кошелек.</summary>
        protected static void Operations()
        {
            Accounts();
            Database.ExecuteNonQuery("INSERT INTO Expense (Category, Account, Sum) VALUES (1, 1, 100); INSERT INTO Profit (ProfitCategory, Account, Sum) VALUES (1, 1, 50);" +
                "INSERT INTO Transfer (AccountFrom, AccountTo, Sum) VALUES (1, 2, 200)");
        }

        protected static string Balance(string account)
        {
            return Scalar("SELECT Sum FROM Account WHERE Name='" + account + "'");
        }

        /// <summary>The index of the first row of that kind in Операции.</summary>
        protected static int Row(Table table, string kind)
        {
            return Rows(table).Rows.IndexOf(Rows(table).Rows.Cast<DataRow>().First(r => r[1].ToString() == kind));
        }

        /// <summary>Starts the stand-in rates feed on a file of its own, as the program's proxy.</summary>
        protected static System.Net.Sockets.TcpListener Feed()
        {
            File.WriteAllText("rates.txt", "2026-12-01;USD;Доллар США;1;78,9634\n2026-12-01;EUR;Евро;1;91,6627\n");
            System.Net.Sockets.TcpListener feed = RatesFeed.Program.Start(0, "rates.txt");
            System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy("127.0.0.1", ((System.Net.IPEndPoint)feed.LocalEndpoint).Port);
            return feed;
        }
    }
}
