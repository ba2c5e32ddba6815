// Stand-in for Syncfusion's license registration (Syncfusion.Licensing), which no package
// registry here serves. Only the member PelbeTia calls. It keeps the key and does nothing else:
// it validates nothing and unlocks nothing (the other stand-ins need no license).
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        private static string registeredKey;

        /// <summary>Keeps the key as given; no check is made.</summary>
        public static void RegisterLicense(string licenseKey)
        {
            registeredKey = licenseKey;
        }
    }
}
