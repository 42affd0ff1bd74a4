/*
 * Edits the config's list of extra folders to include in backups. LoadList rebuilds the list box
 * from AdditionalSources. Adding goes through a folder picker, and removing takes the selected
 * row. Each change is written to the list, saved at once and followed by LoadList, so the list box
 * always mirrors the saved list. The confirm button saves once more and returns OK; closing with
 * the title bar button keeps the changes already saved.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FenmeZa
{
    public class MultiSourcesForm : Form
    {
        /// <summary>
        /// Settings object supplied by the caller; its AdditionalSources list is edited in place.
        /// </summary>
        private readonly AppConfig _config;
        private ListBox lstSources;
        private Button btnAdd;
        private Button btnRemove;
        private Button btnClose;

        public MultiSourcesForm(AppConfig config)
        {
            // LoadList runs after InitializeUI because it fills lstSources, which InitializeUI
            // creates.
            _config = config;
            InitializeUI();
            this.DoubleBuffered = true;
            LoadList();
        }

        /// <summary>
        /// Paints the same 4-pixel top gradient as the licence dialog, amber to lighter amber at
        /// half width to teal, across the fixed client width of 480.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle topAccent = new Rectangle(0, 0, ClientSize.Width, 4);
            using (LinearGradientBrush lgb = new LinearGradientBrush(topAccent,
                Color.FromArgb(0xd9, 0x77, 0x06), Color.FromArgb(0x14, 0xb8, 0xa6), LinearGradientMode.Horizontal))
            {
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
            this.Text = "FenmeZa PRO — Multi-Dossiers Sources";
            this.ClientSize = new Size(480, 320);
            this.BackColor = Color.White;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;

            Label lblTitle = new Label
            {
                Text = "Dossiers sources supplémentaires à inclure dans la sauvegarde :",
                Font = new Font("Segoe UI", 9.5f, FontStyle.Bold),
                ForeColor = Color.FromArgb(0x11, 0x16, 0x17),
                AutoSize = true,
                Location = new Point(20, 18)
            };

            // Holds the path strings themselves, so the selected item can be used directly as the
            // value to remove from the config list.
            lstSources = new ListBox
            {
                BackColor = Color.FromArgb(0xf7, 0xf6, 0xf2),
                BorderStyle = BorderStyle.FixedSingle,
                Font = new Font("Segoe UI", 9.5f, FontStyle.Regular),
                ForeColor = Color.FromArgb(0x11, 0x16, 0x17),
                Location = new Point(20, 44),
                Size = new Size(440, 200)
            };

            btnAdd = new Button
            {
                Text = "+ Ajouter un dossier...",
                BackColor = Color.FromArgb(0xd9, 0x77, 0x06),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                Cursor = Cursors.Hand,
                Location = new Point(20, 260),
                Size = new Size(155, 34)
            };
            btnAdd.FlatAppearance.BorderSize = 0;
            btnAdd.FlatAppearance.MouseOverBackColor = Color.FromArgb(0xf5, 0x9e, 0x0b);
            btnAdd.Click += BtnAdd_Click;

            btnRemove = new Button
            {
                Text = "Retirer la sélection",
                BackColor = Color.FromArgb(0xf7, 0xf6, 0xf2),
                ForeColor = Color.FromArgb(0x11, 0x16, 0x17),
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Regular),
                Cursor = Cursors.Hand,
                Location = new Point(185, 260),
                Size = new Size(140, 34)
            };
            btnRemove.FlatAppearance.BorderColor = Color.FromArgb(0xe4, 0xe2, 0xdc);
            btnRemove.Click += BtnRemove_Click;

            btnClose = new Button
            {
                Text = "Valider",
                BackColor = Color.FromArgb(0xf7, 0xf6, 0xf2),
                ForeColor = Color.FromArgb(0x11, 0x16, 0x17),
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                Cursor = Cursors.Hand,
                Location = new Point(360, 260),
                Size = new Size(100, 34)
            };
            btnClose.FlatAppearance.BorderColor = Color.FromArgb(0xe4, 0xe2, 0xdc);
            // Every add and remove has already saved, so this Save writes the same list again; OK
            // tells a modal caller the dialog was confirmed.
            btnClose.Click += (s, e) => {
                _config.Save();
                this.DialogResult = DialogResult.OK;
                this.Close();
            };

            this.Controls.Add(lblTitle);
            this.Controls.Add(lstSources);
            this.Controls.Add(btnAdd);
            this.Controls.Add(btnRemove);
            this.Controls.Add(btnClose);
        }

        /// <summary>
        /// Clears first so repeated calls never duplicate rows. A null list shows an empty box, and
        /// blank entries are hidden but stay in the config list.
        /// </summary>
        private void LoadList()
        {
            lstSources.Items.Clear();
            if (_config.AdditionalSources != null)
            {
                foreach (string s in _config.AdditionalSources)
                {
                    if (!string.IsNullOrWhiteSpace(s))
                        lstSources.Items.Add(s);
                }
            }
        }

        private void BtnAdd_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // Trims the path before comparing and storing it, so the stored path has no
                    // surrounding spaces.
                    string selected = dlg.SelectedPath.Trim();
                    // The duplicate check ignores case, so C:\Data and c:\data count as one
                    // folder; picking a folder already listed changes nothing and skips the save.
                    if (!_config.AdditionalSources.Exists(s => string.Equals(s, selected, StringComparison.OrdinalIgnoreCase)))
                    {
                        _config.AdditionalSources.Add(selected);
                        _config.Save();
                        LoadList();
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when no row is selected.
        /// </summary>
        private void BtnRemove_Click(object sender, EventArgs e)
        {
            string selected = lstSources.SelectedItem as string;
            if (selected != null)
            {
                // List.Remove deletes the first entry equal to the text using a case-sensitive
                // comparison; the row text came from this list, so it matches the stored entry
                // exactly.
                _config.AdditionalSources.Remove(selected);
                _config.Save();
                LoadList();
            }
        }
    }
}
