/*
 * Drives the program through its forms, one job per test, and checks both the screens and the
 * SQLite rows left behind. Most tests open Home with Start. A When<T> handler is set up ahead of
 * the click that shows each modal form; it fills the form and closes it with a menu item. Handlers
 * for forms opened from inside a form are nested in the same way. Answer is likewise set before
 * the tap that raises a message box, and the Said it returns is read afterwards. Results come back
 * from Scalar and Balance as text, so sums compare as strings such as "900" or "100.0".
 */
using System;
using System.Data;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ElleNia.Tests
{
    /// <summary>One test for each job of shared/JOBS.md, started from Home as a user starts it.</summary>
    public class JobTests : UI
    {
        [Fact]
        public void Start_OpensHomeAndGivesANewDatabaseItsTablesTriggersAndRouble()
        {
            // Main shows Home modally, so the exit handler must be waiting first or the invoke
            // never returns. Main is non-public, hence reflection.
            When<Home>(h => Menu(h, "Выход"));
            typeof(Home).Assembly.GetType("ElleNia.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

            Assert.Equal("RUR", Scalar("SELECT Code FROM Currency WHERE ID=1"));
            // sqlite_sequence is left out because SQLite creates it by itself for AUTOINCREMENT
            // tables, so 9 counts only the program's own tables.
            Assert.Equal("9", Scalar("SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name<>'sqlite_sequence'"));
            Assert.Equal("6", Scalar("SELECT COUNT(*) FROM sqlite_master WHERE type='trigger'"));
        }

        [Fact]
        public void Accounts_AreAddedEditedAndDeletedInTheirList()
        {
            Home home = Start();
            When<Table>(t =>
            {
                Assert.Equal("Счета", t.Text);
                // With no rows in the grid, the buttons below it must still sit at or below the
                // form's top edge.
                Assert.True(Buttons(t)[0].Top >= 0, "the empty list scrolled its buttons out of view");
                When<AddAccount>(a => { Type(a, "textBox1", "Кошелек"); Pick(a, "CurrList", "Российский рубль"); Type(a, "textSum", "1000"); Menu(a, "OK"); });
                Tap(Buttons(t)[0]);
                // A second account named Кошелек makes OK throw, and Отмена then closes the form,
                // so the list keeps only the 1000 row.
                When<AddAccount>(a => { Type(a, "textBox1", "Кошелек"); Pick(a, "CurrList", "Российский рубль"); Type(a, "textSum", "5"); Assert.ThrowsAny<Exception>(() => Menu(a, "OK")); Menu(a, "Отмена"); });
                Tap(Buttons(t)[0]);
                // Skip(1) drops the ID column, leaving name, currency code and sum.
                Assert.Equal(new object[] { "Кошелек", "RUR", 1000.0 }, Rows(t).Rows[0].ItemArray.Skip(1));
                Assert.Equal(1, Find<DataGrid>(t, "Grid").VisibleRowCount);
                Assert.Equal(new[] { "ID", "Название", "Валюта", "Сумма" }, Rows(t).Columns.Cast<DataColumn>().Select(c => c.ColumnName));

                Select(t, 0);
                When<AddAccount>(a =>
                {
                    Assert.Equal("Кошелек", Find<TextBox>(a, "textBox1").Text);
                    Assert.Equal("Российский рубль", Find<ComboBox>(a, "CurrList").Text);
                    Type(a, "textBox1", "Карта");
                    // The sum is typed with a comma and, as the assert below shows, is stored as
                    // 1200.5.
                    Type(a, "textSum", "1200,5");
                    Menu(a, "OK");
                });
                Tap(Buttons(t)[1]);
                Assert.Equal(new object[] { "Карта", "RUR", 1200.5 }, Rows(t).Rows[0].ItemArray.Skip(1));

                Select(t, 0);
                // The answer is set before the delete tap so the confirmation gets Yes, and its
                // Text is read after the tap.
                Said said = Answer(DialogResult.Yes);
                Tap(Buttons(t)[2]);
                Assert.Equal("Вы уверены?", said.Text);
                Assert.Equal(0, Rows(t).Rows.Count);
                Menu(t, "Отмена");
            });
            Click(home, "btnAccount");
            // Отмена must close the list, so no Table remains among the open forms.
            Assert.Empty(Application.OpenForms.OfType<Table>());
        }

        [Fact]
        public void ExpenseCategories_AreAddedRenamedAndDeletedUnderTheirFullNames()
        {
            Home home = Start();
            When<CategoryTree>(c =>
            {
                TreeView tree = Find<TreeView>(c, "CTree");
                // Saving the first node as Дом leaves the tree as Дом followed by a Новая
                // категория node.
                tree.SelectedNode = tree.Nodes[0];
                Type(c, "NodeName", "Дом");
                Click(c, "button1");
                Assert.Equal(new[] { "Дом", "Новая категория" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));

                tree.SelectedNode = tree.Nodes[0];
                // Buttons[0] adds a child under the selected Дом. Saving it as Еда leaves it
                // selected, and its Tag holds the row ID used in the checks below.
                Tap(Buttons(c)[0]);
                Type(c, "NodeName", "Еда");
                Click(c, "button1");
                string food = tree.SelectedNode.Tag.ToString();
                // ExpenseCategory is keyed by that ID and holds the full path, with parent and
                // child joined by " > ".
                Assert.Equal("Дом > Еда", Database.ExpenseCategory[food]);

                Type(c, "NodeName", "Продукты");
                Click(c, "button1");
                // Renaming changes the cached full name under the same ID.
                Assert.Equal("Дом > Продукты", Database.ExpenseCategory[food]);

                // Buttons[1] deletes the selected node from both the Category table and the cache.
                Tap(Buttons(c)[1]);
                Assert.Equal("0", Scalar("SELECT COUNT(*) FROM Category WHERE ID=" + food));
                Assert.False(Database.ExpenseCategory.ContainsKey(food));
                Menu(c, "Отмена");
            });
            Click(home, "btnCategory");
        }

        [Fact]
        public void IncomeCategories_AreAddedInTheirList()
        {
            Home home = Start();
            When<Table>(t =>
            {
                When<AddProfitCategory>(a => { Type(a, "textBox1", "Зарплата"); Menu(a, "OK"); });
                Tap(Buttons(t)[0]);
                Assert.Equal("Зарплата", Rows(t).Rows[0]["Название"]);
                Menu(t, "Отмена");
            });
            Click(home, "btnProfitCategory");
        }

        [Fact]
        public void Currencies_AreAddedInTheirList()
        {
            Home home = Start();
            When<Table>(t =>
            {
                When<AddCurrency>(a => { Type(a, "textBox1", "USD"); Type(a, "textBox2", "Доллар США"); Menu(a, "OK"); });
                Tap(Buttons(t)[0]);
                Assert.Equal(new[] { "RUR", "USD" }, Rows(t).Rows.Cast<DataRow>().Select(r => r["Код"]));
                Menu(t, "Отмена");
            });
            Click(home, "btnCurrency");
        }

        [Fact]
        public void Rates_AreAddedInTheirList()
        {
            Home home = Start();
            When<Table>(t =>
            {
                When<AddRate>(a =>
                {
                    Pick(a, "CurrList", "Российский рубль");
                    Find<DateTimePicker>(a, "dtRate").Value = new DateTime(2026, 12, 1);
                    // rb100 sets the nominal to 100, which is read back as the long 100L beside
                    // the rate 45.5.
                    Find<RadioButton>(a, "rb100").Checked = true;
                    Type(a, "ratenum", "45.5");
                    Menu(a, "OK");
                });
                Tap(Buttons(t)[0]);
                Assert.Equal(new object[] { new DateTime(2026, 12, 1), "Российский рубль", 100L, 45.5 }, Rows(t).Rows[0].ItemArray.Skip(1));
                Menu(t, "Отмена");
            });
            Click(home, "btnRate");
        }

        [Fact]
        public void RatesUpdate_AddsTheFeedsCurrencies()
        {
            Home home = Start();
            // Feed starts the local rates server. It is stopped right after the update so that the
            // next test can listen on the port again.
            TcpListener feed = Feed();
            Said said = Answer(DialogResult.OK);
            Menu(home, "Обновить курсы");
            feed.Stop();
            Assert.Equal("Обновление успешно завершено", said.Text);
            // The feed's USD and EUR are added after the rouble.
            Assert.Equal("RUR USD EUR", Scalar("SELECT group_concat(Code, ' ') FROM Currency"));
        }

        [Fact]
        public void NewExpense_TakesItsSumFromTheAccount()
        {
            Home home = Start();
            // Accounts prepares the accounts and categories picked by name below. Кошелек starts
            // at 1000 and Карта at 0.
            Accounts();
            When<AddExpense>(f => { Pick(f, "accCombo", "Кошелек"); Pick(f, "catCombo", "Еда"); Type(f, "textSum", "100"); Menu(f, "OK"); });
            Click(home, "btnExpense");
            // 1000 - 100 = 900.
            Assert.Equal("900", Balance("Кошелек"));
            // The row gives category 1, account 1 and the sum: the expense points at the first
            // category and at Кошелек.
            Assert.Equal("1|1|100.0", Scalar("SELECT Category || '|' || Account || '|' || Sum FROM Expense"));
        }

        [Fact]
        public void NewIncome_AddsItsSumToTheAccount()
        {
            Home home = Start();
            Accounts();
            When<AddProfit>(f => { Pick(f, "accCombo", "Кошелек"); Pick(f, "catCombo", "Зарплата"); Type(f, "textSum", "50"); Menu(f, "OK"); });
            Click(home, "btnProfit");
            // 1000 + 50 = 1050.
            Assert.Equal("1050", Balance("Кошелек"));
        }

        [Fact]
        public void NewTransfer_MovesItsSumBetweenAccounts()
        {
            Home home = Start();
            Accounts();
            When<AddTransfer>(f => { Pick(f, "accFromCombo", "Кошелек"); Pick(f, "accToCombo", "Карта"); Type(f, "textSum", "200"); Menu(f, "OK"); });
            Click(home, "btnTransfer");
            // Кошелек: 1000 - 200 = 800. Карта: 0 + 200 = 200.
            Assert.Equal("800", Balance("Кошелек"));
            Assert.Equal("200", Balance("Карта"));
        }

        [Fact]
        public void Operations_ListAllKindsEditByKindAndDeleteGivesTheBalancesBack()
        {
            Home home = Start();
            // Operations leaves an income of 50, a transfer of 200 and an expense of 100, so
            // Кошелек starts at 750 and Карта at 200.
            Operations();
            When<Table>(t =>
            {
                // The first column is the kind letter (Д income, П transfer, Р expense). Dates are
                // dropped from each joined row, and the rows are sorted ordinally so the check
                // does not depend on the grid's order.
                Assert.Equal(new[] { "Д Зарплата Кошелек 50", "П Кошелек Карта 200", "Р Еда Кошелек 100" },
                    Rows(t).Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray.Skip(1).Where(v => !(v is DateTime)))).OrderBy(r => r, StringComparer.Ordinal));
                Select(t, Row(t, "Р"));
                // Raising the expense from 100 to 150 takes 50 more from Кошелек: 750 - 50 = 700.
                When<AddExpense>(f => { Assert.Equal("100", Find<TextBox>(f, "textSum").Text); Type(f, "textSum", "150"); Menu(f, "OK"); });
                Tap(Buttons(t)[1]);
                Assert.Equal("700", Balance("Кошелек"));

                // Passing three indexes marks every row for one delete.
                Select(t, 0, 1, 2);
                Answer(DialogResult.Yes);
                Tap(Buttons(t)[2]);
                Assert.Equal(0, Rows(t).Rows.Count);
                Menu(t, "Отмена");
            });
            Click(home, "btnOperations");
            // Deleting undoes each row. Кошелек: 700 + 150 - 50 + 200 = 1000. Карта: 200 - 200 =
            // 0.
            Assert.Equal("1000", Balance("Кошелек"));
            Assert.Equal("0", Balance("Карта"));
        }

        [Fact]
        public void Split_MovesATypedSumToANewExpense()
        {
            Home home = Start();
            Operations();
            When<Table>(t =>
            {
                Select(t, Row(t, "Р"));
                When<EnterSum>(s =>
                {
                    // Keys n_3 then n_0 type 30.
                    Tap(Find<ImageButtonPDA>(s, "n_3")); Tap(Find<ImageButtonPDA>(s, "n_0"));
                    Label sum = Find<Label>(s, "Sum");
                    // The sum label must be at least one line of its font tall, so the typed
                    // digits are not clipped.
                    Assert.True(sum.Height >= sum.Font.Height, sum.Height + " < " + sum.Font.Height);
                    Menu(s, "OK");
                });
                // The first Choose picks the account. The category Choose opens after it, so its
                // handler is nested inside and set up before OK.
                When<Choose>(a =>
                {
                    Assert.Equal("Выберите счет", a.Text);
                    Pick(a, "List", "Карта");
                    When<Choose>(c => { Pick(c, "List", "Кафе"); Menu(c, "OK"); });
                    Menu(a, "OK");
                });
                // Buttons[3] splits the selected expense.
                Tap(Buttons(t)[3]);
                Menu(t, "Отмена");
            });
            Click(home, "btnOperations");
            // The 100 expense becomes 70 in Еда on account 1, and the split-off 30 goes to Кафе on
            // account 2.
            Assert.Equal("70.0 Еда 1, 30.0 Кафе 2", Scalar("SELECT group_concat(e.Sum || ' ' || c.Name || ' ' || e.Account, ', ') FROM Expense e JOIN Category c ON c.ID = e.Category"));
            // Кошелек gets the 30 back (750 + 30 = 780), and Карта pays it (200 - 30 = 170).
            Assert.Equal("780 170", Balance("Кошелек") + " " + Balance("Карта"));
        }

        [Fact]
        public void Screen_TurnsTheListsToTheOtherWidth()
        {
            Home home = Start();
            Accounts();
            When<Table>(t =>
            {
                int width = Find<DataGrid>(t, "Grid").Width;
                Menu(t, "Экран");
                // Экран swaps to the other width; for example, a grid 240 wide becomes 240 * 640 /
                // 480 = 320. Both accounts still show as rows.
                Assert.Equal(width * 640 / 480, Find<DataGrid>(t, "Grid").Width);
                Assert.Equal(2, Find<DataGrid>(t, "Grid").VisibleRowCount);
                Menu(t, "Экран");
                // A second Экран restores the first width.
                Assert.Equal(width, Find<DataGrid>(t, "Grid").Width);
                Menu(t, "Отмена");
            });
            Click(home, "btnAccount");
            When<CategoryTree>(c =>
            {
                int width = Find<TreeView>(c, "CTree").Width;
                Assert.True(Buttons(c)[0].Top >= 0, "the tree scrolled the buttons out of view");
                Menu(c, "Экран");
                TreeView tree = Find<TreeView>(c, "CTree");
                Assert.Equal(width * 640 / 480, tree.Width);
                // After turning, the tree form's client area is 320 wide.
                Assert.Equal(320, c.ClientSize.Width);
                // The turned tree still lists the categories from Accounts plus Новая категория.
                Assert.Equal(new[] { "Еда", "Кафе", "Новая категория" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Menu(c, "Отмена");
            });
            Click(home, "btnCategory");
        }

        [Fact]
        public void Reset_AfterYesEmptiesAllButCurrenciesAndRates()
        {
            Home home = Start();
            Operations();
            // A rate row is added so the reset can be seen to keep it.
            Database.ExecuteNonQuery("INSERT INTO Rate (Currency, Rate) VALUES (1, 1)");
            // Answering No keeps everything, so both accounts remain.
            Answer(DialogResult.No);
            Menu(home, "Очистить базу");
            Assert.Equal("2", Scalar("SELECT COUNT(*) FROM Account"));

            Said said = Answer(DialogResult.Yes);
            Menu(home, "Очистить базу");
            Assert.Equal("Очистка базы", said.Caption);
            // After Yes, accounts, expenses and categories are empty, while the one currency and
            // the one rate stay.
            Assert.Equal("0 0 0 1 1", Scalar("SELECT (SELECT COUNT(*) FROM Account) || ' ' || (SELECT COUNT(*) FROM Expense) || ' ' || (SELECT COUNT(*) FROM Category) || ' ' || (SELECT COUNT(*) FROM Currency) || ' ' || (SELECT COUNT(*) FROM Rate)"));
            // The six triggers survive the reset.
            Assert.Equal("6", Scalar("SELECT COUNT(*) FROM sqlite_master WHERE type='trigger'"));
        }
    }
}
