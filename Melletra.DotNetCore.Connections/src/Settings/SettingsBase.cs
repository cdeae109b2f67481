using System;
using System.Collections.Generic;
using System.Globalization;

namespace Melletra.DotNetCore.Connections.Settings
{
    /// <summary>
    /// Reads and writes the settings named by the members of enum T. Each member's
    /// SettingAttribute gives its section and default; the member name is the value name.
    /// Storage is left to the subclass.
    /// </summary>
    public abstract class SettingsBase<T> where T : struct, IConvertible
    {
        public T2 get<T2>(T s)
        {
            return get<T2>(s, null);
        }

        /// <summary>
        /// Returns the setting's DefaultValue when nothing is stored.
        /// </summary>
        public T2 get<T2>(T s, string arg)
        {
            SettingAttribute setting = GetSetting(s);
            object value = Read(GetSection(setting, arg), s.ToString()) ?? setting.DefaultValue;
            if (value == null)
            {
                return default(T2);
            }
            return (T2)Convert.ChangeType(value, typeof(T2), CultureInfo.InvariantCulture);
        }

        public void set<T2>(T s, T2 v)
        {
            set(s, v, null);
        }

        public void set<T2>(T s, T2 v, string arg)
        {
            Write(GetSection(GetSetting(s), arg), s.ToString(), Convert.ToString(v, CultureInfo.InvariantCulture) ?? "");
        }

        public bool exists(T s, string arg)
        {
            return Read(GetSection(GetSetting(s), arg), s.ToString()) != null;
        }

        public void removeSection(T s, string arg)
        {
            DeleteSection(GetSection(GetSetting(s), arg));
        }

        protected abstract object Read(string section, string name);

        protected abstract void Write(string section, string name, string value);

        /// <summary>
        /// Names of the sections directly under the given one, e.g. the servers under "Connection".
        /// </summary>
        public abstract List<string> getSections(string section);

        protected abstract void DeleteSection(string section);

        private static SettingAttribute GetSetting(T s)
        {
            return (SettingAttribute)Attribute.GetCustomAttribute(typeof(T).GetField(s.ToString()), typeof(SettingAttribute));
        }

        private static string GetSection(SettingAttribute setting, string arg)
        {
            return string.IsNullOrEmpty(setting.Section) ? "" : string.Format(setting.Section, arg);
        }
    }
}
