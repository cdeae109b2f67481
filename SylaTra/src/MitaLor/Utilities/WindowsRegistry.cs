/*
 * Writes per-user registry values, mainly a FEATURE_BROWSER_EMULATION DWORD named after an
 * executable, which Internet Explorer feature control reads to choose a hosted browser's rendering
 * mode. SetBrowserEmulation checks its input, then writes the same value under the normal and
 * Wow6432Node paths through SetCurrentUserRegistry.
 */
using System;
using Microsoft.Win32;

namespace MitaLor.Utilities
{
    public static class WindowsRegistry
    {
        private static readonly string browserEmulationPath =
            @"SOFTWARE\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BROWSER_EMULATION";

        private static readonly string browserEmulationWow6432Path =
            @"SOFTWARE\Wow6432Node\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BROWSER_EMULATION";

        public static bool SetCurrentUserRegistry(string path, string key, object value,
                                                  RegistryValueKind registryValueKind = RegistryValueKind.String)
        {
            // Null or empty arguments return false before any key is opened or created.
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(key) || (value == null))
            {
                return false;
            }

            // CreateSubKey opens the subkey if it exists and creates every missing level
            // otherwise.
            var subKey = Registry.CurrentUser.CreateSubKey(path);
            if (subKey != null)
            {
                subKey.SetValue(key, value, registryValueKind);
                return true;
            }

            return false;
        }

        public static bool SetBrowserEmulation(string applicationExecutableName, object value)
        {
            if (string.IsNullOrEmpty(applicationExecutableName) || (value == null))
            {
                return false;
            }

            var ret = SetCurrentUserRegistry(browserEmulationPath, applicationExecutableName, value,
                                             RegistryValueKind.DWord);

            // The Wow6432Node write runs only after the first write succeeds, so true means both
            // paths were written.
            if (ret)
            {
                ret = SetCurrentUserRegistry(browserEmulationWow6432Path, applicationExecutableName, value,
                                             RegistryValueKind.DWord);
            }

            return ret;
        }
    }
}
