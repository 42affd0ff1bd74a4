/*
 * Edits an AppConfig in a modal dialog whose controls come from InitializeComponent. The
 * constructor copies the config into the controls through LoadConfig and enables premium controls
 * only when Config.IsProActive() returns true. On save, the network-share credentials are always
 * written back, but every other field is copied into Config only while the licence is active, and
 * then Config.Save() persists it. The decrypt, webhook-test and e-mail-test buttons run their
 * blocking work on a thread-pool task and disable their own button until it finishes, so a second
 * click can't start an overlapping run.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenmeZa
{
    public partial class SettingsForm : Form
    {
        /// <summary>
        /// Holds the caller's object itself, so the saves in BtnSave_Click change it in place
        /// before it is persisted.
        /// </summary>
        public AppConfig Config { get; set; }

        public SettingsForm(AppConfig config)
        {
            // Controls must exist before LoadConfig writes to them; the click handlers are
            // attached only afterwards, so filling the fields can't fire any of them.
            InitializeComponent();
            this.DoubleBuffered = true;
            Config = config;
            LoadConfig();
            btnSave.Click += BtnSave_Click;
            btnCancel.Click += BtnCancel_Click;
            btnTestEmail.Click += BtnTestEmail_Click;
            btnTestWebhook.Click += BtnTestWebhook_Click;
            btnDecryptArchive.Click += BtnDecryptArchive_Click;
        }

        /// <summary>
        /// Paints a 4-pixel band across the top of the client area, running orange to amber to
        /// teal. The ColorBlend stops at 0, 0.5 and 1 replace the brush's two-colour gradient.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            var rect = new Rectangle(0, 0, this.ClientSize.Width, 4);
            using (var brush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, Color.FromArgb(217, 119, 6), Color.FromArgb(20, 184, 166), System.Drawing.Drawing2D.LinearGradientMode.Horizontal)) {
                var blend = new System.Drawing.Drawing2D.ColorBlend();
                blend.Colors = new Color[] { Color.FromArgb(217, 119, 6), Color.FromArgb(245, 158, 11), Color.FromArgb(20, 184, 166) };
                blend.Positions = new float[] { 0f, 0.5f, 1f };
                brush.InterpolationColors = blend;
                e.Graphics.FillRectangle(brush, rect);
            }
        }

        private void LoadConfig()
        {
            // Read once, then used both to set the Enabled states and to pick the notice text and
            // colour.
            bool isPro = Config.IsProActive();

            txtSmtpServer.Text = Config.SmtpServer;
            // NumericUpDown.Value throws when given a value outside Minimum..Maximum, so the
            // stored port is clamped first. A stored 0 becomes 1, and 70000 becomes 65535.
            numSmtpPort.Value = Math.Max(numSmtpPort.Minimum, Math.Min(numSmtpPort.Maximum, Config.SmtpPort));
            chkSmtpSsl.Checked = Config.SmtpSsl;
            txtSmtpUser.Text = Config.SmtpUser;
            txtSmtpPass.Text = Config.SmtpPass;
            txtFrom.Text = Config.FromEmail;
            txtTo.Text = Config.ToEmails;
            txtWebhookUrl.Text = Config.WebhookUrl;

            txtNasUser.Text = Config.NasUser;
            txtNasPass.Text = Config.NasPass;

            // Maps the stored mode string to the combo order set in the designer. Any value other
            // than "ZipAes" or "Zip", including null, selects index 0.
            if (Config.BackupMode == "ZipAes")
                cmbBackupMode.SelectedIndex = 2;
            else if (Config.BackupMode == "Zip")
                cmbBackupMode.SelectedIndex = 1;
            else
                cmbBackupMode.SelectedIndex = 0;

            txtArchivePass.Text = Config.ArchivePassword;
            txtExclusions.Text = Config.ExclusionPatterns;

            chkInterval.Checked = Config.UseIntervalSchedule;
            // Same clamping as the port, to 1..24. A stored 48 shows as 24, and 0 shows as 1.
            numIntervalHours.Value = Math.Max(numIntervalHours.Minimum, Math.Min(numIntervalHours.Maximum, Config.IntervalHours));

            // Days are a comma-separated list where 0 is Sunday and 1 to 6 are Monday to Saturday.
            // A null setting falls back to all seven days, and each box is checked when its digit
            // appears anywhere in the string.
            string days = Config.ActiveDays ?? "1,2,3,4,5,6,0";
            chkDayMon.Checked = days.Contains("1");
            chkDayTue.Checked = days.Contains("2");
            chkDayWed.Checked = days.Contains("3");
            chkDayThu.Checked = days.Contains("4");
            chkDayFri.Checked = days.Contains("5");
            chkDaySat.Checked = days.Contains("6");
            chkDaySun.Checked = days.Contains("0");

            // The group stays enabled so that the archive password and decrypt button remain
            // usable without a licence, while the mode and exclusion controls follow isPro
            // individually.
            groupBoxProMode.Enabled = true;
            cmbBackupMode.Enabled = isPro;
            txtExclusions.Enabled = isPro;
            txtArchivePass.Enabled = true; // Champ mot de passe AES TOUJOURS saisissable
            btnDecryptArchive.Enabled = true; // Bouton de décryptage TOUJOURS actif
            groupBoxProSchedule.Enabled = isPro;
            groupBoxSMTP.Enabled = isPro;
            groupBoxWebhook.Enabled = isPro;

            string msg = isPro ? "★ Édition PRO Active : toutes les options avancées sont déverrouillées." : "🔒 Édition Standard : activez une licence PRO sur l'écran principal pour débloquer ces options.";
            Color col = isPro ? Color.FromArgb(15, 118, 110) : Color.FromArgb(217, 119, 6);

            lblProNotice.Text = msg;
            lblProNotice.ForeColor = col;

            lblAlertsProNotice.Text = msg;
            lblAlertsProNotice.ForeColor = col;
        }

        private void BtnSave_Click(object sender, EventArgs e)
        {
            // Network-share credentials are saved whatever the licence state. The password is kept
            // untrimmed because spaces can belong to it.
            Config.NasUser = txtNasUser.Text.Trim();
            Config.NasPass = txtNasPass.Text;

            // Premium fields are copied only under an active licence. Otherwise Config keeps its
            // loaded values even if the user typed into the fields that stay enabled.
            if (Config.IsProActive())
            {
                Config.SmtpServer = txtSmtpServer.Text.Trim();
                Config.SmtpPort = (int)numSmtpPort.Value;
                Config.SmtpSsl = chkSmtpSsl.Checked;
                Config.SmtpUser = txtSmtpUser.Text.Trim();
                Config.SmtpPass = txtSmtpPass.Text;
                Config.FromEmail = txtFrom.Text.Trim();
                Config.ToEmails = txtTo.Text.Trim();
                Config.WebhookUrl = txtWebhookUrl.Text.Trim();

                // Inverse of the mapping in LoadConfig. Index 0 is written as "Incremental", so a
                // stored value that was unrecognised on load comes back as "Incremental" here.
                if (cmbBackupMode.SelectedIndex == 2)
                    Config.BackupMode = "ZipAes";
                else if (cmbBackupMode.SelectedIndex == 1)
                    Config.BackupMode = "Zip";
                else
                    Config.BackupMode = "Incremental";

                // Encrypted mode with a blank or whitespace-only password aborts the save with a
                // warning, leaving the dialog open without calling Config.Save().
                if (Config.BackupMode == "ZipAes" && string.IsNullOrWhiteSpace(txtArchivePass.Text))
                {
                    MessageBox.Show("Veuillez saisir un mot de passe pour le chiffrement AES-256 de l'archive.", "Mot de passe requis", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                Config.ArchivePassword = txtArchivePass.Text;
                Config.ExclusionPatterns = txtExclusions.Text.Trim();

                Config.UseIntervalSchedule = chkInterval.Checked;
                Config.IntervalHours = (int)numIntervalHours.Value;

                // Rebuilt in Monday-to-Sunday order, using the same digits LoadConfig looks for.
                // Checking only Monday and Sunday stores "1,0".
                var selectedDays = new List<string>();
                if (chkDayMon.Checked) selectedDays.Add("1");
                if (chkDayTue.Checked) selectedDays.Add("2");
                if (chkDayWed.Checked) selectedDays.Add("3");
                if (chkDayThu.Checked) selectedDays.Add("4");
                if (chkDayFri.Checked) selectedDays.Add("5");
                if (chkDaySat.Checked) selectedDays.Add("6");
                if (chkDaySun.Checked) selectedDays.Add("0");

                Config.ActiveDays = string.Join(",", selectedDays);
            }

            // Reached with or without a licence. The OK result tells the caller that Config was
            // persisted.
            Config.Save();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Decrypts a chosen file with the password currently typed in the AES field, not the saved
        /// one. It writes the output beside the source after asking before it replaces an existing
        /// file.
        /// </summary>
        private async void BtnDecryptArchive_Click(object sender, EventArgs e) {
            using (var ofd = new OpenFileDialog()) {
                ofd.Filter = "Archives chiffrées FenmeZa (*.azenc)|*.azenc|Tous les fichiers (*.*)|*.*";
                ofd.Title = "Sélectionner l'archive chiffrée .azenc à restaurer";

                if (ofd.ShowDialog() == DialogResult.OK) {
                    string pass = txtArchivePass.Text;
                    if (string.IsNullOrWhiteSpace(pass)) {
                        MessageBox.Show("Veuillez renseigner le mot de passe de déchiffrement dans le champ 'Mot de passe AES'.", "Mot de passe requis", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // Six characters is the length of ".azenc". "backup.zip.azenc" becomes
                    // "backup.zip", while a file without that extension, such as "data.bin",
                    // becomes "data.bin.zip".
                    string outZip = ofd.FileName.EndsWith(".azenc", StringComparison.OrdinalIgnoreCase)
                        ? ofd.FileName.Substring(0, ofd.FileName.Length - 6) // retire ".azenc"
                        : ofd.FileName + ".zip";

                    if (System.IO.File.Exists(outZip)) {
                        var resultOverwrite = MessageBox.Show(
                            "Le fichier de destination existe déjà :\r\n" + outZip + "\r\n\r\nVoulez-vous le remplacer ?",
                            "Confirmation d'écrasement",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question);
                        if (resultOverwrite != DialogResult.Yes) return;
                    }

                    // Captured into locals so the background task doesn't read the dialog or its
                    // controls off the UI thread.
                    string sourceFile = ofd.FileName;
                    btnDecryptArchive.Enabled = false;
                    btnDecryptArchive.Text = "Déchiffrement...";

                    try {
                        await Task.Run(() => BackupEngine.DecryptFileAes256(sourceFile, outZip, pass));
                        // The form may have been closed while the task ran, so the dialog and
                        // button are touched only if it still exists.
                        if (!this.IsDisposed) {
                            MessageBox.Show("Archive déchiffrée avec succès :\r\n" + outZip, "FenmeZa PRO — Déchiffrement réussi", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                    catch (Exception ex) {
                        if (!this.IsDisposed) {
                            MessageBox.Show("Échec du déchiffrement (vérifiez le mot de passe) :\r\n" + ex.Message, "Erreur de déchiffrement", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    finally {
                        if (!this.IsDisposed) {
                            btnDecryptArchive.Enabled = true;
                            btnDecryptArchive.Text = "Déchiffrer .azenc...";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends one fixed test message to the trimmed URL through BackupEngine.SendWebhookMessage
        /// on a worker thread. An exception it throws surfaces here through await and is shown to
        /// the user.
        /// </summary>
        private async void BtnTestWebhook_Click(object sender, EventArgs e) {
            string url = txtWebhookUrl.Text.Trim();
            if (string.IsNullOrWhiteSpace(url)) {
                MessageBox.Show("Veuillez saisir l'URL du Webhook (Discord, Teams ou Slack).", "FenmeZa PRO", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            btnTestWebhook.Enabled = false;
            try {
                await Task.Run(() => BackupEngine.SendWebhookMessage(url, "✅ **[FenmeZa PRO]** Test de notification Webhook réussi !"));
                MessageBox.Show("Notification Webhook envoyée avec succès !", "FenmeZa PRO", MessageBoxButtons.OK, MessageBoxIcon.Information);
            } catch (Exception ex) {
                MessageBox.Show("Erreur Webhook : " + ex.Message, "FenmeZa PRO", MessageBoxButtons.OK, MessageBoxIcon.Error);
            } finally {
                btnTestWebhook.Enabled = true;
            }
        }

        /// <summary>
        /// All field values are read on the UI thread before Task.Run, because the lambda must not
        /// touch controls. The same values are validated and then used to send one test mail.
        /// </summary>
        private async void BtnTestEmail_Click(object sender, EventArgs e) {
            string smtpServer = txtSmtpServer.Text.Trim();
            int smtpPort = (int)numSmtpPort.Value;
            bool smtpSsl = chkSmtpSsl.Checked;
            string smtpUser = txtSmtpUser.Text.Trim();
            string smtpPass = txtSmtpPass.Text;
            string fromEmail = txtFrom.Text.Trim();
            string toEmails = txtTo.Text.Trim();

            if (string.IsNullOrWhiteSpace(smtpServer) || string.IsNullOrWhiteSpace(fromEmail) || string.IsNullOrWhiteSpace(toEmails)) {
                MessageBox.Show("Veuillez remplir le serveur SMTP, l'adresse d'expéditeur et au moins un destinataire.", "FenmeZa — Champs requis", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            btnTestEmail.Enabled = false;
            btnTestEmail.Text = "Envoi...";

            try {
                await Task.Run(() => {
                    // The OR adds TLS 1.2 to the process-wide protocol set without removing
                    // protocols already enabled. This affects every later ServicePointManager
                    // connection, not only this client.
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                    using (var mail = new MailMessage()) {
                        mail.From = new MailAddress(fromEmail);
                        foreach (string addr in toEmails.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)) {
                            mail.To.Add(addr.Trim());
                        }
                        mail.Subject = "[FenmeZa] Test de configuration SMTP";
                        mail.Body = "Ceci est un e-mail de test envoyé depuis FenmeZa.";

                        using (var client = new SmtpClient(smtpServer, smtpPort)) {
                            // Credentials are attached only when a user name is given. Otherwise
                            // the client sends without authenticating, even if a password was
                            // typed.
                            if (!string.IsNullOrWhiteSpace(smtpUser)) {
                                client.Credentials = new NetworkCredential(smtpUser, smtpPass);
                            }
                            client.EnableSsl = smtpSsl;
                            client.Send(mail);
                        }
                    }
                });

                MessageBox.Show("E-mail de test envoyé avec succès !", "FenmeZa — Succès", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex) {
                MessageBox.Show("Erreur d'envoi : " + ex.Message, "FenmeZa — Erreur SMTP", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally {
                // Restores the button in every case, because a malformed address or an SMTP
                // failure throws out of the task and is reported by the catch above.
                btnTestEmail.Enabled = true;
                btnTestEmail.Text = "Test d'envoi";
            }
        }
    }
}
