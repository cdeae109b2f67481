using Microsoft.Win32;
using System;
using System.Security;

namespace SylaTra.Utilities
{
    /// <summary>
    /// Stores settings under one key and uses the 32-bit registry view in both hives. Values in
    /// HKCU override values in HKLM when reading.
    /// </summary>
    public class RegistryUtil
    {
        #region Private Properties

        readonly string _baseKeyName;
        readonly RegistryKey _rootKeyCU;
        readonly RegistryKey _rootKeyLM;

        #endregion

        #region Constructors

        public RegistryUtil()
        {
            _baseKeyName = "SOFTWARE\\Melletra\\BulkCommands\\Connection";
            _rootKeyCU = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
            _rootKeyLM = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
        }

        #endregion

        #region Enums

        public enum RegistrySetting
        {
            ApiKey,
        }

        #endregion

        #region Public Methods

        public T Get<T>(RegistrySetting setting)
        {
            var name = setting.ToString();

            // Check HKCU
            using (var userRoot = _rootKeyCU.OpenSubKey(_baseKeyName))
            {
                if (userRoot != null)
                {
                    var value = userRoot.GetValue(name);
                    if (value != null)
                    {
                        // Converts the stored value to T. A value that cannot be converted throws
                        // instead of falling back to HKLM.
                        return (T)Convert.ChangeType(value, typeof(T));
                    }
                }
            }

            // Check HKLM
            using (var machineRoot = _rootKeyLM.OpenSubKey(_baseKeyName))
            {
                if (machineRoot != null)
                {
                    var value = machineRoot.GetValue(name);
                    if (value != null)
                    {
                        return (T)Convert.ChangeType(value, typeof(T));
                    }
                }
            }

            return default(T);
        }

        /// <summary>
        /// Tries HKLM first and clears any HKCU copy, so the value in HKCU does not hide it.
        /// </summary>
        public void Set<T>(RegistrySetting setting, T value)
        {
            if (value == null)
            {
                return;
            }

            var name = setting.ToString();

            try
            {
                // Try to write to local machine space
                using (var machineRoot = _rootKeyLM.CreateSubKey(_baseKeyName))
                {
                    if (machineRoot != null)
                    {
                        // We got permissions to write to local machine space
                        // set the value and delete what might have been in the user space
                        machineRoot.SetValue(name, value);
                        using (var userRoot = _rootKeyCU.OpenSubKey(_baseKeyName, true))
                        {
                            if (userRoot != null)
                            {
                                userRoot.DeleteValue(name, false);
                            }
                        }

                        return;
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Don't have permissions to write to HKLM so we're defaulting to the CU hive. Fall through to below.
            }

            // Default to user current hive if machine fails
            using (var userRoot = _rootKeyCU.CreateSubKey(_baseKeyName))
            {
                userRoot.SetValue(name, value);
            }
        }

        public void Delete(RegistrySetting setting)
        {
            var name = setting.ToString();

            // Try to remove the setting from the current user hive
            using (var userRoot = _rootKeyCU.OpenSubKey(_baseKeyName, true))
            {
                if (userRoot != null)
                {
                    userRoot.DeleteValue(name, false);
                }
            }

            // See if the setting does exist in the local machine hive and remove it if it exists
            try
            {
                using (var machineRoot = _rootKeyLM.OpenSubKey(_baseKeyName, true))
                {
                    // Checks that the value exists before opening for deletion, so no HKLM write
                    // is attempted without a reason.
                    if (machineRoot != null && Array.Exists(machineRoot.GetValueNames(), v => v == name))
                    {
                        machineRoot.DeleteValue(name, false);
                    }

                }
            }
            catch (SecurityException)
            {
                // We don't have permission to modify HKLM, silently move on
            }
        }

        #endregion
    }
}
