// The stand-in's card images and what goes with them. A renderer's output (a chart image, a document
// preview) is a blank PNG of the asked size; a card's summary number and a table card's HTML are computed
// from the card's rows through the query evaluator (Store.Data.cs) under the request's filters; page
// filters, badges, the pages navigation and an app's page come from the seed.
using System.Buffers.Binary;
using System.Globalization;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace MelletraServer;

public partial class Store
{
    /// A white PNG (8-bit RGB) of the size.
    public static byte[] BlankPng(int width, int height)
    {
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        void Chunk(string type, byte[] data)
        {
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var word = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(word, data.Length); png.Write(word);
            png.Write(body);
            BinaryPrimitives.WriteUInt32BigEndian(word, Crc(body)); png.Write(word);
        }
        var header = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(header, width);
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
        header[8] = 8; header[9] = 2;
        Chunk("IHDR", header);
        var pixels = new MemoryStream();
        using (var z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
        {
            var row = new byte[1 + 3 * width];
            Array.Fill(row, (byte)255, 1, 3 * width);
            for (var y = 0; y < height; y++) z.Write(row);
        }
        Chunk("IDAT", pixels.ToArray());
        Chunk("IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    static uint Crc(byte[] bytes)
    {
        var c = 0xFFFFFFFFu;
        foreach (var b in bytes)
        {
            c ^= b;
            for (var k = 0; k < 8; k++) c = (c >> 1) ^ (0xEDB88320u & (uint)-(int)(c & 1));
        }
        return ~c;
    }

    /// The request's filters that fall on the card's dataset (no dataset named, or its own, on one of its
    /// columns) as a query's where: each as the condition DataQueryBuilder writes for its operand.
    JsonNode Where(JsonObject card, JsonNode filters)
    {
        var ds = Dataset(CardDatasetIds(card).FirstOrDefault());
        var names = Ids(ds?["schema"]?["columns"]).Select(c => S(c, "name")).ToHashSet();
        var conditions = Ids(filters).Where(f => (S(f, "dataSourceId") ?? S(ds, "id")) == S(ds, "id") && names.Contains(S(f, "column")))
            .Select(Condition).ToList();
        return conditions.Count == 0 ? null : conditions.Aggregate((a, b) => new JsonObject { ["exprType"] = "AND", ["leftExpr"] = a, ["rightExpr"] = b });
    }

    /// IN, EQUALS, LIKE, BETWEEN, IS_NULL and the comparisons; NOT_… and IS_NOT_NULL set "not".
    static JsonNode Condition(JsonNode f)
    {
        var operand = S(f, "operand") ?? "IN";
        var not = operand.StartsWith("NOT_") || operand == "IS_NOT_NULL";
        var type = (operand == "IS_NOT_NULL" ? "IS_NULL" : not ? operand[4..] : operand).Replace("_EQUALS_TO", "_OR_EQUAL_TO");
        var values = Ids(f["values"]).Select(v => (JsonNode)new JsonObject { ["exprType"] = "STRING_VALUE", ["value"] = v?.ToString() }).ToList();
        var e = new JsonObject { ["exprType"] = type, ["leftExpr"] = new JsonObject { ["exprType"] = "COLUMN", ["column"] = S(f, "column") }, ["not"] = not };
        if (type == "IN") e["selectSet"] = new JsonArray(values.ToArray());
        else if (type == "BETWEEN") { e["betweenStart"] = values.ElementAtOrDefault(0); e["betweenEnd"] = values.ElementAtOrDefault(1); }
        else if (type != "IS_NULL") e["rightExpr"] = values.FirstOrDefault();
        return e;
    }

    static string Text(JsonNode v) => v?.GetValueKind() == System.Text.Json.JsonValueKind.Number
        ? double.Parse(v.ToString(), CultureInfo.InvariantCulture).ToString("#,0.##", CultureInfo.InvariantCulture) : v?.ToString() ?? "";

    /// The card's summary: its first value column, aggregated as the card aggregates it (SUM when it
    /// doesn't), over its rows under the filters; null for a card without one.
    public JsonObject SummaryOf(JsonObject card, JsonNode filters)
    {
        var value = Ids(card["definition"]?["subscriptions"]?["main"]?["columns"]).FirstOrDefault(c => S(c, "mapping") == "VALUE" && S(c, "column") != null);
        if (value == null) return null;
        var query = new JsonObject
        {
            ["columns"] = new JsonArray(new JsonObject
            {
                ["exprType"] = "FUNCTION", ["name"] = S(value, "aggregation") is { Length: > 0 } a ? a : "SUM",
                ["arguments"] = new JsonArray(new JsonObject { ["exprType"] = "COLUMN", ["column"] = S(value, "column") }),
            }),
        };
        if (Where(card, filters) is { } where) query["where"] = where;
        return new JsonObject { ["Label"] = S(value, "column"), ["value"] = Text(Ids(CardQuery(card, query)["rows"]).FirstOrDefault()?[0]) };
    }

    /// A table card's HTML: a header row of its table's columns and a row for each of its rows under the
    /// filters, numbers to the right.
    public string TableHtml(JsonObject card, JsonNode filters)
    {
        var query = new JsonObject();
        if (Where(card, filters) is { } where) query["where"] = where;
        var table = CardQuery(card, query);
        var numbers = Ids(table["metadata"]).Select(m => S(m, "type") is "LONG" or "DOUBLE" or "DECIMAL").ToList();
        var html = new StringBuilder("<div class=\"kpi_chart\"><table width=\"width\" class=\"bordered-table zebra-striped\"><tr>");
        foreach (var c in Ids(table["columns"])) html.Append($"<th>{WebUtility.HtmlEncode(c?.ToString())}</th>");
        html.Append("</tr>");
        foreach (var row in Ids(table["rows"]))
            html.Append("<tr>").Append(string.Concat(Ids(row).Select((v, i) =>
                $"<td style=\"text-align:{(numbers[i] ? "right" : "left")};\">{WebUtility.HtmlEncode(Text(v))}</td>"))).Append("</tr>");
        return html.Append("</table></div>").ToString();
    }

    /// /pages/{id}/analyzer/load: the page's filters and the datasets of its cards with their columns.
    public JsonObject PageFilters(JsonObject page) => new()
    {
        ["filters"] = Ids(page["filters"]).DeepClone(),
        ["dataSources"] = new JsonArray(CardsOnPage(L(page["id"])).SelectMany(CardDatasetIds).Distinct().Select(Dataset).Where(d => d != null)
            .Select(d => (JsonNode)new JsonObject
            {
                ["id"] = S(d, "id"), ["name"] = S(d, "name"), ["type"] = S(d, "type"),
                ["columns"] = new JsonArray(Ids(d["schema"]?["columns"]).Select(c => (JsonNode)new JsonObject { ["name"] = S(c, "name"), ["type"] = S(c, "type") }).ToArray()),
            }).ToArray()),
    };

    /// A card's badge: its app id and its subscriptions, each with its stored query as "jsonQuery".
    public JsonObject Badge(JsonObject card) => new()
    {
        ["id"] = L(card["id"]).ToString(), ["domoAppId"] = S(card, "domoAppId"),
        ["subscriptions"] = new JsonArray((card["definition"]?["subscriptions"] as JsonObject ?? new JsonObject()).Select(s => (JsonNode)new JsonObject
        {
            ["cardId"] = L(card["id"]), ["dataSourceId"] = S(s.Value, "dataSourceId"), ["dataSourceName"] = S(Dataset(S(s.Value, "dataSourceId")), "name"),
            ["componentName"] = s.Key, ["active"] = true, ["jsonQuery"] = s.Value?["query"]?.ToJsonString(),
        }).ToArray()),
    };

    /// The pages as a tree of top-level pages and their children; the first top-level page lands.
    public JsonObject Navigation()
    {
        JsonNode Tree(JsonObject p)
        {
            var o = PageJson(p);
            o["children"] = new JsonArray(Pages.OfType<JsonObject>().Where(c => LN(c["parentPageId"]) == L(p["id"])).Select(Tree).ToArray());
            return o;
        }
        var top = Pages.OfType<JsonObject>().Where(p => LN(p["parentPageId"]) == null).ToList();
        return new JsonObject { ["landingPageId"] = S(top.FirstOrDefault(), "id"), ["favorites"] = new JsonArray(), ["pages"] = new JsonArray(top.Select(Tree).ToArray()) };
    }
}
