/*
 * Each stored setting is an enum member whose attribute gives its value type, section and default,
 * with the root path on the enum itself. Members with section Connection\{0} are per-server:
 * MelletraAccount passes the server name alongside these keys, and it fills the placeholder. Proxy
 * members have no section and hold one value shared by all connections. DefaultConnectionName sits
 * in the fixed Connection section.
 */
using System;
namespace Melletra.DotNetCore.Connections.Settings
{
	// Settings used for Melletra applications.
	[SettingsAttribute(@"SOFTWARE\Melletra\Office")]
	public enum MitaLorServiceSettings
	{
        [Setting(typeof(String), Section = "Connection", DefaultValue = "")]
        DefaultConnectionName,

        /// <summary>
        /// Used by Delete only to name the Connection\{0} section to remove.
        /// </summary>
        [Setting(typeof(String), Section = @"Connection\{0}", DefaultValue = "")]
		MelletraServer,

        [Setting(typeof(String), Section = @"Connection\{0}", DefaultValue = "")]
		Username,

        [Setting(typeof(String), Section = @"Connection\{0}", DefaultValue = "")]
		Password,

        [Setting(typeof(String), Section = @"Connection\{0}", DefaultValue = "")]
		ApiKey,

        [Setting(typeof(String), Section = @"Connection\{0}", DefaultValue = "")]
		LabsApiKey,

        [Setting(typeof(Boolean), Section = @"Connection\{0}", DefaultValue = false)]
		IgnoreCertErrors,

        [Setting(typeof(Boolean), Section = @"Connection\{0}", DefaultValue = false)]
		IsSSO,

        [Setting(typeof(String), Section = @"Connection\{0}", DefaultValue = "")]
		LastSessionToken,

        [Setting(typeof(String), Section = @"Connection\{0}", DefaultValue = "")]
		UserRole,

        [Setting(typeof(String), Section = @"Connection\{0}", DefaultValue = "")]
        OAuthToken,

        [Setting(typeof(Boolean), Section = @"Connection\{0}", DefaultValue = false)]
        UseOAuth,

        [Setting(typeof(String), Section = @"Connection\{0}", DefaultValue = "")]
        Products,

        /// <summary>
        /// Kept as text; the "None" default must match a ProxyType name, because GetClientProxy
        /// parses it with Enum.Parse.
        /// </summary>
        [Setting(typeof(String), DefaultValue = "None")]
		ProxyType,

        [Setting(typeof(String), DefaultValue = "")]
		ProxyServer,

        [Setting(typeof(int), DefaultValue = 80)]
		ProxyPort,

        [Setting(typeof(Boolean), DefaultValue = false)]
		ProxyRequiresAuth,

        [Setting(typeof(String), DefaultValue = "")]
		ProxyDomain,

        [Setting(typeof(String), DefaultValue = "")]
		ProxyUsername,

        [Setting(typeof(String), DefaultValue = "")]
		ProxyPassword,

        /// <summary>
        /// Members from here on sit in the fixed Settings section with no server placeholder, so
        /// each holds one value for all connections.
        /// </summary>
        [Setting(typeof(String), Section = "Settings", DefaultValue = "")]
        PowerPointCardTypesAllowed,

        [Setting(typeof(String), Section = "Settings", DefaultValue = "")]
        WordCardTypesAllowed,

        [Setting(typeof(Boolean), Section = "Settings", DefaultValue = false)]
        ExecuteMacros,

        [Setting(typeof(Boolean), Section = "Settings", DefaultValue = false)]
        EnableMigration,

        [Setting(typeof(String), Section = "Settings", DefaultValue = "")]
        WordPanelState,

        [Setting(typeof(String), Section = "Settings", DefaultValue = "")]
        ExcelFeatureSwitches,

        [Setting(typeof(String), Section = "Settings", DefaultValue = "")]
        ExcelDontRemindForVersion,

        [Setting(typeof(String), Section = "Settings", DefaultValue = "")]
        WordDontRemindForVersion,

        [Setting(typeof(String), Section = "Settings", DefaultValue = "")]
        PowerPointDontRemindForVersion,

        [Setting(typeof(String), Section = "Settings", DefaultValue = "")]
        ExcelAdminDontRemindForVersion
	}
}
