// Stand-in for the Melletra service's data: one instance's users, groups, pages, cards (with kpi
// definitions), datasets (schemas, rows as arrays in the schema's column order, versions, beast modes,
// PDP policies), data flows, publication groups, tokens, sessions and agent logs, held in memory and
// loaded from a seed JSON file.
// The JSON shapes written here are those the SDK's model classes (SellaLor/src/Model) read.
using System.Text.Json.Nodes;

namespace MelletraServer;

public partial class Store
{
    public JsonObject Seed;
    public JsonArray Users, Groups, Pages, Cards, Datasets, DataFlows, PubGroups, Logs = new();
    public Dictionary<string, long> Sessions = new();
    long _nextId;

    public Store(string seedFile)
    {
        Seed = JsonNode.Parse(File.ReadAllText(seedFile)).AsObject();
        Users = Arr("users"); Groups = Arr("groups"); Pages = Arr("pages"); Cards = Arr("cards");
        Datasets = Arr("datasets"); DataFlows = Arr("dataflows"); PubGroups = Arr("publicationGroups");
        _nextId = Seed["nextId"]?.GetValue<long>() ?? 100000;
    }

    JsonArray Arr(string name) => Seed[name] as JsonArray ?? new JsonArray();

    public long NextId() => _nextId++;

    // API tokens carry their owner and a signature keyed by the instance, so they outlive a restart.
    string Sign(string body) => Convert.ToHexString(System.Security.Cryptography.HMACSHA256.HashData(
        System.Text.Encoding.UTF8.GetBytes(S(Seed, "customer") + "/tokens"), System.Text.Encoding.UTF8.GetBytes(body)))[..32].ToLowerInvariant();
    public string NewToken(long ownerId) { var body = $"{ownerId}.{Guid.NewGuid():N}"; return body + "." + Sign(body); }
    public long? TokenOwner(string token)
    {
        var i = token.LastIndexOf('.');
        return i > 0 && Sign(token[..i]) == token[(i + 1)..] ? LN(token.Split('.')[0]) : SeededTokenOwner(token);
    }
    public static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    // ---- small JSON helpers -------------------------------------------------------------
    public static string S(JsonNode n, string name) => n?[name] is JsonValue v ? v.ToString() : null;
    public static long L(JsonNode n) => n == null ? 0 : long.TryParse(n.ToString(), out var v) ? v : 0;
    public static long? LN(JsonNode n) => n == null || !long.TryParse(n.ToString(), out var v) ? null : v;
    public static JsonArray Ids(JsonNode n) => n as JsonArray ?? new JsonArray();
    public static bool HasId(JsonNode list, long id) => Ids(list).Any(x => L(x) == id);
    public static JsonObject ById(JsonArray list, long id) => list.OfType<JsonObject>().FirstOrDefault(o => L(o["id"]) == id);
    public JsonObject Dataset(string id) => Datasets.OfType<JsonObject>().FirstOrDefault(d => S(d, "id") == id);
    public JsonObject User(long id) => ById(Users, id);

    // ---- users and groups ---------------------------------------------------------------
    public JsonObject Role(JsonNode roleOrId)
    {
        var roles = Arr("roles").OfType<JsonObject>();
        return roles.FirstOrDefault(r => string.Equals(S(r, "name"), roleOrId?.ToString(), StringComparison.OrdinalIgnoreCase)
                                         || S(r, "id") == roleOrId?.ToString());
    }

    public JsonObject UserV2(JsonObject u)
    {
        var o = u.DeepClone().AsObject();
        o.Remove("password"); o.Remove("directSignOn");
        o["roleId"] = L(Role(u["role"])?["id"]);
        return o;
    }

    public JsonObject UserV3(JsonObject u) => new()
    {
        ["id"] = L(u["id"]), ["displayName"] = S(u, "displayName"), ["userName"] = S(u, "emailAddress"),
        ["role"] = S(u, "role"), ["roleId"] = L(Role(u["role"])?["id"]), ["avatarKey"] = S(u, "avatarKey"),
        ["detail"] = new JsonObject
        {
            ["email"] = S(u, "emailAddress"), ["title"] = S(u, "title"), ["phoneNumber"] = S(u, "phoneNumber"),
            ["pending"] = u["pending"]?.GetValue<bool>() ?? false, ["employeeNumber"] = S(u, "employeeNumber"),
            ["created"] = L(u["created"]), ["modified"] = L(u["modified"]),
        },
    };

