// The stand-in's work on dataset rows: the query evaluator (the query forms the SDK's DataQueryBuilder
// and DataQueryRequest produce, evaluated over a dataset's "rows") and a card's table (SUMO) from its
// dataset's rows.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace MelletraServer;

public partial class Store
{
    /// A query or data the stand-in refuses (unknown column, unsupported form, a value of the wrong type);
    /// its message is the 400's.
    public class DataError(string message) : Exception(message);

    /// The query a request body carries: the wrapper's "dataQuery" string, or the body itself.
    public static JsonNode QueryOf(JsonNode body) => S(body, "dataQuery") is { } q ? JsonNode.Parse(q) : body;

    /// Evaluates a DataQueryRequest (as JSON) over the dataset's rows and returns the DataQueryResponse
    /// JSON: where and date range filter, group by (one group when only aggregates are asked), having,
    /// order by, offset and limit, then the columns (all of the schema's when none are asked).
    /// Throws DataError for what it can't evaluate.
    public JsonObject Query(JsonObject ds, JsonNode query)
    {
        var run = new QueryRun(ds, query);
        var rows = Ids(ds["rows"]).OfType<JsonArray>()
            .Where(r => query?["where"] is not { } w || run.Truth(w, new[] { r }))
            .Where(r => query?["dateRangeFilter"] is not { } f || run.InRange(r, f)).ToList();
        var columns = Ids(query?["columns"]).ToList();
        if (columns.Count == 0)
            columns = Ids(ds["schema"]?["columns"]).Select(c => (JsonNode)new JsonObject { ["exprType"] = "COLUMN", ["column"] = S(c, "name") }).ToList();
        var groupBy = Ids(query?["groupByColumns"]).ToList();
        List<JsonArray[]> groups;
        if (groupBy.Count > 0)
            groups = rows.GroupBy(r => string.Join("\u0001", groupBy.Select(e => run.Value(e, new[] { r })?.ToJsonString())))
                .Select(g => g.ToArray()).ToList();
        else if (columns.Any(QueryRun.HasAggregate) || query?["having"] != null)
            groups = new List<JsonArray[]> { rows.ToArray() };
        else
            groups = rows.Select(r => new[] { r }).ToList();
        if (query?["having"] is { } having) groups = groups.Where(g => run.Truth(having, g)).ToList();

        IOrderedEnumerable<JsonArray[]> sorted = null;
        foreach (var o in Ids(query?["orderByColumns"]))
        {
            var e = o["expression"] ?? o;
            var desc = S(o, "order") == "DESCENDING";
            Func<JsonArray[], JsonNode> key = g => run.Value(e, g);
            sorted = sorted == null
                ? desc ? groups.OrderByDescending(key, Order) : groups.OrderBy(key, Order)
                : desc ? sorted.ThenByDescending(key, Order) : sorted.ThenBy(key, Order);
        }
        var result = (sorted ?? (IEnumerable<JsonArray[]>)groups).Skip((int)L(query?["limit"]?["offset"]));
        if (L(query?["limit"]?["limit"]) > 0) result = result.Take((int)L(query["limit"]["limit"]));
        var data = result.Select(g => (JsonNode)new JsonArray(columns.Select(c => run.Value(c, g)).ToArray())).ToArray();
        return new JsonObject
        {
            ["datasource"] = S(ds, "id"), ["columns"] = new JsonArray(columns.Select(c => (JsonNode)run.Name(c)).ToArray()),
            ["metadata"] = new JsonArray(columns.Select(c => (JsonNode)new JsonObject { ["type"] = run.Type(c) }).ToArray()),
            ["rows"] = new JsonArray(data), ["numRows"] = data.Length, ["numColumns"] = columns.Count, ["fromcache"] = "false",
        };
    }

    /// A card's table (SUMO): the query over the card's dataset. A query without columns takes the card's
    /// own columns (aggregated as the card aggregates them) and group by, or its plain columns as the
    /// group when it aggregates without one.
    public JsonObject CardQuery(JsonObject card, JsonNode query)
    {
        var ds = Dataset(CardDatasetIds(card).FirstOrDefault()) ?? throw new DataError("The card has no dataset");
        var q = query?.DeepClone() as JsonObject ?? new JsonObject();
        if (Ids(q["columns"]).Count == 0 && card["definition"]?["subscriptions"]?["main"] is { } main)
        {
            static JsonNode Col(JsonNode c) => new JsonObject { ["exprType"] = "COLUMN", ["column"] = S(c, "column") };
            var cols = Ids(main["columns"]).Where(c => S(c, "column") != null).ToList();
            q["columns"] = new JsonArray(cols.Select(c => string.IsNullOrEmpty(S(c, "aggregation")) ? Col(c)
                : new JsonObject { ["exprType"] = "FUNCTION", ["name"] = S(c, "aggregation"), ["arguments"] = new JsonArray(Col(c)) }).ToArray());
            var group = Ids(main["groupBy"]).Any() ? Ids(main["groupBy"]).ToList()
                : cols.Any(c => !string.IsNullOrEmpty(S(c, "aggregation"))) ? cols.Where(c => string.IsNullOrEmpty(S(c, "aggregation"))).ToList() : new();
            if (q["groupByColumns"] == null && group.Count > 0) q["groupByColumns"] = new JsonArray(group.Select(Col).ToArray());
        }
        return Query(ds, q);
    }

