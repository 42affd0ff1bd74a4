/*
 * The licence, extra sources and settings dialogs, with the decrypt, webhook and e-mail tests the
 * settings dialog starts. No key is made: every key is refused and the PRO members are reached
 * behind the check.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FenmeZa.Tests
{
    public class DialogTests : TestBase
    {
        private static void Click(Form form, string button) => R.Get<Button>(form, button).PerformClick();

        /// <summary>Starts a button's handler, which works in the background, and waits for its message.</summary>
        private static string Test(Form form, string handler)
        {
            return Ui.Answer(() =>
            {
                // The handler is called with a null sender; pumping stops at the first message,
                // and Single() then checks that no second one came.
                R.Call(form, handler, null, EventArgs.Empty);
                Ui.Pump(() => Ui.Answered.Count > 0);
            }).Single();
        }

        [Fact]
        public void Job14_licence_dialog_explains_a_refusal_and_removes_a_stored_key_after_confirmation()
        {
            // A key is stored before the dialog opens, which makes btnDeactivate visible.
            var config = new AppConfig { LicenseKey = "AZSG-PRO-YWJj.ZGVm" };
            config.Save();
            Ui.Run(() =>
            {
                using (var form = new LicenseForm(config))
                {
                    form.Show();
                    Assert.StartsWith("Statut actuel : ", R.Get<Label>(form, "lblStatus").Text);
                    var remove = R.Get<Button>(form, "btnDeactivate");
                    Assert.True(remove.Visible);

                    // An unknown key is refused with the format message, and the stored key is
                    // left as it was.
                    R.Get<TextBox>(form, "txtLicenseKey").Text = "  CLE-INCONNUE  ";
                    var seen = Ui.Answer(() => Click(form, "btnActivate"));
                    Assert.Equal(new[] { "FenmeZa — Clé invalide | Format de clé invalide." }, seen);
                    Assert.Equal("AZSG-PRO-YWJj.ZGVm", AppConfig.Load().LicenseKey);

                    // Answering No to the confirmation keeps the key in the saved config.
                    seen = Ui.Answer(() => Click(form, "btnDeactivate"), reply: DialogResult.No);
                    Assert.StartsWith("Confirmation | Voulez-vous retirer la clé", seen.Single());
                    Assert.Equal("AZSG-PRO-YWJj.ZGVm", AppConfig.Load().LicenseKey);

                    // Confirming clears the key both in the saved config and in the text box,
                    // returns the status to the free edition, hides the button and closes the
                    // dialog with OK.
                    Ui.Answer(() => Click(form, "btnDeactivate"));
                    Assert.Equal("", AppConfig.Load().LicenseKey);
                    Assert.Equal("", R.Get<TextBox>(form, "txtLicenseKey").Text);
                    Assert.Equal("Statut actuel : Édition Standard (Gratuit)", R.Get<Label>(form, "lblStatus").Text);
                    Assert.False(remove.Visible);
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }
            });
        }

        [Fact]
        public void Licence_keys_are_refused_with_a_reason_for_each_fault()
        {
            // Each refusal is reached by one bad key: a blank one gives the free edition, a
            // lowercase prefix fails the format, no dot or two dots is incomplete, an empty part
            // after the dot fails the signature, and a part that is not base64 (five characters,
            // or a '*') is unreadable.
            Func<string, LicenseInfo> check = LicenseManager.ValidateKey;
            Assert.Equal("Édition Standard (Gratuit)", check("  ").StatusMessage);
            Assert.Equal("Format de clé invalide.", check("azsg-pro-YWJj.ZGVm").StatusMessage);
            Assert.Equal("Clé de licence incomplète.", check("AZSG-PRO-YWJj").StatusMessage);
            Assert.Equal("Clé de licence incomplète.", check("AZSG-PRO-YWJj.ZGVm.Z2hp").StatusMessage);
            Assert.Equal("Signature de licence invalide.", check(" AZSG-PRO-YWJj. ").StatusMessage);
            Assert.Equal("Clé de licence illisible.", check("AZSG-PRO-YWJjZ.ZGVm").StatusMessage);
            Assert.Equal("Clé de licence illisible.", check("AZSG-PRO-YW*j.ZGVm").StatusMessage);
            // A well-formed key whose signature does not verify stays refused.
            LicenseInfo forged = check("AZSG-PRO-" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("Client|LIFETIME")).TrimEnd('=') + ".ZGVmZ2hp");
            // The payload is built with its '=' padding removed, and a refused key exposes no
            // client name.
            Assert.False(forged.IsProActive);
            Assert.Equal("", forged.ClientName);
        }

        [Fact]
        public void Job15_extra_sources_are_pro_and_the_dialog_adds_without_duplicates_and_removes()
        {
            string data = Dir("Data"), other = Dir("Other");
            Ui.Run(() =>
            {
                using (var main = new Form1())
                {
                    main.Show();
                    // In the standard edition the button gives two entries: the PRO notice, then
                    // the licence dialog's title.
                    var seen = Ui.Answer(() => Click(main, "btnMultiSources"));
                    Assert.Equal(2, seen.Count);
                    Assert.StartsWith("Fonctionnalité FenmeZa PRO | La sauvegarde multi-dossiers", seen[0]);
                    Assert.Equal("FenmeZa — Licence & Édition PRO", seen[1]);
                }

                var config = new AppConfig();
                // The stored source is upper-cased, so adding the same folder in its own case
                // checks that duplicates are found without regard to case.
                config.AdditionalSources.Add(data.ToUpperInvariant());
                using (var form = new MultiSourcesForm(config))
                {
                    form.Show();
                    var list = R.Get<ListBox>(form, "lstSources");
                    // Adding the folder a second time in another case still leaves a single entry.
                    Ui.Answer(() => Click(form, "btnAdd"), data);
                    Assert.Equal(1, list.Items.Count);
                    Ui.Answer(() => Click(form, "btnAdd"), other);
                    // Each add is saved at once, in the order the folders were added.
                    Assert.Equal(new[] { data.ToUpperInvariant(), other }, AppConfig.Load().AdditionalSources);

                    // Removal is saved at once too, and the list box matches the saved list.
                    list.SelectedItem = data.ToUpperInvariant();
                    Click(form, "btnRemove");
                    Assert.Equal(new[] { other }, AppConfig.Load().AdditionalSources);
                    Assert.Equal(new object[] { other }, list.Items.Cast<object>());
                }
            });
        }

        [Fact]
        public void Job16_settings_save_network_credentials_keep_pro_fields_and_cancel_saves_nothing()
        {
            // SmtpPort 70000 is beyond the port box's range, and BackupMode Zip shows as the
            // second entry of the mode list.
            var config = new AppConfig { SmtpServer = "smtp.old", SmtpPort = 70000, BackupMode = "Zip", NasUser = "old" };
            config.Save();
            Ui.Run(() =>
            {
                using (var form = new SettingsForm(config))
                {
                    form.Show();
                    Assert.Equal("smtp.old", R.Get<TextBox>(form, "txtSmtpServer").Text);
                    // The box shows 65535, the top of its range, yet the saved 70000 survives the
                    // save below because the SMTP fields are not written back.
                    Assert.Equal(65535m, R.Get<NumericUpDown>(form, "numSmtpPort").Value);
                    Assert.Equal(1, R.Get<ComboBox>(form, "cmbBackupMode").SelectedIndex);
                    // Without a licence the SMTP group is disabled, while the decrypt button stays
                    // enabled.
                    Assert.False(R.Get<GroupBox>(form, "groupBoxSMTP").Enabled);
                    Assert.True(R.Get<Button>(form, "btnDecryptArchive").Enabled);

                    R.Get<TextBox>(form, "txtNasUser").Text = " cancelled ";
                    // Cancel leaves the saved NasUser as it was.
                    Click(form, "btnCancel");
                    Assert.Equal("old", AppConfig.Load().NasUser);
                }
                using (var form = new SettingsForm(config))
                {
                    form.Show();
                    // The user name is trimmed on save, but the password keeps its spaces.
                    R.Get<TextBox>(form, "txtNasUser").Text = "  nas-user ";
                    R.Get<TextBox>(form, "txtNasPass").Text = " mot de passe ";
                    // The server change is dropped: after the save SmtpServer is still smtp.old.
                    R.Get<TextBox>(form, "txtSmtpServer").Text = "smtp.new";
                    Click(form, "btnSave");
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }
            });
            AppConfig saved = AppConfig.Load();
            Assert.Equal("nas-user", saved.NasUser);
            Assert.Equal(" mot de passe ", saved.NasPass);
            Assert.Equal("smtp.old", saved.SmtpServer);
            Assert.Equal(70000, saved.SmtpPort);
        }

        [Fact]
        public void Job17_decrypt_gives_the_zip_back_and_a_wrong_password_leaves_nothing()
        {
            // The archive name follows the FenmeZa_date_time.zip pattern, and the decrypted file
            // is expected back at that path without .azenc.
            string zip = Write(Path.Combine(Root, "FenmeZa_20260101_000000.zip"), "archive");
            string enc = zip + ".azenc";
            // The file is encrypted with a known password and the original is deleted, so only a
            // successful decrypt can recreate it.
            BackupEngine.EncryptFileAes256(zip, enc, "secret");
            File.Delete(zip);
            Ui.Run(() =>
            {
                using (var form = new SettingsForm(new AppConfig()))
                {
                    form.Show();
                    var button = R.Get<Button>(form, "btnDecryptArchive");
                    R.Get<TextBox>(form, "txtArchivePass").Text = "faux";
                    var seen = Ui.Answer(() =>
                    {
                        button.PerformClick();
                        // The button is disabled while decryption runs, so waiting until it is
                        // enabled again marks the end.
                        Ui.Pump(() => button.Enabled);
                    }, enc);
                    Assert.StartsWith("Erreur de déchiffrement | Échec du déchiffrement (vérifiez le mot de passe)", seen.Last());
                    // A wrong password leaves no partial zip behind.
                    Assert.False(File.Exists(zip));

                    R.Get<TextBox>(form, "txtArchivePass").Text = "secret";
                    seen = Ui.Answer(() =>
                    {
                        button.PerformClick();
                        Ui.Pump(() => button.Enabled);
                    }, enc);
                    // The success message ends with the output path after a CRLF.
                    Assert.Equal("FenmeZa PRO — Déchiffrement réussi | Archive déchiffrée avec succès :\r\n" + zip, seen.Last());
                }
            });
            Assert.Equal("archive", File.ReadAllText(zip));
        }

        [Fact]
        public void Job18_webhook_test_posts_json_with_content_and_text()
        {
            using (var hook = new WebhookSink())
            {
                Ui.Run(() =>
                {
                    using (var form = new SettingsForm(new AppConfig()))
                    {
                        form.Show();
                        // Spaces around the URL are tolerated, since the post still reaches the
                        // sink.
                        R.Get<TextBox>(form, "txtWebhookUrl").Text = " " + hook.Url + " ";
                        Assert.Equal("FenmeZa PRO | Notification Webhook envoyée avec succès !", Test(form, "BtnTestWebhook_Click"));
                    }
                });
                string body = hook.Bodies.Single();
                // The recorded body starts with its content type, and the same message is sent
                // under both the content and text keys.
                Assert.Equal("application/json; charset=utf-8\n{\"content\":\"✅ **[FenmeZa PRO]** Test de notification Webhook réussi !\",\"text\":\"✅ **[FenmeZa PRO]** Test de notification Webhook réussi !\"}", body);
            }
        }

        [Fact]
        public void Job19_test_mail_reaches_the_server_and_blank_fields_warn()
        {
            using (var smtp = new SmtpSink())
            {
                Ui.Run(() =>
                {
                    using (var form = new SettingsForm(new AppConfig()))
                    {
                        form.Show();
                        // With server, sender and recipients blank, the button warns instead of
                        // sending.
                        Assert.StartsWith("FenmeZa — Champs requis | ", Test(form, "BtnTestEmail_Click"));

                        R.Get<TextBox>(form, "txtSmtpServer").Text = "127.0.0.1";
                        R.Get<NumericUpDown>(form, "numSmtpPort").Value = smtp.Port;
                        // SSL is turned off so the plain connection to the local port is used.
                        R.Get<CheckBox>(form, "chkSmtpSsl").Checked = false;
                        R.Get<TextBox>(form, "txtFrom").Text = "fenmeza@example.org";
                        // Recipients separated by ';' come out as a comma-separated To header.
                        R.Get<TextBox>(form, "txtTo").Text = "a@example.org;b@example.org";
                        Assert.Equal("FenmeZa — Succès | E-mail de test envoyé avec succès !", Test(form, "BtnTestEmail_Click"));
                    }
                });
                string mail = smtp.Messages.Single();
                Assert.Contains("Subject: [FenmeZa] Test de configuration SMTP", mail);
                Assert.Contains("To: a@example.org, b@example.org", mail);
            }
        }
    }
}
