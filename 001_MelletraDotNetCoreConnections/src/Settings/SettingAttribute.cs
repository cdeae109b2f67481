using System;

namespace Melletra.DotNetCore.Connections.Settings
{
    /// <summary>
    /// Describes one member of a settings enum: the type of its value, the section (subkey) it
    /// lives in, where "{0}" is filled with the caller's argument, and the value read when none is
    /// stored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SettingAttribute : Attribute
    {
        public SettingAttribute(Type valueType)
        {
            ValueType = valueType;
        }

        public Type ValueType { get; private set; }

        public string Section { get; set; }

        public object DefaultValue { get; set; }
    }
}
