/*
 * BackupEngine: retention purge, the destination guard, ZIP and AES archives, exclusions and
 * several sources, reports and the network share. PRO paths are reached behind the licence check
 * through the engine's private members.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace FenmeZa.Tests
{
    public class EngineTests : TestBase
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets a fresh engine whose
        /// counters and report start empty.
        /// </summary>
        private readonly BackupEngine _engine = new BackupEngine();

        /// <summary>
        /// The text of the current run's report, read from the engine's _reportBuilder.
        /// </summary>
        private string Report => R.Get<StringBuilder>(_engine, "_reportBuilder").ToString();
        private int Count(string field) => R.Get<int>(_engine, field);

        /// <summary>
        /// ParseExclusions gives its second result through an out parameter, which is read back
        /// from args[1] after the call.
        /// </summary>
        private List<Regex> Exclusions(string raw, out bool ignoredCatchAll)
        {
            var args = new object[] { raw, false };
            var list = (List<Regex>)R.Call(typeof(BackupEngine), "ParseExclusions", args);
            ignoredCatchAll = (bool)args[1];
            return list;
        }

        private void CopyIncr(string src, string dst, List<Regex> exclusions) =>
            R.Call(_engine, "CopyDirectoryIncr", src, dst, exclusions, null, CancellationToken.None);

        private void Zip(List<string> sources, string dst, bool aes, string password) =>
            R.Call(_engine, "ExecuteZipBackup", sources, dst, aes, password, new List<Regex>(), null, CancellationToken.None);

        private static string[] Entries(string zip)
        {
            using (ZipArchive a = ZipFile.OpenRead(zip)) return a.Entries.Select(e => e.FullName).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void Job10_retention_purges_old_orphans_empty_folders_and_old_logs()
        {
            string src = Dir("src"), dst = Dir("dst");
            Write(Path.Combine(src, "kept.txt"), "k");
            // Ages are set by daysOld: with a retention of 7 below, the 10-day-old orphan goes and
            // the 2-day-old one stays.
            string oldOrphan = Write(Path.Combine(dst, "old.txt"), "o", daysOld: 10);
            string newOrphan = Write(Path.Combine(dst, "recent.txt"), "r", daysOld: 2);
            // This orphan sits in a folder the source does not have; once its file is purged, the
            // empty folder is removed too.
            string goneFolderFile = Write(Path.Combine(dst, "gone", "old.txt"), "g", daysOld: 10);
            // Logs follow another age limit: 40 days old is purged and 20 days old is kept,
            // whatever the 7-day retention.
            string oldLog = Write(Path.Combine(AppConfig.GetLogsFolder(), "BackupLog_20000101_000000.txt"), "l", daysOld: 40);
            string youngLog = Write(Path.Combine(AppConfig.GetLogsFolder(), "BackupLog_20000102_000000.txt"), "l", daysOld: 20);

            Assert.True(_engine.ExecuteBackup(src, dst, 7, new AppConfig()));

            Assert.False(File.Exists(oldOrphan));
            Assert.True(File.Exists(newOrphan));
            Assert.False(Directory.Exists(Path.GetDirectoryName(goneFolderFile)));
            Assert.True(File.Exists(Path.Combine(dst, "kept.txt")));
            Assert.False(File.Exists(oldLog));
            Assert.True(File.Exists(youngLog));
            // Two deleted files are the two 10-day-old orphans, so the purged log is not counted
            // here.
            Assert.Equal(2, Count("_deletedCount"));
            Assert.Equal(1, Count("_deletedDirsCount"));
        }

        [Fact]
        public void Job10_archive_purge_removes_only_old_archives_of_its_own_names()
        {
            string dst = Dir("dst");
            string oldZip = Write(Path.Combine(dst, "FenmeZa_20000101_000000.zip"), "z", daysOld: 10);
            // Matching ignores case and also covers the .zip.azenc suffix.
            string oldAes = Write(Path.Combine(dst, "fenmeza_20000101_000000.ZIP.azenc"), "z", daysOld: 10);
            string other = Write(Path.Combine(dst, "Other_20000101.zip"), "z", daysOld: 10);
            // Kept are another prefix, an unfinished .tmp, a 3-day-old file and a file in a
            // subfolder; the recent one carries 2099 in its name, so the file's age decides, not
            // the date in its name.
            string partial = Write(Path.Combine(dst, "FenmeZa_20000101.zip.tmp"), "z", daysOld: 10);
            string recent = Write(Path.Combine(dst, "FenmeZa_20991231_000000.zip"), "z", daysOld: 3);
            string nested = Write(Path.Combine(dst, "sub", "FenmeZa_old.zip"), "z", daysOld: 10);

            R.Call(_engine, "PurgeOldArchives", dst, 7, CancellationToken.None);

            Assert.False(File.Exists(oldZip));
            Assert.False(File.Exists(oldAes));
            Assert.True(File.Exists(other) && File.Exists(partial) && File.Exists(recent) && File.Exists(nested));
        }

        [Fact]
        public void Job11_destination_inside_a_source_is_refused_and_nothing_is_copied()
        {
            string src = Dir("src");
            Write(Path.Combine(src, "a.txt"), "a");
            string inside = Path.Combine(src, "backup");

            // With retention 0, the guard fails the run before anything is created, so the inside
            // folder never appears.
            Assert.False(_engine.ExecuteBackup(src, inside, 0, new AppConfig()));
            Assert.Contains("ERREUR : La destination ne peut pas être située à l'intérieur de la source", Report);
            Assert.False(Directory.Exists(inside));
            // The same folder is refused too; a sibling sharing the name's start is not inside.
            Assert.False(_engine.ExecuteBackup(src + "/", src, 0, new AppConfig()));
            Assert.True(_engine.ExecuteBackup(src, src + "Backup", 0, new AppConfig()));
            Assert.True(File.Exists(Path.Combine(src + "Backup", "a.txt")));
        }

        [Fact]
        public void Missing_source_is_an_error_and_no_source_at_all_stops_the_run()
        {
            string dst = Dir("dst");
            Assert.False(_engine.ExecuteBackup(Path.Combine(Root, "absent"), dst, 0, new AppConfig()));
            Assert.Contains("ERREUR : Le dossier source n'existe pas", Report);
            // A blank source path counts as having no source at all.
            Assert.False(_engine.ExecuteBackup("  ", dst, 0, new AppConfig()));
            Assert.Contains("ERREUR : Aucun dossier source configuré.", Report);
        }

        [Fact]
        public void Incremental_copy_takes_new_newer_and_resized_files_and_skips_the_rest()
        {
            string src = Dir("src"), dst = Dir("dst");
            Write(Path.Combine(src, "new.txt"), "n");
            // newer: the source file is newer than the destination's 2-day-old copy, so it is
            // copied.
            Write(Path.Combine(dst, "newer.txt"), "old", daysOld: 2);
            Write(Path.Combine(src, "newer.txt"), "new");
            Write(Path.Combine(dst, "same.txt"), "same");
            // same: equal size and an older source, so it is skipped even though the letters
            // differ in case.
            Write(Path.Combine(src, "same.txt"), "SAME", daysOld: 2);
            Write(Path.Combine(dst, "resized.txt"), "long text");
            // resized: the source is older but has another size, so it is copied anyway.
            Write(Path.Combine(src, "resized.txt"), "short", daysOld: 2);
            string readOnly = Write(Path.Combine(dst, "readonly.txt"), "old", daysOld: 2);
            // A read-only copy in the destination is still overwritten.
            File.SetAttributes(readOnly, FileAttributes.ReadOnly);
            Write(Path.Combine(src, "readonly.txt"), "new");

            CopyIncr(src, dst, new List<Regex>());

            Assert.Equal("n", File.ReadAllText(Path.Combine(dst, "new.txt")));
            Assert.Equal("new", File.ReadAllText(Path.Combine(dst, "newer.txt")));
            Assert.Equal("same", File.ReadAllText(Path.Combine(dst, "same.txt")));
            Assert.Equal("short", File.ReadAllText(Path.Combine(dst, "resized.txt")));
            Assert.Equal("new", File.ReadAllText(readOnly));
            // Four copies (new, newer, resized, readonly) and one skip (same).
            Assert.Equal(4, Count("_copiedCount"));
            Assert.Equal(1, Count("_skippedCount"));
            Assert.Equal(0, Count("_errorCount"));
        }

        [Fact]
        public void Job20_zip_backup_writes_one_dated_archive_per_run()
        {
            string src = Dir("src"), dst = Dir("dst");
            Write(Path.Combine(src, "a.txt"), "a");
            Write(Path.Combine(src, "sub", "b.txt"), "b");

            Zip(new List<string> { src }, dst, false, null);

            string zip = Directory.GetFiles(dst).Single();
            // One archive per run, named with the date and time.
            Assert.Matches(@"FenmeZa_\d{8}_\d{6}\.zip$", zip);
            // Entries are relative to the source folder and use '/' separators.
            Assert.Equal(new[] { "a.txt", "sub/b.txt" }, Entries(zip));
        }

        [Fact]
        public void Job20_aes_backup_writes_an_azsg2_file_that_decrypts_to_the_zip()
        {
            string src = Dir("src"), dst = Dir("dst");
            Write(Path.Combine(src, "a.txt"), "a");

            Zip(new List<string> { src }, dst, true, "mot de passe");

            string enc = Directory.GetFiles(dst).Single();
            Assert.EndsWith(".zip.azenc", enc);
            // The encrypted file begins with the ASCII marker AZSG2.
            Assert.Equal("AZSG2", Encoding.ASCII.GetString(File.ReadAllBytes(enc), 0, 5));
            string zip = Path.Combine(Root, "out.zip");
            BackupEngine.DecryptFileAes256(enc, zip, "mot de passe");
            Assert.Equal(new[] { "a.txt" }, Entries(zip));

            // Without a password nothing is written and the run counts an error.
            string empty = Dir("empty");
            // A blank password counts as missing.
            Zip(new List<string> { src }, empty, true, " ");
            Assert.Empty(Directory.GetFiles(empty));
            Assert.Equal(1, Count("_errorCount"));
            Assert.Contains("ERREUR : Mot de passe AES-256 manquant", Report);
        }

        [Fact]
        public void Aes_decryption_refuses_a_wrong_password_or_a_damaged_file_and_leaves_no_output()
        {
            string plain = Write(Path.Combine(Root, "plain.zip"), "contenu");
            string enc = Path.Combine(Root, "plain.zip.azenc");
            string output = Path.Combine(Root, "restored.zip");
            BackupEngine.EncryptFileAes256(plain, enc, "bon");

            // A file already at the output path is kept: the password is refused before it is touched.
            File.WriteAllText(output, "left from before");
            Assert.Throws<CryptographicException>(() => BackupEngine.DecryptFileAes256(enc, output, "mauvais"));
            Assert.Equal("left from before", File.ReadAllText(output));
            File.Delete(output);

            byte[] bytes = File.ReadAllBytes(enc);
            // Flipping one bit inside the file makes decryption fail with a
            // CryptographicException.
            bytes[40] ^= 1;
            string damaged = Path.Combine(Root, "damaged.azenc");
            File.WriteAllBytes(damaged, bytes);
            Assert.Throws<CryptographicException>(() => BackupEngine.DecryptFileAes256(damaged, output, "bon"));

            string truncated = Path.Combine(Root, "truncated.azenc");
            // A file cut to 60 bytes, or one that is not an encrypted archive at all, is rejected
            // as invalid data.
            File.WriteAllBytes(truncated, bytes.Take(60).ToArray());
            Assert.Throws<InvalidDataException>(() => BackupEngine.DecryptFileAes256(truncated, output, "bon"));
            Assert.Throws<InvalidDataException>(() => BackupEngine.DecryptFileAes256(plain, output, "bon"));
            // None of the failed attempts left an output file.
            Assert.False(File.Exists(output));

            BackupEngine.DecryptFileAes256(enc, output, "bon");
            Assert.Equal("contenu", File.ReadAllText(output));
        }

        [Fact]
        public void Job21_exclusions_skip_matching_files_and_folders_and_ignore_a_bare_star()
        {
            // Both ';' and ',' split the list, blanks are dropped and a lone '*' is ignored and
            // reported through the flag, which leaves two patterns.
            List<Regex> exclusions = Exclusions(" *.tmp ; ~*,* ; ", out bool ignoredCatchAll);
            Assert.True(ignoredCatchAll);
            Assert.Equal(2, exclusions.Count);

            string src = Dir("src"), dst = Dir("dst");
            Write(Path.Combine(src, "keep.txt"), "k");
            // a.TMP matches *.tmp regardless of case, but a.tmp.bak does not, so a pattern must
            // match the whole name.
            Write(Path.Combine(src, "a.TMP"), "t");
            Write(Path.Combine(src, "a.tmp.bak"), "b");
            Write(Path.Combine(src, "~lock.docx"), "l");
            // ~cache matches ~* as a folder, so its whole subtree is skipped.
            Write(Path.Combine(src, "~cache", "inside.txt"), "c");
            Write(Path.Combine(src, "sub", "x.tmp"), "x");

            CopyIncr(src, dst, exclusions);

            Assert.Equal(new[] { "a.tmp.bak", "keep.txt" }, Directory.GetFiles(dst).Select(Path.GetFileName).OrderBy(n => n).ToArray());
            Assert.False(Directory.Exists(Path.Combine(dst, "~cache")));
            // sub is still created even though its only file is excluded; GetFiles would throw if
            // the folder were missing.
            Assert.Empty(Directory.GetFiles(Path.Combine(dst, "sub")));
            // Four exclusions: a.TMP, ~lock.docx, the ~cache folder and sub/x.tmp, with the folder
            // counted once.
            Assert.Equal(4, Count("_excludedCount"));
        }

        [Fact]
        public void Job21_each_source_gets_its_own_uniquely_named_folder()
        {
            // All three sources are named Data, in different cases.
            string one = Dir("a/Data"), two = Dir("b/data"), three = Dir("c/Data");
            Write(Path.Combine(one, "1.txt"), "1");
            Write(Path.Combine(two, "2.txt"), "2");
            Write(Path.Combine(three, "3.txt"), "3");
            string dst = Dir("dst");

            // The second path has a trailing slash, yet its folder name is still used.
            Zip(new List<string> { one, two + "/", three }, dst, false, null);

            // Names are compared without regard to case: the second gets _2 and the third _3,
            // numbered by their place in the list.
            Assert.Equal(new[] { "Data/1.txt", "data_2/2.txt", "Data_3/3.txt" }, Entries(Directory.GetFiles(dst).Single()));
        }

        [Fact]
        public void Job22_reports_send_the_log_by_mail_and_the_counters_to_the_webhook()
        {
            string src = Dir("src");
            Write(Path.Combine(src, "a.txt"), "a");
            using (var smtp = new SmtpSink())
            using (var hook = new WebhookSink())
            {
                var config = new AppConfig
                {
                    SmtpServer = "127.0.0.1", SmtpPort = smtp.Port, SmtpSsl = false,
                    FromEmail = "fenmeza@example.org", ToEmails = "a@example.org; b@example.org",
                    WebhookUrl = hook.Url
                };
                // Standard edition: nothing is sent, the log says why.
                Assert.True(_engine.ExecuteBackup(src, Dir("dst"), 0, config));
                Assert.Contains("Notifications E-mail / Webhook réservées à l'édition PRO.", Report);
                Assert.Empty(smtp.Messages);
                Assert.Empty(hook.Bodies);

                // Called directly, past the edition check that stopped the sends in ExecuteBackup.
                R.Call(_engine, "SendNotifications", config, true, true);

                string mail = smtp.Messages.Single();
                // The non-ASCII subject is sent Q-encoded in UTF-8.
                Assert.Contains("Subject: =?utf-8?Q?[FenmeZa]=20Rapport=20de=20sauvegarde=20-=20SUCC=C3=88S", mail);
                Assert.Contains("To: a@example.org, b@example.org", mail);
                // The body after the first blank line is base64; its lines are joined and decoded
                // to check the greeting and the log lines.
                string text = Encoding.UTF8.GetString(Convert.FromBase64String(mail.Substring(mail.IndexOf("\n\n")).Replace("\n", "")));
                Assert.StartsWith("Bonjour,\n\nVoici le rapport de la sauvegarde FenmeZa :", text);
                Assert.Contains("COPIE (Nouveau) : a.txt", text);
                string body = hook.Bodies.Single();
                Assert.StartsWith("application/json", body);
                // The webhook carries the counters rather than the log, and \\n is the
                // JSON-escaped newline.
                Assert.Contains("Fichiers copiés/archivés : 1\\n", body);
                Assert.Contains("\"text\":\"**[FenmeZa PRO]** Sauvegarde terminée", body);
                Assert.Contains("Rapport envoyé par e-mail avec succès.", Report);
                Assert.Contains("Notification Webhook envoyée avec succès.", Report);
            }
        }

        [Fact]
        public void Report_failures_are_logged_and_do_not_fail_the_run()
        {
            // Nothing answers on port 1 of loopback, so both sends fail; each failure is written
            // to the report and the call still returns normally.
            var config = new AppConfig { SmtpServer = "127.0.0.1", SmtpPort = 1, FromEmail = "f@example.org", ToEmails = "t@example.org", WebhookUrl = "http://127.0.0.1:1/" };
            R.Call(_engine, "SendNotifications", config, false, true);
            Assert.Contains("Erreur lors de l'envoi de l'e-mail", Report);
            Assert.Contains("Erreur Webhook", Report);

            // An empty config skips e-mail and the report names the settings that are missing.
            R.Call(_engine, "SendNotifications", new AppConfig(), true, true);
            Assert.Contains("Envoi d'e-mail ignoré (SMTP, expéditeur ou destinataire non configuré).", Report);
        }

        [Fact]
        public void Job23_network_share_login_uses_the_share_root_and_logs_the_failure()
        {
            Func<string, string> root = p => (string)R.Call(typeof(BackupEngine), "ExtractUncShareRoot", p);
            // The root keeps only the server and share names after trimming, a bare server stays
            // as it is, and a local path is only trimmed.
            Assert.Equal(@"\\nas\backups", root(@"  \\nas\backups\daily\x "));
            Assert.Equal(@"\\nas", root(@"\\nas"));
            Assert.Equal("/local/dst", root(" /local/dst "));

            // A local path needs no login and writes nothing to the report.
            R.Call(_engine, "ConnectToNetworkShare", "/local/dst", "user", "pass");
            Assert.Equal("", Report);
            // WNetAddConnection2 exists only on Windows: here the call fails and is logged.
            R.Call(_engine, "ConnectToNetworkShare", @"\\nas\backups\daily", "user", "pass");
            Assert.Contains("Erreur d'authentification réseau", Report);
        }
    }
}
