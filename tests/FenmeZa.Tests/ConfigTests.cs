/*
 * The settings file (AppConfig): where it lives, DPAPI-protected passwords, the legacy file, the
 * backup copy and the error log.
 */
using System;
using System.IO;
using Xunit;

namespace FenmeZa.Tests
{
    public class ConfigTests : TestBase
    {
        [Fact]
        public void Job24_settings_round_trip_with_passwords_stored_encrypted_and_a_bak_kept()
        {
            // All three protected password fields are set, so each one is checked on reload.
            new AppConfig { SourcePath = "/data", SmtpPass = "s3cret", NasPass = "nas", ArchivePassword = "zip" }.Save();
            // The settings path is Root followed by config/FenmeZa/config.xml.
            Assert.Equal(Path.Combine(Root, "config", "FenmeZa", "config.xml"), ConfigXml);
            string xml = File.ReadAllText(ConfigXml);
            // Protected values carry an ENC: prefix, and the clear text never appears in the XML.
            Assert.Contains("<SmtpPass>ENC:", xml);
            Assert.DoesNotContain("s3cret", xml);

            AppConfig loaded = AppConfig.Load();
            Assert.Equal("s3cret", loaded.SmtpPass);
            Assert.Equal("nas", loaded.NasPass);
            Assert.Equal("zip", loaded.ArchivePassword);

            loaded.SourcePath = "/other";
            loaded.Save();
            Assert.Equal("/other", AppConfig.Load().SourcePath);
            // A file another program has open for reading still loads.
            using (new FileStream(ConfigXml, FileMode.Open, FileAccess.Read, FileShare.Read))
                Assert.Equal("/other", AppConfig.Load().SourcePath);
            // The .bak holds the file as it was before the last save, which here still has the
            // first SourcePath.
            Assert.Contains("<SourcePath>/data</SourcePath>", File.ReadAllText(ConfigXml + ".bak"));
            // No .tmp file is left behind after a save.
            Assert.False(File.Exists(ConfigXml + ".tmp"));
        }

        [Fact]
        public void Plain_passwords_load_as_they_are_and_unreadable_ones_or_files_fall_back()
        {
            Directory.CreateDirectory(AppConfig.GetAppDataFolder());
            // A value without ENC: is read as plain text, while an ENC: value that cannot be
            // unprotected loads as an empty string.
            File.WriteAllText(ConfigXml, "<?xml version=\"1.0\"?><AppConfig><SmtpPass>plain</SmtpPass><NasPass>ENC:AAAA</NasPass></AppConfig>");
            AppConfig cfg = AppConfig.Load();
            Assert.Equal("plain", cfg.SmtpPass);
            Assert.Equal("", cfg.NasPass);
            // A list that is absent from the XML still loads as a non-null collection.
            Assert.NotNull(cfg.AdditionalSources);

            // Truncated XML loads as default settings: an empty source and the default exclusion
            // patterns.
            File.WriteAllText(ConfigXml, "<AppConfig><SourcePath>");
            Assert.Equal("", AppConfig.Load().SourcePath);
            Assert.Equal("*.tmp; *.temp; ~*", AppConfig.Load().ExclusionPatterns);
            // The unreadable file is logged and kept aside, out of reach of the saves that follow.
            new AppConfig().Save();
            // After two saves the .corrupt copy still holds the damaged text, so a later save does
            // not overwrite it.
            new AppConfig().Save();
            Assert.Equal("<AppConfig><SourcePath>", File.ReadAllText(ConfigXml + ".corrupt"));
            Assert.Contains("Erreur lecture config", File.ReadAllText(Path.Combine(AppConfig.GetLogsFolder(), "ConfigError.log")));
        }

        [Fact]
        public void Legacy_file_beside_the_program_is_moved_to_the_user_folder()
        {
            string legacy = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.xml");
            try
            {
                File.WriteAllText(legacy, "<?xml version=\"1.0\"?><AppConfig><SourcePath>/legacy</SourcePath></AppConfig>");
                // Loading moves the legacy file: it is gone from beside the program and present at
                // ConfigXml.
                Assert.Equal("/legacy", AppConfig.Load().SourcePath);
                Assert.False(File.Exists(legacy));
                Assert.True(File.Exists(ConfigXml));
            }
            finally { File.Delete(legacy); }
        }

        [Fact]
        public void A_failed_save_is_logged_and_leaves_no_temporary_file()
        {
            // A directory at the settings path makes the write fail.
            Directory.CreateDirectory(ConfigXml);
            new AppConfig { SourcePath = "/data" }.Save();
            // The failure goes to ConfigError.log, and the Save call returns without throwing.
            Assert.Contains("Erreur sauvegarde config", File.ReadAllText(Path.Combine(AppConfig.GetLogsFolder(), "ConfigError.log")));
            Assert.False(File.Exists(ConfigXml + ".tmp"));
        }
    }
}
