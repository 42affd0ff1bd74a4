namespace FenmeZa
{
    public partial class SettingsForm
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPro;
        private System.Windows.Forms.TabPage tabAlerts;
        private System.Windows.Forms.TabPage tabNetwork;

        private System.Windows.Forms.Label lblProNotice;
        private System.Windows.Forms.Label lblAlertsProNotice;

        // Onglet PRO
        private System.Windows.Forms.GroupBox groupBoxProMode;
        private System.Windows.Forms.Label lblBackupMode;
        private System.Windows.Forms.ComboBox cmbBackupMode;
        private System.Windows.Forms.Label lblArchivePass;
        private System.Windows.Forms.TextBox txtArchivePass;
        private System.Windows.Forms.Button btnDecryptArchive;
        private System.Windows.Forms.Label lblExclusions;
        private System.Windows.Forms.TextBox txtExclusions;

        private System.Windows.Forms.GroupBox groupBoxProSchedule;
        private System.Windows.Forms.CheckBox chkInterval;
        private System.Windows.Forms.NumericUpDown numIntervalHours;
        private System.Windows.Forms.Label lblIntervalHours;
        private System.Windows.Forms.Label lblDays;
        private System.Windows.Forms.CheckBox chkDayMon;
        private System.Windows.Forms.CheckBox chkDayTue;
        private System.Windows.Forms.CheckBox chkDayWed;
        private System.Windows.Forms.CheckBox chkDayThu;
        private System.Windows.Forms.CheckBox chkDayFri;
        private System.Windows.Forms.CheckBox chkDaySat;
        private System.Windows.Forms.CheckBox chkDaySun;

        // Onglet Notifications PRO
        private System.Windows.Forms.GroupBox groupBoxSMTP;
        private System.Windows.Forms.Label lblSmtpServer;
        private System.Windows.Forms.TextBox txtSmtpServer;
        private System.Windows.Forms.Label lblSmtpPort;
        private System.Windows.Forms.NumericUpDown numSmtpPort;
        private System.Windows.Forms.CheckBox chkSmtpSsl;
        private System.Windows.Forms.Label lblSmtpUser;
        private System.Windows.Forms.TextBox txtSmtpUser;
        private System.Windows.Forms.Label lblSmtpPass;
        private System.Windows.Forms.TextBox txtSmtpPass;
        private System.Windows.Forms.Label lblFrom;
        private System.Windows.Forms.TextBox txtFrom;
        private System.Windows.Forms.Label lblTo;
        private System.Windows.Forms.TextBox txtTo;
        private System.Windows.Forms.Button btnTestEmail;

        private System.Windows.Forms.GroupBox groupBoxWebhook;
        private System.Windows.Forms.Label lblWebhookUrl;
        private System.Windows.Forms.TextBox txtWebhookUrl;
        private System.Windows.Forms.Button btnTestWebhook;

        // Onglet Réseau
        private System.Windows.Forms.GroupBox groupBoxNAS;
        private System.Windows.Forms.Label lblNasUser;
        private System.Windows.Forms.TextBox txtNasUser;
        private System.Windows.Forms.Label lblNasPass;
        private System.Windows.Forms.TextBox txtNasPass;

        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Composants Designer
        private void InitializeComponent()
        {
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPro = new System.Windows.Forms.TabPage();
            this.tabAlerts = new System.Windows.Forms.TabPage();
            this.tabNetwork = new System.Windows.Forms.TabPage();

            this.lblProNotice = new System.Windows.Forms.Label();
            this.groupBoxProMode = new System.Windows.Forms.GroupBox();
            this.lblBackupMode = new System.Windows.Forms.Label();
            this.cmbBackupMode = new System.Windows.Forms.ComboBox();
            this.lblArchivePass = new System.Windows.Forms.Label();
            this.txtArchivePass = new System.Windows.Forms.TextBox();
            this.btnDecryptArchive = new System.Windows.Forms.Button();
            this.lblExclusions = new System.Windows.Forms.Label();
            this.txtExclusions = new System.Windows.Forms.TextBox();
            this.groupBoxProSchedule = new System.Windows.Forms.GroupBox();
            this.chkInterval = new System.Windows.Forms.CheckBox();
            this.numIntervalHours = new System.Windows.Forms.NumericUpDown();
            this.lblIntervalHours = new System.Windows.Forms.Label();
            this.lblDays = new System.Windows.Forms.Label();
            this.chkDayMon = new System.Windows.Forms.CheckBox();
            this.chkDayTue = new System.Windows.Forms.CheckBox();
            this.chkDayWed = new System.Windows.Forms.CheckBox();
            this.chkDayThu = new System.Windows.Forms.CheckBox();
            this.chkDayFri = new System.Windows.Forms.CheckBox();
            this.chkDaySat = new System.Windows.Forms.CheckBox();
            this.chkDaySun = new System.Windows.Forms.CheckBox();

            this.lblAlertsProNotice = new System.Windows.Forms.Label();
            this.groupBoxSMTP = new System.Windows.Forms.GroupBox();
            this.lblSmtpServer = new System.Windows.Forms.Label();
            this.txtSmtpServer = new System.Windows.Forms.TextBox();
            this.lblSmtpPort = new System.Windows.Forms.Label();
            this.numSmtpPort = new System.Windows.Forms.NumericUpDown();
            this.chkSmtpSsl = new System.Windows.Forms.CheckBox();
            this.lblSmtpUser = new System.Windows.Forms.Label();
            this.txtSmtpUser = new System.Windows.Forms.TextBox();
            this.lblSmtpPass = new System.Windows.Forms.Label();
            this.txtSmtpPass = new System.Windows.Forms.TextBox();
            this.lblFrom = new System.Windows.Forms.Label();
            this.txtFrom = new System.Windows.Forms.TextBox();
            this.lblTo = new System.Windows.Forms.Label();
            this.txtTo = new System.Windows.Forms.TextBox();
            this.btnTestEmail = new System.Windows.Forms.Button();
            this.groupBoxWebhook = new System.Windows.Forms.GroupBox();
            this.lblWebhookUrl = new System.Windows.Forms.Label();
            this.txtWebhookUrl = new System.Windows.Forms.TextBox();
            this.btnTestWebhook = new System.Windows.Forms.Button();

            this.groupBoxNAS = new System.Windows.Forms.GroupBox();
            this.lblNasUser = new System.Windows.Forms.Label();
            this.txtNasUser = new System.Windows.Forms.TextBox();
            this.lblNasPass = new System.Windows.Forms.Label();
            this.txtNasPass = new System.Windows.Forms.TextBox();

            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tabControl.SuspendLayout();
            this.tabPro.SuspendLayout();
            this.tabAlerts.SuspendLayout();
            this.tabNetwork.SuspendLayout();
            this.groupBoxProMode.SuspendLayout();
            this.groupBoxProSchedule.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numIntervalHours)).BeginInit();
            this.groupBoxSMTP.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSmtpPort)).BeginInit();
            this.groupBoxWebhook.SuspendLayout();
            this.groupBoxNAS.SuspendLayout();
            this.SuspendLayout();

            // tabControl
            this.tabControl.Controls.Add(this.tabPro);
            this.tabControl.Controls.Add(this.tabAlerts);
            this.tabControl.Controls.Add(this.tabNetwork);
            this.tabControl.Font = new System.Drawing.Font("Segoe UI", 9.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.tabControl.Location = new System.Drawing.Point(16, 16);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(568, 425);

            // tabPro
            this.tabPro.BackColor = System.Drawing.Color.White;
            this.tabPro.Controls.Add(this.lblProNotice);
            this.tabPro.Controls.Add(this.groupBoxProMode);
            this.tabPro.Controls.Add(this.groupBoxProSchedule);
            this.tabPro.Location = new System.Drawing.Point(4, 25);
            this.tabPro.Name = "tabPro";
            this.tabPro.Padding = new System.Windows.Forms.Padding(3);
            this.tabPro.Size = new System.Drawing.Size(560, 396);
            this.tabPro.Text = "★ Options & Sécurité [PRO]";

            // lblProNotice
            this.lblProNotice.AutoEllipsis = true;
            this.lblProNotice.AutoSize = false;
            this.lblProNotice.Font = new System.Drawing.Font("Segoe UI", 8.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.lblProNotice.ForeColor = System.Drawing.Color.FromArgb(217, 119, 6);
            this.lblProNotice.Location = new System.Drawing.Point(14, 10);
            this.lblProNotice.Name = "lblProNotice";
            this.lblProNotice.Size = new System.Drawing.Size(532, 22);
            this.lblProNotice.Text = "Options avancées FenmeZa PRO";

            // groupBoxProMode
            this.groupBoxProMode.Controls.Add(this.lblBackupMode);
            this.groupBoxProMode.Controls.Add(this.cmbBackupMode);
            this.groupBoxProMode.Controls.Add(this.lblArchivePass);
            this.groupBoxProMode.Controls.Add(this.txtArchivePass);
            this.groupBoxProMode.Controls.Add(this.btnDecryptArchive);
            this.groupBoxProMode.Controls.Add(this.lblExclusions);
            this.groupBoxProMode.Controls.Add(this.txtExclusions);
            this.groupBoxProMode.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.groupBoxProMode.Location = new System.Drawing.Point(14, 36);
            this.groupBoxProMode.Name = "groupBoxProMode";
            this.groupBoxProMode.Size = new System.Drawing.Size(532, 198);
            this.groupBoxProMode.TabStop = false;
            this.groupBoxProMode.Text = "Mode d'archivage, Chiffrement AES-256 & Filtres [PRO]";

            // lblBackupMode
            this.lblBackupMode.AutoSize = true;
            this.lblBackupMode.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.lblBackupMode.Location = new System.Drawing.Point(16, 34);
            this.lblBackupMode.Text = "Mode de sauvegarde :";

            // cmbBackupMode
            this.cmbBackupMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBackupMode.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.cmbBackupMode.Items.AddRange(new object[] {
                "Copie incrémentielle (Rapide)",
                "Archive .ZIP horodatée (Compression)",
                "Archive .ZIP + Chiffrement AES-256 (.azenc)"
            });
            this.cmbBackupMode.Location = new System.Drawing.Point(185, 30);
            this.cmbBackupMode.Size = new System.Drawing.Size(330, 26);

            // lblArchivePass
            this.lblArchivePass.AutoSize = true;
            this.lblArchivePass.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.lblArchivePass.Location = new System.Drawing.Point(16, 76);
            this.lblArchivePass.Text = "Mot de passe AES :";

            // txtArchivePass
            this.txtArchivePass.BackColor = System.Drawing.Color.FromArgb(247, 246, 242);
            this.txtArchivePass.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtArchivePass.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.txtArchivePass.Location = new System.Drawing.Point(185, 74);
            this.txtArchivePass.PasswordChar = '*';
            this.txtArchivePass.Size = new System.Drawing.Size(165, 25);

            // btnDecryptArchive
            this.btnDecryptArchive.BackColor = System.Drawing.Color.FromArgb(247, 246, 242);
            this.btnDecryptArchive.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnDecryptArchive.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(228, 226, 220);
            this.btnDecryptArchive.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDecryptArchive.Font = new System.Drawing.Font("Segoe UI", 8.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.btnDecryptArchive.Location = new System.Drawing.Point(358, 70);
            this.btnDecryptArchive.Size = new System.Drawing.Size(157, 32);
            this.btnDecryptArchive.Text = "Déchiffrer .azenc...";

            // lblExclusions
            this.lblExclusions.AutoSize = true;
            this.lblExclusions.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.lblExclusions.Location = new System.Drawing.Point(16, 118);
            this.lblExclusions.Text = "Exclusions (ex: *.tmp; *.log; node_modules; .git) :";

            // txtExclusions
            this.txtExclusions.BackColor = System.Drawing.Color.FromArgb(247, 246, 242);
            this.txtExclusions.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtExclusions.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.txtExclusions.Location = new System.Drawing.Point(16, 144);
            this.txtExclusions.Size = new System.Drawing.Size(499, 25);

            // groupBoxProSchedule
            this.groupBoxProSchedule.Controls.Add(this.chkInterval);
            this.groupBoxProSchedule.Controls.Add(this.numIntervalHours);
            this.groupBoxProSchedule.Controls.Add(this.lblIntervalHours);
            this.groupBoxProSchedule.Controls.Add(this.lblDays);
            this.groupBoxProSchedule.Controls.Add(this.chkDayMon);
            this.groupBoxProSchedule.Controls.Add(this.chkDayTue);
            this.groupBoxProSchedule.Controls.Add(this.chkDayWed);
            this.groupBoxProSchedule.Controls.Add(this.chkDayThu);
            this.groupBoxProSchedule.Controls.Add(this.chkDayFri);
            this.groupBoxProSchedule.Controls.Add(this.chkDaySat);
            this.groupBoxProSchedule.Controls.Add(this.chkDaySun);
            this.groupBoxProSchedule.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.groupBoxProSchedule.Location = new System.Drawing.Point(14, 246);
            this.groupBoxProSchedule.Name = "groupBoxProSchedule";
            this.groupBoxProSchedule.Size = new System.Drawing.Size(532, 132);
            this.groupBoxProSchedule.TabStop = false;
            this.groupBoxProSchedule.Text = "Planification Avancée [PRO]";

            // chkInterval
            this.chkInterval.AutoSize = true;
            this.chkInterval.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.chkInterval.Location = new System.Drawing.Point(16, 32);
            this.chkInterval.Text = "Exécuter toutes les";

            // numIntervalHours
            this.numIntervalHours.BackColor = System.Drawing.Color.FromArgb(247, 246, 242);
            this.numIntervalHours.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.numIntervalHours.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.numIntervalHours.Location = new System.Drawing.Point(185, 30);
            this.numIntervalHours.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numIntervalHours.Maximum = new decimal(new int[] { 24, 0, 0, 0 });
            this.numIntervalHours.Size = new System.Drawing.Size(65, 25);
            this.numIntervalHours.Value = new decimal(new int[] { 4, 0, 0, 0 });

            // lblIntervalHours
            this.lblIntervalHours.AutoSize = true;
            this.lblIntervalHours.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.lblIntervalHours.Location = new System.Drawing.Point(258, 33);
            this.lblIntervalHours.Text = "heure(s)";

            // lblDays
            this.lblDays.AutoSize = true;
            this.lblDays.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.lblDays.Location = new System.Drawing.Point(16, 68);
            this.lblDays.Text = "Jours actifs :";

            // chkDayMon
            this.chkDayMon.AutoSize = true;
            this.chkDayMon.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkDayMon.Location = new System.Drawing.Point(16, 92);
            this.chkDayMon.Text = "Lun";

            // chkDayTue
            this.chkDayTue.AutoSize = true;
            this.chkDayTue.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkDayTue.Location = new System.Drawing.Point(86, 92);
            this.chkDayTue.Text = "Mar";

            // chkDayWed
            this.chkDayWed.AutoSize = true;
            this.chkDayWed.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkDayWed.Location = new System.Drawing.Point(156, 92);
            this.chkDayWed.Text = "Mer";

            // chkDayThu
            this.chkDayThu.AutoSize = true;
            this.chkDayThu.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkDayThu.Location = new System.Drawing.Point(226, 92);
            this.chkDayThu.Text = "Jeu";

            // chkDayFri
            this.chkDayFri.AutoSize = true;
            this.chkDayFri.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkDayFri.Location = new System.Drawing.Point(296, 92);
            this.chkDayFri.Text = "Ven";

            // chkDaySat
            this.chkDaySat.AutoSize = true;
            this.chkDaySat.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkDaySat.Location = new System.Drawing.Point(366, 92);
            this.chkDaySat.Text = "Sam";

            // chkDaySun
            this.chkDaySun.AutoSize = true;
            this.chkDaySun.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkDaySun.Location = new System.Drawing.Point(436, 92);
            this.chkDaySun.Text = "Dim";

            // tabAlerts
            this.tabAlerts.BackColor = System.Drawing.Color.White;
            this.tabAlerts.Controls.Add(this.lblAlertsProNotice);
            this.tabAlerts.Controls.Add(this.groupBoxSMTP);
            this.tabAlerts.Controls.Add(this.groupBoxWebhook);
            this.tabAlerts.Location = new System.Drawing.Point(4, 25);
            this.tabAlerts.Name = "tabAlerts";
            this.tabAlerts.Size = new System.Drawing.Size(560, 396);
            this.tabAlerts.Text = "E-mail SMTP & Webhook [PRO]";

            // lblAlertsProNotice
            this.lblAlertsProNotice.AutoEllipsis = true;
            this.lblAlertsProNotice.AutoSize = false;
            this.lblAlertsProNotice.Font = new System.Drawing.Font("Segoe UI", 8.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.lblAlertsProNotice.ForeColor = System.Drawing.Color.FromArgb(217, 119, 6);
            this.lblAlertsProNotice.Location = new System.Drawing.Point(14, 10);
            this.lblAlertsProNotice.Name = "lblAlertsProNotice";
            this.lblAlertsProNotice.Size = new System.Drawing.Size(532, 22);
            this.lblAlertsProNotice.Text = "Notifications avancées FenmeZa PRO";

            // groupBoxSMTP
            this.groupBoxSMTP.Controls.Add(this.chkSmtpSsl);
            this.groupBoxSMTP.Controls.Add(this.btnTestEmail);
            this.groupBoxSMTP.Controls.Add(this.txtTo);
            this.groupBoxSMTP.Controls.Add(this.lblTo);
            this.groupBoxSMTP.Controls.Add(this.txtFrom);
            this.groupBoxSMTP.Controls.Add(this.lblFrom);
            this.groupBoxSMTP.Controls.Add(this.txtSmtpPass);
            this.groupBoxSMTP.Controls.Add(this.lblSmtpPass);
            this.groupBoxSMTP.Controls.Add(this.txtSmtpUser);
            this.groupBoxSMTP.Controls.Add(this.lblSmtpUser);
            this.groupBoxSMTP.Controls.Add(this.numSmtpPort);
            this.groupBoxSMTP.Controls.Add(this.lblSmtpPort);
            this.groupBoxSMTP.Controls.Add(this.txtSmtpServer);
            this.groupBoxSMTP.Controls.Add(this.lblSmtpServer);
            this.groupBoxSMTP.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.groupBoxSMTP.Location = new System.Drawing.Point(14, 36);
            this.groupBoxSMTP.Size = new System.Drawing.Size(532, 252);
            this.groupBoxSMTP.TabStop = false;
            this.groupBoxSMTP.Text = "Paramètres E-mail SMTP [PRO]";

            // lblSmtpServer
            this.lblSmtpServer.AutoSize = true;
            this.lblSmtpServer.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblSmtpServer.Location = new System.Drawing.Point(18, 30);
            this.lblSmtpServer.Text = "Serveur SMTP :";

            // txtSmtpServer
            this.txtSmtpServer.BackColor = System.Drawing.Color.FromArgb(247, 246, 242);
            this.txtSmtpServer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSmtpServer.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtSmtpServer.Location = new System.Drawing.Point(145, 27);
            this.txtSmtpServer.Size = new System.Drawing.Size(215, 25);

            // lblSmtpPort
            this.lblSmtpPort.AutoSize = true;
            this.lblSmtpPort.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblSmtpPort.Location = new System.Drawing.Point(370, 30);
            this.lblSmtpPort.Text = "Port :";

            // numSmtpPort
            this.numSmtpPort.BackColor = System.Drawing.Color.FromArgb(247, 246, 242);
            this.numSmtpPort.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.numSmtpPort.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.numSmtpPort.Location = new System.Drawing.Point(425, 27);
            this.numSmtpPort.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numSmtpPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.numSmtpPort.Size = new System.Drawing.Size(75, 25);
            this.numSmtpPort.Value = new decimal(new int[] { 587, 0, 0, 0 });

            // lblSmtpUser
            this.lblSmtpUser.AutoSize = true;
            this.lblSmtpUser.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblSmtpUser.Location = new System.Drawing.Point(18, 66);
            this.lblSmtpUser.Text = "Identifiant :";

            // txtSmtpUser
            this.txtSmtpUser.BackColor = System.Drawing.Color.FromArgb(247, 246, 242);
            this.txtSmtpUser.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSmtpUser.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtSmtpUser.Location = new System.Drawing.Point(145, 63);
            this.txtSmtpUser.Size = new System.Drawing.Size(355, 25);

            // lblSmtpPass
            this.lblSmtpPass.AutoSize = true;
            this.lblSmtpPass.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblSmtpPass.Location = new System.Drawing.Point(18, 102);
            this.lblSmtpPass.Text = "Mot de passe :";

            // txtSmtpPass
            this.txtSmtpPass.BackColor = System.Drawing.Color.FromArgb(247, 246, 242);
            this.txtSmtpPass.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSmtpPass.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtSmtpPass.Location = new System.Drawing.Point(145, 99);
            this.txtSmtpPass.PasswordChar = '*';
            this.txtSmtpPass.Size = new System.Drawing.Size(355, 25);

            // lblFrom
            this.lblFrom.AutoSize = true;
            this.lblFrom.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblFrom.Location = new System.Drawing.Point(18, 138);
            this.lblFrom.Text = "Expéditeur :";

            // txtFrom
            this.txtFrom.BackColor = System.Drawing.Color.FromArgb(247, 246, 242);
            this.txtFrom.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtFrom.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtFrom.Location = new System.Drawing.Point(145, 135);
            this.txtFrom.Size = new System.Drawing.Size(355, 25);

            // lblTo
            this.lblTo.AutoSize = true;
            this.lblTo.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblTo.Location = new System.Drawing.Point(18, 174);
            this.lblTo.Text = "Destinataires :";

            // txtTo
            this.txtTo.BackColor = System.Drawing.Color.FromArgb(247, 246, 242);
            this.txtTo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtTo.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtTo.Location = new System.Drawing.Point(145, 171);
            this.txtTo.Size = new System.Drawing.Size(355, 25);

            // chkSmtpSsl
            this.chkSmtpSsl.AutoSize = true;
            this.chkSmtpSsl.Checked = true;
            this.chkSmtpSsl.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.chkSmtpSsl.Location = new System.Drawing.Point(145, 212);
            this.chkSmtpSsl.Text = "Utiliser SSL / TLS";

            // btnTestEmail
            this.btnTestEmail.BackColor = System.Drawing.Color.FromArgb(247, 246, 242);
            this.btnTestEmail.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnTestEmail.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(228, 226, 220);
            this.btnTestEmail.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnTestEmail.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.btnTestEmail.Location = new System.Drawing.Point(380, 206);
            this.btnTestEmail.Size = new System.Drawing.Size(120, 32);
            this.btnTestEmail.Text = "Test d'envoi";

            // groupBoxWebhook
            this.groupBoxWebhook.Controls.Add(this.lblWebhookUrl);
            this.groupBoxWebhook.Controls.Add(this.txtWebhookUrl);
            this.groupBoxWebhook.Controls.Add(this.btnTestWebhook);
            this.groupBoxWebhook.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.groupBoxWebhook.Location = new System.Drawing.Point(14, 298);
            this.groupBoxWebhook.Size = new System.Drawing.Size(532, 80);
            this.groupBoxWebhook.TabStop = false;
            this.groupBoxWebhook.Text = "Webhook Discord / Microsoft Teams / Slack [PRO]";

            // lblWebhookUrl
            this.lblWebhookUrl.AutoSize = true;
            this.lblWebhookUrl.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblWebhookUrl.Location = new System.Drawing.Point(18, 36);
            this.lblWebhookUrl.Text = "URL Webhook :";

            // txtWebhookUrl
            this.txtWebhookUrl.BackColor = System.Drawing.Color.FromArgb(247, 246, 242);
            this.txtWebhookUrl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtWebhookUrl.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtWebhookUrl.Location = new System.Drawing.Point(145, 34);
            this.txtWebhookUrl.Size = new System.Drawing.Size(250, 25);

            // btnTestWebhook
            this.btnTestWebhook.BackColor = System.Drawing.Color.FromArgb(247, 246, 242);
            this.btnTestWebhook.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnTestWebhook.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(228, 226, 220);
            this.btnTestWebhook.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnTestWebhook.Font = new System.Drawing.Font("Segoe UI", 8.8F);
            this.btnTestWebhook.Location = new System.Drawing.Point(405, 30);
            this.btnTestWebhook.Size = new System.Drawing.Size(95, 32);
            this.btnTestWebhook.Text = "Tester";

            // tabNetwork
            this.tabNetwork.BackColor = System.Drawing.Color.White;
            this.tabNetwork.Controls.Add(this.groupBoxNAS);
            this.tabNetwork.Location = new System.Drawing.Point(4, 25);
            this.tabNetwork.Name = "tabNetwork";
            this.tabNetwork.Size = new System.Drawing.Size(560, 396);
            this.tabNetwork.Text = "Réseau / NAS";

            // groupBoxNAS
            this.groupBoxNAS.Controls.Add(this.txtNasPass);
            this.groupBoxNAS.Controls.Add(this.lblNasPass);
            this.groupBoxNAS.Controls.Add(this.txtNasUser);
            this.groupBoxNAS.Controls.Add(this.lblNasUser);
            this.groupBoxNAS.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.groupBoxNAS.Location = new System.Drawing.Point(14, 18);
            this.groupBoxNAS.Size = new System.Drawing.Size(532, 125);
            this.groupBoxNAS.TabStop = false;
            this.groupBoxNAS.Text = "Authentification Partage Réseau / NAS (Optionnel)";

            // lblNasUser
            this.lblNasUser.AutoSize = true;
            this.lblNasUser.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblNasUser.Location = new System.Drawing.Point(18, 36);
            this.lblNasUser.Text = "Nom d'utilisateur :";

            // txtNasUser
            this.txtNasUser.BackColor = System.Drawing.Color.FromArgb(247, 246, 242);
            this.txtNasUser.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtNasUser.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtNasUser.Location = new System.Drawing.Point(165, 34);
            this.txtNasUser.Size = new System.Drawing.Size(335, 25);

            // lblNasPass
            this.lblNasPass.AutoSize = true;
            this.lblNasPass.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lblNasPass.Location = new System.Drawing.Point(18, 78);
            this.lblNasPass.Text = "Mot de passe :";

            // txtNasPass
            this.txtNasPass.BackColor = System.Drawing.Color.FromArgb(247, 246, 242);
            this.txtNasPass.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtNasPass.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtNasPass.Location = new System.Drawing.Point(165, 76);
            this.txtNasPass.PasswordChar = '*';
            this.txtNasPass.Size = new System.Drawing.Size(335, 25);

            // btnSave
            this.btnSave.BackColor = System.Drawing.Color.FromArgb(217, 119, 6);
            this.btnSave.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSave.FlatAppearance.BorderSize = 0;
            this.btnSave.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(245, 158, 11);
            this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSave.Font = new System.Drawing.Font("Segoe UI", 9.5F, System.Drawing.FontStyle.Bold);
            this.btnSave.ForeColor = System.Drawing.Color.White;
            this.btnSave.Location = new System.Drawing.Point(474, 454);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(110, 36);
            this.btnSave.Text = "Enregistrer";
            this.btnSave.UseVisualStyleBackColor = false;

            // btnCancel
            this.btnCancel.BackColor = System.Drawing.Color.FromArgb(247, 246, 242);
            this.btnCancel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnCancel.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(228, 226, 220);
            this.btnCancel.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(240, 239, 234);
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 9.5F);
            this.btnCancel.ForeColor = System.Drawing.Color.FromArgb(17, 22, 23);
            this.btnCancel.Location = new System.Drawing.Point(354, 454);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(110, 36);
            this.btnCancel.Text = "Annuler";
            this.btnCancel.UseVisualStyleBackColor = false;

            // SettingsForm
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(600, 505);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FenmeZa — Paramètres Avancés";
            this.tabControl.ResumeLayout(false);
            this.tabPro.ResumeLayout(false);
            this.tabPro.PerformLayout();
            this.tabAlerts.ResumeLayout(false);
            this.tabAlerts.PerformLayout();
            this.tabNetwork.ResumeLayout(false);
            this.groupBoxProMode.ResumeLayout(false);
            this.groupBoxProMode.PerformLayout();
            this.groupBoxProSchedule.ResumeLayout(false);
            this.groupBoxProSchedule.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numIntervalHours)).EndInit();
            this.groupBoxSMTP.ResumeLayout(false);
            this.groupBoxSMTP.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSmtpPort)).EndInit();
            this.groupBoxWebhook.ResumeLayout(false);
            this.groupBoxWebhook.PerformLayout();
            this.groupBoxNAS.ResumeLayout(false);
            this.groupBoxNAS.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
