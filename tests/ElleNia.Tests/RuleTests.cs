/*
 * Checks the rules the jobs rest on: entries the forms refuse, how edits and deletes move
 * balances, how splitting and the rates update behave, and how an earlier database is kept on
 * start. Refused opens an editor directly and checks its error box. Counts folds the tables into
 * one string, so a test can prove nothing was written. As in the job tests, each handler or answer
 * is set up before the click that opens its form or box. Operations leaves Кошелек at 750 and
 * Карта at 200 for the tests that build on it.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace ElleNia.Tests
{
    /// <summary>The rules that the jobs rest on: refused entries, balances, splitting, rates, categories.</summary>
    public class RuleTests : UI
    {
        /// <summary>
        /// This message is given for any sum that does not parse, whether a word, a number with two
        /// dots or an empty field.
        /// </summary>
        private const string BadSum = "Неверная сумма (возможно вы вводите запятую вместо точки).";

        /// <summary>Opens a new entry in the editor, as Table and Home do, and expects OK to be refused.</summary>
        private void Refused<T>(Action<T> fill, string message) where T : EditorForm, new()
        {
            // The editor is shown modally, so the handler is set up first. It answers the error
            // box with OK, checks the caption and text, checks that the form stayed open, and then
            // cancels so ShowDialog can return.
            using (T editor = new T())
            {
                When<T>(f =>
                {
                    fill(f);
                    Said said = Answer(DialogResult.OK);
                    Menu(f, "OK");
                    Assert.Equal("Ошибка: " + message, said.Caption + ": " + said.Text);
                    Assert.True(f.Visible);
                    Menu(f, "Отмена");
                });
                editor.ShowDialog();
            }
        }

        private static string Counts()
        {
            // Seven counts are joined without separators, each read as one digit, and then the
            // account sums joined by commas. For example, 2 accounts, 1 income category, 1
            // currency, no rates or operations, and sums 1000 and 0 give 21100001000.0,0.0. The
            // string reads unambiguously only while each count is below 10.
            return Scalar("SELECT (SELECT COUNT(*) FROM Account) || (SELECT COUNT(*) FROM ProfitCategory) || (SELECT COUNT(*) FROM Currency) || (SELECT COUNT(*) FROM Rate)" +
                " || (SELECT COUNT(*) FROM Expense) || (SELECT COUNT(*) FROM Profit) || (SELECT COUNT(*) FROM Transfer) || ifnull((SELECT group_concat(Sum) FROM Account), '')");
        }

        [Fact]
        public void Lists_RefuseAnEntryWithoutNameCodeCurrencyOrNumber()
        {
            Start();
            // The first missing field is named: the name is checked before the currency, and the
            // currency before the sum.
            Refused<AddAccount>(f => Type(f, "textSum", "10"), "Название счета не может быть пустым.");
            Refused<AddAccount>(f => { Type(f, "textBox1", "Касса"); Type(f, "textSum", "10"); }, "Валюта счета не может быть пустой.");
            Refused<AddAccount>(f => { Type(f, "textBox1", "Касса"); Pick(f, "CurrList", "Российский рубль"); Type(f, "textSum", "десять"); }, BadSum);
            Refused<AddProfitCategory>(f => { }, "Название статьи не может быть пустым.");
            Refused<AddCurrency>(f => Type(f, "textBox2", "Евро"), "Код валюты не может быть пустым.");
            Refused<AddCurrency>(f => Type(f, "textBox1", "EUR"), "Название валюты не может быть пустой.");
            Refused<AddRate>(f => Type(f, "ratenum", "1"), "Валюта счета не может быть пустой.");
            Refused<AddRate>(f => { Pick(f, "CurrList", "Российский рубль"); Type(f, "ratenum", "один"); }, "Курс не является положительным числом.");
            // Nothing was written; only the rouble currency is counted.
            Assert.Equal("0010000", Counts());
        }

        [Fact]
        public void Operations_AreRefusedWithoutAccountCategoryOrANumber()
        {
            Start();
            Accounts();
            Refused<AddExpense>(f => { Pick(f, "accCombo", "Кошелек"); Type(f, "textSum", "100"); }, "Статья расходов должна быть задана");
            Refused<AddExpense>(f => { Pick(f, "catCombo", "Еда"); Type(f, "textSum", "100"); }, "Счет должен быть задан");
            Refused<AddExpense>(f => { Pick(f, "accCombo", "Кошелек"); Pick(f, "catCombo", "Еда"); Type(f, "textSum", "сто"); }, BadSum);
            Refused<AddProfit>(f => { Pick(f, "accCombo", "Кошелек"); Type(f, "textSum", "50"); }, "Статья доходов должна быть задана");
            Refused<AddProfit>(f => { Pick(f, "accCombo", "Кошелек"); Pick(f, "catCombo", "Зарплата"); Type(f, "textSum", "1.2.3"); }, BadSum);
            Refused<AddTransfer>(f => { Pick(f, "accFromCombo", "Кошелек"); Type(f, "textSum", "200"); }, "Счет должен быть задан");
            Refused<AddTransfer>(f => { Pick(f, "accFromCombo", "Кошелек"); Pick(f, "accToCombo", "Карта"); Type(f, "textSum", ""); }, BadSum);
            // The refusals leave the two accounts, Зарплата and the balances 1000 and 0 as
            // Accounts set them.
            Assert.Equal("21100001000.0,0.0", Counts());
        }

        [Fact]
        public void Table_AsksForTheRightSelectionAndADeleteAnsweredNoKeepsTheRows()
        {
            Home home = Start();
            Operations();
            When<Table>(t =>
            {
                Said[] said = new Said[6];
                said[0] = Answer(DialogResult.OK);
                // Add, edit, delete and split are tapped in turn with no row selected, each giving
                // its own message. Split is then tried on the income row, and finally a delete is
                // answered No.
                Tap(Buttons(t)[0]);
                said[1] = Answer(DialogResult.OK);
                Tap(Buttons(t)[1]);
                said[2] = Answer(DialogResult.OK);
                Tap(Buttons(t)[2]);
                said[3] = Answer(DialogResult.OK);
                Tap(Buttons(t)[3]);
                Select(t, Row(t, "Д"));
                said[4] = Answer(DialogResult.OK);
                Tap(Buttons(t)[3]);
                said[5] = Answer(DialogResult.No);
                Tap(Buttons(t)[2]);
                Assert.Equal(new[] {
                    "Извините, но для данной таблицы режим добавления не предусмотрен. Используйте кнопки на главном экране.",
                    "Для редактирования записи нужно выделить одну строку",
                    "Для удаления записи нужно выделить хотя бы одну строку",
                    "Для разбиения записи нужно выделить одну строку",
                    "Разбивать на несколько частей можно только расходы",
                    "Вы уверены?" }, said.Select(s => s.Text));
                Assert.Equal(3, Rows(t).Rows.Count);
                Menu(t, "Отмена");
            });
            Click(home, "btnOperations");
            // After the No, balances are still 750 and 200.
            Assert.Equal("2110111750.0,200.0", Counts());
        }

        [Fact]
        public void Edits_OfIncomeAndTransferMoveTheBalancesByTheDifference()
        {
            Home home = Start();
            Operations();
            When<Table>(t =>
            {
                Select(t, Row(t, "Д"));
                // Raising the income from 50 to 80 adds 30: 750 + 30 = 780.
                When<AddProfit>(f => { Assert.Equal("Зарплата", Find<ComboBox>(f, "catCombo").Text); Type(f, "textSum", "80"); Menu(f, "OK"); });
                Tap(Buttons(t)[1]);
                Select(t, Row(t, "П"));
                // Raising the transfer from 200 to 250 moves 50 more. Кошелек: 780 - 50 = 730.
                // Карта: 250.
                When<AddTransfer>(f => { Assert.Equal("Карта", Find<ComboBox>(f, "accToCombo").Text); Type(f, "textSum", "250"); Menu(f, "OK"); });
                Tap(Buttons(t)[1]);
                Menu(t, "Отмена");
            });
            Click(home, "btnOperations");
            Assert.Equal("730", Balance("Кошелек"));
            Assert.Equal("250", Balance("Карта"));
        }

        [Fact]
        public void Split_AsksAgainForASumNotBelowTheExpenseAndCancelWritesNothing()
        {
            Home home = Start();
            Operations();
            When<Table>(t =>
            {
                Select(t, Row(t, "Р"));
                // Cancelling the sum entry ends the split with nothing written.
                When<EnterSum>(s => Menu(s, "Отмена"));
                Tap(Buttons(t)[3]);

                Said tooBig = null;
                When<EnterSum>(s =>
                {
                    // 100 equals the whole expense, so OK is refused and EnterSum opens again;
                    // that second entry's handler is nested here.
                    foreach (string key in new[] { "1", "0", "0" }) Tap(Find<ImageButtonPDA>(s, "n_" + key));
                    tooBig = Answer(DialogResult.OK);
                    When<EnterSum>(again =>
                    {
                        // Getting 1.5 means the second dot and the third decimal 5 are not taken,
                        // and back removes one 5: 1, 1., 1.5, 1.55, then 1.5.
                        foreach (string key in new[] { "1", "dot", "dot", "5", "5", "5", "back" }) Tap(Find<ImageButtonPDA>(again, "n_" + key));
                        Assert.Equal("1.5", Find<Label>(again, "Sum").Text);
                        Menu(again, "OK");
                    });
                    Menu(s, "OK");
                });
                When<Choose>(c =>
                {
                    // OK with no row chosen is refused. Отмена then leaves the split without
                    // writing.
                    Said none = Answer(DialogResult.OK);
                    Menu(c, "OK");
                    Assert.Equal("Выберите строку, пожалуйста.", none.Text);
                    Menu(c, "Отмена");
                });
                Tap(Buttons(t)[3]);
                // tooBig is filled during the tap, so it is read only afterwards.
                Assert.Equal("Сумма нового расхода должна быть меньше суммы разбиваемого расхода.", tooBig.Text);
                Menu(t, "Отмена");
            });
            Click(home, "btnOperations");
            // The expense keeps its 100.
            Assert.Equal("100.0", Scalar("SELECT group_concat(Sum) FROM Expense"));
        }

        [Fact]
        public void RatesUpdate_StoresRatesOnlyForCurrenciesOfAccountsOnceADateAndTellsAFailure()
        {
            Home home = Start();
            TcpListener feed = Feed();
            // The first update adds USD and EUR, and only then can an account in USD be created
            // for the later updates.
            Answer(DialogResult.OK);
            Menu(home, "Обновить курсы");
            Database.ExecuteNonQuery("INSERT INTO Account (Name, Currency) VALUES ('Доллары', (SELECT ID FROM Currency WHERE Code = 'USD'))");
            // Three more updates on the same feed day still store a single USD rate.
            for (int i = 0; i < 3; i++)
            {
                Answer(DialogResult.OK);
                Menu(home, "Обновить курсы");
            }
            feed.Stop();
            // Only USD has an account, so no rate is stored for EUR or the rouble. Nominal and
            // rate are stored as the feed gives them.
            Assert.Equal("USD 2026-12-01 1 78.9634", Scalar("SELECT group_concat(c.Code || ' ' || r.RateDate || ' ' || r.Nominal || ' ' || r.Rate) FROM Rate r JOIN Currency c ON c.ID = r.Currency"));
            // The repeated updates add no currency twice.
            Assert.Equal("3", Scalar("SELECT COUNT(*) FROM Currency"));

            // With the feed stopped, the update fails and the box reports the error.
            Said failed = Answer(DialogResult.OK);
            Menu(home, "Обновить курсы");
            Assert.StartsWith("Ошибка при обновлении курсов валют: ", failed.Text);
        }

        [Fact]
        public void CategoryTree_MarksUnsavedNodesRefusesNoNameOrNodeAndChooseShowsFullNames()
        {
            Home home = Start();
            Accounts();
            When<CategoryTree>(c =>
            {
                TreeView tree = Find<TreeView>(c, "CTree");
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().First(n => n.Text == "Еда");
                // Buttons[0] adds a child under Еда, which stays red until it is saved.
                Tap(Buttons(c)[0]);
                TreeNode fruit = tree.SelectedNode;
                Assert.Equal(System.Drawing.Color.Red, fruit.BackColor);
                // The first answer covers the empty-name refusal. The second slot is filled later
                // for the no-selection case.
                Said[] said = { Answer(DialogResult.OK), null };
                Type(c, "NodeName", "");
                Click(c, "button1");
                Type(c, "NodeName", "Фрукты");
                Click(c, "button1");
                // Saving the node as Фрукты clears the red mark.
                Assert.Equal(System.Drawing.Color.Empty, fruit.BackColor);
                tree.SelectedNode = null;
                said[1] = Answer(DialogResult.OK);
                Click(c, "button1");
                Assert.Equal(new[] { "Название категории не может быть пустым.", "Нет выделенного узла в дереве." }, said.Select(s => s.Text));
                Menu(c, "Отмена");
            });
            Click(home, "btnCategory");
            // Choose with Class set to Category lists each expense category by its full name, so
            // the child shows as Еда > Фрукты.
            using (Choose choose = new Choose())
            {
                choose.Class = "Category";
                When<Choose>(c =>
                {
                    Assert.Equal(new[] { "Еда", "Кафе", "Еда > Фрукты" }, Find<ListBox>(c, "List").Items.Cast<object>().Select(i => i.ToString()));
                    Menu(c, "Отмена");
                });
                choose.ShowDialog();
                // Отмена gives a Return of CANCEL.
                Assert.Equal("CANCEL", choose.Return);
            }
        }

        [Fact]
        public void Start_KeepsAnEarlierDatabaseAndGivesItTheMissingTriggers()
        {
            // The first start creates the database, and its Home form is disposed at once.
            Start().Dispose();
            Accounts();
            // Dropping one trigger and renaming the rouble gives an earlier database to start on.
            Database.ExecuteNonQuery("DROP TRIGGER ON_TBL_EXPENSE_INSERT; UPDATE Currency SET Code='RUB', Main=1 WHERE ID=1");
            Start();
            // Start brings the triggers back to six, keeps both accounts and leaves the currency
            // as RUB with Main 1.
            Assert.Equal("6", Scalar("SELECT COUNT(*) FROM sqlite_master WHERE type='trigger'"));
            Assert.Equal("2", Scalar("SELECT COUNT(*) FROM Account"));
            Assert.Equal("RUB 1", Scalar("SELECT Code || ' ' || Main FROM Currency"));
        }
    }
}
