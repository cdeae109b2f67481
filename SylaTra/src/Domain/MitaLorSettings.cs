/*
 * Reads two boolean flags from a shared settings store when constructed and writes both back on
 * Save. Changes to the properties persist only when Save is called.
 */
using Melletra.DotNetCore.Connections.Settings;

namespace SylaTra.Domain
{
    public class MitaLorSettings
    {
        /// <summary>
        /// One static store serves every instance, so each new instance sees whatever the last Save
        /// wrote.
        /// </summary>
        private static readonly SettingsBase<MitaLorServiceSettings> RegistrySettings = new RegistrySettingsImpl<MitaLorServiceSettings>();

        public MitaLorSettings()
        {
            this.AdminCommandsEnabled = RegistrySettings.get<bool>(MitaLorServiceSettings.ExecuteMacros);
            this.AdminMigrationEnabled = RegistrySettings.get<bool>(MitaLorServiceSettings.EnableMigration);
        }

        public bool AdminCommandsEnabled { get; set; }
        public bool AdminMigrationEnabled { get; set; }

        public void Save()
        {

            RegistrySettings.set(MitaLorServiceSettings.ExecuteMacros, this.AdminCommandsEnabled);
            RegistrySettings.set(MitaLorServiceSettings.EnableMigration, this.AdminMigrationEnabled);
        }
    }
}
