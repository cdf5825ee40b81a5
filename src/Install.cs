/*
 * Creates and updates a SQLite-style schema for a money ledger: accounts, expense and income
 * categories, expenses, incomes (Profit), transfers, currencies and rates, plus a key/value
 * Configuration table. Triggers keep each Account.Sum in step with the operation rows, so balances
 * are never written by hand here. CheckDB can run on every start because each statement either
 * uses IF NOT EXISTS or has its errors swallowed. Reinstall drops most tables and then rebuilds
 * them through CheckDB.
 */
using System;

namespace ElleNia
{
    class Install
    {
        /// <summary>
        /// Tables are created before triggers because each CREATE TRIGGER names its table in ON,
        /// and that table must already exist.
        /// </summary>
        public static void CheckDB()
        {
            // The UNIQUE Code is what lets the INSERT OR REPLACE below overwrite the Version row
            // instead of adding a second one.
            Database.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS Configuration(Code VARCHAR(64) NOT NULL UNIQUE, Value VARCHAR(255) NOT NULL)");
            // Sum is the running balance that the triggers change. The Currency default of 1
            // points at the currency row inserted further down.
            Database.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS [Account] (
                        [ID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,
                        [Name] VARCHAR(255)  UNIQUE NOT NULL,
                        [Currency] INTEGER DEFAULT '1' NULL,
                        [Sum] FLOAT DEFAULT '0.00' NULL,
                        [Used] INTEGER DEFAULT '0' NULL
                        )");

            // Parent is a plain nullable integer with no foreign key, so nothing here checks that
            // it names an existing category.
            Database.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS [Category] (
                        [ID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,
                        [Name] VARCHAR(255)  NOT NULL,
                        [Parent] INTEGER  NULL,
                        [Used] INTEGER DEFAULT '0' NULL 
                        )");

            Database.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS [ProfitCategory] (
                        [ID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,
                        [Name] VARCHAR(255)  NOT NULL,
                        [Used] INTEGER DEFAULT '0' NULL 
                        )");

            // Account may be NULL. The expense triggers then run WHERE [ID]=NULL, which matches no
            // row, so no balance changes.
            Database.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS [Expense] (
                        [ID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,
                        [Category] INTEGER  NULL,
                        [Account] INTEGER  NULL,
                        [Sum] FLOAT DEFAULT '0' NULL,
                        [ExDate] DATE DEFAULT CURRENT_DATE NULL
                        )");

            // Both account columns are NOT NULL, so a transfer always has an account on each side
            // for its triggers to update.
            Database.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS [Transfer] (
                        [ID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,
                        [AccountFrom] INTEGER  NOT NULL,
                        [AccountTo] INTEGER  NOT NULL,
                        [Sum] FLOAT DEFAULT '0.00' NULL,
                        [ExDate] DATE DEFAULT CURRENT_DATE NULL
                        )");

            Database.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS [Profit] (
                        [ID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,
                        [ProfitCategory] INTEGER  NULL,
                        [Account] INTEGER  NULL,
                        [Sum] FLOAT DEFAULT '0' NULL,
                        [ExDate] DATE DEFAULT CURRENT_DATE NULL
                        )");

            Database.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS [Currency] (
                        [ID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,
                        [Code] VARCHAR(10)  NOT NULL,
                        [Name] VARCHAR(255)  NOT NULL,
                        [Main] BOOLEAN DEFAULT '0' NULL
                        )");

            // No uniqueness is declared, so several rates for one currency and date can be stored
            // side by side.
            Database.ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS [Rate] (
                        [ID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,
                        [Currency] INTEGER  NOT NULL,
                        [Nominal] INTEGER DEFAULT '1' NOT NULL,
                        [Rate] FLOAT DEFAULT '1' NULL,
                        [RateDate] DATE DEFAULT CURRENT_DATE NULL
                        )");

            // Fires on updates of Sum; inserts have their own triggers below, and a delete gives
            // the sum back in Table. The account loses the difference: an expense changed from
            // 100 to 150 takes 50 more from NEW.[Account].
            Database.ExecuteNonQuery(@"CREATE TRIGGER IF NOT EXISTS [ON_TBL_EXPENSE_UPDATE]
                        BEFORE UPDATE OF [SUM]  
                        ON [Expense] 
                        FOR EACH ROW 
                        BEGIN 
                        UPDATE Account SET [Sum]=[Sum]-(NEW.[Sum]-OLD.[Sum]) WHERE [ID]=NEW.[Account];
                        END");

            // This is the mirror of the expense trigger. An income changed from 100 to 150 adds 50
            // to NEW.[Account].
            Database.ExecuteNonQuery(@"CREATE TRIGGER IF NOT EXISTS [ON_TBL_PROFIT_UPDATE] 
                        BEFORE UPDATE OF [Sum]  
                        ON [Profit] 
                        FOR EACH ROW 
                        BEGIN 
                          UPDATE Account SET [Sum]=[Sum]+(NEW.[Sum]-OLD.[Sum]) WHERE [ID]=NEW.[Account];
                        END");

            // If a transfer drops from 200 to 150, AccountFrom gets 50 back and AccountTo loses
            // 50. Changing only the account columns does not fire any of these update triggers.
            Database.ExecuteNonQuery(@"CREATE TRIGGER IF NOT EXISTS [ON_TBL_TRANSFER_UPDATE] 
                        BEFORE UPDATE OF [Sum]  
                        ON [Transfer] 
                        FOR EACH ROW 
                        BEGIN 
                            UPDATE Account SET [Sum]=[Sum]-(NEW.[Sum]-OLD.[Sum]) WHERE [ID]=NEW.[AccountFrom];
                            UPDATE Account SET [Sum]=[Sum]+(NEW.[Sum]-OLD.[Sum]) WHERE [ID]=NEW.[AccountTo];
                        END");

            // A new operation moves its whole sum: an expense leaves its account, an income
            // reaches it, and a transfer goes from AccountFrom to AccountTo.
            Database.ExecuteNonQuery(@"CREATE TRIGGER IF NOT EXISTS [ON_TBL_EXPENSE_INSERT]
                        AFTER INSERT
                        ON [Expense]
                        FOR EACH ROW
                        BEGIN
                        UPDATE Account SET [Sum]=[Sum]-NEW.[Sum] WHERE [ID]=NEW.[Account];
                        END");

            Database.ExecuteNonQuery(@"CREATE TRIGGER IF NOT EXISTS [ON_TBL_PROFIT_INSERT]
                        AFTER INSERT
                        ON [Profit]
                        FOR EACH ROW
                        BEGIN
                          UPDATE Account SET [Sum]=[Sum]+NEW.[Sum] WHERE [ID]=NEW.[Account];
                        END");

            // When AccountFrom equals AccountTo, the same row is reduced and then increased by the
            // same sum, so the balance ends unchanged.
            Database.ExecuteNonQuery(@"CREATE TRIGGER IF NOT EXISTS [ON_TBL_TRANSFER_INSERT]
                        AFTER INSERT
                        ON [Transfer]
                        FOR EACH ROW
                        BEGIN
                            UPDATE Account SET [Sum]=[Sum]-NEW.[Sum] WHERE [ID]=NEW.[AccountFrom];
                            UPDATE Account SET [Sum]=[Sum]+NEW.[Sum] WHERE [ID]=NEW.[AccountTo];
                        END");

            try
            {
                // The fixed ID 1 matches the default of Account.Currency. IGNORE keeps a stored
                // row as the user left it, Main included; only a missing row is added again.
                Database.ExecuteNonQuery("INSERT OR IGNORE INTO Currency(ID,Code,Name) VALUES (1,'RUR', 'Российский рубль')");
            }
            catch { }
            // This runs on every call, so the stored Version always ends as 1.1.
            try
            {
                Database.ExecuteNonQuery("INSERT OR REPLACE INTO Configuration(Code,Value) VALUES ('Version','1.1')");
            }
            catch { }
            
            try
            {
                // This adds Used to a stored Account table that lacks it. Where the column already
                // exists, including a table just created above, ALTER fails and the empty catch
                // ignores the error.
                Database.ExecuteNonQuery("ALTER TABLE Account ADD COLUMN  [Used] INTEGER DEFAULT '0' NULL ");
            }
            catch { }


        }

        /// <summary>
        /// Currency and Rate are not dropped, so their rows survive, and CheckDB's INSERT OR IGNORE
        /// leaves currency 1 as it was. Dropping a table also drops its triggers, and CheckDB then
        /// recreates them. New accounts start with a Sum of 0.
        /// </summary>
        public static void Reinstall()
        {
            Database.ExecuteNonQuery("DROP TABLE Configuration");
            Database.ExecuteNonQuery("DROP TABLE Account");
            Database.ExecuteNonQuery("DROP TABLE Category");
            Database.ExecuteNonQuery("DROP TABLE Expense");
            Database.ExecuteNonQuery("DROP TABLE ProfitCategory");
            Database.ExecuteNonQuery("DROP TABLE Profit");
            Database.ExecuteNonQuery("DROP TABLE Transfer");
            CheckDB();
        }
    }
}
