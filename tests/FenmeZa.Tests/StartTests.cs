/*
 * Jobs that start in Program.Main: a minimised start and the single-instance guard. Main runs its
 * own message loop; a timer started before it checks the window from inside that loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace FenmeZa.Tests
{
    public class StartTests : TestBase
    {
        private static readonly Type Program = typeof(Form1).Assembly.GetType("FenmeZa.Program");

        private static Mutex Mutex() =>
            (Mutex)Program.GetField("_mutex", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);

        /// <summary>Runs Program.Main with args, calling inside once its window exists.</summary>
        private static List<string> RunMain(string[] args, Action<Form1> inside)
        {
            Mutex first = null;
            return Ui.InLoop(() =>
            {
                R.Call(Program, "Main", new object[] { args });
                // Frees the single-instance name for the next start in this process: the first
                // start's handle is released on its own thread, a second start's owns nothing.
                if (Mutex() != first) Mutex().Dispose();
                first.ReleaseMutex();
                first.Dispose();
            }, form =>
            {
                first = Mutex();
                inside(form);
            });
        }

        /// <summary>Main windows the X server shows on screen, stale frames Mono left behind included.</summary>
        private static int MappedWindows()
        {
            var p = Process.Start(new ProcessStartInfo("xdotool", "search --onlyvisible --name \"FenmeZa .* Sauvegarde\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
            string ids = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return ids.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length;
        }

        [Fact]
        public void Job02_minimised_start_hides_the_window_and_shows_the_tray_icon()
        {
            bool ticked = false;
            RunMain(new[] { "--verbose", "/MINIMIZED" }, form =>
            {
                Assert.False(form.Visible);
                Assert.True(R.Get<NotifyIcon>(form, "notifyIcon").Visible);
                // The message loop still serves timers (the schedule) while the window is hidden.
                var t = new System.Windows.Forms.Timer { Interval = 100 };
                t.Tick += (s, e) => ticked = true;
                t.Start();
                Ui.Pump(() => ticked);
                t.Dispose();
                Ui.Settle(500);
                Assert.Equal(0, MappedWindows());
            });
            Assert.True(ticked);
        }

        [Fact]
        public void Job03_second_start_shows_the_notice_and_exits()
        {
            bool secondReturned = false;
            var seen = RunMain(new string[0], form =>
            {
                Assert.True(form.Visible);
                int windows = Application.OpenForms.OfType<Form1>().Count();
                R.Call(Program, "Main", new object[] { new[] { "--minimized" } });
                secondReturned = true;
                Assert.Equal(windows, Application.OpenForms.OfType<Form1>().Count());
            });
            Assert.True(secondReturned);
            Assert.Single(seen);
            Assert.StartsWith("FenmeZa | FenmeZa est déjà en cours d'exécution", seen[0]);
        }
    }
}
