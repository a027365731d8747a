/*
 * Creates the library debug handle in Module1.dbg, then runs the main form until it closes.
 */
using System;
using System.Windows.Forms;

namespace hdhomerun
{
    static class Program
    {
        [STAThread]
        static unsafe void Main()
        {
            Module1.dbg = Module1.hdhomerun_debug_create();
            Application.Run(new MainForm());
        }
    }
}
