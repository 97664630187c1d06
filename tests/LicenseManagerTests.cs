/*
 * Exercises LicenseManager's key generation, validation, saving and Pro check with xUnit facts.
 * All facts share one license file under a temporary folder, so facts that read it write or delete
 * it first.
 */
using System;
using System.IO;
using DorveRix;
using Xunit;

public class LicenseManagerTests
{
    private static readonly string LicenseFile;

    // Points ApplicationData at a fresh temporary folder before LicenseManager is first touched.
    static LicenseManagerTests()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        // On Unix, .NET resolves the ApplicationData folder from this variable.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
        LicenseFile = Path.Combine(dir, "BelvaRen", "ExpedienteJudicialPro", "license.dat");
    }

    [Fact]
    public void GenerateLicense_MakesOneKeyPerNormalisedEmail()
    {
        string key = LicenseManager.GenerateLicense("a@b.c");
        // Prefix, then four groups of four uppercase hex digits.
        Assert.Matches("^EJP-[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{4}$", key);
        // Surrounding spaces and letter case in the email leave the key unchanged.
        Assert.Equal(key, LicenseManager.GenerateLicense(" A@B.C "));
        Assert.NotEqual(key, LicenseManager.GenerateLicense("x@b.c"));
    }

    [Fact]
    public void IsValidCurrentOrLegacy_AcceptsOwnAndLegacyKeys()
    {
        // Insert(4, " ") puts a space right after "EJP-", so validation must ignore case and
        // spaces in the key.
        string typed = LicenseManager.GenerateLicense("a@b.c").ToLowerInvariant().Insert(4, " ");
        Assert.True(LicenseManager.IsValidCurrentOrLegacy(" A@B.C ", typed));
        Assert.True(LicenseManager.IsValidCurrentOrLegacy("a@b.c", "ej-pro-12345"));
    }

    [Fact]
    public void IsValidCurrentOrLegacy_RefusesOtherEmailEmptyAndShortLegacyKeys()
    {
        Assert.False(LicenseManager.IsValidCurrentOrLegacy("a@b.c", LicenseManager.GenerateLicense("x@b.c")));
        Assert.False(LicenseManager.IsValidCurrentOrLegacy("a@b.c", ""));
        // One digit shorter than the legacy key accepted above.
        Assert.False(LicenseManager.IsValidCurrentOrLegacy("a@b.c", "EJ-PRO-1234"));
    }

    [Fact]
    public void SaveLicense_WritesNormalisedEmailAndKey()
    {
        string key = LicenseManager.GenerateLicense("a@b.c");
        LicenseManager.SaveLicense(" A@B.C ", key.ToLowerInvariant().Insert(4, " "));
        // The file ends up with the trimmed, lowercase email and the key in its generated form.
        Assert.Equal(new[] { "a@b.c", key }, File.ReadAllLines(LicenseFile));
    }

    [Fact]
    public void IsPro_TrueOnlyForASavedAcceptedPair()
    {
        // File.Delete throws if the folder is missing.
        Directory.CreateDirectory(Path.GetDirectoryName(LicenseFile)!);
        File.Delete(LicenseFile);
        Assert.False(LicenseManager.IsPro());

        File.WriteAllText(LicenseFile, "a@b.c");
        Assert.False(LicenseManager.IsPro());

        // A saved key belonging to another email is still refused, so IsPro checks the pair and
        // not only that the file exists.
        LicenseManager.SaveLicense("a@b.c", LicenseManager.GenerateLicense("x@b.c"));
        Assert.False(LicenseManager.IsPro());

        LicenseManager.SaveLicense("a@b.c", LicenseManager.GenerateLicense("a@b.c"));
        Assert.True(LicenseManager.IsPro());
    }
}
