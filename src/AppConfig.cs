/*
 * Holds the backup tool's settings as one serializable object and persists them as XML under the
 * user's roaming application data folder. Load and Save both resolve the file through
 * GetConfigPath, which first moves a config.xml found beside the executable if none exists yet.
 * Passwords stay as plain text in memory, are encrypted with DPAPI only on the copy being written,
 * and are decrypted again on load. Save serializes through a process-wide lock, writes a temporary
 * file, then swaps it in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace FenmeZa
{
    public class AppConfig
    {
        public string LicenseKey { get; set; } = "";

        public string SourcePath { get; set; } = "";
        public List<string> AdditionalSources { get; set; } = new List<string>();
        public string DestPath { get; set; } = "";
        public DateTime BackupTime { get; set; } = DateTime.Today;
        public bool AutoBackup { get; set; }
        public string LastBackupStatus { get; set; } = "Aucune sauvegarde effectuée";
        public DateTime LastBackupUtc { get; set; } = DateTime.MinValue;
        public DateTime LastScheduledBackupUtc { get; set; } = DateTime.MinValue;

        public string BackupMode { get; set; } = "Incremental";
        /// <summary>
        /// Like SmtpPass and NasPass, this is plain text in memory and written to disk as an
        /// "ENC:"-prefixed DPAPI value.
        /// </summary>
        public string ArchivePassword { get; set; } = "";

        public int IntervalHours { get; set; } = 4;
        public string ActiveDays { get; set; } = "1,2,3,4,5,6,0";
        public bool UseIntervalSchedule { get; set; } = false;

        public string ExclusionPatterns { get; set; } = "*.tmp; *.temp; ~*";

        public int RetentionDays { get; set; } = 0;

        // PRO
        public string WebhookUrl { get; set; } = "";
        public string SmtpServer { get; set; } = "";
        public int SmtpPort { get; set; } = 587;
        public bool SmtpSsl { get; set; } = true;
        public string SmtpUser { get; set; } = "";
        public string SmtpPass { get; set; } = "";
        public string FromEmail { get; set; } = "";
        public string ToEmails { get; set; } = "";

        // Destination réseau
        public string NasUser { get; set; } = "";
        public string NasPass { get; set; } = "";

        // Démarrage Windows
        public bool StartWithWindows { get; set; } = false;

        public LicenseInfo GetLicenseInfo()
        {
            // Each call validates the key again, so IsProActive repeats the full validation every
            // time.
            return LicenseManager.ValidateKey(LicenseKey);
        }

        public bool IsProActive()
        {
            return GetLicenseInfo().IsProActive;
        }

        /// <summary>
        /// Retourne une copie de la configuration contenant ses propres copies des listes,
        /// prête à être lue en toute sécurité depuis un thread de fond.
        /// </summary>
        public AppConfig CloneSnapshot()
        {
            // MemberwiseClone copies fields shallowly; strings are immutable, so only the list
            // needs its own copy to keep background readers from seeing later edits.
            AppConfig clone = (AppConfig)this.MemberwiseClone();
            clone.AdditionalSources = this.AdditionalSources != null
                                      ? new List<string>(this.AdditionalSources)
                                      : new List<string>();
            return clone;
        }

        /// <summary>
        /// A missing file yields a default configuration. So does a file that cannot be read or
        /// parsed, after the error is logged to ConfigError.log and the file is copied to
        /// config.xml.corrupt, where later saves do not reach it.
        /// </summary>
        public static AppConfig Load()
        {
            string configPath = GetConfigPath();
            if (File.Exists(configPath))
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(AppConfig));
                    using (FileStream fs = new FileStream(configPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        AppConfig cfg = (AppConfig)serializer.Deserialize(fs);

                        // Values without the "ENC:" prefix come back unchanged, and values that
                        // cannot be decrypted come back empty.
                        cfg.SmtpPass = UnprotectString(cfg.SmtpPass);
                        cfg.NasPass = UnprotectString(cfg.NasPass);
                        cfg.ArchivePassword = UnprotectString(cfg.ArchivePassword);

                        // Keeps the non-null list guarantee that CloneSnapshot and callers rely
                        // on.
                        if (cfg.AdditionalSources == null)
                        {
                            cfg.AdditionalSources = new List<string>();
                        }
                        return cfg;
                    }
                }
                catch (Exception ex)
                {
                    // Fichier illisible : erreur journalisée et copie conservée avant que Save ne
                    // le remplace.
                    try
                    {
                        File.AppendAllText(Path.Combine(GetLogsFolder(), "ConfigError.log"),
                            $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] Erreur lecture config : {ex}{Environment.NewLine}");
                        File.Copy(configPath, configPath + ".corrupt", true);
                    }
                    catch { }
                }
            }
            return new AppConfig();
        }

        /// <summary>
        /// Static, so every instance shares it and Save calls within the process never write the
        /// file concurrently.
        /// </summary>
        private static readonly object _saveLock = new object();

        /// <summary>
        /// Sauvegarde sécurisée de la configuration :
        /// - Écriture dans un fichier .tmp
        /// - Remplacement atomique via File.Replace
        /// - Thread-safe via lock exclusif
        /// </summary>
        public void Save()
        {
            lock (_saveLock)
            {
                string tmpPath = null;

                try
                {
                    string configPath = GetConfigPath();

                    // Écriture dans un fichier temporaire
                    tmpPath = configPath + ".tmp";

                    // Sauvegarde des valeurs chiffrées sans écraser la configuration active en mémoire
                    var toSave = this.CloneSnapshot();

                    // An already prefixed value is returned as is, so a value is never encrypted
                    // twice.
                    toSave.SmtpPass = ProtectString(toSave.SmtpPass);
                    toSave.NasPass = ProtectString(toSave.NasPass);
                    toSave.ArchivePassword = ProtectString(toSave.ArchivePassword);

                    XmlSerializer serializer = new XmlSerializer(typeof(AppConfig));
                    using (StreamWriter writer = new StreamWriter(tmpPath))
                    {
                        serializer.Serialize(writer, toSave);
                    }

                    // Remplacement atomique : en cas d’échec, config.xml reste intact
                    if (File.Exists(configPath))
                    {
                        // The previous file is kept as config.xml.bak; the final true tells
                        // File.Replace to ignore metadata merge errors.
                        File.Replace(tmpPath, configPath, configPath + ".bak", true);
                    }
                    else
                    {
                        // First save: there is nothing to replace yet.
                        File.Move(tmpPath, configPath);
                    }
                }
                catch (Exception ex)
                {
                    // Nettoyage .tmp en cas d’erreur
                    try
                    {
                        // tmpPath is still null if GetConfigPath threw before it was assigned.
                        if (!string.IsNullOrEmpty(tmpPath) && File.Exists(tmpPath))
                            File.Delete(tmpPath);
                    }
                    catch { }

                    // Journalisation dans ConfigError.log
                    try
                    {
                        string logPath = Path.Combine(AppConfig.GetLogsFolder(), "ConfigError.log");
                        // The error is only logged, not rethrown, so callers cannot tell that the
                        // save failed.
                        File.AppendAllText(logPath,
                            $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] Erreur sauvegarde config : {ex}{Environment.NewLine}");
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Null or empty becomes "", while other text becomes "ENC:" followed by the Base64 of the
        /// DPAPI blob, which only the same Windows user can decrypt. Inside Save, the
        /// CryptographicException thrown on failure lands in the outer catch and is logged.
        /// </summary>
        private static string ProtectString(string plainText)
        {
            if (string.IsNullOrEmpty(plainText)) return "";
            if (plainText.StartsWith(EncryptedPrefix, StringComparison.Ordinal)) return plainText;

            try
            {
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                byte[] protectedBytes = ProtectedData.Protect(plain, null, DataProtectionScope.CurrentUser);
                return EncryptedPrefix + Convert.ToBase64String(protectedBytes);
            }
            catch (Exception ex)
            {
                throw new CryptographicException("Impossible de chiffrer les données sensibles avec DPAPI.", ex);
            }
        }

        /// <summary>
        /// Unprefixed input is treated as stored in plain text and returned unchanged. For prefixed
        /// input, a Base64 or DPAPI failure, for example a file copied from another user, returns
        /// "".
        /// </summary>
        private static string UnprotectString(string storedText)
        {
            if (string.IsNullOrEmpty(storedText)) return "";

            if (!storedText.StartsWith(EncryptedPrefix, StringComparison.Ordinal))
            {
                // Compatibilité : anciennes valeurs non chiffrées conservées en l’état.
                return storedText;
            }

            try
            {
                byte[] protectedBytes = Convert.FromBase64String(storedText.Substring(EncryptedPrefix.Length));
                byte[] plain = ProtectedData.Unprotect(protectedBytes, null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(plain);
            }
            catch
            {
                // En cas d’échec de déchiffrement local, l’application démarre sans secret sensible.
                return "";
            }
        }

        /// <summary>
        /// ProtectString and UnprotectString use this marker to tell encrypted values from plain
        /// ones.
        /// </summary>
        private const string EncryptedPrefix = "ENC:";

        /// <summary>
        /// Creates the folder on demand, so every caller can write into it without checking first.
        /// </summary>
        public static string GetAppDataFolder()
        {
            string folder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "FenmeZa");

            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            return folder;
        }

        public static string GetLogsFolder()
        {
            string folder = Path.Combine(GetAppDataFolder(), "Logs");

            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            return folder;
        }

        /// <summary>
        /// Runs on every Load and Save, so the migration check is repeated each time. If the move
        /// fails, the new path is still returned, even though no file may exist there, and Load
        /// then falls back to defaults.
        /// </summary>
        private static string GetConfigPath()
        {
            string appDataConfig = Path.Combine(GetAppDataFolder(), "config.xml");
            string legacyConfig = Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory,
                "config.xml");

            // Migration automatique depuis l'ancien emplacement portable.
            if (File.Exists(legacyConfig) && !File.Exists(appDataConfig))
            {
                try
                {
                    File.Move(legacyConfig, appDataConfig);
                }
                catch { }
            }

            return appDataConfig;
        }
    }
}
