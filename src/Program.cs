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
            Application.Run(new ElleNia.Home());
        }
    }
}