    /// Copies the fields a UserRequest / UserV3 body carries onto the stored user; absent fields stay.
    public void ApplyUser(JsonObject u, JsonObject body)
    {
        var d = body["detail"];
        void Set(string key, string v) { if (v != null) u[key] = v; }
        Set("displayName", S(body, "displayName"));
        if (Role(body["role"]) is { } role) u["role"] = S(role, "name");
        Set("emailAddress", S(d, "email"));
        Set("title", S(d, "title"));
        Set("phoneNumber", S(d, "phoneNumber"));
        Set("employeeNumber", S(d, "employeeNumber"));
        u["modified"] = Now();
    }

    public JsonObject UserByEmail(string email) => Users.OfType<JsonObject>()
        .FirstOrDefault(u => string.Equals(S(u, "emailAddress"), email?.Trim(), StringComparison.OrdinalIgnoreCase));

    public JsonObject GroupJson(JsonObject g)
    {
        var o = g.DeepClone().AsObject();
        o["memberCount"] = Ids(g["userIds"]).Count;
        o["active"] = true;
        return o;
    }

    // ---- pages --------------------------------------------------------------------------
    public JsonObject Page(long id) => ById(Pages, id);
    public IEnumerable<JsonObject> CardsOnPage(long pageId) =>
        Cards.OfType<JsonObject>().Where(c => LN(c["parentId"]) == null && L(c["pageId"]) == pageId);

    public JsonObject PageJson(JsonObject p) => new()
    {
        ["id"] = L(p["id"]).ToString(), ["parentPageId"] = LN(p["parentPageId"]), ["title"] = S(p, "title"),
        ["locked"] = p["locked"]?.GetValue<bool>() ?? false, ["sharedView"] = false, ["pageVisible"] = true,
        ["owner"] = L(p["ownerId"]), ["ownerName"] = S(User(L(p["ownerId"])), "displayName"),
    };

    public JsonObject PageSummary(JsonObject p)
    {
        var parent = Page(L(p["parentPageId"]));
        return new JsonObject
        {
            ["pageId"] = L(p["id"]), ["parentPageId"] = LN(p["parentPageId"]), ["pageTitle"] = S(p, "title"),
            ["parentPageTitle"] = S(parent, "title"), ["ownerId"] = L(p["ownerId"]),
            ["ownerName"] = S(User(L(p["ownerId"])), "displayName"), ["locked"] = p["locked"]?.GetValue<bool>() ?? false,
            ["cardCount"] = CardsOnPage(L(p["id"])).Count(), ["lastModified"] = L(p["lastModified"]),
        };
    }

    public JsonObject Access(JsonObject p)
    {
        var userIds = Ids(p["userIds"]).Select(L).Append(L(p["ownerId"])).Distinct();
        var users = userIds.Select(User).Where(u => u != null).Select(u => (JsonNode)UserV2(u)).ToArray();
        var groups = Ids(p["groupIds"]).Select(g => ById(Groups, L(g))).Where(g => g != null).Select(g => (JsonNode)GroupJson(g)).ToArray();
        return new JsonObject
        {
            ["users"] = new JsonArray(users), ["groups"] = new JsonArray(groups),
            ["resource"] = new JsonObject { ["id"] = L(p["id"]).ToString(), ["type"] = "page" },
            ["totalUserCount"] = users.Length,
        };
    }

    /// True when `ancestor` is `pageId` itself or one of its parents.
    public bool IsSelfOrAncestor(long ancestor, long pageId)
    {
        for (var p = Page(pageId); p != null; p = Page(L(p["parentPageId"])))
            if (L(p["id"]) == ancestor) return true;
        return false;
    }

    // ---- cards --------------------------------------------------------------------------
    public JsonObject Card(long id) => ById(Cards, id);

    public IEnumerable<string> CardDatasetIds(JsonObject c) => CardDatasetIdsOf(c["definition"]?["subscriptions"] as JsonObject ?? new JsonObject());

