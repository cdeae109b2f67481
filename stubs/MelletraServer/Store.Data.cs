// The stand-in's work on dataset rows: the query evaluator (the query forms the SDK's DataQueryBuilder
// and DataQueryRequest produce, evaluated over a dataset's "rows"), a card's table (SUMO) from its
// dataset's rows, CSV export, schema changes, multipart uploads parsed into rows by the schema with
// their data versions and index statuses, and uploaded data files.
using System.Globalization;
using System.Text;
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

    // ---- schemas, uploads, data versions, export, data files -------------------------------
    public class UploadState
    {
        public string DatasetId;
        public readonly SortedDictionary<int, string> Parts = new();
    }
    public readonly Dictionary<long, UploadState> Uploads = new();
    public readonly Dictionary<string, JsonObject> IndexStatuses = new();
    public readonly JsonArray DataFiles = new();
    static readonly string[] ColumnTypes = { "STRING", "DOUBLE", "LONG", "DATE", "DATETIME", "DECIMAL" };

    /// Why a schema can't be stored (a column without a name or a known type, a name twice), or null.
    public static string SchemaError(JsonNode schema)
    {
        var cols = Ids(schema?["columns"]);
        if (cols.Count == 0) return "A schema needs at least one column";
        if (cols.FirstOrDefault(c => string.IsNullOrWhiteSpace(S(c, "name")) || !ColumnTypes.Contains(S(c, "type"))) is { } bad)
            return $"Column '{S(bad, "name")}' needs a name and one of the types {string.Join(", ", ColumnTypes)}";
        return cols.GroupBy(c => S(c, "name")).FirstOrDefault(g => g.Count() > 1) is { } twice ? $"Column '{twice.Key}' is named twice" : null;
    }

    /// Stores a new schema; the rows keep their values under the column names they had (null in a new
    /// column), and the dataset's schema version goes up.
    public void SetSchema(JsonObject ds, JsonNode schema)
    {
        var old = Ids(ds["schema"]?["columns"]).Select(c => S(c, "name")).ToList();
        var now = Ids(schema["columns"]).Select(c => S(c, "name")).ToList();
        ds["rows"] = new JsonArray(Ids(ds["rows"]).Select(r => (JsonNode)new JsonArray(now.Select(n => old.IndexOf(n) is var i && i >= 0 ? r[i]?.DeepClone() : null).ToArray())).ToArray());
        ds["schema"] = new JsonObject { ["columns"] = schema["columns"].DeepClone(), ["objects"] = schema["objects"]?.DeepClone() ?? new JsonArray() };
        ds["schemaId"] = (LN(ds["schemaId"]) ?? 1) + 1;
    }

    /// Records a data version of the dataset's current rows (a SUCCESS one also updates its row count).
    public JsonObject NewVersion(JsonObject ds, string status, string message, long sizeBytes, DateTime started, string note = null)
    {
        var versions = ds["versions"] as JsonArray ?? (JsonArray)(ds["versions"] = new JsonArray());
        var ended = DateTime.UtcNow;
        var v = new JsonObject
        {
            ["dataVersionId"] = versions.Select(x => L(x["dataVersionId"])).DefaultIfEmpty().Max() + 1, ["schemaId"] = LN(ds["schemaId"]) ?? 1,
            ["status"] = status, ["statusMessage"] = message, ["datetimeRecorded"] = started.ToString("yyyy-MM-ddTHH:mm:ssZ"),
            ["datetimeUploadCompleted"] = ended.ToString("yyyy-MM-ddTHH:mm:ssZ"), ["runDurationSeconds"] = (long)(ended - started).TotalSeconds,
            ["sizeBytes"] = sizeBytes, ["rowCount"] = Ids(ds["rows"]).Count, ["note"] = note,
        };
        versions.Add(v);
        if (status == "SUCCESS") { ds["rowCount"] = Ids(ds["rows"]).Count; ds["lastUpdated"] = Now(); }
        return v;
    }

    /// Commits an upload: its parts in part order are parsed as CSV records into rows by the schema and
    /// replace the rows (REPLACE) or are added to them (APPEND); a record that doesn't fit leaves the
    /// rows as they were and makes the version and the index status an ERROR. Returns the index status.
    public JsonObject Commit(JsonObject ds, UploadState upload, string action)
    {
        var started = DateTime.UtcNow;
        var cols = Ids(ds["schema"]?["columns"]);
        var parsed = new List<JsonNode>();
        string error = null;
        try
        {
            foreach (var record in upload.Parts.Values.SelectMany(Csv))
            {
                if (record.Length != cols.Count) throw new DataError($"Row {parsed.Count + 1} has {record.Length} fields, the schema {cols.Count} columns");
                parsed.Add(new JsonArray(cols.Select((c, i) => Typed(S(c, "type"), record[i], parsed.Count + 1, S(c, "name"))).ToArray()));
            }
            var rows = action == "APPEND" ? Ids(ds["rows"]).Select(r => r.DeepClone()).Concat(parsed) : parsed;
            ds["rows"] = new JsonArray(rows.ToArray());
        }
        catch (DataError ex) { error = ex.Message; }
        NewVersion(ds, error == null ? "SUCCESS" : "ERROR", error, upload.Parts.Values.Sum(p => (long)Encoding.UTF8.GetByteCount(p)), started, action);
        var key = Guid.NewGuid().ToString("N");
        return IndexStatuses[key] = new JsonObject
        {
            ["dataSourceId"] = S(ds, "id"),
            ["progress"] = new JsonObject { ["requestKey"] = key, ["status"] = error == null ? "SUCCESS" : "ERROR", ["progress"] = 100, ["message"] = error, ["lastUpdate"] = Now() },
            ["detail"] = new JsonObject { ["rowCount"] = error == null ? parsed.Count : 0, ["columnCount"] = cols.Count },
        };
    }

    /// A CSV field as a value of the column's type: \N is null, and so is an empty field but in a STRING column.
    static JsonNode Typed(string type, string text, int row, string column)
    {
        var inv = CultureInfo.InvariantCulture;
        if (text == "\\N" || (text == "" && type != "STRING")) return null;
        switch (type)
        {
            case "LONG" when long.TryParse(text, NumberStyles.Integer, inv, out var l): return l;
            case "DOUBLE" or "DECIMAL" when double.TryParse(text, NumberStyles.Float, inv, out var d): return d;
            case "DATE" when DateTime.TryParse(text, inv, DateTimeStyles.None, out var t): return t.ToString("yyyy-MM-dd");
            case "DATETIME" when DateTime.TryParse(text, inv, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var t): return t.ToString("yyyy-MM-ddTHH:mm:ss");
            case "STRING": return text;
        }
        throw new DataError($"Row {row}: '{text}' is not a {type} value for column '{column}'");
    }

    /// The records of a CSV text: quoted fields with doubled quotes and line breaks inside; empty lines skipped.
    public static IEnumerable<string[]> Csv(string text)
    {
        var fields = new List<string>();
        var field = new StringBuilder();
        bool quoted = false, any = false;
        for (var i = 0; i <= text.Length; i++)
        {
            var ch = i < text.Length ? text[i] : '\n';
            if (quoted)
            {
                if (ch != '"') field.Append(ch);
                else if (i + 1 < text.Length && text[i + 1] == '"') field.Append(text[++i]);
                else quoted = false;
            }
            else if (ch == '"') quoted = any = true;
            else if (ch == ',') { fields.Add(field.ToString()); field.Clear(); any = true; }
            else if (ch == '\n' || ch == '\r')
            {
                if (any || field.Length > 0) { fields.Add(field.ToString()); yield return fields.ToArray(); }
                fields.Clear(); field.Clear(); any = false;
            }
            else field.Append(ch);
        }
    }

    /// A query result as CSV (nulls as \N, a field quoted when it holds a comma, quote or line break).
    public static string ToCsv(JsonObject result, bool header)
    {
        static string Field(JsonNode n) => n == null ? "\\N"
            : n.ToString() is var s && s.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0 ? "\"" + s.Replace("\"", "\"\"") + "\"" : s;
        var lines = Ids(result["rows"]).Select(r => string.Join(",", Ids(r).Select(Field)));
        if (header) lines = lines.Prepend(string.Join(",", Ids(result["columns"]).Select(Field)));
        return string.Concat(lines.Select(l => l + "\n"));
    }
}
