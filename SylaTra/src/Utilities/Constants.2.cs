/*
 * Holds fixed values for the ribbon and reads the executing assembly's version lazily, keeping it
 * in a static field after the first read of LocalVersion.
 */
using System.Reflection;

namespace SylaTra.Utilities
{
    /// <summary>
    /// Constant Values Used Throughout the Ribbon
    /// </summary>
    public static class Constants
    {
        public static readonly string ApplicationDescription = "SylaTra";

        public static readonly string GetNewVersionUrl = "https://app.example/labs/officeaddin/admin/currentversion.html";

        public static readonly string SetupFileUrl = "https://app.example/labs/officeaddin/admin/adminsetup.msi";

        /// <summary>
        /// Cache for LocalVersion; it stays null until the first read of the property.
        /// </summary>
        private static System.Version _version = null;

        public static System.Version LocalVersion
        {
            get
            {
                // The assembly is read only while the field is still null. If no version is
                // obtained, the field stays null and every later read tries again.
                if (_version == null)
                {
                    Assembly currentAssembly = Assembly.GetExecutingAssembly();
                    if (currentAssembly != null)
                    {
                        _version = currentAssembly.GetName().Version;
                    }
                }
                return _version;
            }
        }
    }
}
