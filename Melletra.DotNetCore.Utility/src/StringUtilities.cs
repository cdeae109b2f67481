/*
 * Splits text on one separator character while honouring an optional quote character, and formats
 * a list as an indented, bulleted block of lines.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Melletra.DotNetCore.Utility
{
    public static class StringUtilities
    {
        /// <summary>
        /// Quote characters toggle quoting and are removed. Fields are trimmed, and empty ones are
        /// dropped. For example, Split("a, \"b,c\" ,,d", ',', '"') gives "a", "b,c", "d". A null
        /// string or a '\0' separator gives null.
        /// </summary>
        public static string[] Split(string str, char separator, char enquoter = '\0')
        {
            if (str == null || separator == '\0')
            {
                return null;
            }
            List<string> strings = new List<string>();
            StringBuilder curr = new StringBuilder();
            bool isInEnquote = false;
            foreach (char c in str)
            {
                if (c == separator && !isInEnquote)
                {
                    if (curr.Length > 0)
                    {
                        string value = curr.ToString()?.Trim();
                        if (!string.IsNullOrEmpty(value))
                        {
                            strings.Add(value);
                        }
                    }
                    curr.Clear();
                }
                else if (enquoter != '\0' && c == enquoter)
                {
                    isInEnquote = !isInEnquote;
                }
                else
                {
                    curr.Append(c);
                }
            }
            if (curr.Length > 0)
            {
                string value = curr.ToString()?.Trim();
                if (!string.IsNullOrEmpty(value))
                {
                    strings.Add(value);
                }
            }
            return strings.ToArray();
        }

        /// <summary>
        /// Null or empty values are skipped. Line breaks go only between lines, so the output has
        /// no trailing newline.
        /// </summary>
        public static string ConvertListToIndentedString(List<string> values)
        {
            if (values == null || values.Count <= 0)
            {
                return "";
            }
            bool isFirstLine = true;
            StringBuilder output = new StringBuilder();
            foreach (string value in values)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    if (!isFirstLine)
                    {
                        output.Append(Environment.NewLine);
                    }
                    output.Append("    ");
                    output.Append("■  ");
                    output.Append(value);
                    isFirstLine = false;
                }
            }
            return output.ToString();
        }
    }
}
