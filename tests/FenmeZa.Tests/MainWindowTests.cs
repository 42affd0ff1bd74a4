/*
 * Jobs started from the main window (Form1): loading the settings, paths, schedule, start with the
 * system, the logs folder and the tray.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace FenmeZa.Tests
{
    public class MainWindowTests : TestBase
    {
        [Fact]
        public void Job01_main_window_opens_with_the_saved_settings()
        {
            // The settings are saved before the window is created, so whatever the form shows must
            // come from reading them back; 5000 is deliberately above the retention control's 3650
            // maximum asserted below.
            new AppConfig { SourcePath = "/data/src", DestPath = "/data/dst", RetentionDays = 5000, LastBackupStatus = "hier — Succès" }.Save();
            Ui.Run(() =>
            {
                using (var form = new Form1())
                {
                    form.Show();
                    Assert.Equal("/data/src", R.Get<TextBox>(form, "txtSource").Text);
                    Assert.Equal("/data/dst", R.Get<TextBox>(form, "txtDestination").Text);
                    // A stored value past the control's range is shown clamped, and not saved back.
                    Assert.Equal(3650m, R.Get<NumericUpDown>(form, "numRetention").Value);
                    // Reading the settings again after the form has loaded proves that showing the
                    // clamped value changed nothing on disk.
                    Assert.Equal(5000, AppConfig.Load().RetentionDays);
                    // The label text is the fixed French prefix followed by the stored status,
                    // unchanged.
                    Assert.Equal("Dernière sauvegarde : hier — Succès", R.Get<Label>(form, "lblLastBackup").Text);
                    Assert.Equal("FenmeZa", R.Get<Label>(form, "lblBrandTitle").Text);
                    Assert.NotNull(form.Icon);
                    Assert.NotNull(R.Get<NotifyIcon>(form, "notifyIcon").Icon);
                }
            });
        }

        [Fact]
        public void Job04_typed_paths_are_trimmed_and_saved_on_leave_and_browse_saves_at_once()
        {
            string picked = Dir("picked");
            Ui.Run(() =>
            {
                using (var form = new Form1())
                {
                    form.Show();
                    var txtSource = R.Get<TextBox>(form, "txtSource");
                    txtSource.Text = "  /data/src  ";
                    // Raising OnLeave fires the Leave event as losing focus would, which is when
                    // the typed text is trimmed and saved; "  /data/src  " becomes "/data/src".
                    R.Raise(txtSource, "OnLeave");
                    Assert.Equal("/data/src", AppConfig.Load().SourcePath);

                    // Ui.Answer clicks while its timer answers the folder dialog with picked; seen
                    // gets one title per dialog, so Assert.Single means exactly one dialog opened.
                    var seen = Ui.Answer(() => R.Get<Button>(form, "btnBrowseDestination").PerformClick(), picked);
                    Assert.Single(seen);
                    // No Leave is raised here, so the path must have been saved by the browse
                    // itself.
                    Assert.Equal(picked, AppConfig.Load().DestPath);
                }
            });
        }

        [Fact]
        public void Job05_schedule_and_retention_changes_are_saved_at_once()
        {
            Ui.Run(() =>
            {
                using (var form = new Form1())
                {
                    form.Show();
                    // Settings are reloaded after each setter, so each change must be saved by its
                    // own change event and not by a later save.
                    R.Get<CheckBox>(form, "chkAutoBackup").Checked = true;
                    Assert.True(AppConfig.Load().AutoBackup);
                    // This is today at 22:30; only the time of day is compared below, so the date
                    // stored beside it does not matter.
                    DateTime at = DateTime.Today.AddHours(22).AddMinutes(30);
                    R.Get<DateTimePicker>(form, "dtpTime").Value = at;
                    Assert.Equal(at.TimeOfDay, AppConfig.Load().BackupTime.TimeOfDay);
                    R.Get<NumericUpDown>(form, "numRetention").Value = 14;
                    Assert.Equal(14, AppConfig.Load().RetentionDays);
                }
            });
        }

        [Fact]
        public void Job06_start_with_the_system_writes_and_removes_the_run_value()
        {
            // The per-user Run key, read below under CurrentUser.
            const string runKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
            // Windows always has this key; Mono's emulated registry needs it made first.
            Registry.CurrentUser.CreateSubKey(runKey).Dispose();
            Ui.Run(() =>
            {
                using (var form = new Form1())
                {
                    form.Show();
                    var box = R.Get<CheckBox>(form, "chkStartWithWindows");
                    box.Checked = true;
                    Assert.True(AppConfig.Load().StartWithWindows);
                    using (var key = Registry.CurrentUser.OpenSubKey(runKey))
                        Assert.Equal("\"" + Application.ExecutablePath + "\" --minimized", key.GetValue("FenmeZa"));
                    box.Checked = false;
                    Assert.False(AppConfig.Load().StartWithWindows);
                    using (var key = Registry.CurrentUser.OpenSubKey(runKey))
                        Assert.Null(key.GetValue("FenmeZa"));
                }
            });
        }

        [Fact]
        public void Job12_open_logs_starts_explorer_with_the_logs_folder()
        {
            string bin = Dir("bin");
            string argsFile = Path.Combine(Root, "explorer-args.txt");
            // A fake explorer.exe shell script writes its arguments to argsFile; putting its
            // folder first on PATH lets the click start it instead of any real one.
            string explorer = Write(Path.Combine(bin, "explorer.exe"), "#!/bin/sh\necho \"$*\" > '" + argsFile + "'\n");
            // The script cannot run without the execute bit.
            System.Diagnostics.Process.Start("chmod", "+x " + explorer).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                Ui.Run(() =>
                {
                    using (var form = new Form1())
                    {
                        form.Show();
                        var seen = Ui.Answer(() => R.Get<Button>(form, "btnOpenLogs").PerformClick());
                        // No dialog may open, so a failure message box would fail the test here.
                        Assert.Empty(seen);
                    }
                });
                // The script runs as a separate process, so messages are pumped until the file
                // exists and has content; the file can exist before echo has written to it.
                Ui.Pump(() => File.Exists(argsFile) && File.ReadAllText(argsFile).Length > 0);
                // Trim drops the newline that echo adds.
                Assert.Equal(AppConfig.GetLogsFolder(), File.ReadAllText(argsFile).Trim());
            }
            finally
            {
                // PATH is restored even on failure, so later tests in this process do not find the
                // fake explorer.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void Job13_closing_hides_to_the_tray_which_restores_and_exits()
        {
            Ui.Run(() =>
            {
                // There is no using block, because the Exit item must dispose the form itself,
                // which is checked at the end.
                var form = new Form1();
                form.Show();
                var tray = R.Get<NotifyIcon>(form, "notifyIcon");
                // Closing is expected to hide the window and show the tray icon, not to close the
                // form.
                form.Close();
                Ui.Pump(() => !form.Visible);
                Assert.True(tray.Visible, "tray");
                // A person clicks the tray later: the window manager has settled by then.
                Ui.Settle(500);

                R.Get<ToolStripMenuItem>(form, "menuItemOpen").PerformClick();
                Assert.True(form.Visible, "open");
                Assert.False(tray.Visible);

                // Minimising must hide the window as well, so the double-click below has a hidden
                // window to restore.
                form.WindowState = FormWindowState.Minimized;
                Ui.Pump(() => !form.Visible);
                Ui.Settle(500);
                // The private handler is invoked directly, with the tray icon as sender.
                R.Call(form, "NotifyIcon_DoubleClick", tray, EventArgs.Empty);
                Ui.Settle(500);
                Assert.True(form.Visible, "double-click");

                R.Get<ToolStripMenuItem>(form, "menuItemExit").PerformClick();
                Assert.False(tray.Visible);
                Assert.True(form.IsDisposed, "exit");
            });
        }
    }
}
