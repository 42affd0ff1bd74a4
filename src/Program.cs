/*
 * Starts the application: sets the path-handling switches, allows only one running process through
 * a named mutex, reads a minimized-start flag from the command line and runs the main window with
 * that flag.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace FenmeZa
{
    internal static class Program
    {
        private static Mutex _mutex;

        [STAThread]
        private static void Main(string[] args)
        {
            // Opt-in to long path support
            AppContext.SetSwitch("Switch.System.IO.UseLegacyPathHandling", false);
            AppContext.SetSwitch("Switch.System.IO.BlockLongPaths", false);

            bool createdNew;
            // Requests initial ownership. createdNew is false when a mutex of this name already
            // exists, which means another instance is running, so this one shows a notice and
            // exits before any window is created.
            _mutex = new Mutex(true, "FenmeZa_SingleInstance_Mutex", out createdNew);

            if (!createdNew)
            {
                MessageBox.Show(
                    "FenmeZa est déjà en cours d'exécution (vérifiez l'icône dans la barre des tâches près de l'horloge).", 
                    "FenmeZa", 
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Information);
                return;
            }

            bool startMinimized = false;
            // Either "--minimized" or "/minimized", in any letter case, sets the flag; the loop
            // stops at the first match and ignores all other arguments.
            if (args != null)
            {
                foreach (string arg in args)
                {
                    if (string.Equals(arg, "--minimized", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(arg, "/minimized", StringComparison.OrdinalIgnoreCase))
                    {
                        startMinimized = true;
                        break;
                    }
                }
            }

            // Both calls must come before the first window is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Run blocks until the main window closes, so the mutex stays held for the whole
            // session.
            Application.Run(new Form1(startMinimized));
            
            // Prevent GC or compiler warnings from permitting mutex destruction
            GC.KeepAlive(_mutex);
        }
    }
}
