/*
 * Downloads today's exchange-rate XML feed and stores rates for the currencies that accounts use.
 * UpdateData makes sure each listed currency has a row in Currency, looks up its ID, and adds one
 * Rate row per feed date, but only for currencies referenced by some Account. The static helpers
 * make feed values fit the SQL text: they quote strings, reorder dates and normalise numbers. Any
 * failure stops the loop and is shown in a message box.
 */
using System;
using System.Text;
using Microsoft.WindowsCE.Forms;
using System.Globalization;
using System.Xml;
using System.Windows.Forms;

namespace ElleNia
{
    class Currency
    {
        /// <summary>
        /// Holds the last loaded feed; each LoadXml call replaces its contents, so other code
        /// reading it sees the most recent update.
        /// </summary>
        public XmlDocument oXML = new XmlDocument();
        public void UpdateData()
        {
            try
            {
                System.Net.WebRequest request = System.Net.WebRequest.Create(
                    String.Format("http://www.cbr.ru/scripts/XML_daily.asp?date_req={0}", DateTime.Now.ToString("dd/MM/yyyy")));

                System.Net.WebResponse resp = request.GetResponse();

                // The rates feed is decoded with Windows-1251, so Cyrillic currency names are read
                // correctly. The reader closes the response's stream even when the XML is bad.
                using (System.IO.StreamReader reader = new System.IO.StreamReader(resp.GetResponseStream(), Encoding.GetEncoding(1251)))
                    oXML.LoadXml(reader.ReadToEnd());
                // An unclosed response keeps its connection, and after two of them the next
                // update waits for one forever.
                resp.Close();

                if (oXML == null)
                    return;

                

                string CurrencyID;
                foreach (XmlNode node in oXML.SelectNodes("//ValCurs/Valute"))
                {
                    // Codes are compared after Escape, so a code containing a quote still matches
                    // its stored row.
                    if ("0" == Database.ExecuteScalar(
                        String.Format("SELECT COUNT(*) FROM Currency WHERE Code = '{0}'", Escape(node.SelectSingleNode("CharCode").InnerText))).ToString())
                    {
                        Database.ExecuteScalar(
                            String.Format("INSERT INTO Currency (Code,Name) VALUES ('{0}','{1}')",
                            Escape(node.SelectSingleNode("CharCode").InnerText), Escape(node.SelectSingleNode("Name").InnerText)));
                    }

                    // The ID is read back after a possible insert, so it is found for both new and
                    // existing currencies.
                    CurrencyID =
                        Database.ExecuteScalar(
                        String.Format("SELECT ID FROM Currency WHERE Code = '{0}'", Escape(node.SelectSingleNode("CharCode").InnerText))).ToString();

                    if ("0" != Database.ExecuteScalar(
                        String.Format("SELECT COUNT(*) FROM Account WHERE Currency = '{0}'", Escape(CurrencyID))).ToString())
                    {
                        // The date comes from the feed's root Date attribute, not from the request
                        // date, so reruns on the same feed date insert nothing twice.
                        if ("0" == Database.ExecuteScalar(
                        String.Format("SELECT COUNT(*) FROM Rate WHERE RateDate = '{0}' AND Currency = {1} ", ConvertToDB(oXML.DocumentElement.GetAttribute("Date")), CurrencyID)).ToString())
                        {
                            Database.ExecuteScalar(
                            String.Format("INSERT INTO Rate (Currency,RateDate,Nominal,Rate) VALUES ({0},'{1}',{2},{3})"
                            , CurrencyID, ConvertToDB(oXML.DocumentElement.GetAttribute("Date")), ToNumber(node.SelectSingleNode("Nominal").InnerText),
                            ToNumber(node.SelectSingleNode("Value").InnerText.Replace(",", "."))));
                        }
                    }
                }

                MessageBox.Show("Обновление успешно завершено");
            }
            catch (Exception ex)
            {
                // An exception in one currency skips all the currencies after it.
                MessageBox.Show("Ошибка при обновлении курсов валют: " + ex.Message);
            }              

        }
        /// <summary>
        /// Turns the feed's day.month.year text into year-month-day for the database; any other
        /// format throws, and UpdateData's catch reports it.
        /// </summary>
        public string ConvertToDB(string sDate)
        {
            return DateTime.ParseExact(sDate, "dd.MM.yyyy", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
        }

        private static string Escape(string value)
        {
            // Doubles single quotes, so "it's" becomes "it''s"; null is returned unchanged.
            return value == null ? value : value.Replace("'", "''");
        }

        private static string ToNumber(string value)
        {
            return decimal.Parse(value, NumberStyles.Number, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

    }
}
