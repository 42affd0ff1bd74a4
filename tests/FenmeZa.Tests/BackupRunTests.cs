/*
 * Backups started from the main window: manual, stopped, and scheduled runs through RunBackup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FenmeZa.Tests
{
    public class BackupRunTests : TestBase
    {
        /// <summary>
        /// A run counts as finished once the form's _isBackupRunning flag is back to false, and the
        /// tests below wait on that flag before checking results.
        /// </summary>
        private static bool Running(Form1 form) => R.Get<bool>(form, "_isBackupRunning");

        [Fact]
        public void Job07_manual_backup_copies_reports_and_records_the_run()
        {
            // Two files, one in a subfolder, so the copy of sub/b.txt and the final count of 2
            // show the run walks into subfolders.
            string src = Dir("src"), dst = Dir("dst");
            Write(Path.Combine(src, "a.txt"), "a");
            Write(Path.Combine(src, "sub", "b.txt"), "b");
            // Saved before Form1 is built, so the form created below finds both folders set; the
            // next test shows that a form without a destination refuses to start.
            new AppConfig { SourcePath = src, DestPath = dst }.Save();
            Ui.Run(() =>
            {
                using (var form = new Form1())
                {
                    form.Show();
                    var seen = Ui.Answer(() =>
                    {
                        R.Get<Button>(form, "btnManualBackup").PerformClick();
                        // The click only starts the run, so pumping until the flag clears keeps
                        // the success message inside the captured list.
                        Ui.Pump(() => !Running(form));
                    });
                    // Exactly one message is expected, with its title and its text joined by " |
                    // ".
                    Assert.Equal(new[] { "FenmeZa — Succès | Sauvegarde terminée avec succès !" }, seen);
                    Assert.Equal(100, R.Get<ProgressBar>(form, "progressBarBackup").Value);
                    Assert.Equal("Sauvegarde terminée avec succès.", R.Get<Label>(form, "lblProgressStatus").Text);
                    Assert.EndsWith("— Succès", R.Get<Label>(form, "lblLastBackup").Text);
                }
            });
            // The file checks come after the form is disposed, when the run has fully ended.
            Assert.Equal("b", File.ReadAllText(Path.Combine(dst, "sub", "b.txt")));
            AppConfig saved = AppConfig.Load();
            Assert.EndsWith("— Succès", saved.LastBackupStatus);
            Assert.NotEqual(DateTime.MinValue, saved.LastBackupUtc);
            // A manual run sets LastBackupUtc but leaves LastScheduledBackupUtc at its default, so
            // it does not take the place of the day's scheduled run.
            Assert.Equal(DateTime.MinValue, saved.LastScheduledBackupUtc);
            // Single() also proves that the run wrote exactly one BackupLog_ file.
            string log = File.ReadAllText(Directory.GetFiles(AppConfig.GetLogsFolder(), "BackupLog_*.txt").Single());
            Assert.Contains("COPIE (Nouveau) : a.txt", log);
            Assert.Contains("Fichiers copiés / archivés : 2", log);
        }

        [Fact]
        public void Job07_missing_destination_gives_the_warning_and_runs_nothing()
        {
            // No DestPath is set, so the click must stop at the configuration check.
            new AppConfig { SourcePath = Dir("src") }.Save();
            Ui.Run(() =>
            {
                using (var form = new Form1())
                {
                    form.Show();
                    // No pumping is needed because the warning comes before any run could start.
                    var seen = Ui.Answer(() => R.Get<Button>(form, "btnManualBackup").PerformClick());
                    Assert.Equal(new[] { "FenmeZa — Configuration incomplète | Veuillez configurer le dossier source et le dossier de destination." }, seen);
                    Assert.False(Running(form));
                }
            });
            // No log file proves that the engine never started.
            Assert.Empty(Directory.GetFiles(AppConfig.GetLogsFolder(), "BackupLog_*.txt"));
        }

        [Fact]
        public void Job08_stop_or_tray_exit_during_a_run_cancels_it()
        {
            // Each run waits on a named pipe in the source until the test writes to it.
            string src = Dir("src"), dst = Dir("dst"), pipe = Path.Combine(src, "pipe");
            // A FIFO blocks its reader until a writer opens it, which holds the run mid-copy long
            // enough to press Stop; the test needs mkfifo and sh on the machine.
            System.Diagnostics.Process.Start("mkfifo", pipe).WaitForExit();
            System.Diagnostics.Process writer = null;
            // Each call starts a shell that writes one line, so a blocked read returns; the
            // process is kept in writer for the wait below.
            Action unblock = () => writer = System.Diagnostics.Process.Start("sh", "-c 'echo x > " + pipe + "'");
            new AppConfig { SourcePath = src, DestPath = dst }.Save();
            List<string> seen = null;
            Ui.Run(() => seen = Ui.Answer(() =>
            {
                var form = new Form1();
                form.Show();
                R.Get<Button>(form, "btnManualBackup").PerformClick();
                // The finally block releases the pipe even when an assertion fails, so the run can
                // end and the test cannot hang.
                try
                {
                    // Stop is visible only while a run is in progress, which shows the run is
                    // still held on the pipe.
                    Assert.True(R.Get<Button>(form, "btnStopBackup").Visible);
                    R.Get<Button>(form, "btnStopBackup").PerformClick();
                }
                finally { unblock(); }
                Ui.Pump(() => !Running(form));
                // A stopped run is marked "— Interrompue", hides Stop again and leaves
                // LastBackupUtc unset.
                Assert.EndsWith("— Interrompue", R.Get<Label>(form, "lblLastBackup").Text);
                Assert.False(R.Get<Button>(form, "btnStopBackup").Visible);
                Assert.Equal(DateTime.MinValue, AppConfig.Load().LastBackupUtc);
                // A run stopped before it opened the pipe leaves the writer waiting for a reader.
                if (!writer.WaitForExit(500)) File.ReadAllText(pipe);
                // The entry the first run left for the pipe in the destination is removed, so the
                // second run starts from the same state.
                File.Delete(Path.Combine(dst, "pipe"));

                // "Quitter" from the tray during a run asks, cancels, and leaves once the run ends.
                R.Get<Button>(form, "btnManualBackup").PerformClick();
                try
                {
                    // Exit during a run asks first, which is the one message checked at the end,
                    // and only sets _exitRequestedAfterCancel; the form stays open while the run
                    // is still going.
                    R.Get<ToolStripMenuItem>(form, "menuItemExit").PerformClick();
                    Assert.True(R.Get<bool>(form, "_exitRequestedAfterCancel"));
                    Assert.False(form.IsDisposed);
                }
                finally { unblock(); }
                // The form is expected to dispose itself once the cancelled run ends, which is why
                // no using block wraps it.
                Ui.Pump(() => form.IsDisposed);
            }));
            // Only the exit confirmation appeared, so pressing Stop raised no message.
            Assert.Single(seen);
            Assert.StartsWith("FenmeZa — Sauvegarde en cours | ", seen[0]);
            // The second run was cancelled as well, and its status was saved.
            Assert.EndsWith("— Interrompue", AppConfig.Load().LastBackupStatus);
        }

        [Fact]
        public void Job09_scheduled_run_starts_in_its_window_once_a_day()
        {
            string src = Dir("src"), dst = Dir("dst");
            Write(Path.Combine(src, "a.txt"), "a");
            // BackupTime is ten minutes ahead, so the first tick falls before the window: at 14:00
            // the saved time is 14:10.
            new AppConfig { SourcePath = src, DestPath = dst, AutoBackup = true, BackupTime = DateTime.Now.AddMinutes(10) }.Save();
            Ui.Run(() =>
            {
                using (var form = new Form1())
                {
                    form.Show();
                    string copy = Path.Combine(dst, "a.txt");
                    var seen = Ui.Answer(() =>
                    {
                        // Before the window opens nothing runs.
                        R.Call(form, "TimerBackup_Tick", null, EventArgs.Empty);
                        // Neither a run in progress nor a copied file, so that tick started
                        // nothing.
                        Assert.False(Running(form) || File.Exists(copy));

                        // Moving the picker to now opens the window, which shows the tick follows
                        // dtpTime and not only the saved BackupTime.
                        R.Get<DateTimePicker>(form, "dtpTime").Value = DateTime.Now;
                        R.Call(form, "TimerBackup_Tick", null, EventArgs.Empty);
                        Ui.Pump(() => !Running(form));
                        Assert.True(File.Exists(copy));

                        // Once a day: a later tick in the same window runs nothing.
                        File.Delete(copy);
                        // The copy was deleted first so that a second run would show; none happens
                        // because today's scheduled run is already recorded.
                        R.Call(form, "TimerBackup_Tick", null, EventArgs.Empty);
                        Assert.False(Running(form) || File.Exists(copy));
                    });
                    // A scheduled run shows no message box, even when it succeeds.
                    Assert.Empty(seen);
                }
            });
            AppConfig saved = AppConfig.Load();
            // LastScheduledBackupUtc is kept in UTC, and its local date is today.
            Assert.Equal(DateTime.Today, saved.LastScheduledBackupUtc.ToLocalTime().Date);
            Assert.EndsWith("— Succès", saved.LastBackupStatus);
        }
    }
}
