// Stand-in for the central bank's daily rates feed (XML_daily.asp), which can't be reached here.
// A small HTTP server on 127.0.0.1 that answers a proxy-form request for a day with each
// currency's newest rate on or before that day, read from a data file at every request.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;

namespace RatesFeed
{
    public static class Program
    {
        // Usage: RatesFeed.exe [port] [data file]; 8080 and rates.txt beside the program by default.
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rates.txt");
            Start(port, data);
            Console.WriteLine("Rates feed on 127.0.0.1:" + port + ", data " + data);
            Thread.Sleep(Timeout.Infinite);
        }

        public static TcpListener Start(int port, string data)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Thread thread = new Thread(delegate ()
            {
                try
                {
                    while (true)
                        using (TcpClient client = listener.AcceptTcpClient())
                            Answer(client.GetStream(), data);
                }
                catch (SocketException) { } // the listener was stopped
                catch (ObjectDisposedException) { }
            });
            thread.IsBackground = true;
            thread.Start();
            return listener;
        }

        private static void Answer(Stream stream, string data)
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string request = reader.ReadLine() ?? "";
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            // "GET http://host/scripts/XML_daily.asp?date_req=dd/MM/yyyy HTTP/1.1"
            int at = request.IndexOf("date_req=");
            DateTime day;
            byte[] body;
            string status = "200 OK";
            // A request without date_req gets 400 here, unlike the bank's feed, which then serves
            // the current day's rates.
            if (at < 0 || !DateTime.TryParseExact(request.Substring(at + 9).Split(' ', '&')[0], "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out day))
            {
                status = "400 Bad Request";
                body = Encoding.ASCII.GetBytes("date_req=dd/MM/yyyy is needed");
            }
            else
                body = Encoding.GetEncoding(1251).GetBytes(Build(day, File.ReadAllLines(data, Encoding.UTF8)));
            string head = "HTTP/1.1 " + status + "\r\nContent-Type: text/xml; charset=windows-1251\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(body, 0, body.Length);
        }

        // Each line: yyyy-MM-dd;code;name;nominal;value. Lines starting with # are comments.
        private static string Build(DateTime day, string[] lines)
        {
            Dictionary<string, string[]> newest = new Dictionary<string, string[]>();
            List<string> order = new List<string>();
            DateTime served = DateTime.MinValue;
            foreach (string line in lines)
            {
                if (line.Trim() == "" || line.StartsWith("#")) continue;
                string[] f = line.Split(';');
                DateTime date = DateTime.ParseExact(f[0], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                if (date > day) continue;
                if (!newest.ContainsKey(f[1])) order.Add(f[1]);
                else if (string.CompareOrdinal(newest[f[1]][0], f[0]) > 0) continue;
                newest[f[1]] = f;
                if (date > served) served = date;
            }
            if (served == DateTime.MinValue) served = day;
            StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"windows-1251\"?>");
            xml.Append("<ValCurs Date=\"" + served.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture) + "\" name=\"Foreign Currency Market\">");
            foreach (string code in order)
            {
                string[] f = newest[code];
                // Each Valute carries only CharCode, Nominal, Name and Value, while the bank's
                // feed also gives an ID attribute and a NumCode element.
                xml.Append("<Valute><CharCode>" + SecurityElement.Escape(f[1]) + "</CharCode><Nominal>" + f[3] + "</Nominal><Name>" + SecurityElement.Escape(f[2]) + "</Name><Value>" + f[4] + "</Value></Valute>");
            }
            return xml.Append("</ValCurs>").ToString();
        }
    }
}
