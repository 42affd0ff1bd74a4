/*
 * Checks licence keys made of a fixed prefix, a base64url payload, a dot and a base64url
 * signature. The signature must verify against the embedded ECDSA public key over the payload
 * bytes with SHA-256 before the payload is read. The payload is UTF-8 text "client|expiry", where
 * expiry is LIFETIME or a yyyyMMdd date. Every outcome, failures included, is returned as a
 * LicenseInfo whose StatusMessage explains it. Exceptions from decoding or verification never
 * propagate.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace FenmeZa
{
    /// <summary>
    /// Holds the result of one check; the defaults (not valid, Standard edition message) describe
    /// the no-key case.
    /// </summary>
    public class LicenseInfo
    {
        public bool IsValid { get; set; }
        public bool IsExpired { get; set; }
        public string ClientName { get; set; } = "";
        public DateTime? ExpirationDate { get; set; }
        public string StatusMessage { get; set; } = "Édition Standard (Gratuit)";

        /// <summary>
        /// An expired key can still be valid, so PRO features must depend on this combination
        /// rather than on IsValid alone.
        /// </summary>
        public bool IsProActive => IsValid && !IsExpired;
    }

    public static class LicenseManager
    {
        /// <summary>
        /// Public key in the CNG ECC public blob format, imported on each call; only signatures
        /// made with the matching private key pass.
        /// </summary>
        private const string PublicKeyBlobBase64 = "RUNTMSAAAAACkm5rjB781UFhuDrq/x2Ad0GDJ7MUgPWqAI/J8WL/cM2JiYQS951AO2cQd7GN2pp4xKEVEEnHYhcTyTxAypAt";

        internal const string KeyPrefix = "AZSG-PRO-";

        public static LicenseInfo ValidateKey(string licenseKey)
        {
            LicenseInfo info = new LicenseInfo();
            // Blank or null input is not treated as an error; it returns the default Standard
            // edition result unchanged.
            if (string.IsNullOrWhiteSpace(licenseKey)) return info;

            string key = licenseKey.Trim();
            // Ordinal comparison makes the prefix case-sensitive.
            if (!key.StartsWith(KeyPrefix, StringComparison.Ordinal))
            {
                info.StatusMessage = "Format de clé invalide.";
                return info;
            }

            try
            {
                string blobPart = key.Substring(KeyPrefix.Length);
                string[] parts = blobPart.Split('.');
                // Requires exactly one dot; an extra dot in either part gives three pieces and the
                // key is rejected.
                if (parts.Length != 2)
                {
                    info.StatusMessage = "Clé de licence incomplète.";
                    return info;
                }

                // A part whose length modulo 4 is 1, or that holds characters outside the
                // alphabet, throws FormatException here, and the catch below turns it into the
                // unreadable message.
                byte[] payloadBytes = FromBase64Url(parts[0]);
                byte[] signature = FromBase64Url(parts[1]);

                if (signature.Length == 0)
                {
                    info.StatusMessage = "Signature de licence invalide.";
                    return info;
                }

                byte[] publicKeyBytes = Convert.FromBase64String(PublicKeyBlobBase64);
                // VerifyData hashes the payload with SHA-256 and checks the signature against that
                // hash using the imported key.
                using (CngKey cngKey = CngKey.Import(publicKeyBytes, CngKeyBlobFormat.EccPublicBlob))
                {
                    using (ECDsaCng ecdsa = new ECDsaCng(cngKey))
                    {
                        if (!ecdsa.VerifyData(payloadBytes, signature, HashAlgorithmName.SHA256))
                        {
                            info.StatusMessage = "Clé de licence non reconnue.";
                            return info;
                        }
                    }
                }

                // The payload is parsed only after the signature passes, so the client name and
                // expiry come from signed bytes.
                string payloadContent = Encoding.UTF8.GetString(payloadBytes);
                string[] payloadParts = payloadContent.Split('|');
                // The split needs exactly two fields, so a client name containing '|' cannot be
                // represented.
                if (payloadParts.Length != 2)
                {
                    info.StatusMessage = "Données de licence corrompues.";
                    return info;
                }

                info.ClientName = payloadParts[0];
                string expStr = payloadParts[1];

                // LIFETIME matches in any letter case and leaves ExpirationDate null.
                if (expStr.Equals("LIFETIME", StringComparison.OrdinalIgnoreCase))
                {
                    info.ExpirationDate = null;
                    info.IsValid = true;
                    info.IsExpired = false;
                    info.StatusMessage = "PRO Actif — " + info.ClientName + " (Licence à vie)";
                }
                else
                {
                    DateTime dt;
                    if (DateTime.TryParseExact(expStr, "yyyyMMdd", null, DateTimeStyles.None, out dt))
                    {
                        info.ExpirationDate = dt;
                        info.IsValid = true;
                        // Compares against the date part, so a key expiring on day D stays active
                        // through all of D and counts as expired from the next day. It is still
                        // marked valid so callers can tell an expired key from a rejected one.
                        if (DateTime.Today > dt.Date)
                        {
                            info.IsExpired = true;
                            info.StatusMessage = string.Format("Licence PRO expirée le {0:dd/MM/yyyy} ({1})", dt, info.ClientName);
                        }
                        else
                        {
                            info.IsExpired = false;
                            info.StatusMessage = string.Format("PRO Actif — {0} (Valide jusqu'au {1:dd/MM/yyyy})", info.ClientName, dt);
                        }
                    }
                    else
                    {
                        // A date that does not parse leaves IsValid false.
                        info.StatusMessage = "Date d'expiration invalide.";
                    }
                }
            }
            catch
            {
                // Any failure in decoding, key import or verification ends here with IsValid still
                // false.
                info.StatusMessage = "Clé de licence illisible.";
            }

            return info;
        }

        /// <summary>
        /// Reverses FromBase64Url: strips padding and swaps '+' and '/' for '-' and '_' so the text
        /// can sit inside a key without escaping.
        /// </summary>
        internal static string ToBase64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        internal static byte[] FromBase64Url(string base64Url)
        {
            // Restores standard Base64 padding: a 6-character part has remainder 2 and gets "==",
            // a 7-character part gets "=", and lengths divisible by 4 need nothing.
            string pad = base64Url.Replace('-', '+').Replace('_', '/');
            switch (pad.Length % 4)
            {
                case 2: pad += "=="; break;
                case 3: pad += "="; break;
            }
            return Convert.FromBase64String(pad);
        }
    }
}