    static readonly Comparer<JsonNode> Order = Comparer<JsonNode>.Create(Compare);

    /// Nulls first; numbers by value when both sides read as numbers, anything else as ordinal text
    /// (dates are ISO text, so they order as dates).
    static int Compare(JsonNode a, JsonNode b)
    {
        if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
        return Num(a) is double x && Num(b) is double y ? x.CompareTo(y) : string.CompareOrdinal(a.ToString(), b.ToString());
    }

    static double? Num(JsonNode n) => double.TryParse(n?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : null;
    static JsonNode Number(double d) => d == Math.Floor(d) && Math.Abs(d) < 1e15 ? JsonValue.Create((long)d) : JsonValue.Create(d);

    /// One query's evaluation over one dataset's schema: an expression's value over a group of rows (a
    /// column's value is the group's first row's; an aggregate runs over all its rows), its name and type.
    sealed class QueryRun
    {
        static readonly string[] Aggregates = { "SUM", "MIN", "MAX", "AVG", "COUNT" };
        readonly List<string> _names, _types;
        readonly string _grain;

        public QueryRun(JsonObject ds, JsonNode query)
        {
            _names = Ids(ds["schema"]?["columns"]).Select(c => S(c, "name")).ToList();
            _types = Ids(ds["schema"]?["columns"]).Select(c => S(c, "type")).ToList();
            _grain = S(query?["dateGrain"]?["dateTimeColumn"], "column");
        }

        int Index(string column) => _names.IndexOf(column) is var i && i >= 0 ? i : throw new DataError($"Unknown column '{column}'");

        public static bool HasAggregate(JsonNode e) => S(e, "exprType") == "FUNCTION"
            && (Ids(e["arguments"]).Count == 1 && Aggregates.Contains(S(e, "name")?.ToUpperInvariant()) || Ids(e["arguments"]).Any(HasAggregate));

        public JsonNode Value(JsonNode e, IReadOnlyList<JsonArray> g)
        {
            switch (S(e, "exprType"))
            {
                case "COLUMN":
                    var i = Index(S(e, "column"));
                    return g.Count == 0 ? null : g[0][i]?.DeepClone();
                case "DATE_GRAIN_COLUMN":
                    if (_grain == null) throw new DataError("A date grain column needs the query's dateGrain");
                    var date = g.Count == 0 ? null : Date(g[0][Index(_grain)]);
                    if (date == null) return null;
                    var element = S(e, "dateTimeElement");
                    var n = Math.Max(1, L(e["interval"]));
                    var start = Start(Unit(date.Value, element) / n * n, element);
                    return element == "HOUR" ? start.ToString("yyyy-MM-ddTHH:mm:ss") : start.ToString("yyyy-MM-dd");
                case "FUNCTION":
                    var name = S(e, "name")?.ToUpperInvariant();
                    var args = Ids(e["arguments"]).ToList();
                    if (args.Count == 1 && Aggregates.Contains(name))
                    {
                        var values = g.Select(r => Value(args[0], new[] { r })).Where(v => v != null).ToList();
                        if (e["distinct"]?.GetValue<bool>() == true) values = values.GroupBy(v => v.ToJsonString()).Select(x => x.First()).ToList();
                        return Combine(name, values);
                    }
                    return Combine(name, args.Select(a => Value(a, g)).Where(v => v != null).ToList());
                default:
                    return e?["value"] is { } value ? value.DeepClone() : throw new DataError($"Unsupported expression '{S(e, "exprType")}'");
            }
        }

        static JsonNode Combine(string name, List<JsonNode> v)
        {
            double N(JsonNode x) => Num(x) ?? throw new DataError($"'{x}' is not a number");
            return name switch
            {
                "COUNT" => v.Count,
                "SUM" => v.Count == 0 ? null : Number(v.Sum(N)),
                "AVG" => v.Count == 0 ? null : Number(v.Average(N)),
                "MUL" => v.Count == 0 ? null : Number(v.Aggregate(1.0, (p, x) => p * N(x))),
                "MIN" => v.OrderBy(x => x, Order).FirstOrDefault(),
                "MAX" => v.OrderBy(x => x, Order).LastOrDefault(),
                "CONCAT" => string.Concat(v.Select(x => x.ToString())),
                _ => throw new DataError($"Unsupported function '{name}'"),
            };
        }

        /// A where or having condition over a group (a single row for where); `not` negates it.
        public bool Truth(JsonNode e, IReadOnlyList<JsonArray> g)
        {
            var type = S(e, "exprType");
            JsonNode Left() => Value(e["leftExpr"], g);
            var result = type switch
            {
                "AND" => Truth(e["leftExpr"], g) && Truth(e["rightExpr"], g),
                "OR" => Truth(e["leftExpr"], g) || Truth(e["rightExpr"], g),
                "IS_NULL" => Left() == null,
                "IN" => Left() is { } x && Ids(e["selectSet"]).Any(s => Compare(x, Value(s, g)) == 0),
                "BETWEEN" => Left() is { } b && Compare(b, Value(e["betweenStart"], g)) >= 0 && Compare(b, Value(e["betweenEnd"], g)) <= 0,
                "LIKE" => Left() is { } s && Regex.IsMatch(s.ToString(),
                    "^" + Regex.Escape(Value(e["rightExpr"], g)?.ToString() ?? "").Replace("%", ".*").Replace("_", ".") + "$",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline),
                _ => Left() is { } l && Value(e["rightExpr"], g) is { } r && (Compare(l, r) is var c) && type switch
                {
                    "EQUALS" => c == 0,
                    "GREATER_THAN" => c > 0,
                    "GREATER_THAN_OR_EQUAL_TO" => c >= 0,
                    "LESS_THAN" => c < 0,
                    "LESS_THAN_OR_EQUAL_TO" => c <= 0,
                    _ => throw new DataError($"Unsupported condition '{type}'"),
                },
            };
            return result != (e?["not"]?.GetValue<bool>() == true);
        }

        /// The date range filter: a fixed range of days, or the interval around today (INTERVAL_OFFSET),
        /// up to today (PERIOD_TO_DATE), or the `count` intervals up to today (ROLLING_PERIOD), shifted by
        /// `offset` intervals.
        public bool InRange(JsonArray row, JsonNode f)
        {
            var range = f["dateTimeRange"];
            var type = S(range, "dateTimeRangeType");
            if (Date(row[Index(S(f["column"], "column"))]) is not { } d) return false;
            if (type == "FIXED_RANGE")
                return d.Date >= DateTime.Parse(S(range, "beginDate"), CultureInfo.InvariantCulture)
                       && d.Date <= DateTime.Parse(S(range, "endDate"), CultureInfo.InvariantCulture);
            var element = S(range, "interval");
            long unit = Unit(d, element), now = Unit(DateTime.UtcNow, element) + L(range["offset"]);
            return type switch
            {
                "INTERVAL_OFFSET" => unit == now,
                "PERIOD_TO_DATE" => unit == now && d <= DateTime.UtcNow,
                "ROLLING_PERIOD" => unit > now - L(range["count"]) && unit <= now,
                _ => throw new DataError($"Unsupported date range '{type}'"),
            };
        }

        static DateTime? Date(JsonNode n) => DateTime.TryParse(n?.ToString(), CultureInfo.InvariantCulture,
            DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d) ? d : null;

        /// The number of the date's interval counted from year 1 (weeks start on Sunday).
        static long Unit(DateTime d, string element) => element switch
        {
            "HOUR" => d.Ticks / TimeSpan.TicksPerHour,
            "DAY" => d.Ticks / TimeSpan.TicksPerDay,
            "WEEK" => (d.Ticks / TimeSpan.TicksPerDay + 1) / 7,
            "MONTH" => d.Year * 12L + d.Month - 1,
            "QUARTER" => d.Year * 4L + (d.Month - 1) / 3,
            "YEAR" => d.Year,
            _ => throw new DataError($"Unsupported date element '{element}'"),
        };

        static DateTime Start(long unit, string element) => element switch
        {
            "HOUR" => new DateTime(unit * TimeSpan.TicksPerHour),
            "DAY" => new DateTime(unit * TimeSpan.TicksPerDay),
            "WEEK" => new DateTime(Math.Max(0, unit * 7 - 1) * TimeSpan.TicksPerDay),
            "MONTH" => new DateTime((int)(unit / 12), (int)(unit % 12) + 1, 1),
            "QUARTER" => new DateTime((int)(unit / 4), (int)(unit % 4) * 3 + 1, 1),
            _ => new DateTime((int)unit, 1, 1),
        };

        public string Name(JsonNode e) => S(e, "exprType") switch
        {
            "COLUMN" => S(e, "column"),
            "FUNCTION" => $"{S(e, "name")}({(e["distinct"]?.GetValue<bool>() == true ? "DISTINCT " : "")}{string.Join(", ", Ids(e["arguments"]).Select(Name))})",
            "DATE_GRAIN_COLUMN" => $"{S(e, "dateTimeElement")}({_grain})",
            _ => S(e, "value") ?? S(e, "exprType"),
        };

        public string Type(JsonNode e) => S(e, "exprType") switch
        {
            "COLUMN" => _types[Index(S(e, "column"))],
            "DATE_GRAIN_COLUMN" => S(e, "dateTimeElement") == "HOUR" ? "DATETIME" : "DATE",
            "FUNCTION" => S(e, "name")?.ToUpperInvariant() switch
            {
                "COUNT" => "LONG", "AVG" => "DOUBLE", "CONCAT" => "STRING",
                "SUM" or "MUL" => Ids(e["arguments"]).All(a => Type(a) == "LONG") ? "LONG" : "DOUBLE",
                _ => Ids(e["arguments"]).Select(Type).FirstOrDefault() ?? "STRING",
            },
            _ => "STRING",
        };
    }
}
