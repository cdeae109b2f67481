/*
 * Holds the add-in description, the update-check and setup locations, and the local version that
 * StartupSteps compares with the published version.
 */
using Melletra.DotNetCore.Utility.Constants;

namespace SylaTra.Utilities
{
    public class Constants
    {
        public static readonly string ApplicationDescription = "Melletra Excel Admin Add-in";
        public static readonly string GetNewVersionUrl = "https://updates.example/admin-addin/LatestVersion.txt";
        public static readonly string SetupFileUrl = "https://downloads.example/admin-addin/ExcelAdminSetup.exe";
        public const string LocalVersion = "1.1.6.0";
    }
}
