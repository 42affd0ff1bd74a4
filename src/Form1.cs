/*
 * Runs the main window of a folder backup tool. It loads settings from AppConfig into the
 * controls, writes each edit back at once, and hands backups to BackupEngine on a worker task. A
 * 30-second timer checks the schedule and calls RunBackup, just as the manual button does. The
 * schedule is either a fixed daily time or, with an active licence, a repeating interval limited
 * to chosen weekdays. RunBackup is guarded by _isBackupRunning and owns a CancellationTokenSource
 * that both the stop button and the tray exit cancel. Closing the window only hides it to the
 * tray; leaving the app goes through the tray exit, which may first wait for a running backup to
 * stop.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;

namespace FenmeZa
{
    public class Form1 : Form
    {
        /// <summary>
        /// Shared settings object: every handler changes it and calls Save, and the dialogs receive
        /// this same instance, so their edits appear here after RefreshProBadgeUI.
        /// </summary>
        private AppConfig _config;
        /// <summary>
        /// Set only on the tray exit path; while it is false, Form1_FormClosing turns a user close
        /// into minimise-to-tray.
        /// </summary>
        private bool _isClosing = false;
        /// <summary>
        /// True while LoadUIFromConfig pushes values into the controls, so their change events
        /// don't write a half-loaded state back to the config.
        /// </summary>
        private bool _isLoadingUI = false;
        private readonly bool _startMinimized;
        /// <summary>
        /// Local time of the last successful backup, read by the interval schedule; the timer also
        /// sets it when it starts an interval run.
        /// </summary>
        private DateTime _lastBackupTime = DateTime.MinValue;
        /// <summary>
        /// Local date of the last scheduled daily run; it stops a second run inside the same
        /// five-minute window on the same day.
        /// </summary>
        private DateTime _lastDailyBackupDate = DateTime.MinValue;
        
        private BackupEngine _engine;
        /// <summary>
        /// Single-run guard checked by both the timer and RunBackup; it is cleared only after the
        /// results have been saved.
        /// </summary>
        private bool _isBackupRunning = false;
        /// <summary>
        /// Set when the user chose to exit during a backup; RunBackup checks it once the engine
        /// returns and then exits the application.
        /// </summary>
        private bool _exitRequestedAfterCancel = false;
        /// <summary>
        /// Exists only while a backup runs and is null otherwise, which is why the stop and exit
        /// paths test it or use ?. before cancelling.
        /// </summary>
        private CancellationTokenSource _cts;

        private System.ComponentModel.IContainer components;
        private PictureBox pictureBox1;
        private Label lblBrandTitle;
        private Label lblBrandSubtitle;
        private Button btnLicense;
        private Label lblSource;
        private TextBox txtSource;
        private Button btnBrowseSource;
        private Button btnMultiSources;
        private Label lblDestination;
        private TextBox txtDestination;
        private Button btnBrowseDestination;
        private CheckBox chkAutoBackup;
        private Label lblTime;
        private DateTimePicker dtpTime;
        private Label lblRetention;
        private NumericUpDown numRetention;
        private Label lblRetentionDays;
        private CheckBox chkStartWithWindows;
        private Label lblModeBadge;
        private Panel panelStatus;
        private ProgressBar progressBarBackup;
        private Label lblProgressStatus;
        private Label lblLastBackup;
        private Button btnOpenLogs;
        private Button btnManualBackup;
        private Button btnStopBackup;
        private Button btnSettings;
        private NotifyIcon notifyIcon;
        private ContextMenuStrip contextMenuTray;
        private ToolStripMenuItem menuItemOpen;
        private ToolStripMenuItem menuItemExit;
        private System.Windows.Forms.Timer timerBackup;

        public Form1(bool startMinimized = false)
        {
            // The flag takes effect in Form1_Shown, once the window is on screen, not here.
            _startMinimized = startMinimized;
            InitializeComponent();
            this.DoubleBuffered = true;
            
            // Charger l'icône et le logo ICO depuis les ressources
            try
            {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                // A missing resource leaves the designer defaults, and any failure while loading
                // is swallowed so the form still opens.
                using (Stream stream = assembly.GetManifestResourceStream("logo_selraren.png"))
                {
                    if (stream != null)
                    {
                        this.pictureBox1.Image = Image.FromStream(stream);
                    }
                }
                using (Stream stream = assembly.GetManifestResourceStream("logo_selraren.ico"))
                {
                    if (stream != null)
                    {
                        this.Icon = new Icon(stream);
                        // The tray icon reuses the window icon, so it only gets one when the .ico
                        // resource exists.
                        this.notifyIcon.Icon = this.Icon;
                    }
                }
            }
            catch { }

            // Chargement de la configuration et création du moteur local
            _config = AppConfig.Load();
            _engine = new BackupEngine();
            
            // The controls are filled before the handlers below are attached, and _isLoadingUI
            // also covers later reloads, so loading never triggers a save.
            LoadUIFromConfig();

            // Attachement manuel des gestionnaires d'événements
            this.btnBrowseSource.Click += BtnBrowseSource_Click;
            this.btnMultiSources.Click += BtnMultiSources_Click;
            this.btnBrowseDestination.Click += BtnBrowseDestination_Click;
            this.btnSettings.Click += BtnSettings_Click;
            this.btnLicense.Click += BtnLicense_Click;
            this.btnManualBackup.Click += BtnManualBackup_Click;
            this.btnStopBackup.Click += BtnStopBackup_Click;
            this.btnOpenLogs.Click += BtnOpenLogs_Click;
            // The text boxes save on Leave rather than on every keystroke; SaveConfig reads both
            // boxes, so leaving either one stores both paths.
            this.txtSource.Leave += (s, e) => { if (!_isLoadingUI) SaveConfig(); };
            this.txtDestination.Leave += (s, e) => { if (!_isLoadingUI) SaveConfig(); };
            // Each of these handlers writes its own field into _config before calling SaveConfig,
            // which itself copies only the two path boxes and then saves.
            this.chkAutoBackup.CheckedChanged += (s, e) => { if (!_isLoadingUI) { _config.AutoBackup = chkAutoBackup.Checked; SaveConfig(); } };
            this.chkStartWithWindows.CheckedChanged += ChkStartWithWindows_CheckedChanged;
            this.dtpTime.ValueChanged += (s, e) => { if (!_isLoadingUI) { _config.BackupTime = dtpTime.Value; SaveConfig(); } };
            this.numRetention.ValueChanged += (s, e) => { if (!_isLoadingUI) { _config.RetentionDays = (int)numRetention.Value; SaveConfig(); } };

            this.Shown += Form1_Shown;
            this.FormClosing += Form1_FormClosing;
            this.Resize += Form1_Resize;
            this.notifyIcon.DoubleClick += NotifyIcon_DoubleClick;
            this.menuItemOpen.Click += MenuItemOpen_Click;
            this.menuItemExit.Click += MenuItemExit_Click;

            // Timer déclenché toutes les 30 secondes pour vérifier la planification
            this.timerBackup.Interval = 30 * 1000;
            // With a 30 s tick, a fixed-time run starts on the first tick that falls inside its
            // five-minute window in TimerBackup_Tick.
            this.timerBackup.Tick += TimerBackup_Tick;
            this.timerBackup.Start();
        }

        /// <summary>
        /// Draws a 4-pixel gradient strip across the top and a divider under the header;
        /// DoubleBuffered, set in the constructor, keeps these repaints from flickering.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            
            // Barre de couleur supérieure tricolor premium (Orange - Or - Teal)
            Rectangle topBarRect = new Rectangle(0, 0, this.ClientSize.Width, 4);
            // The two-colour constructor only sets the direction, because InterpolationColors
            // below replaces those end colours with a three-stop blend whose middle stop sits at
            // 0.5.
            using (LinearGradientBrush brush = new LinearGradientBrush(
                topBarRect,
                Color.FromArgb(217, 119, 6),
                Color.FromArgb(20, 184, 166),
                LinearGradientMode.Horizontal))
            {
                ColorBlend blend = new ColorBlend();
                blend.Colors = new Color[] { Color.FromArgb(217, 119, 6), Color.FromArgb(245, 158, 11), Color.FromArgb(20, 184, 166) };
                blend.Positions = new float[] { 0f, 0.5f, 1f };
                brush.InterpolationColors = blend;
                e.Graphics.FillRectangle(brush, topBarRect);
            }

            // Ligne diviseuse niveau en-tête
            using (Pen primaryLinePen = new Pen(Color.FromArgb(228, 226, 220), 1f))
            {
                // The line sits at y=84 and spans the client width minus 24 pixels on each side,
                // matching the controls' left edge at x=24.
                e.Graphics.DrawLine(primaryLinePen, 24, 84, this.ClientSize.Width - 24, 84);
            }
        }

        private void Form1_Shown(object sender, EventArgs e)
        {
            // Minimisation au démarrage si fourni en ligne de commande ou paramètre
            if (_startMinimized)
            {
                // These are the same hide-to-tray steps as in Form1_Resize; the window stays
                // hidden until RestoreWindow. ShowInTaskbar recrée la fenêtre : sous Mono, le faire
                // sur une fenêtre déjà réduite bloque la boucle de messages (minuteries arrêtées),
                // et avant Shown l'ancienne fenêtre resterait affichée.
                this.ShowInTaskbar = false;
                this.WindowState = FormWindowState.Minimized;
                this.Hide();
                notifyIcon.Visible = true;
            }
        }

        /// <summary>
        /// Copies the config into the controls inside the _isLoadingUI guard; the finally clears
        /// the guard even if setting a value throws.
        /// </summary>
        private void LoadUIFromConfig()
        {
            _isLoadingUI = true;
            try
            {
                txtSource.Text = _config.SourcePath;
                txtDestination.Text = _config.DestPath;
                chkAutoBackup.Checked = _config.AutoBackup;
                // DateTimePicker rejects values below MinDate, so an unset BackupTime such as
                // DateTime.MinValue becomes today at midnight.
                dtpTime.Value = _config.BackupTime < dtpTime.MinDate ? DateTime.Today : _config.BackupTime;
                // Clamps into the control's range, 0 to 3650 as set in InitializeComponent: a
                // stored 5000 shows as 3650. Because the change event is muted here, the config
                // keeps 5000 until the user edits the field.
                numRetention.Value = Math.Max(numRetention.Minimum, Math.Min(numRetention.Maximum, _config.RetentionDays));
                chkStartWithWindows.Checked = _config.StartWithWindows;
                
                // Affiche le résultat de la dernière opération enregistré dans les paramètres utilisateur
                lblLastBackup.Text = "Dernière sauvegarde : " + (string.IsNullOrWhiteSpace(_config.LastBackupStatus) 
                    ? "Aucune sauvegarde effectuée" 
                    : _config.LastBackupStatus);
                // With no recorded backup, the interval clock starts now, so the first interval
                // run comes a full IntervalHours after launch; otherwise the stored UTC time is
                // converted to local time to compare with DateTime.Now.
                _lastBackupTime = _config.LastBackupUtc == DateTime.MinValue ? DateTime.Now : _config.LastBackupUtc.ToLocalTime();
                // Only the date part matters to the daily check; MinValue means no scheduled run
                // has happened yet, so today's window is still open.
                _lastDailyBackupDate = _config.LastScheduledBackupUtc == DateTime.MinValue
                    ? DateTime.MinValue
                    : _config.LastScheduledBackupUtc.ToLocalTime().Date;
                RefreshProBadgeUI();
            }
            finally
            {
                _isLoadingUI = false;
            }
        }

        private void RefreshProBadgeUI()
        {
            // Recomputes the header, licence button, sources button and mode label from
            // GetLicenseInfo; it is called after every dialog that can change the licence or the
            // sources.
            LicenseInfo info = _config.GetLicenseInfo();
            if (info.IsProActive)
            {
                lblBrandTitle.Text = "FenmeZa PRO";
                lblBrandSubtitle.Text = "Licence active : " + info.ClientName;
                lblBrandSubtitle.ForeColor = Color.FromArgb(15, 118, 110);
                btnLicense.Text = "★ Licence PRO";
                btnLicense.BackColor = Color.FromArgb(15, 118, 110);
                btnLicense.ForeColor = Color.White;
                btnLicense.FlatAppearance.BorderSize = 0;
                int sourcesCount = _config.AdditionalSources != null ? _config.AdditionalSources.Count : 0;
                btnMultiSources.Text = sourcesCount > 0 ? $"+ {sourcesCount} source(s)" : "+ Sources";
                // Any BackupMode other than ZipAes or Zip, null included, is displayed as
                // incremental copy.
                lblModeBadge.Text = _config.BackupMode == "ZipAes" ? "Mode : Archive .ZIP + AES-256" : (_config.BackupMode == "Zip" ? "Mode : Archive .ZIP datée" : "Mode : Copie incrémentielle");
                lblModeBadge.ForeColor = Color.FromArgb(15, 118, 110);
            }
            else
            {
                lblBrandTitle.Text = "FenmeZa";
                lblBrandSubtitle.Text = "Édition Standard (Gratuite)";
                lblBrandSubtitle.ForeColor = Color.FromArgb(110, 123, 125);
                btnLicense.Text = "🔑 Activer PRO";
                btnLicense.BackColor = Color.FromArgb(217, 119, 6);
                btnLicense.ForeColor = Color.White;
                btnLicense.FlatAppearance.BorderSize = 0;
                btnMultiSources.Text = "+ Sources ★";
                lblModeBadge.Text = "Mode : Copie incrémentielle (Standard)";
                lblModeBadge.ForeColor = Color.FromArgb(110, 123, 125);
            }
        }


        private void SaveConfig()
        {
            // Paths are trimmed before they are stored, so spaces typed around a path never reach
            // the engine; the text boxes keep the untrimmed text.
            _config.SourcePath = txtSource.Text.Trim();
            _config.DestPath = txtDestination.Text.Trim();
            _config.Save();
        }

        // --- Gestionnaires d'événements ---

        private void BtnBrowseSource_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = txtSource.Text;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    txtSource.Text = dialog.SelectedPath;
                    // Saves at once because setting Text in code doesn't raise Leave.
                    SaveConfig();
                }
            }
        }

        private void BtnMultiSources_Click(object sender, EventArgs e)
        {
            // Without an active licence, the user is sent to the licence dialog instead;
            // MultiSourcesForm opens only for licensed users.
            if (!_config.IsProActive())
            {
                MessageBox.Show(
                    "La sauvegarde multi-dossiers simultanée est réservée à l'édition FenmeZa PRO.\r\n\r\nActivez votre clé de licence PRO pour débloquer cette fonctionnalité.",
                    "Fonctionnalité FenmeZa PRO",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                BtnLicense_Click(sender, e);
                return;
            }
            using (MultiSourcesForm f = new MultiSourcesForm(_config))
            {
                f.ShowDialog(this);
                // Runs after the modal dialog closes, so the source count on the button reflects
                // any change made to the shared _config.
                RefreshProBadgeUI();
            }
        }

        private void BtnBrowseDestination_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = txtDestination.Text;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    txtDestination.Text = dialog.SelectedPath;
                    SaveConfig();
                }
            }
        }

        private void BtnLicense_Click(object sender, EventArgs e)
        {
            using (LicenseForm form = new LicenseForm(_config))
            {
                form.ShowDialog(this);
                RefreshProBadgeUI();
            }
        }

        private void BtnSettings_Click(object sender, EventArgs e)
        {
            using (SettingsForm settingsForm = new SettingsForm(_config))
            {
                settingsForm.ShowDialog(this);
                RefreshProBadgeUI();
            }
        }

        private void BtnOpenLogs_Click(object sender, EventArgs e)
        {
            try
            {
                string logFolder = AppConfig.GetLogsFolder();
                // Explorer receives the folder path as its argument; any exception from getting
                // the folder or starting Explorer is shown in a message box.
                System.Diagnostics.Process.Start("explorer.exe", logFolder);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Impossible d'ouvrir le dossier des logs : " + ex.Message, "FenmeZa — Erreur", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ChkStartWithWindows_CheckedChanged(object sender, EventArgs e)
        {
            if (_isLoadingUI) return;
            // The config is saved before the registry step, so if the registry write fails the
            // saved setting stays as chosen and only a warning is shown.
            _config.StartWithWindows = chkStartWithWindows.Checked;
            SaveConfig();

            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                {
                    if (key != null)
                    {
                        if (chkStartWithWindows.Checked)
                        {
                            // The value holds the quoted executable path followed by --minimized;
                            // the quotes keep a path with spaces as one argument.
                            key.SetValue("FenmeZa", $"\"{Application.ExecutablePath}\" --minimized");
                        }
                        else
                        {
                            // Passing false means no exception is thrown when the value is already
                            // absent.
                            key.DeleteValue("FenmeZa", false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erreur lors de la configuration du démarrage automatique : " + ex.Message, "FenmeZa", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void BtnManualBackup_Click(object sender, EventArgs e)
        {
            RunBackup(isManual: true);
        }

        private void BtnStopBackup_Click(object sender, EventArgs e)
        {
            if (_isBackupRunning && _cts != null)
            {
                btnStopBackup.Enabled = false;
                lblProgressStatus.Text = "Arrêt de la sauvegarde en cours...";
                // This only requests cancellation; the backup ends when the engine observes the
                // token, and RunBackup then restores the buttons.
                _cts.Cancel();
            }
        }

        private void TimerBackup_Tick(object sender, EventArgs e)
        {
            // Nothing is scheduled while auto backup is off or while a run is active.
            if (!_config.AutoBackup || _isBackupRunning) return;

            DateTime now = DateTime.Now;
            bool isPro = _config.IsProActive();

            // Filtre hebdomadaire Pro
            if (isPro)
            {
                // With a licence, an empty ActiveDays turns off every scheduled run. Entries are
                // DayOfWeek numbers, Sunday 0 to Saturday 6, so "1,2,3,4,5" allows Monday to
                // Friday.
                if (string.IsNullOrWhiteSpace(_config.ActiveDays)) return;
                string dayNum = ((int)now.DayOfWeek).ToString();
                string[] daysList = _config.ActiveDays.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (Array.Exists(daysList, d => d.Trim() == dayNum) == false) return;
            }

            // Déclenchement basé sur un intervalle récurrent Pro
            if (isPro && _config.UseIntervalSchedule && _config.IntervalHours > 0)
            {
                // Interval mode: with IntervalHours 6 and a last run at 08:00, any tick at 14:00
                // or later starts a run. _lastBackupTime moves before the run starts, so a failed
                // or cancelled run still waits a full interval.
                if ((now - _lastBackupTime).TotalHours >= _config.IntervalHours)
                {
                    _lastBackupTime = now;
                    RunBackup(isManual: false);
                }
            }
            else
            {
                // Déclenchement à l'heure fixe
                TimeSpan currentTime = now.TimeOfDay;
                // Fixed-time mode, always used without a licence: for 22:00, a run starts between
                // 22:00 and 22:04:59 if none has run today. A time of 23:58 leaves only a
                // two-minute window, since TimeOfDay never passes midnight.
                TimeSpan scheduledTime = _config.BackupTime.TimeOfDay;
                if (currentTime.TotalMinutes >= scheduledTime.TotalMinutes &&
                    currentTime.TotalMinutes < scheduledTime.TotalMinutes + 5 &&
                    _lastDailyBackupDate.Date != now.Date)
                {
                    // The date is marked before the run starts, so the schedule does not retry a
                    // failed or incomplete run that day.
                    _lastDailyBackupDate = now.Date;
                    RunBackup(isManual: false);
                }
            }
        }

        /// <summary>
        /// Declared async void because it is called from event handlers; the code after the await
        /// resumes on the UI thread, which the control updates below rely on.
        /// </summary>
        private async void RunBackup(bool isManual)
        {
            if (_isBackupRunning) return;
            // Saves the path boxes first, so a manual run uses text just typed even if the box
            // still has focus.
            SaveConfig();

            // A licensed setup with additional sources may run with an empty main source; a
            // destination is always required.
            bool hasSource = !string.IsNullOrWhiteSpace(_config.SourcePath) ||
                             (_config.IsProActive() && _config.AdditionalSources != null && _config.AdditionalSources.Count > 0);

            if (!hasSource || string.IsNullOrWhiteSpace(_config.DestPath))
            {
                // A scheduled run with incomplete settings returns silently; only a manual click
                // shows the warning.
                if (isManual)
                {
                    MessageBox.Show("Veuillez configurer le dossier source et le dossier de destination.", "FenmeZa — Configuration incomplète", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return;
            }

            _isBackupRunning = true;
            _cts = new CancellationTokenSource();
            CancellationToken token = _cts.Token;

            // Modification UI pour état en cours
            btnManualBackup.Enabled = false;
            btnManualBackup.BackColor = Color.FromArgb(155, 168, 170);
            btnManualBackup.Text = "Sauvegarde en cours...";
            // Shrinks the run button so it ends 10 pixels before the stop button: with the
            // designer layout, 470 − 24 − 10 = 436 pixels wide.
            btnManualBackup.Width = btnStopBackup.Left - btnManualBackup.Left - 10;
            
            btnStopBackup.Visible = true;
            btnStopBackup.Enabled = true;

            progressBarBackup.Value = 0;
            lblProgressStatus.Text = "Démarrage de la sauvegarde...";

            // Rapport de progression
            Progress<BackupProgress> progressReporter = new Progress<BackupProgress>(p =>
            {
                // ProgressBar.Value throws outside Minimum..Maximum, so the value is clamped: a
                // report of 120 shows as 100 and −5 as 0.
                int safeVal = Math.Max(0, Math.Min(100, p.Percentage));
                progressBarBackup.Value = safeVal;
                lblProgressStatus.Text = p.Message;
            });

            bool success = false;
            bool wasCancelled = false;
            try
            {
                // The engine works on a cloned snapshot, so UI edits made during the run can't
                // change the job midway; source, destination and retention are passed from that
                // same snapshot.
                AppConfig configSnapshot = _config.CloneSnapshot();
                success = await Task.Run(() => _engine.ExecuteBackup(configSnapshot.SourcePath, configSnapshot.DestPath, configSnapshot.RetentionDays, configSnapshot, progressReporter, token));
                // The token is read after the engine returns, so a late Stop click still counts as
                // cancelled.
                wasCancelled = token.IsCancellationRequested;
            }
            finally
            {
                // The token source is disposed and cleared whether or not the engine throws.
                _cts?.Dispose();
                _cts = null;
            }

            // Mise à jour du résultat et persistance de l'état
            string status = wasCancelled ? "Interrompue" : (success ? "Succès" : "Terminée avec erreurs");
            // The status text is prefixed with the local time in dd/MM/yyyy à HH:mm form and is
            // reused below for both the config and the label.
            string resultMsg = $"{DateTime.Now:dd/MM/yyyy à HH:mm} — {status}";
            
            // Timestamps advance only on a full success. A manual run updates the interval clock
            // but not the daily marker, so it doesn't skip that day's scheduled run.
            if (success && !wasCancelled)
            {
                _config.LastBackupUtc = DateTime.UtcNow;
                _lastBackupTime = DateTime.Now;
                if (!isManual)
                {
                    _config.LastScheduledBackupUtc = DateTime.UtcNow;
                    _lastDailyBackupDate = DateTime.Today;
                }
            }
            _config.LastBackupStatus = resultMsg;
            // Status and timestamps are saved for every outcome, cancellation included, so the
            // label shows the same text after a restart.
            _config.Save();

            // The guard is cleared before the UI reset and the exit check, so the next timer tick
            // may start a new run.
            _isBackupRunning = false;

            // Controls are touched only while the window still has a live handle.
            if (!this.IsDisposed && this.IsHandleCreated)
            {
                lblLastBackup.Text = "Dernière sauvegarde : " + resultMsg;
                // The colour follows the engine's success flag alone.
                lblLastBackup.ForeColor = success ? Color.FromArgb(15, 118, 110) : Color.FromArgb(217, 119, 6);
                
                // Restauration UI
                btnStopBackup.Visible = false;
                // Restores the button to full width, equal to the status panel's 556 pixels.
                btnManualBackup.Width = panelStatus.Width;
                btnManualBackup.Enabled = true;
                btnManualBackup.BackColor = Color.FromArgb(217, 119, 6);
                btnManualBackup.Text = "Lancer la sauvegarde maintenant";
            }

            // An exit was requested from the tray during the run: the app quits now that
            // cancellation has finished and the state is saved.
            if (_exitRequestedAfterCancel)
            {
                notifyIcon.Visible = false;
                Application.Exit();
            }
            else if (isManual && !this.IsDisposed && this.Visible && !wasCancelled)
            {
                // Result boxes appear only for manual, non-cancelled runs in a visible window;
                // scheduled runs report through the label alone.
                if (success)
                {
                    MessageBox.Show("Sauvegarde terminée avec succès !", "FenmeZa — Succès", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("La sauvegarde s'est terminée avec des erreurs. Consultez les logs.", "FenmeZa — Avertissement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        // --- Système Tray et gestion de fenêtre ---

        private void Form1_Resize(object sender, EventArgs e)
        {
            // Minimising hides the window and shows the tray icon instead of a taskbar button.
            if (this.WindowState == FormWindowState.Minimized)
            {
                this.ShowInTaskbar = false;
                this.Hide();
                notifyIcon.Visible = true;
            }
        }

        private void NotifyIcon_DoubleClick(object sender, EventArgs e)
        {
            RestoreWindow();
        }

        private void MenuItemOpen_Click(object sender, EventArgs e)
        {
            RestoreWindow();
        }

        private void RestoreWindow()
        {
            // The window is shown before being set to Normal, so the hidden window comes back
            // restored and focused; the tray icon hides while the window is visible.
            this.ShowInTaskbar = true;
            this.Show();
            this.WindowState = FormWindowState.Normal;
            this.Activate();
            notifyIcon.Visible = false;
        }

        private void MenuItemExit_Click(object sender, EventArgs e)
        {
            // During a backup, exit becomes a cancel request and the real exit happens at the end
            // of RunBackup once the engine stops; answering No leaves everything running.
            if (_isBackupRunning)
            {
                var confirm = MessageBox.Show(
                    "Une sauvegarde est actuellement en cours. Voulez-vous l'interrompre proprement et quitter ?",
                    "FenmeZa — Sauvegarde en cours",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning);
                if (confirm != DialogResult.Yes) return;
                _exitRequestedAfterCancel = true;
                _isClosing = true;
                if (!this.IsDisposed && this.IsHandleCreated)
                {
                    btnStopBackup.Enabled = false;
                    lblProgressStatus.Text = "Arrêt en cours avant fermeture...";
                }
                _cts?.Cancel();
                return;
            }

            // _isClosing must be set before Application.Exit so that Form1_FormClosing lets the
            // close through.
            _isClosing = true;
            notifyIcon.Visible = false;
            Application.Exit();
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only user closes, such as the title bar X or Alt+F4, become a minimise, which
            // Form1_Resize then turns into hide-to-tray; Application.Exit and shutdown pass
            // through.
            if (!_isClosing && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.WindowState = FormWindowState.Minimized;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                // The designer container owns the tray icon, its menu and the timer, so all three
                // are disposed with the form.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out every control at fixed pixel positions; event wiring lives in the
        /// constructor. numRetention gets a Maximum of 3650 and the default Minimum of 0, the range
        /// LoadUIFromConfig clamps to.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pictureBox1 = new PictureBox();
            this.lblBrandTitle = new Label();
            this.lblBrandSubtitle = new Label();
            this.btnLicense = new Button();
            this.btnSettings = new Button();
            this.lblSource = new Label();
            this.txtSource = new TextBox();
            this.btnBrowseSource = new Button();
            this.btnMultiSources = new Button();
            this.lblDestination = new Label();
            this.txtDestination = new TextBox();
            this.btnBrowseDestination = new Button();
            this.chkAutoBackup = new CheckBox();
            this.lblTime = new Label();
            this.dtpTime = new DateTimePicker();
            this.lblRetention = new Label();
            this.numRetention = new NumericUpDown();
            this.lblRetentionDays = new Label();
            this.chkStartWithWindows = new CheckBox();
            this.lblModeBadge = new Label();
            this.btnOpenLogs = new Button();
            this.panelStatus = new Panel();
            this.lblLastBackup = new Label();
            this.progressBarBackup = new ProgressBar();
            this.lblProgressStatus = new Label();
            this.btnManualBackup = new Button();
            this.btnStopBackup = new Button();
            this.notifyIcon = new NotifyIcon(this.components);
            this.contextMenuTray = new ContextMenuStrip(this.components);
            this.menuItemOpen = new ToolStripMenuItem();
            this.menuItemExit = new ToolStripMenuItem();
            this.timerBackup = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)this.numRetention).BeginInit();
            this.contextMenuTray.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.pictureBox1).BeginInit();
            this.panelStatus.SuspendLayout();
            this.SuspendLayout();

            // pictureBox1
            this.pictureBox1.BackColor = Color.Transparent;
            this.pictureBox1.Location = new Point(24, 18);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(52, 52);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabStop = false;

            // lblBrandTitle
            this.lblBrandTitle.AutoSize = true;
            this.lblBrandTitle.Font = new Font("Segoe UI", 14F, FontStyle.Bold, GraphicsUnit.Point);
            this.lblBrandTitle.ForeColor = Color.FromArgb(17, 22, 23);
            this.lblBrandTitle.Location = new Point(84, 17);
            this.lblBrandTitle.Name = "lblBrandTitle";
            this.lblBrandTitle.Size = new Size(140, 26);
            this.lblBrandTitle.Text = "FenmeZa";

            // lblBrandSubtitle
            this.lblBrandSubtitle.AutoEllipsis = true;
            this.lblBrandSubtitle.AutoSize = false;
            this.lblBrandSubtitle.Font = new Font("Segoe UI", 8.8F, FontStyle.Bold, GraphicsUnit.Point);
            this.lblBrandSubtitle.ForeColor = Color.FromArgb(110, 123, 125);
            this.lblBrandSubtitle.Location = new Point(86, 47);
            this.lblBrandSubtitle.Name = "lblBrandSubtitle";
            this.lblBrandSubtitle.Size = new Size(245, 20);
            this.lblBrandSubtitle.Text = "Édition Standard (Gratuite)";

            // btnLicense
            this.btnLicense.BackColor = Color.FromArgb(217, 119, 6);
            this.btnLicense.Cursor = Cursors.Hand;
            this.btnLicense.FlatAppearance.BorderSize = 0;
            this.btnLicense.FlatAppearance.MouseOverBackColor = Color.FromArgb(245, 158, 11);
            this.btnLicense.FlatStyle = FlatStyle.Flat;
            this.btnLicense.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point);
            this.btnLicense.ForeColor = Color.White;
            this.btnLicense.Location = new Point(336, 25);
            this.btnLicense.Name = "btnLicense";
            this.btnLicense.Size = new Size(118, 36);
            this.btnLicense.Text = "🔑 Activer PRO";
            this.btnLicense.UseVisualStyleBackColor = false;

            // btnSettings
            this.btnSettings.BackColor = Color.FromArgb(247, 246, 242);
            this.btnSettings.Cursor = Cursors.Hand;
            this.btnSettings.FlatAppearance.BorderColor = Color.FromArgb(228, 226, 220);
            this.btnSettings.FlatAppearance.MouseOverBackColor = Color.FromArgb(240, 239, 234);
            this.btnSettings.FlatStyle = FlatStyle.Flat;
            this.btnSettings.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point);
            this.btnSettings.ForeColor = Color.FromArgb(17, 22, 23);
            this.btnSettings.Location = new Point(462, 25);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new Size(118, 36);
            this.btnSettings.Text = "⚙ Paramètres";
            this.btnSettings.UseVisualStyleBackColor = false;

            // lblSource
            this.lblSource.AutoSize = true;
            this.lblSource.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point);
            this.lblSource.ForeColor = Color.FromArgb(17, 22, 23);
            this.lblSource.Location = new Point(24, 98);
            this.lblSource.Name = "lblSource";
            this.lblSource.Size = new Size(175, 15);
            this.lblSource.Text = "Dossier source à sauvegarder";

            // txtSource
            this.txtSource.BackColor = Color.FromArgb(247, 246, 242);
            this.txtSource.BorderStyle = BorderStyle.FixedSingle;
            this.txtSource.Font = new Font("Segoe UI", 9.5F, FontStyle.Regular, GraphicsUnit.Point);
            this.txtSource.ForeColor = Color.FromArgb(17, 22, 23);
            this.txtSource.Location = new Point(24, 120);
            this.txtSource.Name = "txtSource";
            this.txtSource.Size = new Size(324, 24);

            // btnBrowseSource
            this.btnBrowseSource.BackColor = Color.FromArgb(247, 246, 242);
            this.btnBrowseSource.Cursor = Cursors.Hand;
            this.btnBrowseSource.FlatAppearance.BorderColor = Color.FromArgb(228, 226, 220);
            this.btnBrowseSource.FlatAppearance.MouseOverBackColor = Color.FromArgb(240, 239, 234);
            this.btnBrowseSource.FlatStyle = FlatStyle.Flat;
            this.btnBrowseSource.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
            this.btnBrowseSource.ForeColor = Color.FromArgb(17, 22, 23);
            this.btnBrowseSource.Location = new Point(356, 118);
            this.btnBrowseSource.Name = "btnBrowseSource";
            this.btnBrowseSource.Size = new Size(100, 28);
            this.btnBrowseSource.Text = "Parcourir...";
            this.btnBrowseSource.UseVisualStyleBackColor = false;

            // btnMultiSources
            this.btnMultiSources.BackColor = Color.FromArgb(247, 246, 242);
            this.btnMultiSources.Cursor = Cursors.Hand;
            this.btnMultiSources.FlatAppearance.BorderColor = Color.FromArgb(217, 119, 6);
            this.btnMultiSources.FlatAppearance.MouseOverBackColor = Color.FromArgb(240, 239, 234);
            this.btnMultiSources.FlatStyle = FlatStyle.Flat;
            this.btnMultiSources.Font = new Font("Segoe UI", 8.8F, FontStyle.Bold, GraphicsUnit.Point);
            this.btnMultiSources.ForeColor = Color.FromArgb(217, 119, 6);
            this.btnMultiSources.Location = new Point(464, 118);
            this.btnMultiSources.Name = "btnMultiSources";
            this.btnMultiSources.Size = new Size(116, 28);
            this.btnMultiSources.Text = "+ Sources";
            this.btnMultiSources.UseVisualStyleBackColor = false;

            // lblDestination
            this.lblDestination.AutoSize = true;
            this.lblDestination.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point);
            this.lblDestination.ForeColor = Color.FromArgb(17, 22, 23);
            this.lblDestination.Location = new Point(24, 158);
            this.lblDestination.Name = "lblDestination";
            this.lblDestination.Size = new Size(225, 15);
            this.lblDestination.Text = "Dossier de destination (Disque ou NAS)";

            // txtDestination
            this.txtDestination.BackColor = Color.FromArgb(247, 246, 242);
            this.txtDestination.BorderStyle = BorderStyle.FixedSingle;
            this.txtDestination.Font = new Font("Segoe UI", 9.5F, FontStyle.Regular, GraphicsUnit.Point);
            this.txtDestination.ForeColor = Color.FromArgb(17, 22, 23);
            this.txtDestination.Location = new Point(24, 180);
            this.txtDestination.Name = "txtDestination";
            this.txtDestination.Size = new Size(446, 24);

            // btnBrowseDestination
            this.btnBrowseDestination.BackColor = Color.FromArgb(247, 246, 242);
            this.btnBrowseDestination.Cursor = Cursors.Hand;
            this.btnBrowseDestination.FlatAppearance.BorderColor = Color.FromArgb(228, 226, 220);
            this.btnBrowseDestination.FlatAppearance.MouseOverBackColor = Color.FromArgb(240, 239, 234);
            this.btnBrowseDestination.FlatStyle = FlatStyle.Flat;
            this.btnBrowseDestination.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
            this.btnBrowseDestination.ForeColor = Color.FromArgb(17, 22, 23);
            this.btnBrowseDestination.Location = new Point(480, 178);
            this.btnBrowseDestination.Name = "btnBrowseDestination";
            this.btnBrowseDestination.Size = new Size(100, 28);
            this.btnBrowseDestination.Text = "Parcourir...";
            this.btnBrowseDestination.UseVisualStyleBackColor = false;

            // chkAutoBackup
            this.chkAutoBackup.AutoSize = true;
            this.chkAutoBackup.Font = new Font("Segoe UI", 9.5F, FontStyle.Regular, GraphicsUnit.Point);
            this.chkAutoBackup.ForeColor = Color.FromArgb(17, 22, 23);
            this.chkAutoBackup.Location = new Point(24, 224);
            this.chkAutoBackup.Name = "chkAutoBackup";
            this.chkAutoBackup.Size = new Size(250, 21);
            this.chkAutoBackup.Text = "Activer la sauvegarde automatique";
            this.chkAutoBackup.UseVisualStyleBackColor = true;

            // lblTime
            this.lblTime.AutoSize = true;
            this.lblTime.Font = new Font("Segoe UI", 9.5F, FontStyle.Regular, GraphicsUnit.Point);
            this.lblTime.ForeColor = Color.FromArgb(74, 85, 87);
            this.lblTime.Location = new Point(325, 225);
            this.lblTime.Name = "lblTime";
            this.lblTime.Size = new Size(52, 17);
            this.lblTime.Text = "Heure :";

            // dtpTime
            this.dtpTime.Font = new Font("Segoe UI", 9.5F, FontStyle.Regular, GraphicsUnit.Point);
            this.dtpTime.Format = DateTimePickerFormat.Time;
            this.dtpTime.Location = new Point(385, 222);
            this.dtpTime.Name = "dtpTime";
            this.dtpTime.ShowUpDown = true;
            this.dtpTime.Size = new Size(105, 24);

            // lblRetention
            this.lblRetention.AutoSize = true;
            this.lblRetention.Font = new Font("Segoe UI", 9.5F, FontStyle.Regular, GraphicsUnit.Point);
            this.lblRetention.ForeColor = Color.FromArgb(17, 22, 23);
            this.lblRetention.Location = new Point(24, 262);
            this.lblRetention.Name = "lblRetention";
            this.lblRetention.Size = new Size(155, 17);
            this.lblRetention.Text = "Conserver les données :";

            // numRetention
            this.numRetention.BackColor = Color.FromArgb(247, 246, 242);
            this.numRetention.BorderStyle = BorderStyle.FixedSingle;
            this.numRetention.Font = new Font("Segoe UI", 9.5F, FontStyle.Regular, GraphicsUnit.Point);
            this.numRetention.ForeColor = Color.FromArgb(17, 22, 23);
            this.numRetention.Location = new Point(198, 260);
            this.numRetention.Maximum = new decimal(new int[] { 3650, 0, 0, 0 });
            this.numRetention.Name = "numRetention";
            this.numRetention.Size = new Size(70, 24);

            // lblRetentionDays
            this.lblRetentionDays.AutoSize = true;
            this.lblRetentionDays.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
            this.lblRetentionDays.ForeColor = Color.FromArgb(110, 123, 125);
            this.lblRetentionDays.Location = new Point(278, 263);
            this.lblRetentionDays.Name = "lblRetentionDays";
            this.lblRetentionDays.Size = new Size(185, 15);
            this.lblRetentionDays.Text = "jours (0 = conservation infinie)";

            // chkStartWithWindows
            this.chkStartWithWindows.AutoSize = true;
            this.chkStartWithWindows.Font = new Font("Segoe UI", 9.5F, FontStyle.Regular, GraphicsUnit.Point);
            this.chkStartWithWindows.ForeColor = Color.FromArgb(17, 22, 23);
            this.chkStartWithWindows.Location = new Point(24, 298);
            this.chkStartWithWindows.Name = "chkStartWithWindows";
            this.chkStartWithWindows.Size = new Size(240, 21);
            this.chkStartWithWindows.Text = "Lancer au démarrage de Windows";
            this.chkStartWithWindows.UseVisualStyleBackColor = true;

            // lblModeBadge
            this.lblModeBadge.AutoSize = true;
            this.lblModeBadge.Font = new Font("Segoe UI", 8.8F, FontStyle.Bold, GraphicsUnit.Point);
            this.lblModeBadge.ForeColor = Color.FromArgb(110, 123, 125);
            this.lblModeBadge.Location = new Point(24, 323);
            this.lblModeBadge.Name = "lblModeBadge";
            this.lblModeBadge.Size = new Size(240, 15);
            this.lblModeBadge.Text = "Mode : Copie incrémentielle (Standard)";

            // btnOpenLogs
            this.btnOpenLogs.BackColor = Color.FromArgb(247, 246, 242);
            this.btnOpenLogs.Cursor = Cursors.Hand;
            this.btnOpenLogs.FlatAppearance.BorderColor = Color.FromArgb(228, 226, 220);
            this.btnOpenLogs.FlatAppearance.MouseOverBackColor = Color.FromArgb(240, 239, 234);
            this.btnOpenLogs.FlatStyle = FlatStyle.Flat;
            this.btnOpenLogs.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
            this.btnOpenLogs.ForeColor = Color.FromArgb(17, 22, 23);
            this.btnOpenLogs.Location = new Point(450, 302);
            this.btnOpenLogs.Name = "btnOpenLogs";
            this.btnOpenLogs.Size = new Size(130, 32);
            this.btnOpenLogs.Text = "Voir les logs";
            this.btnOpenLogs.UseVisualStyleBackColor = false;

            // panelStatus
            this.panelStatus.BackColor = Color.FromArgb(247, 246, 242);
            this.panelStatus.BorderStyle = BorderStyle.FixedSingle;
            this.panelStatus.Controls.Add(this.lblLastBackup);
            this.panelStatus.Controls.Add(this.progressBarBackup);
            this.panelStatus.Controls.Add(this.lblProgressStatus);
            this.panelStatus.Location = new Point(24, 348);
            this.panelStatus.Name = "panelStatus";
            this.panelStatus.Size = new Size(556, 86);

            // lblLastBackup
            this.lblLastBackup.AutoSize = true;
            this.lblLastBackup.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point);
            this.lblLastBackup.ForeColor = Color.FromArgb(74, 85, 87);
            this.lblLastBackup.Location = new Point(12, 10);
            this.lblLastBackup.Name = "lblLastBackup";
            this.lblLastBackup.Size = new Size(340, 15);
            this.lblLastBackup.Text = "Dernière sauvegarde : Aucune sauvegarde effectuée";

            // progressBarBackup
            this.progressBarBackup.Location = new Point(12, 33);
            this.progressBarBackup.Maximum = 100;
            this.progressBarBackup.Minimum = 0;
            this.progressBarBackup.Name = "progressBarBackup";
            this.progressBarBackup.Size = new Size(530, 18);
            this.progressBarBackup.Value = 0;

            // lblProgressStatus
            this.lblProgressStatus.AutoEllipsis = true;
            this.lblProgressStatus.Font = new Font("Segoe UI", 8.5F, FontStyle.Regular, GraphicsUnit.Point);
            this.lblProgressStatus.ForeColor = Color.FromArgb(110, 123, 125);
            this.lblProgressStatus.Location = new Point(12, 57);
            this.lblProgressStatus.Name = "lblProgressStatus";
            this.lblProgressStatus.Size = new Size(530, 18);
            this.lblProgressStatus.Text = "Prêt.";

            // btnManualBackup
            this.btnManualBackup.BackColor = Color.FromArgb(217, 119, 6);
            this.btnManualBackup.Cursor = Cursors.Hand;
            this.btnManualBackup.FlatAppearance.BorderSize = 0;
            this.btnManualBackup.FlatAppearance.MouseOverBackColor = Color.FromArgb(245, 158, 11);
            this.btnManualBackup.FlatStyle = FlatStyle.Flat;
            this.btnManualBackup.Font = new Font("Segoe UI", 10F, FontStyle.Bold, GraphicsUnit.Point);
            this.btnManualBackup.ForeColor = Color.White;
            this.btnManualBackup.Location = new Point(24, 448);
            this.btnManualBackup.Name = "btnManualBackup";
            this.btnManualBackup.Size = new Size(556, 44);
            this.btnManualBackup.Text = "Lancer la sauvegarde maintenant";
            this.btnManualBackup.UseVisualStyleBackColor = false;

            // btnStopBackup
            this.btnStopBackup.BackColor = Color.FromArgb(239, 68, 68);
            this.btnStopBackup.Cursor = Cursors.Hand;
            this.btnStopBackup.FlatAppearance.BorderSize = 0;
            this.btnStopBackup.FlatStyle = FlatStyle.Flat;
            this.btnStopBackup.Font = new Font("Segoe UI", 9.5F, FontStyle.Bold, GraphicsUnit.Point);
            this.btnStopBackup.ForeColor = Color.White;
            this.btnStopBackup.Location = new Point(470, 448);
            this.btnStopBackup.Name = "btnStopBackup";
            this.btnStopBackup.Size = new Size(110, 44);
            this.btnStopBackup.Text = "Arrêter";
            this.btnStopBackup.UseVisualStyleBackColor = false;
            this.btnStopBackup.Visible = false;

            // notifyIcon
            this.notifyIcon.ContextMenuStrip = this.contextMenuTray;
            this.notifyIcon.Text = "FenmeZa";
            this.notifyIcon.Visible = false;

            // contextMenuTray
            this.contextMenuTray.Items.AddRange(new ToolStripItem[] { this.menuItemOpen, this.menuItemExit });
            this.contextMenuTray.Name = "contextMenuTray";
            this.contextMenuTray.Size = new Size(114, 48);

            // menuItemOpen
            this.menuItemOpen.Name = "menuItemOpen";
            this.menuItemOpen.Size = new Size(113, 22);
            this.menuItemOpen.Text = "Ouvrir";

            // menuItemExit
            this.menuItemExit.Name = "menuItemExit";
            this.menuItemExit.Size = new Size(113, 22);
            this.menuItemExit.Text = "Quitter";

            // Form1
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(604, 512);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblBrandTitle);
            this.Controls.Add(this.lblBrandSubtitle);
            this.Controls.Add(this.btnLicense);
            this.Controls.Add(this.btnSettings);
            this.Controls.Add(this.panelStatus);
            this.Controls.Add(this.btnStopBackup);
            this.Controls.Add(this.btnManualBackup);
            this.Controls.Add(this.btnOpenLogs);
            this.Controls.Add(this.lblModeBadge);
            this.Controls.Add(this.chkStartWithWindows);
            this.Controls.Add(this.lblRetentionDays);
            this.Controls.Add(this.numRetention);
            this.Controls.Add(this.lblRetention);
            this.Controls.Add(this.dtpTime);
            this.Controls.Add(this.lblTime);
            this.Controls.Add(this.chkAutoBackup);
            this.Controls.Add(this.btnBrowseDestination);
            this.Controls.Add(this.txtDestination);
            this.Controls.Add(this.lblDestination);
            this.Controls.Add(this.btnMultiSources);
            this.Controls.Add(this.btnBrowseSource);
            this.Controls.Add(this.txtSource);
            this.Controls.Add(this.lblSource);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "FenmeZa — Sauvegarde Automatisée";
            ((System.ComponentModel.ISupportInitialize)this.numRetention).EndInit();
            this.contextMenuTray.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.pictureBox1).EndInit();
            this.panelStatus.ResumeLayout(false);
            this.panelStatus.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
