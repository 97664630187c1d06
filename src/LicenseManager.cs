/*
 * Derives a product key from a normalized email by hashing it with fixed product strings, and
 * accepts either that key or an older prefix-based format. SaveLicense writes the email and key as
 * two lines under the user's application data folder, and IsPro reads them back and validates
 * them. Both paths normalize email and key the same way, so differences in case and spacing don't
 * affect the result.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DorveRix
{
    public static class LicenseManager
    {
        private const string ProductPrefix = "EJP";
        private const string ProductName = "ExpedienteJudicialPro";
        private const string Secret = "LICENSE_SECRET_PLACEHOLDER";

        private static readonly string LicenseFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "BelvaRen",
            "ExpedienteJudicialPro",
            "license.dat");

        public static string GenerateLicense(string email)
        {
            email = NormalizeEmail(email);

            string raw = email + "|" + ProductName + "|" + Secret;
            string hash = Hash(raw);

            // SHA-256 gives 64 uppercase hex characters, so the four groups of four always exist;
            // a digest starting "A1B2C3D4E5F60718" yields "EJP-A1B2-C3D4-E5F6-0718".
            return "EJP-"
                 + hash.Substring(0, 4) + "-"
                 + hash.Substring(4, 4) + "-"
                 + hash.Substring(8, 4) + "-"
                 + hash.Substring(12, 4);
        }

        public static bool IsValidCurrentOrLegacy(string email, string key)
        {
            email = NormalizeEmail(email);
            key = NormalizeKey(key);

            // This equality holds only because the generated key is already uppercase and has no
            // spaces, which matches the output of NormalizeKey.
            return key == GenerateLicense(email) || IsLegacyLicense(key);
        }

        public static void SaveLicense(string email, string key)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LicenseFile)!);
            File.WriteAllText(LicenseFile, NormalizeEmail(email) + Environment.NewLine + NormalizeKey(key), Encoding.UTF8);
        }

        public static bool IsPro()
        {
            if (!File.Exists(LicenseFile))
                return false;

            var lines = File.ReadAllLines(LicenseFile, Encoding.UTF8);
            // A file that is empty or has only an email line counts as unlicensed instead of
            // throwing on the index.
            if (lines.Length < 2)
                return false;

            return IsValidCurrentOrLegacy(lines[0], lines[1]);
        }

        private static bool IsLegacyLicense(string key)
        {
            key = NormalizeKey(key);
            // The email is not checked here; "EJ-PRO-" is 7 characters, so any 5 or more
            // characters after it pass.
            return key.StartsWith("EJ-PRO-") && key.Length >= 12;
        }

        private static string NormalizeEmail(string email)
        {
            return (email ?? "").Trim().ToLowerInvariant();
        }

        private static string NormalizeKey(string key)
        {
            // Only space characters inside the key are removed; tabs are stripped only at the
            // ends.
            return (key ?? "").Trim().ToUpperInvariant().Replace(" ", "");
        }

        private static string Hash(string text)
        {
            using var sha = SHA256.Create();
            byte[] bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
            var sb = new StringBuilder();
            foreach (var b in bytes)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }
    }
}