    public JsonArray CardDatasources(JsonObject c) => new(CardDatasetIds(c).Select(Dataset).Where(d => d != null)
        .Select(d => (JsonNode)new JsonObject
        {
            ["id"] = S(d, "id"), ["name"] = S(d, "name"), ["dataSourceId"] = S(d, "id"), ["dataSourceName"] = S(d, "name"),
            ["displayType"] = S(d, "displayType"), ["type"] = S(d, "type"), ["providerType"] = S(d, "dataProviderType"),
        }).ToArray());

    public JsonArray PageHierarchy(long pageId)
    {
        var chain = new List<JsonNode>();
        for (var p = Page(pageId); p != null; p = Page(L(p["parentPageId"])))
            chain.Insert(0, new JsonObject
            {
                ["pageId"] = L(p["id"]), ["parentPageId"] = LN(p["parentPageId"]), ["title"] = S(p, "title"),
                ["parentPageTitle"] = S(Page(L(p["parentPageId"])), "title"),
            });
        return new JsonArray(chain.ToArray());
    }

    public JsonObject CardSummary(JsonObject c) => new()
    {
        ["cardId"] = L(c["id"]), ["cardTitle"] = S(c, "title"), ["ownerId"] = L(c["ownerId"]),
        ["ownerName"] = S(User(L(c["ownerId"])), "displayName"), ["locked"] = c["locked"]?.GetValue<bool>() ?? false,
        ["problemCount"] = 0, ["type"] = S(c, "type"), ["lastModified"] = L(c["lastModified"]),
        ["pageHierarchy"] = PageHierarchy(L(c["pageId"])),
    };

    /// The card as /api/content/v1/cards?urns=… returns it (all parts).
    public JsonObject CardJson(JsonObject c)
    {
        var id = L(c["id"]);
        var def = c["definition"] as JsonObject ?? new JsonObject();
        var owner = User(L(c["ownerId"]));
        return new JsonObject
        {
            ["id"] = id, ["urn"] = id.ToString(), ["type"] = S(c, "type"), ["title"] = S(c, "title"),
            ["description"] = S(c, "description"), ["active"] = true,
            ["allowTableDrill"] = c["allowTableDrill"]?.GetValue<bool>() ?? false, ["locked"] = c["locked"]?.GetValue<bool>() ?? false,
            ["ownerId"] = L(c["ownerId"]), ["owner"] = new JsonObject { ["id"] = L(c["ownerId"]), ["displayName"] = S(owner, "displayName") },
            ["badgeUpdated"] = L(c["lastModified"]), ["pageId"] = LN(c["pageId"]), ["parentId"] = LN(c["parentId"]),
            ["metadata"] = new JsonObject { ["chartType"] = S(def, "chartType"), ["chartVersion"] = S(def, "chartVersion"), ["title"] = S(c, "title") },
            ["drillPath"] = new JsonObject { ["ids"] = new JsonArray(Ids(c["drillPath"]).Select(x => (JsonNode)x.ToString()).ToArray()) },
            ["datasources"] = CardDatasources(c),
            ["subscriptions"] = new JsonArray(CardDatasetIds(c).Select(ds => (JsonNode)new JsonObject
            {
                ["cardId"] = id, ["dataSourceId"] = ds, ["dataSourceName"] = S(Dataset(ds), "name"), ["componentName"] = "main", ["active"] = true,
            }).ToArray()),
        };
    }

    public static JsonObject CalcAsFormula(JsonNode calc) => new()
    {
        ["id"] = S(calc, "id"), ["name"] = S(calc, "name"), ["formula"] = S(calc, "formula"), ["status"] = S(calc, "status") ?? "VALID",
        ["dataType"] = S(calc, "dataType"), ["persistedOnDataSource"] = true,
        ["isAggregatable"] = calc["isAggregatable"]?.GetValue<bool>() ?? true, ["bignumber"] = false,
    };

