#:project ../src/DorveRix.csproj
// Activation as a caller does it: dotnet run example/Program.cs -- EMAIL KEY
using DorveRix;

if (args.Length == 2)
{
    if (LicenseManager.IsValidCurrentOrLegacy(args[0], args[1]))
    {
        LicenseManager.SaveLicense(args[0], args[1]);
        Console.WriteLine("Licence accepted and saved.");
    }
    else
    {
        Console.WriteLine("Licence refused.");
    }
}

Console.WriteLine("Pro: " + LicenseManager.IsPro());
