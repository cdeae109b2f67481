/*
 * Tags a type with a path string, which is read back by reflection for value types.
 */
using System;

namespace Melletra.DotNetCore.Connections.Settings
{
    public class SettingsAttribute : Attribute
    {
        public SettingsAttribute(string path)
        {
            Path = path;
        }


        public string Path { get; set; }

        public static string GetPath<T>()
            where T : struct, IConvertible
        {
            // Uses the first SettingsAttribute declared directly on T; if T has none, indexing [0]
            // throws.
            return ((SettingsAttribute)typeof(T).GetCustomAttributes(typeof(SettingsAttribute), false)[0]).Path;
        }
    }
}
