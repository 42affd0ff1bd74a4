/*
 * Shows the current licence status and lets the user enter and activate a key or remove the stored
 * one. The constructor builds the controls, then RefreshStatus reads the stored key through the
 * config's licence info and sets the status text, its colour and whether the remove button is
 * visible. Activation sends the trimmed key to LicenseManager.ValidateKey and stores and saves it
 * only when it is valid and not expired. Removal clears and saves the key after the user confirms.
 * Both paths call RefreshStatus again so the label matches the saved state, and both set
 * DialogResult to OK.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FenmeZa
{
    public class LicenseForm : Form
    {
        /// <summary>
        /// Settings object supplied by the caller; this dialog reads and writes its LicenseKey and
        /// persists it with Save.
        /// </summary>
        private readonly AppConfig _config;

        private Label lblTitle;
        private Label lblStatus;
        private Label lblFeatures;
        private Label lblKeyPrompt;
        private TextBox txtLicenseKey;
        private Button btnActivate;
        private Button btnDeactivate;
        private Button btnClose;

        public LicenseForm(AppConfig config)
        {
            // _config must be assigned before InitializeUI, which fills the key box from it.
            // RefreshStatus must come after InitializeUI because it writes to lblStatus and
            // btnDeactivate.
            _config = config;
            InitializeUI();
            this.DoubleBuffered = true;
            RefreshStatus();
        }

        /// <summary>
        /// Paints a 4-pixel strip across the top of the client area, blending from amber at the
        /// left through a lighter amber to teal at the right; DoubleBuffered, set in the
        /// constructor, avoids flicker on repaint.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The strip width follows ClientSize, which stays at 490 because the dialog has a
            // fixed border and no maximize box.
            Rectangle topAccent = new Rectangle(0, 0, ClientSize.Width, 4);
            using (LinearGradientBrush lgb = new LinearGradientBrush(topAccent,
                Color.FromArgb(0xd9, 0x77, 0x06), Color.FromArgb(0x14, 0xb8, 0xa6), LinearGradientMode.Horizontal))
            {
                // The ColorBlend replaces the brush's two constructor colours, so the blend
                // decides the visible colours; positions 0, 0.5 and 1 put the middle colour at
                // half width, 245 px on this form.
                ColorBlend cb = new ColorBlend();
                cb.Colors = new Color[]
                {
                    Color.FromArgb(0xd9, 0x77, 0x06),
                    Color.FromArgb(0xf5, 0x9e, 0x0b),
                    Color.FromArgb(0x14, 0xb8, 0xa6)
                };
                cb.Positions = new float[] { 0.0f, 0.5f, 1.0f };
                lgb.InterpolationColors = cb;
                e.Graphics.FillRectangle(lgb, topAccent);
            }
        }

        private void InitializeUI()
        {
            this.Text = "FenmeZa — Licence & Édition PRO";
            this.ClientSize = new Size(490, 385);
            this.BackColor = Color.White;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;

            lblTitle = new Label
            {
                Text = "FenmeZa PRO",
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                ForeColor = Color.FromArgb(0x11, 0x16, 0x17),
                AutoSize = true,
                Location = new Point(22, 18)
            };

            // Text and colour are left unset here because RefreshStatus fills them; AutoEllipsis
            // cuts a long status, such as one with a long client name, with an ellipsis instead of
            // wrapping.
            lblStatus = new Label
            {
                Font = new Font("Segoe UI", 9.5f, FontStyle.Bold),
                ForeColor = Color.FromArgb(0xd9, 0x77, 0x06),
                AutoSize = false,
                Location = new Point(24, 48),
                Size = new Size(442, 22),
                AutoEllipsis = true
            };

            Panel featurePanel = new Panel
            {
                BackColor = Color.FromArgb(0xf7, 0xf6, 0xf2),
                BorderStyle = BorderStyle.FixedSingle,
                Location = new Point(24, 78),
                Size = new Size(442, 145)
            };

            lblFeatures = new Label
            {
                Text = "Fonctionnalités débloquées dans l'édition PRO :\r\n" +
                       "  • Multi-dossiers sources illimités en une seule sauvegarde\r\n" +
                       "  • Compression en archive .ZIP horodatée & Chiffrement AES-256\r\n" +
                       "  • Planification avancée (Jours de la semaine ou toutes les X heures)\r\n" +
                       "  • Filtres d'exclusions (ignorer *.tmp, node_modules, etc.)\r\n" +
                       "  • Alertes E-mail SMTP & Webhook (Discord / Teams / Slack)",
                Font = new Font("Segoe UI", 9, FontStyle.Regular),
                ForeColor = Color.FromArgb(0x11, 0x16, 0x17),
                Location = new Point(12, 12),
                Size = new Size(418, 122)
            };
            featurePanel.Controls.Add(lblFeatures);

            lblKeyPrompt = new Label
            {
                Text = "Clé de licence FenmeZa PRO :",
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                ForeColor = Color.FromArgb(0x11, 0x16, 0x17),
                AutoSize = true,
                Location = new Point(24, 240)
            };

            // Pre-filled with the stored key so the user sees or edits what is already saved.
            txtLicenseKey = new TextBox
            {
                BackColor = Color.FromArgb(0xf7, 0xf6, 0xf2),
                BorderStyle = BorderStyle.FixedSingle,
                Font = new Font("Consolas", 9.5f, FontStyle.Regular),
                ForeColor = Color.FromArgb(0x11, 0x16, 0x17),
                Location = new Point(24, 263),
                Size = new Size(442, 24),
                Text = _config.LicenseKey
            };

            btnActivate = new Button
            {
                Text = "Activer la licence PRO",
                BackColor = Color.FromArgb(0xd9, 0x77, 0x06),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9.5f, FontStyle.Bold),
                Cursor = Cursors.Hand,
                Location = new Point(286, 325),
                Size = new Size(180, 36)
            };
            btnActivate.FlatAppearance.BorderSize = 0;
            btnActivate.FlatAppearance.MouseOverBackColor = Color.FromArgb(0xf5, 0x9e, 0x0b);
            btnActivate.Click += BtnActivate_Click;

            btnDeactivate = new Button
            {
                Text = "Retirer la clé",
                BackColor = Color.FromArgb(0xf7, 0xf6, 0xf2),
                ForeColor = Color.FromArgb(0x4a, 0x55, 0x57),
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Regular),
                Cursor = Cursors.Hand,
                Location = new Point(24, 325),
                Size = new Size(115, 36)
            };
            btnDeactivate.FlatAppearance.BorderColor = Color.FromArgb(0xe4, 0xe2, 0xdc);
            btnDeactivate.Click += BtnDeactivate_Click;

            btnClose = new Button
            {
                Text = "Fermer",
                BackColor = Color.FromArgb(0xf7, 0xf6, 0xf2),
                ForeColor = Color.FromArgb(0x11, 0x16, 0x17),
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Regular),
                Cursor = Cursors.Hand,
                Location = new Point(176, 325),
                Size = new Size(100, 36)
            };
            btnClose.FlatAppearance.BorderColor = Color.FromArgb(0xe4, 0xe2, 0xdc);
            // Only closes the form; it saves nothing and leaves the stored key as it was.
            btnClose.Click += (s, e) => this.Close();

            this.Controls.Add(lblTitle);
            this.Controls.Add(lblStatus);
            this.Controls.Add(featurePanel);
            this.Controls.Add(lblKeyPrompt);
            this.Controls.Add(txtLicenseKey);
            this.Controls.Add(btnActivate);
            this.Controls.Add(btnDeactivate);
            this.Controls.Add(btnClose);
        }

        /// <summary>
        /// Recomputes the status from the saved key, not from the text box, so unsaved typing does
        /// not change it.
        /// </summary>
        private void RefreshStatus()
        {
            LicenseInfo info = _config.GetLicenseInfo();
            lblStatus.Text = "Statut actuel : " + info.StatusMessage;
            // Teal only when the key is valid and not expired; no key, a rejected key and an
            // expired key all show amber.
            lblStatus.ForeColor = info.IsProActive
                ? Color.FromArgb(0x0f, 0x76, 0x6e) // Teal
                : Color.FromArgb(0xd9, 0x77, 0x06); // Amber

            // Shows the remove button whenever any non-blank key is stored, including an invalid
            // or expired one, so such a key can still be cleared.
            btnDeactivate.Visible = !string.IsNullOrWhiteSpace(_config.LicenseKey);
        }

        private void BtnActivate_Click(object sender, EventArgs e)
        {
            // Trims whitespace around a pasted key, and this same trimmed string is what gets
            // stored.
            string inputKey = txtLicenseKey.Text.Trim();
            LicenseInfo info = LicenseManager.ValidateKey(inputKey);

            // Invalid and expired are checked separately because ValidateKey marks an expired key
            // as valid with IsExpired set. In both cases nothing is saved and the dialog stays
            // open for another try.
            if (!info.IsValid)
            {
                MessageBox.Show(info.StatusMessage, "FenmeZa — Clé invalide",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (info.IsExpired)
            {
                MessageBox.Show(info.StatusMessage, "FenmeZa — Licence expirée",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Stores and persists the key before RefreshStatus, which reads the config's key
            // rather than the one just validated.
            _config.LicenseKey = inputKey;
            _config.Save();
            RefreshStatus();

            // A null expiration means a lifetime key, shown as "À vie"; otherwise the date is
            // formatted day/month/year.
            string expStr = info.ExpirationDate.HasValue ? info.ExpirationDate.Value.ToString("dd/MM/yyyy") : "À vie";
            MessageBox.Show("Licence PRO activée avec succès !\r\n\r\nTitulaire : " + info.ClientName + "\r\nValidité : " + expStr,
                "FenmeZa PRO Activé", MessageBoxButtons.OK, MessageBoxIcon.Information);

            // Setting OK before closing lets a caller that showed the dialog modally see that a
            // new licence was stored.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void BtnDeactivate_Click(object sender, EventArgs e)
        {
            // Removal asks for confirmation first; choosing No leaves the key, the text box and
            // the saved config untouched.
            if (MessageBox.Show("Voulez-vous retirer la clé de licence actuelle et repasser en édition Standard (Gratuite) ?",
                "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Clears both the stored key and the text box, then saves and refreshes. The
                // refresh switches the status to the Standard edition message and hides the remove
                // button.
                _config.LicenseKey = "";
                txtLicenseKey.Text = "";
                _config.Save();
                RefreshStatus();
                // The form is not closed here; for a modal dialog, setting DialogResult is itself
                // what ends it and reports the change to the caller.
                this.DialogResult = DialogResult.OK;
            }
        }
    }
}
