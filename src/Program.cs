using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ElleNia
{
    static class Program
    {
        [MTAThread]
        static void Main()
        {
            // Prelinks every Database method before the home form starts.
            System.Runtime.InteropServices.Marshal.PrelinkAll(typeof(ElleNia.Database));
            // A statement that fails (a name already taken, a locked file) is told in a message,
            // and the form that ran it stays open.
            Application.ThreadException += delegate(object sender, System.Threading.ThreadExceptionEventArgs e) { MessageBox.Show(e.Exception.Message, "Ошибка"); };
            Application.Run(new ElleNia.Home());
        }
    }
}
