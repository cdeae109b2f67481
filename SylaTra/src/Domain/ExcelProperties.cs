/*
 * Stores named string values as custom properties of the active Excel worksheet, so the values
 * travel with that sheet. Public calls take a Property enum member whose name becomes the key, and
 * typed values go through JSON serialization before reaching the private string methods. Each
 * private method matches the key case-insensitively among the sheet's custom properties, swallows
 * any exception, and releases its COM reference to the sheet in a finally block. Lookups use
 * whichever sheet is active at the time, so after the user switches sheets, reads see that sheet's
 * values.
 */
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Worksheet = Microsoft.Office.Interop.Excel.Worksheet;
using Excel = Microsoft.Office.Interop.Excel;

namespace SylaTra.Domain
{
    public static class ExcelProperties
    {
        public enum Property
        {
            DataSourceDomain,
            DataSourceId,
            DataSourceName,
            DataSourceLastUpdated,
            DataSourceLinked,
            DataFilters,
            ExportType
        }

        public static string GetProperty(Excel._Application excelApp, ExcelProperties.Property key)
        {
            // The enum name is the stored key, so DataFilters is stored as "DataFilters". Renaming
            // a member orphans values already saved under the old name.
            return GetProperty(excelApp, key.ToString());
        }

        public static T GetObject<T>(Excel._Application excelApp, ExcelProperties.Property key)
        {
            var property = GetProperty(excelApp, key);
            // Both a missing property and a failed lookup come back null, which yields default(T)
            // instead of a JSON error.
            if (string.IsNullOrEmpty(property))
            {
                return default(T);
            }

            return JsonConvert.DeserializeObject<T>(property);
        }

        public static List<T> GetObjectList<T>(Excel._Application excelApp, ExcelProperties.Property key)
        {
            var property = GetProperty(excelApp, key);
            // Returns an empty list rather than null, so callers can iterate without checking.
            if (string.IsNullOrEmpty(property))
            {
                return new List<T>(0);
            }

            return JsonConvert.DeserializeObject<List<T>>(property);
        }

        public static void SetProperty(Excel._Application excelApp, ExcelProperties.Property key, string value)
        {
            SetProperty(excelApp, key.ToString(), value);
        }

        public static void SetObject<T>(Excel._Application excelApp, ExcelProperties.Property key, T value)
        {
            // Null clears the property rather than storing the JSON text "null".
            if (value == null)
            {
                ClearProperty(excelApp, key);
                return;
            }

            SetProperty(excelApp, key, JsonConvert.SerializeObject(value));
        }

        public static void SetObjectList<T>(Excel._Application excelApp, ExcelProperties.Property key, List<T> values)
        {
            // An empty list is cleared too, and reads back through GetObjectList as an empty list
            // anyway.
            if (values == null || values.Count <= 0)
            {
                ClearProperty(excelApp, key);
                return;
            }

            SetProperty(excelApp, key, JsonConvert.SerializeObject(values));
        }

        public static void ClearProperty(Excel._Application excelApp, ExcelProperties.Property key)
        {
            ClearProperty(excelApp, key.ToString());
        }

        /// <summary>
        /// Returns the first property whose name matches ignoring case. It returns null when none
        /// matches, no sheet is active or a COM call throws.
        /// </summary>
        private static string GetProperty(Excel._Application excelApp, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            string returnValue = null;
            Worksheet activeSheet = null;
            try
            {
                activeSheet = (Worksheet)excelApp.ActiveSheet;
                if(activeSheet != null && activeSheet.CustomProperties != null)
                {
                    foreach(CustomProperty cp in activeSheet.CustomProperties)
                    {
                        if(cp != null && cp.Name != null && cp.Name.ToLower().Equals(key.ToLower()))
                        {
                            returnValue = cp.Value;
                            break;
                        }
                    }
                }
            }
            catch(Exception)
            {
                // worksheet was deleted or all worksheet are missing?
            }
            finally
            {
                if (activeSheet != null)
                {
                    // Releasing the sheet wrapper in finally frees the COM reference on every
                    // path, including the early break and any exception.
                    if (Marshal.IsComObject(activeSheet)) Marshal.ReleaseComObject(activeSheet);
                }
            }

            return returnValue;
        }

        private static void SetProperty(Excel._Application excelApp, string key, string value)
        {
            // An empty value returns without touching the sheet, so setting "" leaves any earlier
            // value in place; ClearProperty is the way to remove one.
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
            {
                return;
            }

            Worksheet activeSheet = null;
            try
            {
                activeSheet = (Worksheet)excelApp.ActiveSheet;
                if (activeSheet != null && activeSheet.CustomProperties != null)
                {
                    foreach (CustomProperty cp in activeSheet.CustomProperties)
                    {
                        // An existing property is overwritten in place, so this method never adds
                        // a second entry for a key that already matches.
                        if (cp != null && cp.Name != null && cp.Name.ToLower().Equals(key.ToLower()))
                        {
                            cp.Value = value;
                            return;
                        }
                    }

                    activeSheet.CustomProperties.Add(key.ToString(), value);
                }
            }
            catch (Exception)
            {
                // worksheet was deleted or all worksheet are missing?
            }
            finally
            {
                if (activeSheet != null)
                {
                    if (Marshal.IsComObject(activeSheet)) Marshal.ReleaseComObject(activeSheet);
                }
            }
        }

        /// <summary>
        /// Deletes only the first case-insensitive match. A missing key or a failure changes
        /// nothing.
        /// </summary>
        private static void ClearProperty(Excel._Application excelApp, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            Worksheet activeSheet = null;
            try
            {
                activeSheet = (Worksheet)excelApp.ActiveSheet;
                if (activeSheet != null && activeSheet.CustomProperties != null)
                {
                    foreach (CustomProperty cp in activeSheet.CustomProperties)
                    {
                        if (cp != null && cp.Name != null && cp.Name.ToLower().Equals(key.ToLower()))
                        {
                            cp.Delete();
                            return;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // worksheet was deleted or all worksheet are missing?
            }
            finally
            {
                if (activeSheet != null)
                {
                    if (Marshal.IsComObject(activeSheet)) Marshal.ReleaseComObject(activeSheet);
                }
            }
        }
    }
}
