namespace Melletra.DotNetCore.Connections.Settings
{
    /// <summary>
    /// Section names of MitaLorServiceSettings that are listed as a whole.
    /// </summary>
    public static class MitaLorServiceSettingsSections
    {
        /// <summary>
        /// Holds one subsection per saved connection, named by its server.
        /// </summary>
        public const string ConnectionSection = "Connection";
    }
}