    /// CardEditResponse: the stored definition with the datasets' beast modes added to its formulas.
    public JsonObject CardEdit(JsonObject c, string datasetId = null)
    {
        var def = (c?["definition"] ?? new JsonObject()).DeepClone().AsObject();
        var dsIds = c != null ? CardDatasetIds(c).ToList() : new List<string> { datasetId };
        if (c == null)
            def["subscriptions"] = new JsonObject { ["main"] = new JsonObject { ["name"] = "main", ["dataSourceId"] = datasetId, ["columns"] = new JsonArray() } };
        var formulas = Ids(def["formulas"]).Select(f => f.DeepClone()).ToList();
        foreach (var ds in dsIds)
            foreach (var calc in Ids(Dataset(ds)?["calculations"]))
                if (!formulas.Any(f => S(f, "id") == S(calc, "id"))) formulas.Add(CalcAsFormula(calc));
        def["formulas"] = new JsonArray(formulas.ToArray());
        return new JsonObject
        {
            ["id"] = c == null ? 0 : L(c["id"]), ["urn"] = c == null ? null : L(c["id"]).ToString(), ["definition"] = def,
            ["columns"] = new JsonArray(), ["drillPath"] = new JsonArray(Ids(c?["drillPath"]).Select(x => (JsonNode)x.ToString()).ToArray()),
        };
    }

    /// Stores an UpdateCardKpiDefinition on a card: checks datasets and formula references, moves
    /// "dsUpdated" beast modes onto their datasets. Returns an error text, or null when stored.
    public string SaveDefinition(JsonObject card, JsonObject body)
    {
        var subs = body["subscriptions"] as JsonObject ?? new JsonObject();
        var cardFormulas = Ids(body["formulas"]?["card"]).Select(f => f.DeepClone()).ToList();
        var dsUpdated = Ids(body["formulas"]?["dsUpdated"]).ToList();
        foreach (var sub in subs)
        {
            var ds = Dataset(S(sub.Value, "dataSourceId"));
            if (ds == null) return $"invalid datasource {S(sub.Value, "dataSourceId")}";
            foreach (var col in Ids(sub.Value["columns"]))
            {
                var fid = S(col, "formulaId");
                if (fid != null && !cardFormulas.Concat(dsUpdated).Concat(Ids(ds["calculations"])).Any(f => S(f, "id") == fid))
                    return $"invalid formula {fid}";
            }
        }
        foreach (var f in dsUpdated)
        {
            var ds = Dataset(CardDatasetIdsOf(subs).FirstOrDefault());
            var calcs = ds["calculations"] as JsonArray ?? (JsonArray)(ds["calculations"] = new JsonArray());
            var old = calcs.FirstOrDefault(x => S(x, "id") == S(f, "id"));
            if (old != null) calcs.Remove(old);
            calcs.Add(new JsonObject
            {
                ["id"] = S(f, "id"), ["name"] = S(f, "name"), ["formula"] = S(f, "formula"), ["dataType"] = S(f, "dataType"),
                ["status"] = "VALID", ["isAggregatable"] = true, ["containsAggregation"] = (S(f, "formula") ?? "").Contains('('),
                ["persistedOnDataSource"] = true,
            });
        }
        foreach (var del in Ids(body["formulas"]?["dsDeleted"]))
            foreach (var ds in CardDatasetIdsOf(subs).Select(Dataset))
                (ds["calculations"] as JsonArray)?.Where(x => S(x, "id") == del.ToString()).ToList().ForEach(x => ((JsonArray)ds["calculations"]).Remove(x));
        var formats = Ids(body["conditionalFormats"]?["card"]).Concat(Ids(body["conditionalFormats"]?["datasource"]))
            .Select(f => f.DeepClone()).ToList();
        foreach (var f in formats.Where(f => f["cardId"] != null)) f["cardId"] = L(card["id"]);
        card["definition"] = new JsonObject
        {
            ["subscriptions"] = subs.DeepClone(), ["formulas"] = new JsonArray(cardFormulas.ToArray()),
            ["conditionalFormats"] = new JsonArray(formats.ToArray()), ["slicers"] = body["slicers"]?.DeepClone() ?? new JsonArray(),
            ["title"] = S(body, "title"), ["description"] = S(body, "description"), ["chartType"] = S(body, "chartType"),
            ["chartVersion"] = S(body, "chartVersion"), ["goal"] = body["goal"]?.DeepClone(), ["noSummary"] = body["noSummary"]?.DeepClone() ?? false,
            ["metadataOverrides"] = body["metadataOverrides"]?.DeepClone() ?? new JsonObject(),
            ["allowTableDrill"] = body["allowTableDrill"]?.DeepClone() ?? false,
        };
        card["title"] = S(body, "title") ?? S(card, "title");
        card["description"] = S(body, "description") ?? S(card, "description");
        card["allowTableDrill"] = body["allowTableDrill"]?.GetValue<bool>() ?? false;
        card["lastModified"] = Now();
        return null;
    }

