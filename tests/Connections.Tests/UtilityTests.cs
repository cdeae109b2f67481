/*
 * These tests check a set of utility helpers only through the values they return. The helpers
 * cover splitting a detailed column name into its name and type, converting Excel column letters
 * and "column:row" locations, splitting quoted lists, reading an index from a name, storing
 * settings, and a cache whose entries expire. Settings are stored in a file in the current
 * directory, so each settings check runs inside InOwnFolder. The first test stores a multi-item
 * setting, and the third test checks how keys are matched and replaced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melletra.DotNetCore.Utility;
using SellaLor.Model.Data;
using Xunit;

namespace Connections.Tests
{
    /// <summary>
    /// The Utility part's helpers as the library example calls them, and the rules they
    /// rest on. The settings file lives in the current folder, so those tests run in a folder of their own.
    /// </summary>
    public class UtilityTests
    {
        /// <summary>
        /// Runs the test with a fresh temporary folder as the current directory. The finally block
        /// restores the previous directory even when an assertion throws. It restores the directory
        /// before deleting the folder, so the folder being deleted is no longer the current one.
        /// </summary>
        private static void InOwnFolder(Action test)
        {
            // The "N" format gives the Guid as 32 hex digits with no hyphens, so every call gets a
            // new folder name under the temp path.
            string previous = Directory.GetCurrentDirectory(), folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            try { test(); }
            finally
            {
                Directory.SetCurrentDirectory(previous);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void UtilityJob_ParsesColumnsLocationsListsAndKeepsSettingsAndCache()
        {
            const string detailed = "Sales (EUR) (DOUBLE)";
            // The type is taken from the last parenthesised group, so the "(EUR)" that belongs to
            // the name stays in the simple name.
            Assert.Equal("Sales (EUR)", ColumnUtilities.GetSimpleColumnName(detailed));
            Assert.Equal("DOUBLE", ColumnUtilities.GetColumnType(detailed));
            Assert.True(ColumnUtilities.IsColumnType("DOUBLE"));
            Assert.Equal(detailed, ColumnUtilities.GetDetailedColumnName("Sales (EUR)", DataType.DOUBLE));

            // Column letters count base 26 from A=1, so AB = 1*26 + 2 = 28, and the pair comes
            // back as (column, row) = (28, 5).
            Assert.Equal(Tuple.Create(28, 5), LocationUtilities.ConvertLocation("AB:5"));
            Assert.Equal("AB", LocationUtilities.GetExcelColumnName(28));
            // The quotes keep "b,c" as one field. The spaces around fields are trimmed, and the
            // empty field between the two commas is dropped rather than returned as "".
            Assert.Equal(new[] { "a", "b,c", "d" }, StringUtilities.Split("a, \"b,c\" ,,d", ',', '"'));
            Assert.Equal(12, TableLayoutUtilities.GetIndexFromName("cell_12"));
            // Only the "cell_12" form yields an index here; "row_a_3" also ends in a number but
            // still gives -1.
            Assert.Equal(-1, TableLayoutUtilities.GetIndexFromName("row_a_3"));

            InOwnFolder(() =>
            {
                // The key's case differs from the lookup on the next line, and the blank item " "
                // is meant to be left out of the stored value.
                SettingsFile.GetInstance().SaveSettings("WindowSize", new List<string> { "800", " ", "600" });
                // The items are joined with "ææ" as the separator, and the key "windowsize"
                // matches "WindowSize" regardless of case.
                Assert.Equal("800ææ600", SettingsFile.GetInstance().GetSetting("windowsize"));
                // GetSettings splits the stored value back into its items at the separator.
                Assert.Equal(new[] { "800", "600" }, SettingsFile.GetInstance().GetSettings("WindowSize"));
            });

            var cache = new TimestampCache<int, string>(15);
            // With a lifetime of zero, an entry is already out of date by the time it is read.
            var expired = new TimestampCache<int, string>(0);
            cache.AddOrUpdate(1, "a");
            expired.AddOrUpdate(1, "a");
            Assert.True(cache.TryGetPlainValue(1, out string value) && value == "a");
            // The read that checks expiry reports a miss for the expired entry.
            Assert.False(expired.TryGetPlainValue(1, out value));
            // The read without the expiry check still returns the expired entry, and Count stays
            // 1, so the checked read does not remove the entry.
            Assert.True(expired.TryGetPlainValueWithoutExpiry(1, out value) && value == "a");
            Assert.Equal(1, expired.Count);
        }

        [Fact]
        public void ExcelColumnLetters_RoundTripAcrossTheLetterBoundaries()
        {
            // Counting up to 800 crosses every change in the number of letters: Z to AA at 26/27,
            // and ZZ to AAA at 702/703.
            for (int n = 1; n <= 800; n++)
            {
                Assert.Equal(n, LocationUtilities.ExcelColumnNameToNumber(LocationUtilities.GetExcelColumnName(n)));
            }
            // AZ = 1*26 + 26 = 52, ZZ = 26*26 + 26 = 702, and AAA = 702 + 1 = 703.
            Assert.Equal(new[] { "Z", "AA", "AZ", "BA", "ZZ", "AAA" }, new[] { 26, 27, 52, 53, 702, 703 }.Select(LocationUtilities.GetExcelColumnName));
            // Lower-case letters give the same number as upper-case ones.
            Assert.Equal(28, LocationUtilities.ExcelColumnNameToNumber("ab"));
            Assert.Equal("", LocationUtilities.GetExcelColumnName(0));
            // A location with no ":row" part gives (-1, -1) instead of throwing.
            Assert.Equal(Tuple.Create(-1, -1), LocationUtilities.ConvertLocation("AB"));
        }

        [Fact]
        public void SettingsFile_ReplacesOnlyTheWholeKeySaved()
        {
            InOwnFolder(() =>
            {
                SettingsFile settings = SettingsFile.GetInstance();
                // "Form1" is a prefix of "Form10", so a key match on prefixes alone would replace
                // the wrong line.
                settings.SaveSetting("Form1", "10,20");
                settings.SaveSetting("Form10", "30,40");
                // Saving "FORM1" replaces the earlier "Form1" line, because key case is ignored,
                // and leaves "Form10" alone.
                settings.SaveSetting("FORM1", "50,60");
                // Saving a blank value is expected to keep the earlier "30,40" rather than
                // overwrite it.
                settings.SaveSetting("Form10", " ");

                Assert.Equal("50,60", settings.GetSetting("form1"));
                Assert.Equal("30,40", settings.GetSetting("Form10"));
                // "Form" only matches the start of the saved keys, so the lookup gives null.
                Assert.Null(settings.GetSetting("Form"));
                // The file keeps one line per key, so the four saves leave two lines.
                Assert.Equal(2, File.ReadAllLines(SettingsFile.FileName).Length);
            });
        }
    }
}
