/*
 * Runs one backup pass over one or more source folders into a destination, either as an
 * incremental mirror or as a single timestamped ZIP archive that can be encrypted. ExecuteBackup
 * drives everything. It resets the per-run counters, optionally authenticates to a UNC share,
 * counts the files, then copies or archives them, purges old output, and finally sends e-mail and
 * webhook reports built from the log text. All methods share the counter fields and the report
 * buffer through the instance, so one instance should run one backup at a time. The static
 * encrypt, decrypt and webhook helpers can also be called on their own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace FenmeZa
{
    /// <summary>
    /// Holds per-run state in instance fields, so every counter below is reset at the start of each
    /// ExecuteBackup call and is only meaningful after that call returns.
    /// </summary>
    public class BackupEngine
    {
        /// <summary>
        /// Set once per run to a file named after the run's start second; it stays null until the
        /// first run, and Log then writes to the report buffer only.
        /// </summary>
        private string _logFilePath;
        /// <summary>
        /// Collects every log line of the current run; the e-mail report body is this buffer's text
        /// at the moment the mail is built.
        /// </summary>
        private readonly StringBuilder _reportBuilder;
        /// <summary>
        /// Outcome counters shared by the copy, archive and purge methods; they feed the summary
        /// lines and the webhook message. A nonzero _errorCount makes the run report failure.
        /// </summary>
        private int _copiedCount = 0;
        private int _skippedCount = 0;
        private int _excludedCount = 0;
        private int _deletedCount = 0;
        private int _deletedDirsCount = 0;
        private int _errorCount = 0;

        /// <summary>
        /// _totalFilesToProcess is the pre-count of non-excluded files, and _processedFiles is
        /// incremented per file attempted; their ratio drives the 5 to 90 percent progress band.
        /// </summary>
        private int _totalFilesToProcess = 0;
        private int _processedFiles = 0;

        /// <summary>
        /// Four-byte-plus-one ASCII headers that open an encrypted archive; only MagicV2 is ever
        /// written, and MagicV1 is accepted on decryption only.
        /// </summary>
        private const string MagicV1 = "AZSG1";
        private const string MagicV2 = "AZSG2";
        /// <summary>
        /// PBKDF2 iteration count for the v2 format; encryption and decryption must use the same
        /// value or the HMAC check fails.
        /// </summary>
        private const int Pbkdf2IterationsV2 = 200000;

        /// <summary>
        /// Native call that registers credentials for a network resource; it returns 0 on success
        /// or a Win32 error code, which ConnectToNetworkShare turns into a log line.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(ref NETRESOURCE netResource, string password, string username, int flags);

        /// <summary>
        /// Sequential Unicode layout so the marshalled struct matches the native one field for
        /// field; only the type and remote name are filled in here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct NETRESOURCE
        {
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        public BackupEngine()
        {
            _reportBuilder = new StringBuilder();
        }

        /// <summary>
        /// Timestamps the message, always appends it to the report buffer, then mirrors it to the
        /// log file when a path is set. File write failures are swallowed, so logging never
        /// interrupts a backup.
        /// </summary>
        private void Log(string message)
        {
            string entry = string.Format("[{0:yyyy-MM-dd HH:mm:ss}] {1}", DateTime.Now, message);
            _reportBuilder.AppendLine(entry);
            try
            {
                if (!string.IsNullOrEmpty(_logFilePath))
                {
                    File.AppendAllText(_logFilePath, entry + Environment.NewLine);
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns true only when no error was counted and the run was not cancelled. Progress is
        /// reported at 0, 2, 5 to 90 while files are handled, 92 while encrypting, 95 while
        /// purging, 98 while notifying and 100 at the end. The two early returns (no source,
        /// destination inside a source) still send notifications but skip the 98 and 100 reports.
        /// </summary>
        public bool ExecuteBackup(
            string primarySource,
            string destination,
            int retentionDays,
            AppConfig config,
            IProgress<BackupProgress> progress = null,
            CancellationToken cancellationToken = default)
        {
            // The same instance can run several backups, so the counters and report from the
            // previous run must be cleared before anything is logged.
            _copiedCount = 0;
            _skippedCount = 0;
            _excludedCount = 0;
            _deletedCount = 0;
            _deletedDirsCount = 0;
            _errorCount = 0;
            _totalFilesToProcess = 0;
            _processedFiles = 0;
            _reportBuilder.Clear();

            // Without the PRO edition, the mode is forced to Incremental and exclusions and extra
            // sources are ignored. Any mode string other than Zip or ZipAes (compared ignoring
            // case) also falls through to the incremental branch.
            bool isPro = config.IsProActive();
            string mode = (isPro && !string.IsNullOrWhiteSpace(config.BackupMode)) ? config.BackupMode : "Incremental";
            bool ignoredRawCatchAll = false;
            // The out flag records that a bare '*' pattern was dropped, so the warning can be
            // logged once the log file path exists.
            var exclusions = isPro ? ParseExclusions(config.ExclusionPatterns, out ignoredRawCatchAll) : new List<Regex>();

            // Collecte et dédoublonnage des sources
            var sources = new List<string>();
            // Sources are deduplicated by their trimmed text ignoring case; two spellings of the
            // same folder, such as with and without a trailing separator, still count as different
            // entries.
            if (!string.IsNullOrWhiteSpace(primarySource))
            {
                sources.Add(primarySource.Trim());
            }
            if (isPro && config.AdditionalSources != null)
            {
                foreach (string extra in config.AdditionalSources)
                {
                    if (!string.IsNullOrWhiteSpace(extra) &&
                        !sources.Exists(s => string.Equals(s, extra.Trim(), StringComparison.OrdinalIgnoreCase)))
                    {
                        sources.Add(extra.Trim());
                    }
                }
            }

            string logsFolder = AppConfig.GetLogsFolder();
            string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            // A new log file per run, named to the second, e.g. BackupLog_20240101_093000.txt;
            // PurgeOldLocalLogs matches this BackupLog_*.txt shape.
            _logFilePath = Path.Combine(logsFolder, "BackupLog_" + timestamp + ".txt");

            Log("=== DEBUT DE LA SAUVEGARDE FENMEZA (" + (isPro ? "ÉDITION PRO" : "ÉDITION STANDARD") + ") ===");
            Log(string.Format("Sources ({0}) : {1}", sources.Count, string.Join(" ; ", sources)));
            Log("Destination : " + destination);
            Log("Mode : " + mode + " | Rétention : " + (retentionDays > 0 ? retentionDays.ToString() + " jours" : "Infinie"));

            if (ignoredRawCatchAll)
            {
                Log("AVERTISSEMENT : Le motif d'exclusion '*' a été ignoré pour éviter d'exclure tous les fichiers.");
            }

            bool hasErrors = false;
            bool cancelled = false;

            // Everything that can fail or be cancelled runs inside this try, so a thrown exception
            // becomes a logged critical error and the run still reaches the notification step.
            try
            {
                if (progress != null)
                {
                    progress.Report(new BackupProgress(0, "Vérification des accès..."));
                }

                // Share authentication is attempted only when both user and password are set; it
                // never throws, so a failed login shows up later as access errors on the
                // destination.
                if (!string.IsNullOrWhiteSpace(config.NasUser) && !string.IsNullOrWhiteSpace(config.NasPass))
                {
                    ConnectToNetworkShare(destination, config.NasUser, config.NasPass);
                }

                // Checked after the NAS login so that the error line lands in the log file and
                // report.
                if (sources.Count == 0)
                {
                    Log("ERREUR : Aucun dossier source configuré.");
                    SendNotifications(config, false, isPro);
                    return false;
                }

                // Normalised once, without trailing separators, so the prefix test below compares
                // like with like; GetFullPath does not require the folder to exist yet.
                string fullDest = Path.GetFullPath(destination).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

                // Garde-fou : la destination ne doit pas être située à l'intérieur d'une source
                foreach (string src in sources)
                {
                    // A missing source is counted as an error but does not stop the run; the other
                    // sources are still backed up, and the final result is false.
                    if (!Directory.Exists(src))
                    {
                        Log("ERREUR : Le dossier source n'existe pas : " + src);
                        _errorCount++;
                        continue;
                    }

                    string fullSrc = Path.GetFullPath(src).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    // The separator appended to fullSrc prevents false matches: with source
                    // C:\Data, destination C:\Data\Backup is refused, while C:\DataBackup is
                    // allowed. An equal path is refused too, since the copy would write into the
                    // tree being read.
                    if (fullDest.StartsWith(fullSrc + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(fullSrc, fullDest, StringComparison.OrdinalIgnoreCase))
                    {
                        Log("ERREUR : La destination ne peut pas être située à l'intérieur de la source (" + src + ").");
                        SendNotifications(config, false, isPro);
                        return false;
                    }
                }

                // The destination is created only after the guard, so a refused configuration
                // leaves no new folder behind.
                if (!Directory.Exists(destination))
                {
                    Log("Création du dossier de destination : " + destination);
                    Directory.CreateDirectory(destination);
                }

                // Comptage total des fichiers sur toutes les sources
                if (progress != null)
                {
                    progress.Report(new BackupProgress(2, "Analyse des fichiers sources..."));
                }

                // The count applies the same exclusion rules as the copy and archive walks, so
                // _processedFiles should end near this total. Unreadable folders count as zero
                // here.
                foreach (string src in sources)
                {
                    if (Directory.Exists(src))
                    {
                        _totalFilesToProcess += CountFilesSafe(src, exclusions);
                    }
                }
                Log(string.Format("Fichiers à analyser : {0}", _totalFilesToProcess));

                bool isZipMode = string.Equals(mode, "Zip", StringComparison.OrdinalIgnoreCase)
                               || string.Equals(mode, "ZipAes", StringComparison.OrdinalIgnoreCase);

                // Records each source with the folder it was copied into, so the orphan purge
                // later compares exactly those pairs and leaves other content in the destination
                // alone.
                var copiedDirs = new List<KeyValuePair<string, string>>();

                if (isZipMode)
                {
                    ExecuteZipBackup(
                        sources,
                        destination,
                        encryptAes: string.Equals(mode, "ZipAes", StringComparison.OrdinalIgnoreCase),
                        password: config.ArchivePassword,
                        exclusions: exclusions,
                        progress: progress,
                        ct: cancellationToken);
                }
                else
                {
                    // With one source its content goes straight into the destination; with
                    // several, each gets its own subfolder named by GetUniqueFolderName, in the
                    // same order the ZIP branch uses.
                    bool multiSource = sources.Count > 1;
                    var usedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                    foreach (string src in sources)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        if (!Directory.Exists(src))
                        {
                            continue;
                        }

                        string target = destination;
                        if (multiSource)
                        {
                            string folderName = GetUniqueFolderName(src, usedNames);
                            target = Path.Combine(destination, folderName);
                            if (!Directory.Exists(target))
                            {
                                Directory.CreateDirectory(target);
                            }
                        }

                        copiedDirs.Add(new KeyValuePair<string, string>(src, target));
                        // Per-file and per-folder failures are counted inside the call and do not
                        // throw; only cancellation escapes to the outer catch.
                        CopyDirectoryIncr(src, target, exclusions, progress, cancellationToken);
                    }
                }

                // A last cancellation check so that a stop requested during the final copy skips
                // the purge instead of deleting files.
                cancellationToken.ThrowIfCancellationRequested();

                // Purge automatisée des anciennes sauvegardes
                if (retentionDays > 0)
                {
                    if (progress != null)
                    {
                        progress.Report(new BackupProgress(95, "Purge des anciens fichiers..."));
                    }
                    Log("--- Début de la purge automatisée ---");

                    // ZIP mode purges dated archive files in the destination root; incremental
                    // mode removes destination files whose source counterpart is gone, for each
                    // copied pair.
                    if (isZipMode)
                    {
                        PurgeOldArchives(destination, retentionDays, cancellationToken);
                    }
                    else
                    {
                        foreach (var pair in copiedDirs)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            PurgeOrphanFiles(pair.Key, pair.Value, retentionDays, true, cancellationToken);
                        }
                    }

                    // Local logs are kept at least 30 days even with a shorter backup retention,
                    // e.g. a retention of 7 purges logs older than 30 days. This runs only when a
                    // retention is set.
                    PurgeOldLocalLogs(logsFolder, Math.Max(retentionDays, 30));
                }

                Log("");
                Log("=== RESUME ===");
                Log(string.Format("Fichiers copiés / archivés : {0}", _copiedCount));
                Log(string.Format("Fichiers inchangés (ignorés) : {0}", _skippedCount));
                if (isPro) Log(string.Format("Fichiers exclus (filtres PRO) : {0}", _excludedCount));
                Log(string.Format("Fichiers supprimés (purge) : {0}", _deletedCount));
                Log(string.Format("Dossiers vides supprimés : {0}", _deletedDirsCount));
                Log(string.Format("Erreurs rencontrées : {0}", _errorCount));

                // The result is derived only from _errorCount, so errors that were logged without
                // incrementing it (NAS, e-mail, webhook) do not make the run fail.
                hasErrors = _errorCount > 0;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is reported as both cancelled and failed, and the archive path has
                // already deleted any partial ZIP or encrypted file before rethrowing.
                Log("INTERRUPTION : Sauvegarde arrêtée manuellement par l'utilisateur.");
                cancelled = true;
                hasErrors = true;
            }
            catch (Exception ex)
            {
                // Only the message is kept; the counters logged so far are not summarised in this
                // case.
                Log("ERREUR CRITIQUE : " + ex.Message);
                hasErrors = true;
            }

            if (progress != null)
            {
                progress.Report(new BackupProgress(98, "Finalisation et notifications..."));
            }

            // Notifications go out for every outcome that reaches this point, with success true
            // only for a clean, uncancelled run.
            SendNotifications(config, !hasErrors && !cancelled, isPro);

            string completionStatus = cancelled ? "Sauvegarde interrompue par l'utilisateur." :
                                      !hasErrors ? "Sauvegarde terminée avec succès." :
                                      "Sauvegarde terminée avec des erreurs.";

            if (progress != null)
            {
                progress.Report(new BackupProgress(100, completionStatus));
            }

            // Matches the success flag passed to the notifications.
            return !hasErrors && !cancelled;
        }

        /// <summary>
        /// Génère un nom de dossier unique pour une source, évitant les collisions
        /// entre disques différents (ex. D:\Data et E:\Data donnent Data et Data_2).
        /// </summary>
        private static string GetUniqueFolderName(string srcPath, HashSet<string> usedNames)
        {
            // Trailing separators are removed first so the last path segment becomes the name; a
            // drive root such as D:\ trims to D:, has no file name, and becomes Disque_D.
            string trimmed = srcPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string baseName = Path.GetFileName(trimmed);
            if (string.IsNullOrWhiteSpace(baseName))
            {
                // Racine de disque (ex. "D:\")
                baseName = "Disque_" + trimmed.Substring(0, 1);
            }

            string candidate = baseName;
            int suffix = 2;
            // Suffixes start at 2, so three sources all named Data give Data, Data_2 and Data_3.
            // The set is shared across one call sequence, which keeps names stable when sources
            // are processed in the same order.
            while (usedNames.Contains(candidate))
            {
                candidate = baseName + "_" + suffix;
                suffix++;
            }

            usedNames.Add(candidate);
            return candidate;
        }

        /// <summary>
        /// Writes one archive named after the current second into the destination, then optionally
        /// encrypts it to a .zip.azenc file and deletes the plain ZIP. A missing password for
        /// ZipAes logs an error and returns without creating anything; any exception removes both
        /// output files before rethrowing.
        /// </summary>
        private void ExecuteZipBackup(
            List<string> sources,
            string destination,
            bool encryptAes,
            string password,
            List<Regex> exclusions,
            IProgress<BackupProgress> progress,
            CancellationToken ct)
        {
            if (encryptAes && string.IsNullOrWhiteSpace(password))
            {
                Log("ERREUR : Mot de passe AES-256 manquant pour le chiffrement de l'archive.");
                _errorCount++;
                return;
            }

            // This timestamp is taken separately from the log's, so the archive name may differ by
            // a second from the log file name.
            string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            string zipFilePath = Path.Combine(destination, "FenmeZa_" + timestamp + ".zip");
            string encZipPath = zipFilePath + ".azenc";

            Log("Création de l'archive ZIP : " + Path.GetFileName(zipFilePath));

            try
            {
                // The ZIP must be fully disposed (central directory written and file closed)
                // before encryption reads it, which is why encryption happens after these using
                // blocks end.
                using (FileStream zipFs = new FileStream(zipFilePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    using (ZipArchive archive = new ZipArchive(zipFs, ZipArchiveMode.Create))
                    {
                        bool multiSource = sources.Count > 1;
                        var usedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                        foreach (string src in sources)
                        {
                            ct.ThrowIfCancellationRequested();
                            if (!Directory.Exists(src))
                            {
                                continue;
                            }

                            // Chaque source est placée dans un sous-dossier de l'archive pour éviter les collisions de chemins
                            string prefix = multiSource ? GetUniqueFolderName(src, usedNames) : "";
                            // The source path is passed as both root and current folder; the root
                            // is used to turn each file path into a relative entry name.
                            AddDirectoryToZip(archive, src, src, prefix, exclusions, progress, ct);
                        }
                    }
                }

                // Checked again after archiving so a cancelled run does not spend time encrypting
                // an archive that will be deleted by the catch below.
                ct.ThrowIfCancellationRequested();

                if (encryptAes)
                {
                    if (progress != null)
                    {
                        progress.Report(new BackupProgress(92, "Chiffrement AES-256 de l'archive..."));
                    }

                    // The plain ZIP is deleted only after encryption succeeded; if encryption
                    // throws, the catch removes both files.
                    EncryptFileAes256(zipFilePath, encZipPath, password);
                    File.Delete(zipFilePath);
                    Log("Archive chiffrée AES-256 générée : " + Path.GetFileName(encZipPath));
                }
                else
                {
                    Log("Archive ZIP générée avec succès : " + Path.GetFileName(zipFilePath));
                }
            }
            catch (Exception)
            {
                // Nettoyage en cas d'erreur ou d'annulation
                try { if (File.Exists(zipFilePath)) File.Delete(zipFilePath); } catch { }
                try { if (File.Exists(encZipPath)) File.Delete(encZipPath); } catch { }
                // Rethrown so ExecuteBackup logs a critical error or a cancellation; per-file
                // failures never reach here because they are handled inside AddDirectoryToZip.
                throw;
            }
        }

        /// <summary>
        /// Recursive walk that adds each non-excluded file as an entry, files before subfolders.
        /// Only files create entries, so empty folders do not appear in the archive. A folder that
        /// cannot be listed is logged and counted once, and the walk of its parent continues with
        /// the next sibling.
        /// </summary>
        private void AddDirectoryToZip(
            ZipArchive archive,
            string rootDir,
            string currentDir,
            string prefix,
            List<Regex> exclusions,
            IProgress<BackupProgress> progress,
            CancellationToken ct)
        {
            try
            {
                string[] files = Directory.GetFiles(currentDir);
                foreach (string file in files)
                {
                    ct.ThrowIfCancellationRequested();
                    string fileName = Path.GetFileName(file);
                    if (IsExcluded(fileName, exclusions))
                    {
                        _excludedCount++;
                        continue;
                    }

                    // Counted before the attempt, so failed files still advance the progress bar.
                    _processedFiles++;
                    if (progress != null && _totalFilesToProcess > 0)
                    {
                        // Maps processed/total onto 5 to 90 percent: 50 of 200 files gives 5 +
                        // (int)(0.25 × 85) = 5 + 21 = 26. The Math.Min cap keeps the bar below 92
                        // if more files appear than were counted.
                        int prog = Math.Min(90, 5 + (int)((double)_processedFiles / _totalFilesToProcess * 85));
                        progress.Report(new BackupProgress(prog, string.Format("Archivage ({0}/{1}) : {2}", _processedFiles, _totalFilesToProcess, fileName)));
                    }

                    try
                    {
                        // Example: root C:\Data and file C:\Data\sub\a.txt give sub\a.txt; with
                        // prefix Data the entry becomes Data/sub/a.txt, since ZIP entry names use
                        // forward slashes.
                        string relativePath = file.Substring(rootDir.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                        string entryName = (string.IsNullOrEmpty(prefix) ? relativePath : Path.Combine(prefix, relativePath)).Replace('\\', '/');

                        // A locked file gets up to three attempts before it is logged as an error
                        // and skipped.
                        AddFileToZipWithRetry(archive, file, entryName, ct, 3);
                        _copiedCount++;
                    }
                    catch (Exception ex) when (!(ex is OperationCanceledException))
                    {
                        Log("Erreur archivage '" + fileName + "' : " + ex.Message);
                        _errorCount++;
                    }
                }

                // Excluded folders are skipped whole, so nothing beneath them is archived or
                // counted, and each adds one to _excludedCount.
                string[] subDirs = Directory.GetDirectories(currentDir);
                foreach (string subDir in subDirs)
                {
                    ct.ThrowIfCancellationRequested();
                    string subDirName = Path.GetFileName(subDir);
                    if (IsExcluded(subDirName, exclusions))
                    {
                        _excludedCount++;
                        continue;
                    }
                    AddDirectoryToZip(archive, rootDir, subDir, prefix, exclusions, progress, ct);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation must pass through untouched; the general catch below would
                // otherwise swallow it as a folder error.
                throw;
            }
            catch (Exception ex)
            {
                Log("Erreur lors de l'accès au dossier '" + currentDir + "' : " + ex.Message);
                _errorCount++;
            }
        }

        /// <summary>
        /// Retries only IOException, such as a file in use. Any other exception, e.g. access
        /// denied, fails on the first attempt.
        /// </summary>
        private static void AddFileToZipWithRetry(ZipArchive archive, string sourceFile, string entryName, CancellationToken ct, int maxRetries = 3)
        {
            for (int attempt = 1; attempt <= maxRetries; attempt++)
            {
                ct.ThrowIfCancellationRequested();
                try
                {
                    archive.CreateEntryFromFile(sourceFile, entryName, CompressionLevel.Optimal);
                    return;
                }
                catch (IOException)
                {
                    // With three attempts the waits are 500 ms then 1000 ms, and the third failure
                    // propagates to the caller.
                    if (attempt >= maxRetries) throw;
                    // WaitOne returns true when the token is cancelled during the wait, so a
                    // cancel ends the delay at once instead of sleeping it out.
                    if (ct.WaitHandle.WaitOne(500 * attempt)) // attente progressive interruptible
                    {
                        ct.ThrowIfCancellationRequested();
                    }
                }
            }
        }

        /// <summary>
        /// Chiffrement AES-256 (Rijndael) en flux.
        ///
        /// Format v2 (.azenc) :
        ///   [5]  "AZSG2"
        ///   [16] salt PBKDF2
        ///   [16] IV
        ///   [N]  données chiffrées (CBC + PKCS7)
        ///   [32] HMAC-SHA256(hmacKey, tout ce qui précède)
        ///
        /// En cas d'erreur, le fichier de sortie partiel est supprimé.
        /// </summary>
        public static void EncryptFileAes256(string inputFile, string outputFile, string password)
        {
            // A fresh random salt and IV per file, so encrypting the same archive twice with the
            // same password gives different output.
            byte[] salt = new byte[16];
            byte[] iv = new byte[16];

            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(salt);
                rng.GetBytes(iv);
            }

            try
            {
                byte[] aesKey, hmacKey;
                // One PBKDF2 stream yields 64 bytes: the first 32 are the AES key and the next 32
                // the HMAC key, so the two keys differ. Decryption must read them in the same
                // order.
                using (Rfc2898DeriveBytes keyDerivation = new Rfc2898DeriveBytes(password, salt, Pbkdf2IterationsV2, HashAlgorithmName.SHA256))
                {
                    aesKey = keyDerivation.GetBytes(32);
                    hmacKey = keyDerivation.GetBytes(32);
                }

                // ReadWrite access is needed because the HMAC pass reads this same stream back
                // from the start after writing.
                using (FileStream fsOut = new FileStream(outputFile, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                {
                    byte[] magicBytes = Encoding.ASCII.GetBytes(MagicV2);
                    fsOut.Write(magicBytes, 0, magicBytes.Length);
                    fsOut.Write(salt, 0, salt.Length);
                    fsOut.Write(iv, 0, iv.Length);

                    using (Aes aes = Aes.Create())
                    {
                        aes.KeySize = 256;
                        aes.BlockSize = 128;
                        aes.Mode = CipherMode.CBC;
                        aes.Padding = PaddingMode.PKCS7;
                        aes.Key = aesKey;
                        aes.IV = iv;

                        // leaveOpen is true so disposing the CryptoStream does not close fsOut,
                        // which is still needed to append the HMAC.
                        using (ICryptoTransform encryptor = aes.CreateEncryptor())
                        using (CryptoStream csEncrypt = new CryptoStream(fsOut, encryptor, CryptoStreamMode.Write, true))
                        {
                            using (FileStream fsIn = new FileStream(inputFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                fsIn.CopyTo(csEncrypt);
                                // Writes the final PKCS7-padded block; with PKCS7 even an empty
                                // input produces one 16-byte block, so the smallest output is 5 +
                                // 16 + 16 + 16 + 32 = 85 bytes.
                                csEncrypt.FlushFinalBlock();
                            }
                        }
                    }

                    // Ajoute l'intégrité HMAC-SHA256 en fin de fichier
                    fsOut.Flush();
                    // Rewinds to hash the magic, salt, IV and ciphertext together; ComputeHash
                    // reads to the end, which leaves the position there, so the Write below
                    // appends the 32-byte tag.
                    fsOut.Position = 0;
                    using (HMACSHA256 hmac = new HMACSHA256(hmacKey))
                    {
                        byte[] hash = hmac.ComputeHash(fsOut);
                        fsOut.Write(hash, 0, hash.Length);
                    }
                }
            }
            catch
            {
                // Any failure leaves no partial encrypted file; the exception is then rethrown to
                // the caller.
                try { if (File.Exists(outputFile)) File.Delete(outputFile); } catch { }
                throw;
            }
        }

        /// <summary>
        /// Déchiffrement AES-256 supportant le format v2 (vérification HMAC-SHA256 obligatoire)
        /// et le format historique v1 (compatibilité ascendante).
        /// En cas de format non reconnu, d'en-tête incomplet ou d'intégrité invalide,
        /// une exception est levée et aucun fichier de sortie partiel n'est conservé.
        /// </summary>
        public static void DecryptFileAes256(string inputFile, string outputFile, string password)
        {
            // Set once the output file is about to be written, so a file already there is kept
            // when the failure comes first.
            bool outputStarted = false;
            try
            {
                using (FileStream fsIn = new FileStream(inputFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The first five bytes choose the format; fewer than five bytes means the file
                    // cannot be one of these archives.
                    byte[] magicBytes = new byte[5];
                    if (fsIn.Read(magicBytes, 0, 5) != 5)
                    {
                        throw new InvalidDataException("Ce fichier n'est pas une archive chiffrée FenmeZa valide (.azenc).");
                    }
                    string magic = Encoding.ASCII.GetString(magicBytes);

                    // v1 path: a 16-byte salt, then ciphertext running to the end of the file.
                    // Both key and IV come from PBKDF2 with the default hash and 50000 iterations,
                    // and there is no integrity tag, so a wrong password surfaces only as a
                    // padding error or garbage output.
                    if (magic == MagicV1)
                    {
                        byte[] salt = new byte[16];
                        if (fsIn.Read(salt, 0, 16) != 16)
                        {
                            throw new InvalidDataException("En-tête de chiffrement incomplet.");
                        }

                        using (Rfc2898DeriveBytes keyDerivation = new Rfc2898DeriveBytes(password, salt, 50000))
                        using (Aes aes = Aes.Create())
                        {
                            aes.KeySize = 256;
                            aes.BlockSize = 128;
                            aes.Mode = CipherMode.CBC;
                            aes.Padding = PaddingMode.PKCS7;
                            aes.Key = keyDerivation.GetBytes(32);
                            aes.IV = keyDerivation.GetBytes(16);

                            outputStarted = true;
                            using (ICryptoTransform decryptor = aes.CreateDecryptor())
                            using (CryptoStream csDecrypt = new CryptoStream(fsIn, decryptor, CryptoStreamMode.Read))
                            using (FileStream fsOut = new FileStream(outputFile, FileMode.Create, FileAccess.Write))
                            {
                                csDecrypt.CopyTo(fsOut);
                            }
                        }
                        return;
                    }

                    if (magic == MagicV2)
                    {
                        // 69 bytes is magic + salt + IV + tag with no ciphertext at all; anything
                        // shorter cannot hold the tag that is read from the end.
                        if (fsIn.Length < 5 + 16 + 16 + 32)
                        {
                            throw new InvalidDataException("Archive chiffrée v2 corrompue ou incomplète.");
                        }

                        byte[] salt = new byte[16];
                        byte[] iv = new byte[16];
                        // A short read of either header field is treated as a truncated file
                        // rather than retried.
                        if (fsIn.Read(salt, 0, 16) != 16 || fsIn.Read(iv, 0, 16) != 16)
                        {
                            throw new InvalidDataException("En-tête de chiffrement incomplet.");
                        }

                        // Les 32 derniers octets contiennent la signature HMAC-SHA256
                        long totalLength = fsIn.Length;
                        // The tag sits in the last 32 bytes, so the ciphertext length is derived
                        // rather than stored: a 1093-byte file has its tag at offset 1061 and 1061
                        // − 37 = 1024 bytes of ciphertext.
                        long hmacOffset = totalLength - 32;
                        byte[] storedHash = new byte[32];

                        // Read in a loop because a single Read may return fewer bytes than asked.
                        fsIn.Position = hmacOffset;
                        int hashRead = 0;
                        while (hashRead < 32)
                        {
                            int read = fsIn.Read(storedHash, hashRead, 32 - hashRead);
                            if (read <= 0)
                            {
                                throw new InvalidDataException("Signature HMAC manquante.");
                            }
                            hashRead += read;
                        }

                        byte[] aesKey;
                        byte[] hmacKey;
                        // Same derivation and same read order as in EncryptFileAes256, so a wrong
                        // password yields a different HMAC key and fails the check below.
                        using (Rfc2898DeriveBytes keyDerivation = new Rfc2898DeriveBytes(password, salt, Pbkdf2IterationsV2, HashAlgorithmName.SHA256))
                        {
                            aesKey = keyDerivation.GetBytes(32);
                            hmacKey = keyDerivation.GetBytes(32);
                        }

                        // Lecture et calcul du HMAC de l'en-tête et du corps chiffré (tout ce qui
                        // précède la signature) avant de lancer le déchiffrement (Encrypt-then-MAC).
                        byte[] computedHash;
                        // The MAC covers bytes 0 to hmacOffset, i.e. everything the encryptor
                        // wrote before the tag, and it is checked before any byte is decrypted or
                        // any output file is created.
                        fsIn.Position = 0;
                        using (HMACSHA256 hmac = new HMACSHA256(hmacKey))
                        {
                            byte[] buffer = new byte[81920];
                            long remaining = hmacOffset;
                            // Streamed in 80 KB chunks so large archives are never loaded whole
                            // into memory.
                            while (remaining > 0)
                            {
                                int toRead = (int)Math.Min(buffer.Length, remaining);
                                int read = fsIn.Read(buffer, 0, toRead);
                                if (read <= 0) break;
                                hmac.TransformBlock(buffer, 0, read, null, 0);
                                remaining -= read;
                            }
                            hmac.TransformFinalBlock(Array.Empty<byte>(), 0, 0);
                            computedHash = hmac.Hash;
                        }

                        // All 32 bytes are always compared and differences are OR-ed together, so
                        // the loop's duration does not depend on where the first mismatching byte
                        // is.
                        int diff = 0;
                        for (int i = 0; i < 32; i++)
                        {
                            diff |= computedHash[i] ^ storedHash[i];
                        }
                        if (diff != 0)
                        {
                            throw new CryptographicException("Mot de passe incorrect ou archive corrompue (intégrité HMAC invalide).");
                        }

                        // Skips the 37 header bytes to the start of the ciphertext.
                        fsIn.Position = 5 + 16 + 16;
                        // The bound stops the CryptoStream at the tag; without it, the 32 tag
                        // bytes would be decrypted as ciphertext and the padding check would fail.
                        using (BoundedReadStream innerStream = new BoundedReadStream(fsIn, hmacOffset - (5 + 16 + 16)))
                        using (Aes aes = Aes.Create())
                        {
                            aes.KeySize = 256;
                            aes.BlockSize = 128;
                            aes.Mode = CipherMode.CBC;
                            aes.Padding = PaddingMode.PKCS7;
                            aes.Key = aesKey;
                            aes.IV = iv;

                            outputStarted = true;
                            using (ICryptoTransform decryptor = aes.CreateDecryptor())
                            using (CryptoStream csDecrypt = new CryptoStream(innerStream, decryptor, CryptoStreamMode.Read))
                            using (FileStream fsOut = new FileStream(outputFile, FileMode.Create, FileAccess.Write))
                            {
                                csDecrypt.CopyTo(fsOut);
                            }
                        }
                        return;
                    }

                    // Any other five-byte header is rejected.
                    throw new InvalidDataException("Ce fichier n'est pas une archive chiffrée FenmeZa valide (.azenc).");
                }
            }
            catch
            {
                // A partial output is removed before rethrowing, so a failed decryption never
                // leaves one behind.
                try { if (outputStarted && File.Exists(outputFile)) File.Delete(outputFile); } catch { }
                throw;
            }
        }

        /// <summary>
        /// Read-only, forward-only view of at most a given number of bytes of another stream,
        /// starting at its current position. It does not override Dispose, so disposing it leaves
        /// the inner stream open for its own owner.
        /// </summary>
        private sealed class BoundedReadStream : Stream
        {
            private readonly Stream _inner;
            private long _remaining;

            public BoundedReadStream(Stream inner, long length)
            {
                _inner = inner;
                _remaining = length;
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }

            public override int Read(byte[] buffer, int offset, int count)
            {
                // Once the budget is used up it reports end of stream, which lets the CryptoStream
                // finish its last block and padding.
                if (_remaining <= 0) return 0;
                int toRead = (int)Math.Min(count, _remaining);
                // The request is clamped to the remaining budget, and the budget shrinks by what
                // was actually read, so short reads from the inner stream are handled.
                int read = _inner.Read(buffer, offset, toRead);
                _remaining -= read;
                return read;
            }
        }

        /// <summary>
        /// Turns a ;- or ,-separated list of wildcard names into anchored, case-insensitive
        /// regexes. An empty or blank list gives an empty list, meaning nothing is excluded.
        /// </summary>
        private static List<Regex> ParseExclusions(string raw, out bool ignoredCatchAll)
        {
            ignoredCatchAll = false;
            List<Regex> regexes = new List<Regex>();
            if (string.IsNullOrWhiteSpace(raw))
            {
                return regexes;
            }

            // Entries are trimmed, so "*.tmp ; Thumbs.db" yields the two patterns *.tmp and
            // Thumbs.db.
            string[] parts = raw.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string part in parts)
            {
                string p = part.Trim();
                if (string.IsNullOrEmpty(p)) continue;

                // Sécurité : un motif '*' brut excluerait TOUT le contenu (IsMatch) — il est ignoré
                if (p == "*")
                {
                    ignoredCatchAll = true;
                    continue;
                }

                // Everything is escaped, then only the escaped wildcards are restored: *.tmp
                // escapes to \*\.tmp and becomes .*\.tmp, while ? becomes any single character.
                string escaped = Regex.Escape(p).Replace("\\*", ".*").Replace("\\?", ".");
                string regexPattern = "^" + escaped + "$";

                // Anchoring with ^ and $ makes a pattern match the whole name, so *.tmp excludes
                // a.tmp but not a.tmp.bak.
                regexes.Add(new Regex(regexPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled));
            }
            return regexes;
        }

        /// <summary>
        /// Matches a bare file or folder name, not a path; true as soon as any pattern matches. A
        /// null or empty list excludes nothing.
        /// </summary>
        private static bool IsExcluded(string name, List<Regex> patterns)
        {
            if (patterns == null || patterns.Count == 0) return false;
            foreach (Regex r in patterns)
            {
                if (r.IsMatch(name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Recursive count that follows the same skip rules as the copy and archive walks. Any
        /// listing error makes that folder, and everything below it, contribute 0 instead of
        /// failing the run.
        /// </summary>
        private int CountFilesSafe(string dir, List<Regex> exclusions)
        {
            int count = 0;
            try
            {
                foreach (string file in Directory.GetFiles(dir))
                {
                    string name = Path.GetFileName(file);
                    if (!IsExcluded(name, exclusions)) count++;
                }
                foreach (string subDir in Directory.GetDirectories(dir))
                {
                    string name = Path.GetFileName(subDir);
                    if (!IsExcluded(name, exclusions))
                    {
                        count += CountFilesSafe(subDir, exclusions);
                    }
                }
            }
            catch { }
            return count;
        }

        /// <summary>
        /// Mirrors one folder into another, files first, then subfolders, creating destination
        /// folders as needed. Nothing is deleted here; removal of stale files is left to
        /// PurgeOrphanFiles.
        /// </summary>
        private void CopyDirectoryIncr(string sourceDir, string destDir, List<Regex> exclusions, IProgress<BackupProgress> progress, CancellationToken ct)
        {
            try
            {
                string[] files = Directory.GetFiles(sourceDir);
                foreach (string file in files)
                {
                    ct.ThrowIfCancellationRequested();
                    string fileName = Path.GetFileName(file);
                    if (IsExcluded(fileName, exclusions))
                    {
                        _excludedCount++;
                        continue;
                    }

                    string destFile = Path.Combine(destDir, fileName);
                    _processedFiles++;
                    if (progress != null && _totalFilesToProcess > 0)
                    {
                        int prog = Math.Min(90, 5 + (int)((double)_processedFiles / _totalFilesToProcess * 85));
                        progress.Report(new BackupProgress(prog, string.Format("Traitement ({0}/{1}) : {2}", _processedFiles, _totalFilesToProcess, fileName)));
                    }

                    try
                    {
                        FileInfo sourceInfo = new FileInfo(file);
                        // New files are copied without overwrite, so a file that appears in the
                        // destination between the check and the copy raises an IOException and is
                        // retried rather than silently replaced.
                        if (!File.Exists(destFile))
                        {
                            CopyFileWithRetry(file, destFile, overwrite: false, ct, 3);
                            _copiedCount++;
                            Log("COPIE (Nouveau) : " + fileName);
                        }
                        else
                        {
                            FileInfo destInfo = new FileInfo(destFile);
                            // A file is recopied when the source is newer or the size differs; a
                            // source that is older but the same size as the destination copy is
                            // skipped.
                            if (sourceInfo.LastWriteTimeUtc > destInfo.LastWriteTimeUtc || sourceInfo.Length != destInfo.Length)
                            {
                                CopyFileWithRetry(file, destFile, overwrite: true, ct, 3);
                                _copiedCount++;
                                Log("COPIE (Mise à jour) : " + fileName);
                            }
                            else
                            {
                                _skippedCount++;
                            }
                        }
                    }
                    catch (Exception ex) when (!(ex is OperationCanceledException))
                    {
                        Log("Erreur copie fichier '" + fileName + "' : " + ex.Message);
                        _errorCount++;
                    }
                }

                // Excluded folders are not created in the destination, and their contents are
                // neither copied nor counted.
                string[] subDirs = Directory.GetDirectories(sourceDir);
                foreach (string subDir in subDirs)
                {
                    ct.ThrowIfCancellationRequested();
                    string subDirName = Path.GetFileName(subDir);
                    if (IsExcluded(subDirName, exclusions))
                    {
                        _excludedCount++;
                        continue;
                    }

                    string destSubDir = Path.Combine(destDir, subDirName);
                    if (!Directory.Exists(destSubDir))
                    {
                        Directory.CreateDirectory(destSubDir);
                    }
                    // Recursion happens after the folder exists, so the copies inside it always
                    // have a parent.
                    CopyDirectoryIncr(subDir, destSubDir, exclusions, progress, ct);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is passed up so the whole run stops; other errors are logged for
                // this folder only.
                throw;
            }
            catch (Exception ex)
            {
                Log("Erreur lors de l'accès au dossier '" + sourceDir + "' : " + ex.Message);
                _errorCount++;
            }
        }

        /// <summary>
        /// Same retry pattern as AddFileToZipWithRetry: up to three attempts on IOException, with
        /// interruptible waits of 500 ms and 1000 ms in between.
        /// </summary>
        private void CopyFileWithRetry(string sourceFile, string destFile, bool overwrite, CancellationToken ct, int maxRetries = 3)
        {
            for (int attempt = 1; attempt <= maxRetries; attempt++)
            {
                ct.ThrowIfCancellationRequested();
                try
                {
                    // When overwriting, the read-only flag on the destination file is cleared
                    // first, otherwise File.Copy would refuse to replace it.
                    if (overwrite && File.Exists(destFile))
                    {
                        FileAttributes attrs = File.GetAttributes(destFile);
                        if ((attrs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            File.SetAttributes(destFile, attrs & ~FileAttributes.ReadOnly);
                        }
                    }

                    File.Copy(sourceFile, destFile, overwrite);
                    return; // Succès
                }
                catch (IOException)
                {
                    // The final IOException reaches CopyDirectoryIncr, which logs it and counts
                    // one error for the file.
                    if (attempt >= maxRetries) throw;
                    if (ct.WaitHandle.WaitOne(500 * attempt)) // attente progressive interruptible
                    {
                        ct.ThrowIfCancellationRequested();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes dated archives older than the cutoff, using local last-write time, from the
        /// destination root only. Subfolders and unrelated files are left alone; with 30 days, an
        /// archive last written 31 days ago is removed.
        /// </summary>
        private void PurgeOldArchives(string destinationDir, int days, CancellationToken ct)
        {
            try
            {
                DateTime cutoffDate = DateTime.Now.AddDays(-days);
                string[] files = Directory.GetFiles(destinationDir);
                foreach (string file in files)
                {
                    ct.ThrowIfCancellationRequested();
                    string fileName = Path.GetFileName(file);
                    // Only the names this engine produces are considered: the archive prefix with
                    // either the .zip or the .zip.azenc ending, compared ignoring case.
                    if (fileName.StartsWith("FenmeZa_", StringComparison.OrdinalIgnoreCase) &&
                        (fileName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) || fileName.EndsWith(".zip.azenc", StringComparison.OrdinalIgnoreCase)))
                    {
                        try
                        {
                            FileInfo fi = new FileInfo(file);
                            // The archive just written has a current timestamp, so it is never
                            // older than the cutoff.
                            if (fi.LastWriteTime < cutoffDate)
                            {
                                if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                                {
                                    fi.Attributes &= ~FileAttributes.ReadOnly;
                                }
                                fi.Delete();
                                _deletedCount++;
                                Log(string.Format("PURGE (Archive) : {0} (Modifié le {1:dd/MM/yyyy})", fi.Name, fi.LastWriteTime));
                            }
                        }
                        catch (Exception ex)
                        {
                            Log("Erreur suppression archive '" + file + "' : " + ex.Message);
                            _errorCount++;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log("Erreur lors de la purge des archives dans '" + destinationDir + "' : " + ex.Message);
                _errorCount++;
            }
        }

        /// <summary>
        /// Walks a destination folder alongside its source counterpart and deletes destination
        /// files with no source file of the same name once they are older than the cutoff.
        /// Subfolders are handled first, so empty folders can then be removed bottom-up.
        /// </summary>
        private void PurgeOrphanFiles(string sourceDir, string destDir, int days, bool isRoot, CancellationToken ct)
        {
            if (!Directory.Exists(destDir)) return;

            try
            {
                ct.ThrowIfCancellationRequested();
                DateTime cutoffDate = DateTime.Now.AddDays(-days);

                string[] files = Directory.GetFiles(destDir);
                foreach (string file in files)
                {
                    ct.ThrowIfCancellationRequested();
                    string fileName = Path.GetFileName(file);
                    // Only existence by name is checked; a file still present in the source is
                    // never purged here, whatever its age.
                    string sourceFilePath = Path.Combine(sourceDir, fileName);

                    if (!File.Exists(sourceFilePath))
                    {
                        try
                        {
                            FileInfo fi = new FileInfo(file);
                            if (fi.LastWriteTime < cutoffDate)
                            {
                                if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                                {
                                    fi.Attributes &= ~FileAttributes.ReadOnly;
                                }
                                fi.Delete();
                                _deletedCount++;
                                Log(string.Format("PURGE (Fichier orphelin) : {0} (Modifié le {1:dd/MM/yyyy})", fi.Name, fi.LastWriteTime));
                            }
                        }
                        catch (Exception ex)
                        {
                            Log("Erreur suppression fichier orphelin '" + file + "' : " + ex.Message);
                            _errorCount++;
                        }
                    }
                }

                string[] subDirs = Directory.GetDirectories(destDir);
                foreach (string subDir in subDirs)
                {
                    ct.ThrowIfCancellationRequested();
                    string dirName = Path.GetFileName(subDir);
                    string sourceSubDirPath = Path.Combine(sourceDir, dirName);
                    // The source path is built even when that source subfolder no longer exists,
                    // so every file below a removed source folder is treated as an orphan.
                    PurgeOrphanFiles(sourceSubDirPath, subDir, days, false, ct);
                }

                // The root pair is never deleted. A subfolder goes only if its source folder is
                // gone and it was emptied, for instance after all its orphans were purged; a
                // non-recursive Delete refuses anything not empty.
                if (!isRoot && !Directory.Exists(sourceDir) && Directory.GetFiles(destDir).Length == 0 && Directory.GetDirectories(destDir).Length == 0)
                {
                    try
                    {
                        Directory.Delete(destDir, false);
                        _deletedDirsCount++;
                        Log("PURGE (Dossier vide) : " + Path.GetFileName(destDir));
                    }
                    catch { }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log("Erreur lors de la purge du dossier '" + destDir + "' : " + ex.Message);
                _errorCount++;
            }
        }

        /// <summary>
        /// Deletes older run logs matching BackupLog_*.txt in the logs folder. All errors are
        /// swallowed and not counted, so log cleanup never affects the run's result.
        /// </summary>
        private void PurgeOldLocalLogs(string logDir, int retentionDays)
        {
            try
            {
                // The cutoff in days is passed in by ExecuteBackup as at least 30.
                DateTime cutoff = DateTime.Now.AddDays(-retentionDays);
                string[] files = Directory.GetFiles(logDir, "BackupLog_*.txt");
                foreach (string file in files)
                {
                    if (string.Equals(file, _logFilePath, StringComparison.OrdinalIgnoreCase)) continue; // ne supprime pas le log actuel
                    FileInfo fi = new FileInfo(file);
                    // Both creation and last-write times must be older than the cutoff before a
                    // log is removed.
                    if (fi.CreationTime < cutoff && fi.LastWriteTime < cutoff)
                    {
                        try { fi.Delete(); } catch { }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Standard edition sends nothing and only logs a notice when mail or webhook settings are
        /// filled in. PRO always tries e-mail, which skips itself when unconfigured, and the
        /// webhook only when a URL is set.
        /// </summary>
        private void SendNotifications(AppConfig config, bool success, bool isPro)
        {
            // Édition Standard : aucune notification e-mail / Webhook
            if (!isPro)
            {
                if (!string.IsNullOrWhiteSpace(config.SmtpServer) || !string.IsNullOrWhiteSpace(config.WebhookUrl))
                {
                    Log("Notifications E-mail / Webhook réservées à l'édition PRO.");
                }
                return;
            }

            // E-mail goes first, so its success or failure line is already in the log when the
            // webhook is sent; neither outcome touches _errorCount.
            SendEmailReport(config, success);
            if (!string.IsNullOrWhiteSpace(config.WebhookUrl))
            {
                SendWebhookNotification(config.WebhookUrl, success);
            }
        }

        /// <summary>
        /// Needs a server, a sender and at least one recipient, otherwise it logs and returns.
        /// Every failure is logged and swallowed.
        /// </summary>
        private void SendEmailReport(AppConfig config, bool success)
        {
            if (string.IsNullOrWhiteSpace(config.SmtpServer) || string.IsNullOrWhiteSpace(config.FromEmail) || string.IsNullOrWhiteSpace(config.ToEmails))
            {
                Log("Envoi d'e-mail ignoré (SMTP, expéditeur ou destinataire non configuré).");
                return;
            }

            try
            {
                // TLS 1.2 is added to the process-wide protocol set; the OR keeps any protocols
                // already enabled.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

                using (MailMessage mail = new MailMessage())
                {
                    mail.From = new MailAddress(config.FromEmail.Trim());
                    // Recipients may be separated by commas or semicolons, and each one is
                    // trimmed.
                    string[] toAddresses = config.ToEmails.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string addr in toAddresses)
                    {
                        mail.To.Add(addr.Trim());
                    }

                    string statusStr = success ? "SUCCÈS" : "AVEC ERREURS";
                    mail.Subject = string.Format("[FenmeZa] Rapport de sauvegarde - {0} ({1:dd/MM/yyyy HH:mm})", statusStr, DateTime.Now);
                    // The body is the whole log of this run up to now; lines logged after this
                    // point, such as the send confirmation, are not included.
                    mail.Body = "Bonjour,\n\nVoici le rapport de la sauvegarde FenmeZa :\n\n" + _reportBuilder.ToString();

                    using (SmtpClient smtp = new SmtpClient(config.SmtpServer.Trim(), config.SmtpPort))
                    {
                        // Credentials are attached only when a user name is set, otherwise the
                        // client sends without authentication.
                        if (!string.IsNullOrWhiteSpace(config.SmtpUser))
                        {
                            smtp.Credentials = new NetworkCredential(config.SmtpUser.Trim(), config.SmtpPass);
                        }
                        smtp.EnableSsl = config.SmtpSsl;
                        smtp.Send(mail);
                    }
                }

                Log("Rapport envoyé par e-mail avec succès.");
            }
            catch (Exception ex)
            {
                Log("Erreur lors de l'envoi de l'e-mail : " + ex.Message);
            }
        }

        /// <summary>
        /// Posts a JSON object holding the same text under both a content and a text key. Unlike
        /// the notification wrapper it does not catch anything: connection errors, timeouts after
        /// 10 s and non-success HTTP statuses surface as exceptions.
        /// </summary>
        public static void SendWebhookMessage(string webhookUrl, string messageText)
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

            // Minimal JSON string escaping: backslashes first, so the ones added for quotes are
            // not doubled, then quotes. Carriage returns are dropped and each line break becomes
            // the two characters backslash and n.
            string safeText = messageText.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n");
            string json = "{\"content\":\"" + safeText + "\",\"text\":\"" + safeText + "\"}";
            byte[] data = Encoding.UTF8.GetBytes(json);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(webhookUrl.Trim());
            request.Method = "POST";
            request.ContentType = "application/json; charset=utf-8";
            request.ContentLength = data.Length;
            request.Timeout = 10000;

            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(data, 0, data.Length);
            }

            // The response is only opened and disposed; obtaining it is what confirms the server
            // accepted the request.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
            }
        }

        /// <summary>
        /// Builds a short summary of the copied, unchanged, purged and error counters and sends it;
        /// any failure is only logged.
        /// </summary>
        private void SendWebhookNotification(string webhookUrl, bool success)
        {
            try
            {
                string statusStr = success ? "✅ SUCCÈS" : "⚠️ AVEC ERREURS";
                string message = string.Format("**[FenmeZa PRO]** Sauvegarde terminée ({0}) le {1:dd/MM/yyyy à HH:mm}\n", statusStr, DateTime.Now) +
                                 string.Format("• Fichiers copiés/archivés : {0}\n", _copiedCount) +
                                 string.Format("• Fichiers inchangés : {0}\n", _skippedCount) +
                                 string.Format("• Fichiers purgés : {0}\n", _deletedCount) +
                                 string.Format("• Erreurs : {0}", _errorCount);

                SendWebhookMessage(webhookUrl, message);
                Log("Notification Webhook envoyée avec succès.");
            }
            catch (Exception ex)
            {
                Log("Erreur Webhook : " + ex.Message);
            }
        }

        /// <summary>
        /// Reduces a UNC path to its server and share, e.g. \\nas\backups\daily becomes
        /// \\nas\backups. Paths that are not UNC, or that have only a server part, are returned
        /// trimmed but otherwise unchanged.
        /// </summary>
        private static string ExtractUncShareRoot(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return path;
            string p = path.Trim();
            // Only backslash separators are recognised, and empty segments are ignored when
            // splitting.
            if (p.StartsWith("\\\\", StringComparison.Ordinal))
            {
                string[] parts = p.Substring(2).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 2)
                {
                    return "\\\\" + parts[0] + "\\" + parts[1];
                }
            }
            return p;
        }

        /// <summary>
        /// Registers the given credentials for the destination's share so later file access uses
        /// them. Local paths are skipped, and every outcome, including an exception, is only
        /// logged.
        /// </summary>
        private void ConnectToNetworkShare(string networkPath, string user, string pass)
        {
            try
            {
                string target = ExtractUncShareRoot(networkPath);
                // After ExtractUncShareRoot, anything that does not start with a double backslash
                // is a local path and needs no login.
                if (string.IsNullOrWhiteSpace(target) || !target.StartsWith("\\\\", StringComparison.Ordinal))
                {
                    return;
                }

                NETRESOURCE nr = new NETRESOURCE();
                nr.dwType = 0x00000001;
                nr.lpRemoteName = target;

                // Flags 0 means the connection is not remembered; the password and user come
                // straight from the configuration.
                int result = WNetAddConnection2(ref nr, pass, user, 0);
                // Two codes are reported as an already active connection or an already assigned
                // resource, and the backup proceeds. Any other code is logged as a warning with
                // the system's text for that code.
                if (result == 0)
                {
                    Log("Connexion réseau établie vers " + target + ".");
                }
                else if (result == 1219)
                {
                    Log("Info NAS : Une connexion réseau vers ce serveur est déjà active sur Windows et sera utilisée.");
                }
                else if (result == 85)
                {
                    Log("Info NAS : Ressource réseau déjà assignée (" + target + ").");
                }
                else
                {
                    string errorMsg = new System.ComponentModel.Win32Exception(result).Message;
                    Log(string.Format("Avertissement NAS (code {0}) : {1}", result, errorMsg));
                }
            }
            catch (Exception ex)
            {
                Log("Erreur d'authentification réseau : " + ex.Message);
            }
        }
    }
}
