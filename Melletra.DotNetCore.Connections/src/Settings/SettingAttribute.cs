using System;

namespace Melletra.DotNetCore.Connections.Settings
{
    /// <summary>
    /// Describes one member of a settings enum: the section (subkey) it lives in, where "{0}" is
    /// filled with the caller's argument, and the value read when none is stored. The value's type
    /// is named for the reader only; get&lt;T2&gt; converts to the type asked for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SettingAttribute : Attribute
    {
        public SettingAttribute(Type valueType)
        {
        }

        public string Section { get; set; }

        public object DefaultValue { get; set; }
    }
}