    static IEnumerable<string> CardDatasetIdsOf(JsonObject subs) => subs.Select(s => S(s.Value, "dataSourceId")).Where(d => d != null).Distinct();

    // ---- datasets -----------------------------------------------------------------------
    JsonObject Owner(JsonObject d) => new() { ["id"] = L(d["ownerId"]), ["name"] = S(User(L(d["ownerId"])), "displayName") };
    int CardCount(string dsId) => Cards.OfType<JsonObject>().Count(c => CardDatasetIds(c).Contains(dsId));

    public JsonObject DatasourceJson(JsonObject d) => new()
    {
        ["id"] = S(d, "id"), ["name"] = S(d, "name"), ["displayType"] = S(d, "displayType"), ["type"] = S(d, "type"),
        ["description"] = S(d, "description"), ["owner"] = Owner(d), ["created"] = L(d["created"]),
        ["lastTouched"] = L(d["lastUpdated"]), ["lastUpdated"] = L(d["lastUpdated"]), ["rowCount"] = L(d["rowCount"]),
        ["columnCount"] = Ids(d["schema"]?["columns"]).Count,
        ["cardInfo"] = new JsonObject { ["cardCount"] = CardCount(S(d, "id")), ["cardViewCount"] = 0 },
        ["dataProviderType"] = S(d, "dataProviderType"),
    };

    public JsonObject DatasourceV3(JsonObject d)
    {
        var o = DatasourceJson(d);
        var calcs = new JsonObject();
        foreach (var c in Ids(d["calculations"])) calcs[S(c, "id")] = c.DeepClone();
        o["properties"] = new JsonObject { ["formulas"] = new JsonObject { ["formulas"] = calcs } };
        o["validConfiguration"] = true; o["validAccount"] = true; o["adc"] = false; o["permissions"] = "READ_WRITE_DELETE_SHARE_ADMIN";
        o["dataLastUpdated"] = L(d["lastUpdated"]); o["userDefinedType"] = S(d, "displayType");
        return o;
    }

    public JsonObject DatasourceV2Get(JsonObject d) => new()
    {
        ["dataSource"] = new JsonObject
        {
            ["dataSourceId"] = S(d, "id"), ["dataSourceName"] = S(d, "name"), ["displayType"] = S(d, "displayType"),
            ["dataSourceType"] = S(d, "type"), ["dataSourceDescription"] = S(d, "description"), ["responsibleUserId"] = L(d["ownerId"]),
            ["created"] = DateTimeOffset.FromUnixTimeMilliseconds(L(d["created"])).UtcDateTime.ToString("o"),
            ["lastTouched"] = L(d["lastUpdated"]), ["lastUpdated"] = L(d["lastUpdated"]),
        },
        ["_metaData"] = new JsonObject
        {
            ["dataSourceStatus"] = new JsonObject { ["state"] = "SUCCESS", ["percent"] = "100", ["rowCount"] = L(d["rowCount"]).ToString(), ["lastUpdate"] = L(d["lastUpdated"]) },
            ["scheduledUpdate"] = new JsonObject { ["secondsUntilNext"] = "0", ["secondsOverdue"] = "0" },
        },
    };

    public JsonObject Policy(JsonObject d, JsonNode p)
    {
        var o = p.DeepClone().AsObject();
        o["dataSourceId"] = S(d, "id");
        o["resources"] = new JsonObject
        {
            ["USER"] = new JsonArray(Ids(p["userIds"]).Select(x => (JsonNode)x.ToString()).ToArray()),
            ["GROUP"] = new JsonArray(Ids(p["groupIds"]).Select(x => (JsonNode)x.ToString()).ToArray()),
        };
        return o;
    }

