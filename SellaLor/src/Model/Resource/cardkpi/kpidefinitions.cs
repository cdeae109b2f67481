/*
 * Defines the Json.NET shapes of a card KPI in two forms: CardKpiDefinition, a flat form with one
 * list of conditional formats and one set of formulas, and UpdateCardKpiDefinition, which splits
 * those into card-level and data-source-level groups. The UpdateCardKpiDefinition copy constructor
 * holds the only branching logic: it moves scalar fields across, shares several collections by
 * reference, and sorts each conditional format and formula into a bucket. The other types are
 * nested data holders for subscriptions, filters, date ranges, columns and slicers, with JSON
 * names on their properties. Every property uses NullValueHandling.Ignore, so null references are
 * left out on write, while bool, int and long fields are always written.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
namespace SellaLor.Model.Resource.cardkpi {
    /// <summary>
    /// Update form of a card KPI, where formulas and conditional formats are grouped by whether
    /// they belong to the card or to a data source instead of sitting in one flat collection.
    /// </summary>
    public class UpdateCardKpiDefinition {
        [JsonProperty(PropertyName = "title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "chartType", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartType { get; set; }

        [JsonProperty(PropertyName = "chartVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartVersion { get; set; }

        [JsonProperty(PropertyName = "goal", NullValueHandling = NullValueHandling.Ignore)]
        public double? Goal { get; set; }

        /// <summary>
        /// NoSummary is a plain Boolean, so NullValueHandling.Ignore never omits it, and false is
        /// written whenever it is not set.
        /// </summary>
        [JsonProperty(PropertyName = "noSummary", NullValueHandling = NullValueHandling.Ignore)]
        public Boolean NoSummary { get; set; }

        [JsonProperty(PropertyName = "hideColumns", NullValueHandling = NullValueHandling.Ignore)]
        public Boolean HideColumns { get; set; }

        /// <summary>
        /// Serialized as an object with "card", "dsUpdated" and "dsDeleted" sets rather than the
        /// flat formula set that CardKpiDefinition uses.
        /// </summary>
        [JsonProperty(PropertyName = "formulas", NullValueHandling = NullValueHandling.Ignore)]
        public CardKpiFormulas Formulas { get; set; }

        [JsonProperty(PropertyName = "allowTableDrill", NullValueHandling = NullValueHandling.Ignore)]
        public bool AllowTableDrill { get; set; }

        [JsonProperty(PropertyName = "slicers", NullValueHandling = NullValueHandling.Ignore)]
        public List<CardSlicer> Slicers { get; set; }

        [JsonProperty(PropertyName = "metadataOverrides", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, string> MetadataOverrides { get; set; }

        [JsonProperty(PropertyName = "subscriptions", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, Subscription> Subscriptions { get; set; }

        /// <summary>
        /// Serialized as an object with "card" and "datasource" lists, built by the copy
        /// constructor from the flat list in CardKpiDefinition.
        /// </summary>
        [JsonProperty(PropertyName = "conditionalFormats", NullValueHandling = NullValueHandling.Ignore)]
        public CardKpiConditionalFormats ConditionalFormats { get; set; }

        /// <summary>
        /// Starts every collection as empty so callers can add to them directly, and so an update
        /// built by hand writes empty collections rather than leaving them out.
        /// </summary>
        public UpdateCardKpiDefinition() {
            ConditionalFormats = new CardKpiConditionalFormats();
            Formulas = new CardKpiFormulas();
            Slicers = new List<CardSlicer>();
            MetadataOverrides = new Dictionary<string, string>();
            Subscriptions = new Dictionary<string, Subscription>();
        }

        /// <summary>
        /// Converts a flat CardKpiDefinition into the update form, and def must not be null because
        /// its members are read directly.
        /// </summary>
        public UpdateCardKpiDefinition(CardKpiDefinition def) {
            // Slicers, MetadataOverrides and Subscriptions are assigned by reference, so later
            // changes to these collections on either object show up on both.
            Slicers = def.Slicers;
            Title = def.Title;
            Description = def.Description;
            ChartType = def.ChartType;
            ChartVersion = def.ChartVersion;
            Goal = def.Goal;
            // HideColumns is not set here and keeps its default of false.
            NoSummary = def.NoSummary;
            // The source property is the lower-case allowTableDrill on CardKpiDefinition.
            AllowTableDrill = def.allowTableDrill;
            MetadataOverrides = def.MetaDataOverrides;
            // New buckets are created so the sorted formats below go into fresh lists that belong
            // to this object only.
            ConditionalFormats= new CardKpiConditionalFormats();
            // The foreach throws if def.ConditionalFormats is null, and the CardKpiDefinition
            // constructor starts it as an empty list.
            foreach (var theFormat in def.ConditionalFormats)
            {
                // A format with a CardId goes to the card bucket even if it also has a
                // DataSourceId, and a format with neither is dropped. For example, CardId 7 with
                // DataSourceId "x" lands only in CardFormats.
                if (theFormat.CardId != null)
                {
                    ConditionalFormats.CardFormats.Add(theFormat);
                } else if (theFormat.DataSourceId != null)
                {
                    ConditionalFormats.DataSourceFormats.Add(theFormat);
                }
            }
            Formulas = new CardKpiFormulas();
            foreach (var formulaEntry in def.Formulas)
            {
                // Only an explicit true sends a formula to dsUpdated, while null and false both
                // put it in the card set. DataSourceDeletedFormulas stays empty because nothing
                // here fills it.
                if (formulaEntry.IsPersistedOnDataSource != null && formulaEntry.IsPersistedOnDataSource.Value)
                {
                    Formulas.DataSourceUpdatedFormulas.Add(formulaEntry);
                }
                else
                {
                    Formulas.CardFormulas.Add(formulaEntry);
                }
            }
            // Assigned by reference like Slicers, so the update and its source share one
            // dictionary.
            Subscriptions = def.Subscriptions;
        }
    }
    /// <summary>
    /// Flat form of a card KPI as read and written under these JSON names, and the source for the
    /// UpdateCardKpiDefinition copy constructor.
    /// </summary>
    public class CardKpiDefinition {
        [JsonProperty(PropertyName = "subscriptions", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, Subscription> Subscriptions { get; set; }

        [JsonProperty(PropertyName = "formulas", NullValueHandling = NullValueHandling.Ignore)]
        public HashSet<FormulaEntry> Formulas { get; set; }

        [JsonProperty(PropertyName = "conditionalFormats", NullValueHandling = NullValueHandling.Ignore)]
        public List<ConditionalFormat> ConditionalFormats { 
            get;
            set;
        }

        [JsonProperty(PropertyName = "slicers", NullValueHandling = NullValueHandling.Ignore)]
        public List<CardSlicer> Slicers { get; set; }

        [JsonProperty(PropertyName = "title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "chartType", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartType { get; set; }

        [JsonProperty(PropertyName = "chartVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartVersion { get; set; }

        [JsonProperty(PropertyName = "goal", NullValueHandling = NullValueHandling.Ignore)]
        public double? Goal  { get; set; }

        [JsonProperty(PropertyName = "noSummary", NullValueHandling = NullValueHandling.Ignore)]
        public bool NoSummary { get; set; }

        [JsonProperty(PropertyName = "metadataOverrides", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<String, String> MetaDataOverrides { get; set; }

        /// <summary>
        /// With no PropertyName given, Json.NET uses the member name, so this maps to
        /// "allowTableDrill" exactly as spelled.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool allowTableDrill { get; set; }

        /// <summary>
        /// Collections start empty, and because Ignore also skips nulls on read, a JSON null leaves
        /// these empty instances in place instead of setting null.
        /// </summary>
        public CardKpiDefinition() {
            MetaDataOverrides = new Dictionary<string, string>();
            Slicers = new List<CardSlicer>();
            ConditionalFormats = new List<ConditionalFormat>();
            Formulas = new HashSet<FormulaEntry>();
            Subscriptions = new Dictionary<string, Subscription>();
        }
    }

    /// <summary>
    /// Holds conditional formats in two lists, one for the card and one for the data source, and
    /// the constructor makes both non-null.
    /// </summary>
    public class CardKpiConditionalFormats
    {
        [JsonProperty(PropertyName = "card", NullValueHandling = NullValueHandling.Ignore)]
        public List<ConditionalFormat> CardFormats { get; set; }

        [JsonProperty(PropertyName = "datasource", NullValueHandling = NullValueHandling.Ignore)]
        public List<ConditionalFormat> DataSourceFormats { get; set; }

        public CardKpiConditionalFormats()
        {
            CardFormats = new List<ConditionalFormat>();
            DataSourceFormats = new List<ConditionalFormat>();
        }
    }

    /// <summary>
    /// A named data query under a key in the Subscriptions dictionary, combining columns, filters,
    /// an optional date range and grain, ordering, grouping and paging.
    /// </summary>
    public class Subscription {
        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "dataSourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string DataSourceId { get; set; }

        [JsonProperty(PropertyName = "columns", NullValueHandling = NullValueHandling.Ignore)]
        public List<SelectColumn> Columns { get; set; }

        [JsonProperty(PropertyName = "filters", NullValueHandling = NullValueHandling.Ignore)]
        public HashSet<CardKpiFilter> Filters { get; set; }

        /// <summary>
        /// DateRangeFilter and DateGrain are not initialized, so they stay null and are left out of
        /// the JSON until set.
        /// </summary>
        [JsonProperty(PropertyName = "dateRangeFilter", NullValueHandling = NullValueHandling.Ignore)]
        public DateRangeFilter DateRangeFilter { get; set; }

        [JsonProperty(PropertyName = "dateGrain", NullValueHandling = NullValueHandling.Ignore)]
        public DateGrainInfo DateGrain { get; set; }

        [JsonProperty(PropertyName = "orderBy", NullValueHandling = NullValueHandling.Ignore)]
        public List<SortColumn> OrderBy { get; set; }

        [JsonProperty(PropertyName = "groupBy", NullValueHandling = NullValueHandling.Ignore)]
        public List<GroupByColumn> GroupBy { get; set; }

        [JsonProperty(PropertyName = "fiscal", NullValueHandling = NullValueHandling.Ignore)]
        public bool Fiscal { get; set; }

        [JsonProperty(PropertyName = "projection", NullValueHandling = NullValueHandling.Ignore)]
        public bool Projection { get; set; }

        [JsonProperty(PropertyName = "distinct", NullValueHandling = NullValueHandling.Ignore)]
        public bool Distinct { get; set; }

        /// <summary>
        /// Limit and Offset are longs that default to 0, and Ignore has no effect on them, so both
        /// are always written.
        /// </summary>
        [JsonProperty(PropertyName = "limit", NullValueHandling = NullValueHandling.Ignore)]
        public long Limit { get; set; }

        [JsonProperty(PropertyName = "offset", NullValueHandling = NullValueHandling.Ignore)]
        public long Offset { get; set; }

        /// <summary>
        /// Only the list and set members are created, and the two nested objects above are left
        /// null.
        /// </summary>
        public Subscription() {
            Columns = new List<SelectColumn>();
            Filters = new HashSet<CardKpiFilter>();
            OrderBy = new List<SortColumn>();
            GroupBy = new List<GroupByColumn>();
        }
    }

    /// <summary>
    /// Date filter on one column, given either as a DateTimeRange or as period definitions, and Id
    /// is always written because it is a long.
    /// </summary>
    public class DateRangeFilter {
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public long Id { get; set; }

        [JsonProperty(PropertyName = "column", NullValueHandling = NullValueHandling.Ignore)]
        public Column Column { get; set; }

        [JsonProperty(PropertyName = "dateTimeRange", NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeRange DateTimeRange { get; set; }
        
        [JsonProperty(PropertyName = "periods", NullValueHandling = NullValueHandling.Ignore)]
        public PeriodDefinition Periods { get; set; }
    }

    /// <summary>
    /// Period description that can nest, since Combined holds further PeriodDefinitions of the same
    /// shape.
    /// </summary>
    public class PeriodDefinition {
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public long Id { get; set; }

        [JsonProperty(PropertyName = "interval", NullValueHandling = NullValueHandling.Ignore)]
        public string Interval { get; set; }

        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "range", NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeRange Range { get; set; }

        /// <summary>
        /// The constructor starts this as an empty list, so an unset Combined is written as an
        /// empty array rather than omitted.
        /// </summary>
        [JsonProperty(PropertyName = "combined", NullValueHandling = NullValueHandling.Ignore)]
        public List<PeriodDefinition> Combined { get; set; }

        [JsonProperty(PropertyName = "count", NullValueHandling = NullValueHandling.Ignore)]
        public int Count { get; set; }

        public PeriodDefinition() {
            Combined = new List<PeriodDefinition>();
        }
    }

    /// <summary>
    /// Begin and end dates are kept as raw strings and are not parsed, and Offset and Count are
    /// ints that always appear in the output.
    /// </summary>
    public class DateTimeRange {
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public long Id { get; set; }

        [JsonProperty(PropertyName = "dateTimeRangeType", NullValueHandling = NullValueHandling.Ignore)]
        public String DateTimeRangeType { get; set; }

        [JsonProperty(PropertyName = "interval", NullValueHandling = NullValueHandling.Ignore)]
        public string Interval { get; set; }

        [JsonProperty(PropertyName = "beginDate", NullValueHandling = NullValueHandling.Ignore)]
        public string BeginDate { get; set; }

        [JsonProperty(PropertyName = "endDate", NullValueHandling = NullValueHandling.Ignore)]
        public string EndDate { get; set; }

        [JsonProperty(PropertyName = "offset", NullValueHandling = NullValueHandling.Ignore)]
        public int Offset { get; set; }

        [JsonProperty(PropertyName = "count", NullValueHandling = NullValueHandling.Ignore)]
        public int Count { get; set; }
    }

    /// <summary>
    /// Column reference used by DateRangeFilter, where the C# names differ from the JSON keys for
    /// ColumnName ("column") and ExpressionType ("exprType").
    /// </summary>
    public class Column {
        [JsonProperty(PropertyName = "column", NullValueHandling = NullValueHandling.Ignore)]
        public String ColumnName { get; set; }

        [JsonProperty(PropertyName = "table", NullValueHandling = NullValueHandling.Ignore)]
        public string Table { get; set; }

        [JsonProperty(PropertyName = "calendarColumn", NullValueHandling = NullValueHandling.Ignore)]
        public bool CalendarColumn { get; set; }

        [JsonProperty(PropertyName = "columnType", NullValueHandling = NullValueHandling.Ignore)]
        public String ColumnType { get; set; }

        [JsonProperty(PropertyName = "exprType", NullValueHandling = NullValueHandling.Ignore)]
        public string ExpressionType { get; set; }
    }

    /// <summary>
    /// Pairs a column name with a date-time element name, both kept as plain strings.
    /// </summary>
    public class DateGrainInfo {
        [JsonProperty(PropertyName = "column", NullValueHandling = NullValueHandling.Ignore)]
        public string Column { get; set; }
        [JsonProperty(PropertyName = "dateTimeElement", NullValueHandling = NullValueHandling.Ignore)]
        public string DateTimeElement { get; set; }
    }

    /// <summary>
    /// Filter condition on one column, reused as ConditionalFormat.Condition.
    /// </summary>
    public class CardKpiFilter {
        [JsonProperty(PropertyName = "column", NullValueHandling = NullValueHandling.Ignore)]
        public string Column { get; set; }

        [JsonProperty(PropertyName = "operand", NullValueHandling = NullValueHandling.Ignore)]
        public string Operand { get; set; }

        [JsonProperty(PropertyName = "values", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Values { get; set; }

        [JsonProperty(PropertyName = "dataSourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string DataSourceId { get; set; }

        /// <summary>
        /// As a set, FilterGroupIds keeps each long only once, so adding id 5 twice leaves a single
        /// 5.
        /// </summary>
        [JsonProperty(PropertyName = "filterGroupIds", NullValueHandling = NullValueHandling.Ignore)]
        public HashSet<long> FilterGroupIds { get; set; }

        /// <summary>
        /// Nullable so it can be left out of the JSON when unset, unlike the plain bools elsewhere
        /// in this file.
        /// </summary>
        [JsonProperty(PropertyName = "dateGrainFilter", NullValueHandling = NullValueHandling.Ignore)]
        public bool? DateGrainFilter { get; set; }

        /// <summary>
        /// The C# name FilterDataType maps to the JSON key "dataType".
        /// </summary>
        [JsonProperty(PropertyName = "dataType", NullValueHandling = NullValueHandling.Ignore)]
        public string FilterDataType { get; set; }

        /// <summary>
        /// Values and FilterGroupIds start empty, so they are written as empty arrays when unset.
        /// </summary>
        public CardKpiFilter() {
            FilterGroupIds = new HashSet<long>();
            Values = new List<string>();
        }
    }

    /// <summary>
    /// Slicer on one data source column, with no constructor, so Values stays null and is left out
    /// until assigned.
    /// </summary>
    public class CardSlicer {
        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "dataSourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string DataSourceId { get; set; }

        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "column", NullValueHandling = NullValueHandling.Ignore)]
        public string Column { get; set; }

        [JsonProperty(PropertyName = "columnDisplayName", NullValueHandling = NullValueHandling.Ignore)]
        public string ColumnDisplayName { get; set; }

        [JsonProperty(PropertyName = "operator", NullValueHandling = NullValueHandling.Ignore)]
        public string Operator { get; set; }

        [JsonProperty(PropertyName = "values", NullValueHandling = NullValueHandling.Ignore)]
        public List<String> Values { get; set; }
    }

    /// <summary>
    /// Formula attached to a card, and IsPersistedOnDataSource decides whether the
    /// UpdateCardKpiDefinition copy constructor treats it as a card or a data source formula.
    /// </summary>
    public class FormulaEntry
    {
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "formula", NullValueHandling = NullValueHandling.Ignore)]
        public string Formula { get; set; }

        [JsonProperty(PropertyName = "expression", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<String,Object> Expression { get; set; }

        [JsonProperty(PropertyName = "status", NullValueHandling = NullValueHandling.Ignore)]
        public string Status { get; set; }

        /// <summary>
        /// The C# name Type maps to the JSON key "dataType".
        /// </summary>
        [JsonProperty(PropertyName = "dataType", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        /// <summary>
        /// Nullable, and only an explicit true counts as persisted when the update form is built.
        /// </summary>
        [JsonProperty(PropertyName = "persistedOnDataSource", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsPersistedOnDataSource { get; set; }

        [JsonProperty(PropertyName = "isAggregatable", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsAggregatable { get; set; }

        /// <summary>
        /// The JSON key is the all lower-case "bignumber".
        /// </summary>
        [JsonProperty(PropertyName = "bignumber", NullValueHandling = NullValueHandling.Ignore)]
        public bool? BigNumber { get; set; }
    }

    /// <summary>
    /// Formula sets for an update, split into card formulas, data source formulas to update, and
    /// data source formula ids to delete.
    /// </summary>
    public class CardKpiFormulas {
        [JsonProperty(PropertyName = "card", NullValueHandling = NullValueHandling.Ignore)]
        public HashSet<FormulaEntry> CardFormulas { get; set; }

        [JsonProperty(PropertyName = "dsUpdated", NullValueHandling = NullValueHandling.Ignore)]
        public HashSet<FormulaEntry> DataSourceUpdatedFormulas { get; set; }

        /// <summary>
        /// Holds formula ids as strings rather than FormulaEntry objects.
        /// </summary>
        [JsonProperty(PropertyName = "dsDeleted", NullValueHandling = NullValueHandling.Ignore)]
        public HashSet<string> DataSourceDeletedFormulas { get; set; }

        public CardKpiFormulas() {
            CardFormulas = new HashSet<FormulaEntry>();
            DataSourceUpdatedFormulas = new HashSet<FormulaEntry> ();
            DataSourceDeletedFormulas = new HashSet<string>();
        }
    }

    /// <summary>
    /// Selected column in a subscription, and HasCalendar maps to "calendar" here as in SortColumn
    /// and GroupByColumn.
    /// </summary>
    public class SelectColumn {
        [JsonProperty(PropertyName = "column", NullValueHandling = NullValueHandling.Ignore)]
        public string Column { get; set; }

        [JsonProperty(PropertyName = "aggregation", NullValueHandling = NullValueHandling.Ignore)]
        public string Aggregation { get; set; }

        [JsonProperty(PropertyName = "formulaId", NullValueHandling = NullValueHandling.Ignore)]
        public string FormulaId { get; set; }

        [JsonProperty(PropertyName = "dataSourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string DataSourceId { get; set; }

        [JsonProperty(PropertyName = "calendar", NullValueHandling = NullValueHandling.Ignore)]
        public bool? HasCalendar { get; set; }

        [JsonProperty(PropertyName = "mapping", NullValueHandling = NullValueHandling.Ignore)]
        public string Mapping { get; set; }

        [JsonProperty(PropertyName = "alias", NullValueHandling = NullValueHandling.Ignore)]
        public string Alias { get; set; }

        [JsonProperty(PropertyName = "format", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<String, Object> Format { get; set; }
    }

    /// <summary>
    /// Same column fields as SelectColumn without mapping, alias and format, plus Order as a free
    /// string.
    /// </summary>
    public class SortColumn {
        [JsonProperty(PropertyName = "column", NullValueHandling = NullValueHandling.Ignore)]
        public string Column { get; set; }

        [JsonProperty(PropertyName = "aggregation", NullValueHandling = NullValueHandling.Ignore)]
        public string Aggregation { get; set; }

        [JsonProperty(PropertyName = "formulaId", NullValueHandling = NullValueHandling.Ignore)]
        public string FormulaId { get; set; }

        [JsonProperty(PropertyName = "dataSourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string DataSourceId { get; set; }

        [JsonProperty(PropertyName = "calendar", NullValueHandling = NullValueHandling.Ignore)]
        public bool? HasCalendar { get; set; }

        [JsonProperty(PropertyName = "order", NullValueHandling = NullValueHandling.Ignore)]
        public string Order { get; set; }
    }

    /// <summary>
    /// The column, aggregation, formula and calendar fields that SelectColumn and SortColumn share,
    /// with nothing added.
    /// </summary>
    public class GroupByColumn {
        [JsonProperty(PropertyName = "column", NullValueHandling = NullValueHandling.Ignore)]
        public string Column { get; set; }

        [JsonProperty(PropertyName = "aggregation", NullValueHandling = NullValueHandling.Ignore)]
        public string Aggregation { get; set; }

        [JsonProperty(PropertyName = "formulaId", NullValueHandling = NullValueHandling.Ignore)]
        public string FormulaId { get; set; }

        [JsonProperty(PropertyName = "dataSourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string DataSourceId { get; set; }

        [JsonProperty(PropertyName = "calendar", NullValueHandling = NullValueHandling.Ignore)]
        public bool? HasCalendar { get; set; }
    }

    /// <summary>
    /// Conditional format whose CardId and DataSourceId decide its bucket when the update form is
    /// built, with CardId taking precedence.
    /// </summary>
    public class ConditionalFormat {
        /// <summary>
        /// Nullable so that an absent cardId reads as null, which the copy constructor checks
        /// before DataSourceId.
        /// </summary>
        [JsonProperty(PropertyName = "cardId", NullValueHandling = NullValueHandling.Ignore)]
        public long? CardId { get; set; }

        [JsonProperty(PropertyName = "dataSourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string DataSourceId { get; set; }

        [JsonProperty(PropertyName = "condition", NullValueHandling = NullValueHandling.Ignore)]
        public CardKpiFilter Condition { get; set; }

        [JsonProperty(PropertyName = "format", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<String, Object> Format { get; set; }
    }

    /// <summary>
    /// Column description with id, name, type and value kept as strings and two nullable flags that
    /// are left out of the JSON when unset.
    /// </summary>
    public class ColumnDefinition {
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type{ get; set; }

        [JsonProperty(PropertyName = "value", NullValueHandling = NullValueHandling.Ignore)]
        public string Value { get; set; }

        [JsonProperty(PropertyName = "isCalculation", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsCalculation { get; set; }

        [JsonProperty(PropertyName = "isAggregatable", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsAggregatable { get; set; }
    }
}
