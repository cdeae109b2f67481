using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Melletra.DotNetCore.Connections.Settings
{
    /// <summary>
    /// Keeps the settings of enum T in the current user's registry under the path of T's
    /// SettingsAttribute (e.g. SOFTWARE\Melletra\Office). Values are stored as strings.
    /// </summary>
    public class RegistrySettingsImpl<T> : SettingsBase<T> where T : struct, IConvertible
    {
        private readonly string _root = SettingsAttribute.GetPath<T>();

        protected override object Read(string section, string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(GetPath(section)))
            {
                return key?.GetValue(name);
            }
        }

        protected override void Write(string section, string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(GetPath(section)))
            {
                key.SetValue(name, value);
            }
        }

        public override List<string> getSections(string section)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(GetPath(section)))
            {
                return key == null ? new List<string>() : key.GetSubKeyNames().Select(Unescape).ToList();
            }
        }

        protected override void DeleteSection(string section)
        {
            Registry.CurrentUser.DeleteSubKeyTree(GetPath(section), false);
        }

        /// <summary>
        /// Section names such as "Connection\https://host" hold slashes, which Mono's registry
        /// (one folder per key, names lower-cased) would split into more keys; each part is escaped.
        /// </summary>
        private string GetPath(string section)
        {
            return string.IsNullOrEmpty(section) ? _root : _root + @"\" + string.Join(@"\", section.Split('\\').Select(Escape));
        }

        private static string Escape(string name)
        {
            return name.Replace("%", "%25").Replace("/", "%2F");
        }

        private static string Unescape(string name)
        {
            return Uri.UnescapeDataString(name);
        }
    }
}
