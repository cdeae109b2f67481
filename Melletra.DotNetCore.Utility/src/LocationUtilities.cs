/*
 * Converts between Excel-style column letters and 1-based column numbers, parses "Column:Row"
 * locations into a number pair, and checks whether a string is all letters or all digits.
 */
using System;

namespace Melletra.DotNetCore.Utility
{
    public static class LocationUtilities
    {
        public static bool AreLetters(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            foreach (char c in value)
            {
                if (!Char.IsLetter(c))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool AreNumbers(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            foreach (char c in value)
            {
                if (!Char.IsDigit(c))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the letters as base 26 with digits 1 to 26. For example, "ab" is upper-cased to
        /// "AB", giving 1 * 26 + 2 = 28. There is no check for non-letters.
        /// </summary>
        public static int ExcelColumnNameToNumber(string columnName)
        {
            if (string.IsNullOrEmpty(columnName))
            {
                return 0;
            }
            columnName = columnName.ToUpperInvariant();
            int output = 0;
            for (int i = 0; i < columnName.Length; i++)
            {
                output *= 26;
                output += (columnName[i] - 'A' + 1);
            }
            return output;
        }

        /// <summary>
        /// This is the inverse of ExcelColumnNameToNumber. For 28, (28 - 1) % 26 = 1 gives "B",
        /// then (28 - 1) / 26 = 1 gives "A", so the result is "AB". Zero or negative input gives an
        /// empty string.
        /// </summary>
        public static string GetExcelColumnName(int columnNumber)
        {
            int excelColumnNumber = columnNumber;
            string excelColumnName = string.Empty;

            while (excelColumnNumber > 0)
            {
                int moduloNum = (excelColumnNumber - 1) % 26;
                excelColumnName = Convert.ToChar(65 + moduloNum).ToString() + excelColumnName;
                excelColumnNumber = (excelColumnNumber - moduloNum) / 26;
            }
            return excelColumnName;
        }

        /// <summary>
        /// For example, "C:5" gives (3, 5). Input with no ":", or with other than two non-empty
        /// parts, gives (-1, -1).
        /// </summary>
        public static Tuple<int, int> ConvertLocation(string location)
        {
            if (!string.IsNullOrEmpty(location) && location.Contains(":"))
            {
                var locationParts = location.Split(new string[] { ":" }, System.StringSplitOptions.RemoveEmptyEntries);
                if (locationParts.Length == 2) {
                    int x = ExcelColumnNameToNumber(locationParts[0]);
                    // A row part that is not an integer makes int.Parse throw, and the exception
                    // reaches the caller.
                    int y = int.Parse(locationParts[1]);
                    return new Tuple<int, int>(x, y);
                }
            }
            return new Tuple<int, int>(-1, -1);
        }
    }
}
