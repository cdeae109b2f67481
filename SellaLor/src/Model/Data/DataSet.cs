/*
 * Plain JSON data classes for a data set definition and its parts, bound with Newtonsoft
 * attributes that rename each property and skip null values on write. KpiDataSet is the root and
 * holds Header, Aggregations, Ordering, Formulas and SummaryNumber objects. The only logic is in
 * Formulas. Newtonsoft puts unmatched JSON properties into its extension dictionary, and the first
 * read of Calculations cuts the first collected entry into text pieces, deserializes each piece
 * into a Calculation and caches the list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SellaLor.Model.Data
{
    /// <summary>
    /// Root object of a data set definition. Null reference members are left out of written JSON.
    /// TotalRowCount and PdpEnabled are value types that can't be null, so they are always written,
    /// as 0 or false when unset.
    /// </summary>
    public class KpiDataSet
    {
        [JsonProperty(PropertyName = "totalRowCount", NullValueHandling = NullValueHandling.Ignore)]
        public Int32 TotalRowCount { get; set; }

        [JsonProperty(PropertyName = "headers", NullValueHandling = NullValueHandling.Ignore)]
        public List<Header> Headers { get; set; }

        [JsonProperty(PropertyName = "owneruserid", NullValueHandling = NullValueHandling.Ignore)]
        public string OwnerUserId { get; set; }

        [JsonProperty(PropertyName = "indexes", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Indexes { get; set; }

        [JsonProperty(PropertyName = "aggregations", NullValueHandling = NullValueHandling.Ignore)]
        public Aggregations Aggregations { get; set; }

        /// <summary>
        /// The items are untyped, so Newtonsoft fills them with whatever the payload holds (JObject
        /// for JSON objects), and callers must inspect them at run time.
        /// </summary>
        [JsonProperty(PropertyName = "whereValueFilter", NullValueHandling = NullValueHandling.Ignore)]
        public List<Object> WhereValueFilter { get; set; }

        [JsonProperty(PropertyName = "ordering", NullValueHandling = NullValueHandling.Ignore)]
        public List<Ordering> Ordering { get; set; }

        [JsonProperty(PropertyName = "groupByColumns", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> GroupByColumns { get; set; }

        [JsonProperty(PropertyName = "formulas", NullValueHandling = NullValueHandling.Ignore)]
        public Formulas Formulas { get; set; }

        /// <summary>
        /// The C# name says DataSetId, but the JSON key is dataSourceId.
        /// </summary>
        [JsonProperty(PropertyName = "dataSourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string DataSetId { get; set; }

        [JsonProperty(PropertyName = "dataSetName", NullValueHandling = NullValueHandling.Ignore)]
        public string DataSetName { get; set; }

        [JsonProperty(PropertyName = "dataSetType", NullValueHandling = NullValueHandling.Ignore)]
        public string DataSetType { get; set; }

        [JsonProperty(PropertyName = "chartOptions", NullValueHandling = NullValueHandling.Ignore)]
        public String ChartOptions { get; set; }

        [JsonProperty(PropertyName = "summaryNumber", NullValueHandling = NullValueHandling.Ignore)]
        public SummaryNumber SummaryNumber { get; set; }

        [JsonProperty(PropertyName = "namedFilters", NullValueHandling = NullValueHandling.Ignore)]
        public List<Object> NamedFilters { get; set; }

        [JsonProperty(PropertyName = "allTime", NullValueHandling = NullValueHandling.Ignore)]
        public String AllTime { get; set; }

        [JsonProperty(PropertyName = "pdpEnabled", NullValueHandling = NullValueHandling.Ignore)]
        public Boolean PdpEnabled { get; set; }
    }

    public class Header
    {
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "label", NullValueHandling = NullValueHandling.Ignore)]
        public string Label { get; set; }

        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public String Type { get; set; }

        [JsonProperty(PropertyName = "value", NullValueHandling = NullValueHandling.Ignore)]
        public string Value { get; set; }

        [JsonProperty(PropertyName = "helpText", NullValueHandling = NullValueHandling.Ignore)]
        public String HelpText { get; set; }

        [JsonProperty(PropertyName = "isAggregatable", NullValueHandling = NullValueHandling.Ignore)]
        public Boolean IsAggregatable { get; set; }

        [JsonProperty(PropertyName = "isCalculation", NullValueHandling = NullValueHandling.Ignore)]
        public Boolean IsCalculation { get; set; }

        [JsonProperty(PropertyName = "isEncrypted", NullValueHandling = NullValueHandling.Ignore)]
        public Boolean IsEncrypted { get; set; }
    }

    public class Aggregations
    {
        [JsonProperty(PropertyName = "main", NullValueHandling = NullValueHandling.Ignore)]
        public string Main { get; set; }

        [JsonProperty(PropertyName = "bigNumber", NullValueHandling = NullValueHandling.Ignore)]
        public string BigNumber { get; set; }
    }

    public class Ordering
    {
        [JsonProperty(PropertyName = "column", NullValueHandling = NullValueHandling.Ignore)]
        public string Column { get; set; }

        [JsonProperty(PropertyName = "direction", NullValueHandling = NullValueHandling.Ignore)]
        public string Direction { get; set; }

        [JsonProperty(PropertyName = "aggregation", NullValueHandling = NullValueHandling.Ignore)]
        public string Aggregation { get; set; }
    }

    /// <summary>
    /// The real content is captured raw and parsed on demand, and the Calculations list is filled
    /// only from RawForumlas.
    /// </summary>
    public class Formulas
    {
        /// <summary>
        /// JsonExtensionData makes Newtonsoft put every property of this JSON object that no other
        /// member matches into this dictionary, keyed by property name. Calculations reads only the
        /// first entry.
        /// </summary>
        [JsonProperty(PropertyName = "formulas", NullValueHandling = NullValueHandling.Ignore)]
        [JsonExtensionData]
        public Dictionary<string, Newtonsoft.Json.Linq.JToken> RawForumlas { get; set; }

        private List<Calculation> _calculations;
        /// <summary>
        /// Parses on the first read only, so later changes to RawForumlas are not reflected. When
        /// there is no usable raw data, the list returned is empty, not null.
        /// </summary>
        public List<Calculation> Calculations
        {
            get {
                if (!_calculationsFetched)
                {
                    FillCalculationsFromRawProperty();
                    _calculationsFetched = true;
                } // ensures lazy loaded
                return _calculations;
            }
        }

        /// <summary>
        /// Set after a parse finishes, so the string splitting is not repeated on later reads.
        /// </summary>
        private bool _calculationsFetched;

        public Formulas()
        {
            this._calculations = new List<Calculation>();
            this._calculationsFetched = false;
        }

        /// <summary>
        /// Builds Calculation objects by text handling rather than a JSON walk. Example: the entry
        /// text {"c1": {"id":"a"}, "c2": {"id":"b"}} loses its outer braces and splits on "}," into
        /// "c1": {"id":"a" and "c2": {"id":"b"}. The first piece gets its brace back, each piece
        /// drops everything up to its first colon, and {"id":"a"} and {"id":"b"} are deserialized.
        /// </summary>
        private void FillCalculationsFromRawProperty()
        {
            if ((RawForumlas == null) || (RawForumlas.Count <= 0))
            {
                return;
            }

            // Dictionary key order decides which entry counts as first, and any other entries are
            // ignored.
            Newtonsoft.Json.Linq.JToken token = RawForumlas[System.Linq.Enumerable.First(RawForumlas.Keys)];

            if (token == null)
            {
                return;
            }

            // ToString gives the token's JSON text in indented form, which is why the later steps
            // trim whitespace.
            string rawJson = token.ToString();

            // Guards the Substring below, which needs at least the two brace characters to cut
            // off.
            if (string.IsNullOrEmpty(rawJson) || rawJson.Trim().Length < 2)
            {
                return;
            }

            // remove opening and closing braces
            rawJson = rawJson.Substring(1, (rawJson.Length - 2)).Trim();

            // This works because each entry's object closes just before the comma. It relies on
            // "}," never appearing inside a single calculation, for example at the end of a nested
            // object.
            string[] chunks = rawJson.Split(
                    new string[] { "}," },
                    StringSplitOptions.RemoveEmptyEntries);

            if (chunks == null || chunks.Length == 0)
            {
                return;
            }

            foreach (var rawChunk in chunks)
            {
                string calcLine = rawChunk;

                // Every piece except the last lost its closing brace to the split. Trim also
                // removes the newline and indentation that the indented text leaves before that
                // brace.
                if (!calcLine.EndsWith("}"))
                {
                    calcLine = calcLine.Trim() + "}";
                }

                // The first colon ends the entry key, such as "c1":. A piece with no colon, or one
                // that starts with a colon, is skipped.
                int propStartIndex = calcLine.IndexOf(":", 0);

                if (propStartIndex <= 0)
                {
                    continue;
                }

                calcLine = calcLine.Substring(propStartIndex + 1);

                if (string.IsNullOrEmpty(calcLine.Trim()))
                {
                    continue;
                }

                // Text that isn't valid JSON makes this call throw, and the exception passes out
                // of the Calculations getter.
                var calculation = JsonConvert.DeserializeObject<Calculation>(calcLine);

                if (calculation != null)
                {
                    _calculations.Add(calculation);
                }
            }
        }
    }

    /// <summary>
    /// One calculated field taken from a single piece of the formulas text. Its bool members read
    /// false when the JSON omits them.
    /// </summary>
    public class Calculation
    {
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "formula", NullValueHandling = NullValueHandling.Ignore)]
        public string Formula { get; set; }

        [JsonProperty(PropertyName = "dataType", NullValueHandling = NullValueHandling.Ignore)]
        public string DataType { get; set; }

        [JsonProperty(PropertyName = "status", NullValueHandling = NullValueHandling.Ignore)]
        public string Status { get; set; }

        [JsonProperty(PropertyName = "bignumber", NullValueHandling = NullValueHandling.Ignore)]
        public bool BigNumber { get; set; }

        [JsonProperty(PropertyName = "isAggregatable", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsAggregatable { get; set; }

        [JsonProperty(PropertyName = "containsAggregation", NullValueHandling = NullValueHandling.Ignore)]
        public bool ContainsAggregation { get; set; }

        [JsonProperty(PropertyName = "persistedOnDataSource", NullValueHandling = NullValueHandling.Ignore)]
        public bool PersistedOnDataSource { get; set; }
    }

    public class SummaryNumber
    {
        [JsonProperty(PropertyName = "valueColumn", NullValueHandling = NullValueHandling.Ignore)]
        public string ValueColumn { get; set; }

        [JsonProperty(PropertyName = "aggregationType", NullValueHandling = NullValueHandling.Ignore)]
        public string AggregationType { get; set; }

        [JsonProperty(PropertyName = "userLabel", NullValueHandling = NullValueHandling.Ignore)]
        public string UserLabel { get; set; }

        [JsonProperty(PropertyName = "formatString", NullValueHandling = NullValueHandling.Ignore)]
        public string FormatString { get; set; }

        [JsonProperty(PropertyName = "formatType", NullValueHandling = NullValueHandling.Ignore)]
        public string FormatType { get; set; }

        [JsonProperty(PropertyName = "noSummaryNumber", NullValueHandling = NullValueHandling.Ignore)]
        public bool NoSummaryNumber { get; set; }
    }
}
