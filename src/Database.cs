/*
 * Opens a new SQLite connection to a database file, whose folder is read from the registry, for
 * every query, and runs parameterized statements on it. Result tables get their column names
 * swapped for the display headings in oNames. The static constructor fills those headings before
 * it builds the category lookup, which is itself loaded with a query.
 */
using System;
using System.Collections;
using System.Data;
using Microsoft.Win32;
using System.IO;

namespace ElleNia
{
    public static class Database
    {
        /// <summary>
        /// Maps a column code to its display heading; ResolveName falls back to the code itself
        /// when no entry exists.
        /// </summary>
        public static Hashtable oNames = new Hashtable();
        /// <summary>
        /// Category id as a string, mapped to its full path, such as "Home &gt; Food".
        /// </summary>
        public static Hashtable ExpenseCategory = new Hashtable();
        /// <summary>
        /// Category ids in query order, most used first; the same ids are the keys of
        /// ExpenseCategory.
        /// </summary>
        public static string[] ExpenseCategoryOrder;
        static Database()
        {
            oNames.Add("Code", "Код");
            oNames.Add("Name", "Название");
            oNames.Add("Currency", "Валюта");
            oNames.Add("Sum", "Сумма");
            
            
            oNames.Add("ExDate", "Дата");
            oNames.Add("ShortDate", "Дата");
            oNames.Add("RateDate", "Дата");
            oNames.Add("Nominal", "За");
            oNames.Add("Rate", "Курс");
            oNames.Add("Category", "Статья");
            oNames.Add("Account", "Счет");
            oNames.Add("MType", "*");
            RebuildExpenseCategory();
        }
        public static void RebuildExpenseCategory()
        {
            try
            {
                ExpenseCategory.Clear();
                Hashtable hash = new Hashtable();
                // The rows are read by index below, so renaming "Name" to its heading in
                // ExecuteDataTable does not affect this method.
                DataTable dt = ExecuteDataTable("SELECT * FROM Category ORDER BY Used DESC,Parent,Name");
                ExpenseCategoryOrder = new string[dt.Rows.Count];
                // The first pass indexes every row by id so that the walk can find a parent
                // wherever it sits in the result.
                foreach (DataRow dr in dt.Rows) hash.Add(dr[0], dr);
                int i = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    string name = "";
                    DataRow cur = dr;
                    // Walks up through the parents, adding each name in front. For "Food" under
                    // "Home" this gives "Home > Food > ". The walk stops when a parent id is not a
                    // key of hash.
                    do
                    {
                        name = cur[1] + " > " + name;
                        cur = (DataRow)hash[cur[2]];
                    } while (cur != null);
                    // Removes the trailing three-character " > ".
                    ExpenseCategory.Add(dr[0].ToString(), name.Substring(0, name.Length - 3));
                    ExpenseCategoryOrder[i] = dr[0].ToString();
                    i++;
                }
            }
            catch { }
        }
        /// <summary>
        /// Each call returns a newly opened connection that the caller must dispose. With no
        /// registry key the path is empty, so the file name is resolved from the root of the
        /// current drive. New=True is used only when the file does not exist yet.
        /// </summary>
        public static System.Data.SQLite.SQLiteConnection GetConnection()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey("KPKMoney");
            string sPath = key == null ? "" : key.GetValue("InstallDir").ToString();
            if (key != null) key.Close();
            System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection();
            conn.ConnectionString = "Data Source=" + sPath + "\\dwmoneybase.db;New=" + (File.Exists(sPath + "\\dwmoneybase.db") ? "False" : "True") + ";Compress=True;Synchronous=Off";
            conn.Open();
            return conn;
        }
        public static void ExecuteNonQuery(string sQuery, params object[] oValues)
        {
            using (System.Data.SQLite.SQLiteConnection conn = GetConnection())
            {
                using (System.Data.SQLite.SQLiteCommand cmd = conn.CreateCommand())
                {
                    // A failure reaches the caller, and closing the connection rolls back the
                    // open transaction, so nothing of the statements is kept.
                    cmd.CommandText = "BEGIN TRANSACTION;\n" + sQuery + ";\nCOMMIT;";
                    AddValues(cmd, oValues);
                    cmd.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Returns the first column of the first row, or null when the query yields no rows.
        /// </summary>
        public static object ExecuteScalar(string sQuery, params object[] oValues)
        {
            using (System.Data.SQLite.SQLiteConnection conn = GetConnection())
            {
                using(System.Data.SQLite.SQLiteCommand cmd=conn.CreateCommand())
                {
                    cmd.CommandText = sQuery;
                    AddValues(cmd, oValues);
                    return cmd.ExecuteScalar();
                }
            }
        }
        public static DataTable ExecuteDataTable(string sQuery, params object[] oValues)
        {
            using (System.Data.SQLite.SQLiteConnection conn = GetConnection())
            {
                using (System.Data.SQLite.SQLiteCommand cmd = conn.CreateCommand())
                {
                    DataTable gDataTable = new DataTable();
                    cmd.CommandText = sQuery;
                    AddValues(cmd, oValues);
                    System.Data.SQLite.SQLiteDataAdapter aDA = new System.Data.SQLite.SQLiteDataAdapter(cmd);
                    aDA.Fill(gDataTable);
                    // Unknown names stay as they are, while "Sum", for example, becomes "Сумма".
                    foreach (DataColumn dc in gDataTable.Columns) dc.ColumnName = ResolveName(dc.ColumnName);
                    return gDataTable;
                }
            }
        }
        /// <summary>
        /// Binds the values in order, one to each "?" of the query.
        /// </summary>
        private static void AddValues(System.Data.SQLite.SQLiteCommand cmd, object[] oValues)
        {
            foreach (object oValue in oValues) cmd.Parameters.AddWithValue(null, oValue);
        }
        public static string ResolveName(string sCode)
        {
            if (oNames[sCode] == null) return sCode;
            return oNames[sCode].ToString();
        }
    }
}