    public JsonObject KpiDataSet(JsonObject card)
    {
        var d = Dataset(CardDatasetIds(card).FirstOrDefault());
        if (d == null) return null;
        var formulas = new JsonObject();
        foreach (var c in Ids(d["calculations"])) formulas[S(c, "id")] = c.DeepClone();
        foreach (var f in Ids(card["definition"]?["formulas"]))
            formulas[S(f, "id")] = new JsonObject
            {
                ["id"] = S(f, "id"), ["name"] = S(f, "name"), ["formula"] = S(f, "formula"), ["dataType"] = S(f, "dataType"),
                ["status"] = S(f, "status") ?? "VALID", ["persistedOnDataSource"] = false, ["isAggregatable"] = true,
                ["containsAggregation"] = (S(f, "formula") ?? "").Contains('('),
            };
        return new JsonObject
        {
            ["dataSourceId"] = S(d, "id"), ["dataSetName"] = S(d, "name"), ["dataSetType"] = S(d, "type"),
            ["totalRowCount"] = L(d["rowCount"]), ["owneruserid"] = S(d, "ownerId"),
            ["headers"] = new JsonArray(Ids(d["schema"]?["columns"]).Select(c => (JsonNode)new JsonObject
                { ["id"] = S(c, "name"), ["label"] = S(c, "name"), ["type"] = S(c, "type") }).ToArray()),
            ["formulas"] = new JsonObject { ["formulas"] = formulas },
            ["pdpEnabled"] = d["pdpEnabled"]?.GetValue<bool>() ?? false,
        };
    }

    public JsonArray History(JsonObject d) => new(Ids(d["versions"]).Select(v => (JsonNode)new JsonObject
    {
        ["id"] = S(v, "dataVersionId"), ["importId"] = S(v, "dataVersionId"), ["currentPhase"] = "DATASTORE",
        ["currentState"] = S(v, "status"), ["dateTimeStarted"] = S(v, "datetimeRecorded"), ["dateTimeEnded"] = S(v, "datetimeUploadCompleted"),
        ["runtime"] = S(v, "runDurationSeconds"), ["success"] = S(v, "status") == "SUCCESS", ["duration"] = L(v["runDurationSeconds"]) * 1000,
        ["errors"] = S(v, "statusMessage") is { } m ? new JsonArray(new JsonObject { ["executionId"] = L(v["dataVersionId"]), ["category"] = S(v, "status"), ["message"] = m }) : new JsonArray(),
        ["phases"] = new JsonObject { ["IMPORT"] = new JsonObject { ["dateStarted"] = S(v, "datetimeRecorded") } },
    }).ToArray());

    // ---- publication groups -------------------------------------------------------------
    public JsonObject PubGroupSpec(JsonObject pg)
    {
        var dsIds = Ids(pg["dataSourceIds"]).Select(x => x.ToString()).ToList();
        return new JsonObject
        {
            ["spec"] = new JsonObject
            {
                ["id"] = L(pg["id"]), ["title"] = S(pg, "title"), ["landingPage"] = L(pg["landingPage"]),
                ["pages"] = Ids(pg["pages"]).DeepClone(), ["filters"] = Ids(pg["filters"]).DeepClone(), ["groups"] = Ids(pg["groups"]).DeepClone(),
            },
            ["dataSourceInfo"] = new JsonArray(dsIds.Select(Dataset).Where(d => d != null).Select(d => (JsonNode)new JsonObject
            {
                ["dataSourceId"] = S(d, "id"), ["dataSourceType"] = S(d, "type"), ["dataSourceName"] = S(d, "name"),
                ["displayType"] = S(d, "displayType"), ["ProviderType"] = S(d, "dataProviderType"),
            }).ToArray()),
            ["pageInfo"] = new JsonArray(Ids(pg["pages"]).Select(x => Page(L(x))).Where(p => p != null).Select(p => (JsonNode)new JsonObject
            {
                ["id"] = L(p["id"]), ["title"] = S(p, "title"),
                ["dataSources"] = new JsonArray(CardsOnPage(L(p["id"])).SelectMany(CardDatasetIds).Distinct().Select(x => (JsonNode)x).ToArray()),
            }).ToArray()),
        };
    }
}
