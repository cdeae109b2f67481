/*
 * Stores settings as lines of one text file in the current working directory. Each line is the
 * key, then FileDelimiter, then the values joined by ValueDelimiter. The only instance is reached
 * through GetInstance. Keys match case-insensitively as a line prefix. A save reads every line
 * except the key's own, appends the new line, and rewrites the whole file. Read failures give null
 * or empty results, and write failures are swallowed.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Melletra.DotNetCore.Utility
{
    public class SettingsFile
    {
        /// <summary>
        /// The file name is relative. GetPath combines it with the current directory at each call,
        /// so changing that directory moves the file.
        /// </summary>
        public static string FileName = "_7AFB3318_6F81_4AB3_A5D3_BC04B9779206.txt";
        public static string FileDelimiter = "þ";
        public static string ValueDelimiter = "æ";

        private static readonly SettingsFile Instance = new SettingsFile();

        public static SettingsFile GetInstance()
        {
            return Instance;
        }

        private SettingsFile()
        {
        }

        public void SaveSetting(string key, string value)
        {
            List<string> values = new List<string>(1);
            values.Add(value);
            SaveSettings(key, values);
        }

        /// <summary>
        /// Values are trimmed, and blank values become empty strings so they keep their place in
        /// the joined text. For example, ["800", " ", "600"] becomes "800", ValueDelimiter,
        /// ValueDelimiter, "600". A single blank value joins to "" and nothing is written.
        /// </summary>
        public void SaveSettings(string key, List<string> values)
        {
            try
            {
                if (!string.IsNullOrEmpty(key) && values != null && values.Count > 0)
                {
                    string valueString = "";
                    List<string> valueList = new List<string>(values.Count);
                    foreach (string value in values)
                    {
                        if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(value.Trim()))
                        {
                            valueList.Add("");
                            continue;
                        }
                        valueList.Add(value.Trim());
                    }
                    valueString = string.Join(ValueDelimiter, valueList);
                    if (!string.IsNullOrEmpty(valueString))
                    {
                        // Leaving out the key's existing lines means the new line replaces the old
                        // entry instead of adding a duplicate.
                        List<string> lines = GetLines(key);
                        string line = string.Format("{0}{1}{2}", key, FileDelimiter, valueString);
                        lines.Add(line);
                        WriteSettings(lines);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        public string GetSetting(string key)
        {
            Tuple<string, string> setting = GetLine(key);
            if (setting == null)
            {
                return null;
            }
            return setting.Item2;
        }

        /// <summary>
        /// A value without the delimiter becomes a one-item list. Splitting uses
        /// RemoveEmptyEntries, so empty saved values are dropped and later values move up to fill
        /// their positions.
        /// </summary>
        public List<string> GetSettings(string key)
        {
            List<string> valueList = new List<string>();
            Tuple<string, string> setting = GetLine(key);
            if (setting != null)
            {
                if (setting.Item2.Contains(ValueDelimiter))
                {
                    valueList.AddRange(setting.Item2.Split(new string[] { ValueDelimiter }, System.StringSplitOptions.RemoveEmptyEntries));
                }
                else
                {
                    valueList.Add(setting.Item2);
                }
            }
            return valueList;
        }

        /// <summary>
        /// Returns the first line whose lower-cased text starts with the lower-cased key plus
        /// FileDelimiter. Item1 keeps the key's casing as stored in the file. A matching line must
        /// split into exactly two parts, so a value that contains FileDelimiter is not returned.
        /// </summary>
        private Tuple<string, string> GetLine(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            try
            {
                using (StreamReader reader = new StreamReader(GetPath()))
                {
                    string validKey = string.Format("{0}{1}", key.ToLower(), FileDelimiter);
                    string line = null;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.ToLower().StartsWith(validKey))
                        {
                            string[] parts = line.Split(new string[] { FileDelimiter }, System.StringSplitOptions.None);
                            if (parts != null && parts.Length == 2)
                            {
                                return new Tuple<string, string>(parts[0], parts[1]);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        /// <summary>
        /// With no filterKey every line is returned. Otherwise lines for that key, matched
        /// case-insensitively, are left out.
        /// </summary>
        private List<string> GetLines(string filterKey = null)
        {
            List<string> outputLines = new List<string>();
            try
            {
                using (StreamReader reader = new StreamReader(GetPath()))
                {
                    string validKey = null;
                    if (!string.IsNullOrEmpty(filterKey))
                    {
                        validKey = string.Format("{0}{1}", filterKey.ToLower(), FileDelimiter);
                    }
                    string line = null;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (string.IsNullOrEmpty(validKey) || !line.ToLower().StartsWith(validKey))
                        {
                            outputLines.Add(line);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other readers, this one rethrows. Its only caller, SaveSettings,
                // catches the exception, so nothing is written.
                throw;
            }
            return outputLines;
        }

        private void WriteSettings(List<string> settings)
        {
            try
            {
                if (settings != null && settings.Count > 0)
                {
                    // Passing false overwrites the file, so the list must hold every line that is
                    // to be kept.
                    using (StreamWriter writer = new StreamWriter(GetPath(), false))
                    {
                        foreach (string setting in settings)
                        {
                            writer.WriteLine(setting);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Creates an empty file when none exists, so readers can open it. Dispose releases the
        /// handle from File.Create before the file is reopened. Returns null if either step fails.
        /// </summary>
        private string GetPath()
        {
            try
            {
                string folder = Directory.GetCurrentDirectory();
                string path = Path.Combine(folder, FileName);
                if (!File.Exists(path))
                {
                    File.Create(path).Dispose();
                }
                return path;
            }
            catch (Exception ex)
            {
            }
            return null;
        }
    }
}
