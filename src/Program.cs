using System;
using System.Windows.Forms;

namespace Lorrevio
{
    static class Program
    {
        /// <summary>
        /// The Debug window is handed to SetInstance before anything else, since every class logs
        /// through it; it is shown only with the argument -debug.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Debug debug = new Debug();
            Debug.SetInstance(debug);

            if (Array.IndexOf(args, "-debug") >= 0)
                debug.Show();
            else
                debug.DisableDebug();

            Application.Run(new FormMain());
        }
    }
}
