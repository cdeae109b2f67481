using System;
using System.Net;
using System.Text.RegularExpressions;
using Melletra.DotNetCore.CheckForNewerVersion.Domain;
using Melletra.DotNetCore.Connections.Settings;
using static Melletra.DotNetCore.Utility.Constants;

namespace Melletra.DotNetCore.CheckForNewerVersion.Utilities
{
    /// <summary>
    /// Reads the update feed and decides whether the user is told about a newer version.
    /// </summary>
    public static class VersionUtility
    {
        private static readonly SettingsBase<MitaLorServiceSettings> RegistrySettings = new RegistrySettingsImpl<MitaLorServiceSettings>();

        /// <summary>
        /// The feed is a page whose text holds the version number (e.g. 1.2.0.0); the first
        /// number of that form is taken. Null when the page holds none.
        /// </summary>
        public static CurrentVersion GetCurrentVersion(string url)
        {
            string page;
            using (var client = new WebClient())
            {
                page = client.DownloadString(url);
            }

            Match match = Regex.Match(page, @"\d+(\.\d+){1,3}");
            return match.Success ? new CurrentVersion { Version = new Version(match.Value) } : null;
        }

        /// <summary>
        /// False when the user asked not to be reminded of this version.
        /// </summary>
        public static bool NotifyUserOfUpdate(CurrentVersion currentVersion, Product product)
        {
            return currentVersion != null && RegistrySettings.get<string>(DontRemindSetting(product)) != currentVersion.Version.ToString();
        }

        public static bool NewerVersionAvailable(CurrentVersion currentVersion, Version localVersion)
        {
            return currentVersion != null && localVersion != null && currentVersion.Version > localVersion;
        }

        public static void DontRemindForVersion(CurrentVersion currentVersion, Product product)
        {
            RegistrySettings.set(DontRemindSetting(product), currentVersion.Version.ToString());
        }

        private static MitaLorServiceSettings DontRemindSetting(Product product)
        {
            switch (product)
            {
                case Product.Excel:
                    return MitaLorServiceSettings.ExcelDontRemindForVersion;
                case Product.Word:
                    return MitaLorServiceSettings.WordDontRemindForVersion;
                case Product.PowerPoint:
                    return MitaLorServiceSettings.PowerPointDontRemindForVersion;
                default:
                    return MitaLorServiceSettings.ExcelAdminDontRemindForVersion;
            }
        }
    }
}
