/*
 * Builds the JSON body of a data query. A DataQueryRequest holds columns, grouping, ordering,
 * filters, a limit, select items and a date grain. Its Add methods create Expression or SelectItem
 * nodes, append them to the matching list and return the node so the caller can fill in more
 * fields. Every list except Columns is created on first use, and null properties are dropped by
 * Newtonsoft.Json, so a clause that was never added does not appear in the JSON. Calendar and the
 * formula map stay out of that JSON; DataQueryRequestWrapper carries a calendar in a small JSON
 * string and formulas as a separately serialized string next to a dataQuery string.
 */
using SellaLor.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SellaLor.Model.Data
{
    /// <summary>
    /// Root of the query tree; each clause points at nested Expression nodes, and any property left
    /// null is omitted when serialized.
    /// </summary>
    public class DataQueryRequest
    {
        /// <summary>
        /// Assigned by the constructor, so every new request names this calendar until Calendar is
        /// reassigned.
        /// </summary>
        private const string DefaultCalendar = "StandardCalendar";

        /// <summary>
        /// Only Columns, Limit and the formula map start non-null, so "columns" and "limit" (limit
        /// 1000, offset 0) appear in the JSON of a fresh request, while the other clauses appear
        /// only once added or assigned.
        /// </summary>
        public DataQueryRequest()
        {
            Columns = new List<Expression>();
            Limit = new LimitClause();
            formulas = new Dictionary<string, Formula>();
            Calendar = DefaultCalendar;
        }

        [JsonProperty(PropertyName = "columns", NullValueHandling = NullValueHandling.Ignore)]
        public List<Expression> Columns { get; set; }

        /// <summary>
        /// Stays null until AddGroupBy first runs, so "groupByColumns" is left out of the JSON for
        /// a query that never groups.
        /// </summary>
        [JsonProperty(PropertyName = "groupByColumns", NullValueHandling = NullValueHandling.Ignore)]
        public List<Expression> GroupByColumns { get; set; }

        /// <summary>
        /// Null until AddOrderByColumn first runs; an unordered query sends no "orderByColumns"
        /// key.
        /// </summary>
        [JsonProperty(PropertyName = "orderByColumns", NullValueHandling = NullValueHandling.Ignore)]
        public List<Expression> OrderByColumns { get; set; }

        /// <summary>
        /// A single Expression tree; no method in this class sets it, so callers assign it
        /// directly, and leaving it null omits "where".
        /// </summary>
        [JsonProperty(PropertyName = "where", NullValueHandling = NullValueHandling.Ignore)]
        public Expression Where { get; set; }

        /// <summary>
        /// Like Where, assigned directly and omitted from the JSON while null.
        /// </summary>
        [JsonProperty(PropertyName = "having", NullValueHandling = NullValueHandling.Ignore)]
        public Expression Having { get; set; }

        [JsonProperty(PropertyName = "limit", NullValueHandling = NullValueHandling.Ignore)]
        public LimitClause Limit { get; set; }

        /// <summary>
        /// Assigned directly; a null value sends no "dateRangeFilter" key.
        /// </summary>
        [JsonProperty(PropertyName = "dateRangeFilter", NullValueHandling = NullValueHandling.Ignore)]
        public DateFilterClause DateRangeFilter { get; set; }

        /// <summary>
        /// Null until the first AddSelectItem call, which creates the list.
        /// </summary>
        [JsonProperty(PropertyName = "selectItems", NullValueHandling = NullValueHandling.Ignore)]
        public List<SelectItem> SelectItems { get; set; }

        /// <summary>
        /// AddDateGrain overwrites this, so a second call keeps only the last column given.
        /// </summary>
        [JsonProperty(PropertyName = "dateGrain", NullValueHandling = NullValueHandling.Ignore)]
        public DateGrainItem DateGrain { get; set; }

        /// <summary>
        /// Keyed by the id string that AddFormula produces. JsonIgnore keeps it out of the request
        /// JSON; DataQueryRequestWrapper has its own formulas slot, which serializes to
        /// "badgeFormulas".
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, Formula> formulas { get; set; }

        /// <summary>
        /// Not serialized with the request; DataQueryRequestWrapper's constructor takes a calendar
        /// name and writes it into sqlSerializationContext.
        /// </summary>
        [JsonIgnore]
        public String Calendar { get; set; }

        /// <summary>
        /// Shorthand for the two-argument overload with type "COLUMN". Columns is created by the
        /// constructor, so the append works on a fresh request.
        /// </summary>
        public Expression AddColumn(string columnName)
        {
            return AddColumn(columnName, "COLUMN");
        }

        /// <summary>
        /// expressionType goes to "exprType" unchanged and is not checked, so any string is sent as
        /// given.
        /// </summary>
        public Expression AddColumn(string columnName, string expressionType)
        {
            var expression = new Expression
            {
                Column = columnName,
                ExpressionType = expressionType
            };
            Columns.Add(expression);
            return expression;
        }

        /// <summary>
        /// Adds a named expression of type "ANALYTIC" to Columns. The name goes to ExpressionName
        /// ("name" in JSON) and Column stays null, so no "column" key is written.
        /// </summary>
        public Expression AddFunction(string name)
        {
            return AddFunction(name, "ANALYTIC");
        }

        /// <summary>
        /// Same as AddColumn except that it fills ExpressionName instead of Column; arguments or
        /// partitions can be set on the returned node afterwards.
        /// </summary>
        public Expression AddFunction(string name, string expressionType)
        {
            var expression = new Expression
            {
                ExpressionName = name,
                ExpressionType = expressionType
            };
            Columns.Add(expression);
            return expression;
        }

        /// <summary>
        /// Creates GroupByColumns on the first call. Nothing checks for repeats, so adding the same
        /// name twice produces two entries.
        /// </summary>
        public Expression AddGroupBy(string columName)
        {
            if (this.GroupByColumns == null)
            {
                this.GroupByColumns = new List<Expression>();
            }
            var expression = new Expression
            {
                Column = columName,
                ExpressionType = "COLUMN"
            };
            GroupByColumns.Add(expression);
            return expression;
        }

        /// <summary>
        /// Adds a date-bucket grouping with no column: the text from dateTimeElement.ToString()
        /// goes to "dateTimeElement" and interval (default 1) to "interval". For example, interval
        /// 3 gives a DATE_GRAIN_COLUMN node with interval 3 and that element text.
        /// </summary>
        public Expression AddGroupBy(DataQueryBuilder.Interval dateTimeElement, Int32 interval = 1)
        {
            if (this.GroupByColumns == null)
            {
                this.GroupByColumns = new List<Expression>();
            }
            var expression = new Expression
            {
                ExpressionType = "DATE_GRAIN_COLUMN",
                DateTimeElement = dateTimeElement.ToString(),
                Interval = interval
            };
            GroupByColumns.Add(expression);
            return expression;
        }

        /// <summary>
        /// Adds a plain column to OrderByColumns, creating the list on first use. Set Order on the
        /// returned node to give a direction; while Order is null, no "order" key is sent.
        /// </summary>
        public Expression AddOrderByColumn(string columName)
        {
            if (this.OrderByColumns == null)
            {
                this.OrderByColumns = new List<Expression>();
            }
            var expression = new Expression
            {
                Column = columName,
                ExpressionType = "COLUMN"
            };
            OrderByColumns.Add(expression);
            return expression;
        }

        /// <summary>
        /// Builds four separate Expression objects that all name columnName. Editing one of them
        /// later, such as JoinExpression, leaves the other three unchanged. The new item replaces
        /// any earlier DateGrain.
        /// </summary>
        public DateGrainItem AddDateGrain(string columnName)
        {
            var joinColumn = new Expression
            {
                ExpressionType = "COLUMN",
                Column = columnName
            };
            var dateTimeColumn = new Expression
            {
                ExpressionType = "COLUMN",
                Column = columnName
            };
            var joinExpression = new Expression
            {
                ExpressionType = "COLUMN",
                Column = columnName
            };
            var dateTimeExpression = new Expression
            {
                ExpressionType = "COLUMN",
                Column = columnName
            };

            DateGrainItem dg = new DateGrainItem()
            {
                JoinColumn = joinColumn,
                DateTimeColumn = dateTimeColumn,
                JoinExpression = joinExpression,
                DateTimeExpression = dateTimeExpression
            };
            this.DateGrain = dg;
            return dg;
        }

        /// <summary>
        /// Wraps the same DATE_GRAIN_COLUMN shape that the date AddGroupBy overload builds. The two
        /// nodes are separate objects, so grouping and selecting a bucket takes one call to each
        /// method.
        /// </summary>
        public SelectItem AddSelectItem(DataQueryBuilder.Interval dateTimeElement, Int32 interval = 1)
        {
            var expression = new Expression
            {
                ExpressionType = "DATE_GRAIN_COLUMN",
                DateTimeElement = dateTimeElement.ToString(),
                Interval = interval
            };
            var selectItem = new SelectItem
            {
                SelectItemType = "SELECT_EXPRESSION_ITEM",
                Expression = expression
            };
            // All three AddSelectItem overloads create the list lazily in this same way.
            if (SelectItems == null)
            {
                this.SelectItems = new List<SelectItem>();
            }
            SelectItems.Add(selectItem);
            return selectItem;
        }

        /// <summary>
        /// Wraps the column in a FUNCTION node named by expressionType. For example, ("amount",
        /// "SUM") gives a FUNCTION named "SUM" with distinct false and a single COLUMN argument
        /// "amount". Distinct is always assigned here, so "distinct" is written even when false.
        /// </summary>
        public SelectItem AddSelectItem(string columnName, string expressionType, Boolean distinct = false)
        {
            var arguments = new List<Expression>();
            arguments.Add(new Expression
            {
                ExpressionType = "COLUMN",
                Column = columnName
            });
            var expression = new Expression
            {
                ExpressionType = "FUNCTION",
                ExpressionName = expressionType,
                Distinct = distinct,
                Arguments = arguments
            };
            var selectItem = new SelectItem
            {
                SelectItemType = "SELECT_EXPRESSION_ITEM",
                Expression = expression
            };
            if (SelectItems == null)
            {
                this.SelectItems = new List<SelectItem>();
            }
            SelectItems.Add(selectItem);
            return selectItem;
        }

        /// <summary>
        /// Selects a bare column with no function applied, so the item's expression is just
        /// exprType "COLUMN" plus the column name.
        /// </summary>
        public SelectItem AddSelectItem(string columnName)
        {
            var expression = new Expression
            {
                Column = columnName,
                ExpressionType = "COLUMN"
            };
            var selectItem = new SelectItem
            {
                SelectItemType = "SELECT_EXPRESSION_ITEM",
                Expression = expression
            };
            if (SelectItems == null)
            {
                this.SelectItems = new List<SelectItem>();
            }
            SelectItems.Add(selectItem);
            return selectItem;
        }

        /// <summary>
        /// Stores the formula under id.ToString(), so a second call with the same Guid replaces the
        /// earlier entry rather than adding one. The returned object is the stored instance, so
        /// later edits to it show up in the map.
        /// </summary>
        public Formula AddFormula(Guid id, String name, String formula)
        {
            String formulaId = id.ToString();

            var f = new DataQueryRequest.Formula
            {
                id = formulaId,
                name = name,
                formula = formula
            };
            this.formulas[formulaId] = f;
            return f;
        }

        /// <summary>
        /// Both values are plain ints and are always serialized; the constructor sets limit 1000
        /// and leaves offset at 0.
        /// </summary>
        public class LimitClause
        {
            [JsonProperty(PropertyName = "limit")]
            public int Limit { get; set; }

            [JsonProperty(PropertyName = "offset")]
            public int Offset { get; set; }


            public LimitClause()
            {
                Limit = 1000;
            }
        }

        /// <summary>
        /// Has no JsonProperty attributes, so its lowercase property names become the JSON keys as
        /// written.
        /// </summary>
        public class Formula
        {
            public string id { get; set; }
            public string name { get; set; }
            public string formula { get; set; }
        }

        /// <summary>
        /// A single node type serves every kind of expression. Each node built in this file sets
        /// only a few fields, and null fields are left out, so a COLUMN node serializes as just
        /// exprType and column.
        /// </summary>
        public class Expression
        {
            [JsonProperty(PropertyName = "exprType", NullValueHandling = NullValueHandling.Ignore)]
            public string ExpressionType { get; set; }

            [JsonProperty(PropertyName = "leftExpr", NullValueHandling = NullValueHandling.Ignore)]
            public Expression LeftExpression { get; set; }

            [JsonProperty(PropertyName = "rightExpr", NullValueHandling = NullValueHandling.Ignore)]
            public Expression RightExpression { get; set; }

            [JsonProperty(PropertyName = "selectSet", NullValueHandling = NullValueHandling.Ignore)]
            public List<Expression> SelectSet { get; set; }

            [JsonProperty(PropertyName = "partitionByExpressions", NullValueHandling = NullValueHandling.Ignore)]
            public List<Expression> Partitions { get; set; }

            [JsonProperty(PropertyName = "arguments", NullValueHandling = NullValueHandling.Ignore)]
            public List<Expression> Arguments { get; set; }

            /// <summary>
            /// Each element is a one-entry map under the key "expression", as built by
            /// AddOrderByElement.
            /// </summary>
            [JsonProperty(PropertyName = "orderByElements", NullValueHandling = NullValueHandling.Ignore)]
            public List<Dictionary<string, Expression>> OrderByElements { get; set; }

            [JsonProperty(PropertyName = "betweenStart", NullValueHandling = NullValueHandling.Ignore)]
            public Expression BetweenStart { get; set; }

            [JsonProperty(PropertyName = "betweenEnd", NullValueHandling = NullValueHandling.Ignore)]
            public Expression BetweenEnd { get; set; }

            [JsonProperty(PropertyName = "expression", NullValueHandling = NullValueHandling.Ignore)]
            public Expression NestedExpression { get; set; }

            [JsonProperty(PropertyName = "column", NullValueHandling = NullValueHandling.Ignore)]
            public string Column { get; set; }

            [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
            public string ExpressionName { get; set; }

            [JsonProperty(PropertyName = "value", NullValueHandling = NullValueHandling.Ignore)]
            public string Value { get; set; }

            [JsonProperty(PropertyName = "order", NullValueHandling = NullValueHandling.Ignore)]
            public string Order { get; set; }

            /// <summary>
            /// Nullable, so an unset flag is omitted rather than sent as false; Not works the same
            /// way.
            /// </summary>
            [JsonProperty(PropertyName = "distinct", NullValueHandling = NullValueHandling.Ignore)]
            public Boolean? Distinct { get; set; }

            [JsonProperty(PropertyName = "not", NullValueHandling = NullValueHandling.Ignore)]
            public Boolean? Not { get; set; }

            [JsonProperty(PropertyName = "dateTimeElement", NullValueHandling = NullValueHandling.Ignore)]
            public String DateTimeElement { get; set; }

            /// <summary>
            /// Nullable, so nodes that are not date grains send no "interval" key.
            /// </summary>
            [JsonProperty(PropertyName = "interval", NullValueHandling = NullValueHandling.Ignore)]
            public Int32? Interval { get; set; }

            /// <summary>
            /// Wraps the new COLUMN node in a map under "expression" before appending it, so the
            /// JSON takes the form [{"expression":{...}}]. The inner node is returned so the caller
            /// can set Order on it.
            /// </summary>
            public Expression AddOrderByElement(string column)
            {
                if (this.OrderByElements == null)
                {
                    this.OrderByElements = new List<Dictionary<string, Expression>>();
                }
                Expression newExpression = new Expression { Column = column, ExpressionType = "COLUMN" };
                Dictionary<string, Expression> d = new Dictionary<string, Expression>();
                d["expression"] = newExpression;
                OrderByElements.Add(d);
                return newExpression;
            }
        }

        /// <summary>
        /// Pairs a range description with the Expression of the column it applies to; either one is
        /// omitted while null.
        /// </summary>
        public class DateFilterClause
        {
            [JsonProperty(PropertyName = "dateTimeRange", NullValueHandling = NullValueHandling.Ignore)]
            public DateRangeClause DateTimeRange { get; set; }

            [JsonProperty(PropertyName = "column", NullValueHandling = NullValueHandling.Ignore)]
            public Expression Column { get; set; }
        }

        /// <summary>
        /// Count and Offset are non-nullable ints, so NullValueHandling has no effect on them and
        /// they are written as 0 when unset. The string fields are dropped when null.
        /// </summary>
        public class DateRangeClause
        {
            [JsonProperty(PropertyName = "dateTimeRangeType", NullValueHandling = NullValueHandling.Ignore)]
            public string DateTimeRangeType { get; set; }
            [JsonProperty(PropertyName = "interval", NullValueHandling = NullValueHandling.Ignore)]
            public string Interval { get; set; }
            [JsonProperty(PropertyName = "count", NullValueHandling = NullValueHandling.Ignore)]
            public int Count { get; set; }
            [JsonProperty(PropertyName = "offset", NullValueHandling = NullValueHandling.Ignore)]
            public int Offset { get; set; }
            [JsonProperty(PropertyName = "beginDate", NullValueHandling = NullValueHandling.Ignore)]
            public string BeginDate { get; set; }
            [JsonProperty(PropertyName = "endDate", NullValueHandling = NullValueHandling.Ignore)]
            public string EndDate { get; set; }
        }

        public class SelectItem
        {
            [JsonProperty(PropertyName = "selectItemType", NullValueHandling = NullValueHandling.Ignore)]
            public string SelectItemType { get; set; }
            [JsonProperty(PropertyName = "expression", NullValueHandling = NullValueHandling.Ignore)]
            public Expression Expression { get; set; }
        }

        /// <summary>
        /// AddDateGrain fills all four slots with independent COLUMN expressions on the same
        /// column.
        /// </summary>
        public class DateGrainItem
        {
            [JsonProperty(PropertyName = "joinColumn", NullValueHandling = NullValueHandling.Ignore)]
            public Expression JoinColumn { get; set; }

            [JsonProperty(PropertyName = "dateTimeColumn", NullValueHandling = NullValueHandling.Ignore)]
            public Expression DateTimeColumn { get; set; }

            [JsonProperty(PropertyName = "joinExpression", NullValueHandling = NullValueHandling.Ignore)]
            public Expression JoinExpression { get; set; }

            [JsonProperty(PropertyName = "dateTimeExpression", NullValueHandling = NullValueHandling.Ignore)]
            public Expression DateTimeExpression { get; set; }
        }
    }

    /// <summary>
    /// Envelope for a query. "dataQuery" and "sqlSerializationContext" are always written, while
    /// "badgeFormulas" appears only when formulas is set.
    /// </summary>
    internal class DataQueryRequestWrapper
    {
        /// <summary>
        /// Builds the context as a JSON string by concatenation; for example, "StandardCalendar"
        /// becomes {"calendar":"StandardCalendar"}.
        /// </summary>
        public DataQueryRequestWrapper(string calendar)
        {
            String sqlQueryStr = "{\"calendar\":\"" + calendar + "\"}";
            SqlSerializationContext = sqlQueryStr;
        }

        [JsonProperty(PropertyName = "dataQuery")]
        public string DataQuery { get; set; }

        /// <summary>
        /// Not serialized directly; formulasJsonStr converts it to a string.
        /// </summary>
        [JsonIgnore]
        public formulaWrapper formulas { get; set; }

        /// <summary>
        /// This getter-only property is still serialized because of JsonProperty. Null formulas
        /// returns null, and the key is then dropped. Otherwise the wrapper is serialized to its
        /// own JSON text and sent as a string value, so its quotes are escaped inside the outer
        /// JSON.
        /// </summary>
        [JsonProperty(PropertyName = "badgeFormulas", NullValueHandling = NullValueHandling.Ignore)]
        public string formulasJsonStr
        {
            get
            {
                if (formulas == null)
                {
                    return null;
                }
                return JsonConvert.SerializeObject(this.formulas);
            }
        }
            


        [JsonProperty(PropertyName = "sqlSerializationContext")]
        public string SqlSerializationContext { get; set; }

        /// <summary>
        /// Holds any object under "formulas". A null value is omitted, so new formulaWrapper(null)
        /// serializes to {}.
        /// </summary>
        public class formulaWrapper
        {
            public formulaWrapper(object f)
            {
                formulas = f;
            }
            [JsonProperty(PropertyName = "formulas", NullValueHandling = NullValueHandling.Ignore)]
            public object formulas { get; set; }
        }
    }
}
