// Stand-in for the Melletra BI web service (one instance per process), so the add-in's jobs run
// here: an HTTPS server on 127.0.0.1 serving only the endpoints the SDK (SellaLor) calls for
// those jobs, over the in-memory state of Store.cs, loaded from a seed JSON file.
// Args: --port N (repeatable) --seed FILE --cert PEM --key PEM
//       --auth-method password|pingsso|saml2 (how the instance says users sign in; password by default)
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using MelletraServer;
using static MelletraServer.Store;

var ports = new List<int>();
string seed = null, certFile = null, keyFile = null, authMethod = "password";
for (var i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--port": ports.Add(int.Parse(args[i + 1])); break;
        case "--seed": seed = args[i + 1]; break;
        case "--cert": certFile = args[i + 1]; break;
        case "--key": keyFile = args[i + 1]; break;
        case "--auth-method": authMethod = args[i + 1]; break;
    }
}

var store = new Store(seed);
var cert = X509Certificate2.CreateFromPemFile(certFile, keyFile);
var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(k =>
{
    foreach (var port in ports) k.Listen(IPAddress.Loopback, port, l => l.UseHttps(cert));
});
var app = builder.Build();
var gate = new SemaphoreSlim(1);
string[] open = { "/api/identity/v1/authentication/method", "/api/domoweb/auth/login", "/api/content/v2/authentication", "/labs/officeaddin/" };
// The push sockets and the user replication service keep the store unlocked and check their own
// credentials (the channel signature, the tokens in the body).
string[] ungated = { "/app/", "/api/v1/contentmanagement/users/replicate" };

// One request at a time over the store; every path but the open ones needs a valid sid or token.
app.Use(async (ctx, next) =>
{
    if (ungated.Any(u => (ctx.Request.Path.Value ?? "").StartsWith(u))) { await next(ctx); return; }
    await gate.WaitAsync();
    try
    {
        var path = ctx.Request.Path.Value ?? "";
        if (!open.Any(o => path.StartsWith(o, StringComparison.OrdinalIgnoreCase)))
        {
            long? userId = null;
            foreach (var v in Values(ctx, "X-MELLETRA-Authentication"))
                if (store.Sessions.TryGetValue(v, out var id)) userId = id;
            foreach (var v in Values(ctx, "X-MELLETRA-Developer-Token").Concat(Values(ctx, "Authorization").Select(a => a.Replace("Bearer ", ""))))
                userId = store.TokenOwner(v) ?? userId;
            if (userId == null || store.User(userId.Value) == null) { ctx.Response.StatusCode = 401; return; }
            ctx.Items["user"] = store.User(userId.Value);
        }
        await next(ctx);
    }
    finally { gate.Release(); }
});

static IEnumerable<string> Values(HttpContext ctx, string header) =>
    ctx.Request.Headers[header].SelectMany(v => (v ?? "").Split(',')).Select(v => v.Trim()).Where(v => v.Length > 0);
var relaxed = new System.Text.Json.JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
IResult Json(JsonNode n) => Results.Content(n?.ToJsonString(relaxed) ?? "null", "application/json");
static IResult Error(int status, string message) => Results.Json(new
{
    status, statusReason = Microsoft.AspNetCore.WebUtilities.ReasonPhrases.GetReasonPhrase(status), message, toe = Guid.NewGuid().ToString("N")[..12].ToUpper(),
}, statusCode: status);
static async Task<JsonNode> Body(HttpRequest r)
{
    var text = await new StreamReader(r.Body).ReadToEndAsync();
    return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
}
JsonObject Me(HttpContext ctx) => (JsonObject)ctx.Items["user"];
static string Q(HttpRequest r, string name) => r.Query[name].FirstOrDefault() is { Length: > 0 } v ? v : null;
static JsonArray Page(IEnumerable<JsonNode> items, HttpRequest r, string skipName = "offset")
{
    var all = items.ToList();
    var skip = int.TryParse(Q(r, skipName), out var s) ? s : 0;
    var limit = int.TryParse(Q(r, "limit"), out var l) && l >= 0 ? l : all.Count;
    return new JsonArray(all.Skip(skip).Take(limit).ToArray());
}

// ---- version feed (served for the fixed .example host the start script maps here) ---------
app.MapGet("/labs/officeaddin/admin/currentversion.html", () => Results.Text((S(store.Seed, "currentVersion") ?? "1.0.0.0") + "\n", "text/html"));

// ---- authentication -----------------------------------------------------------------------
app.MapGet("/api/identity/v1/authentication/method", (HttpRequest r) => Json(authMethod == "password" ? new JsonObject { ["type"] = authMethod }
    : new JsonObject { ["type"] = authMethod, ["url"] = $"https://{r.Host}/sso/signin" }));
app.MapPost("/api/content/v2/authentication", async (HttpRequest r) => store.SamlUser(S(await Body(r), "samlResponse")) is { } u
    ? Json(new JsonObject { ["success"] = true, ["sessionToken"] = S(store.NewSession(u), "sid") }) : Json(new JsonObject { ["success"] = false }));
app.MapPost("/api/domoweb/auth/login", async (HttpRequest r) =>
{
    var b = await Body(r);
    var password = S(b, "password");
    if (b?["base64"]?.GetValue<bool>() == true && password != null)
        password = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(password));
    var u = store.UserByEmail(S(b, "username"));
    if (u == null || S(u, "password") == null || S(u, "password") != password) return Error(401, "Invalid username or password");
    if (TwoFactorOn(u)) return Results.Content(store.TwoFactorChallenge(u).ToJsonString(), "application/json", statusCode: 403);
    return Json(store.NewSession(u));
});
app.MapGet("/api/authorization/v1/authorities/me", (HttpContext c) => Json(store.Role(Me(c)["role"])?["authorities"]?.DeepClone() ?? new JsonArray()));
app.MapPost("/api/data/v1/accesstokens", async (HttpRequest r) =>
{
    var b = await Body(r);
    var owner = store.User(L(b?["ownerId"]));
    if (owner == null) return Error(400, "Unknown owner");
    var token = store.NewToken(L(owner["id"]));
    return Json(new JsonObject
    {
        ["id"] = store.NextId(), ["name"] = S(b, "name"), ["ownerId"] = L(owner["id"]), ["ownerName"] = S(owner, "displayName"),
        ["ownerEmail"] = S(owner, "emailAddress"), ["expires"] = L(b["expires"]), ["token"] = token,
    });
});

// ---- access, sign-in branches, Labs -------------------------------
// These paths need no Melletra sign-in: they check their own codes, tokens and keys.
open = [.. open, "/api/domoweb/auth/validateTwoFactor", "/api/identity/v1/authentication/twoFactorEmail", "/sso/", "/api/oauth2/",
    "/api/v1/customers/register", "/api/crud/v1/applications/me"];
app.MapGet("/api/content/v1/access/users/{id:long}", (long id) => store.User(id) != null ? Json(store.UserAccess(id)) : Error(404, "User not found"));
app.MapGet("/api/content/v1/share/accesslist/badge/{id:long}", (long id) => store.Card(id) is { } c ? Json(store.BadgeAccess(c)) : Error(404, "Card not found"));
app.MapGet("/api/content/v1/customer-states/{name}", (string name) => store.CustomerState(name) is { } v ? Json(v) : Error(404, "Customer state not found"));
app.MapPost("/api/identity/v1/authentication/twoFactorEmail", async (HttpRequest r) =>
    store.MailTwoFactorCode((await new StreamReader(r.Body).ReadToEndAsync()).Trim().Trim('"')) ? Results.Ok() : Error(400, "No sign-in is waiting for a code"));
app.MapPost("/api/domoweb/auth/validateTwoFactor", async (HttpRequest r) =>
{
    var b = await Body(r);
    return store.ValidateTwoFactor(S(b, "token"), S(b, "code")) is { } u ? Json(store.NewSession(u)) : Error(401, "Invalid two-factor code");
});
// The identity provider's sign-in page: the signed-in user's SAML response in a form, as a provider posts it back.
app.MapGet("/sso/signin", (HttpRequest r) => store.SignOnUser() is { } u ? Results.Content($"""
    <html><head><title>Single sign-on</title></head><body><p>Signed in as {S(u, "emailAddress")}.</p>
    <form method="post" action="https://{r.Host}/api/content/v2/authentication"><input type="hidden" name="SAMLResponse" value="{store.SamlResponse(u, $"https://{r.Host}/sso/signin")}"/>
    <input type="submit" value="Continue"/></form></body></html>
    """, "text/html") : Error(401, "Nobody is signed in"));
// OAuth authorization code: the signed-on user approves at once.
app.MapGet("/api/oauth2/authorize", (HttpRequest r) =>
{
    var (redirect, client) = (Q(r, "redirect_uri"), Q(r, "client_id"));
    if (redirect == null || client == null || Q(r, "response_type") != "code") return Error(400, "client_id, redirect_uri and response_type=code are required");
    if (store.SignOnUser() is not { } u) return Error(401, "Nobody is signed in");
    var code = store.NewAuthorizationCode(L(u["id"]), client, redirect);
    // The state parameter is always appended, and is empty when the request had none. OAuth 2.0
    // returns state only when the client sent it.
    return Results.Redirect($"{redirect}{(redirect.Contains('?') ? '&' : '?')}code={code}&state={Uri.EscapeDataString(Q(r, "state") ?? "")}");
});
app.MapPost("/api/oauth2/token", async (HttpRequest r) =>
{
    var form = await r.ReadFormAsync();
    var grant = store.TokenGrant(k => form[k].FirstOrDefault());
    return grant is JsonObject ? Json(grant) : Results.Json(new { error = grant.ToString() }, statusCode: 400);
});
// Labs services (https://office-services.example) and an instance's CRUD applications.
app.MapPost("/api/v1/customers/register", async (HttpRequest r) =>
{
    var b = await Body(r);
    return store.RegisterLabsCustomer(S(b, "domain"), S(b, "melletraApiKey")) is { } t ? Json(new JsonObject { ["authToken"] = t }) : Error(401, "The Melletra API key is not valid for this instance");
});
app.MapGet("/api/crud/v1/applications/me", (HttpRequest r) =>
    store.CrudApp(a => S(a, "headerToken") == r.Headers["X-CRUD-TOKEN"].FirstOrDefault()) is { } a ? Json(a) : Error(404, "No application holds this header token"));
app.MapGet("/api/crud/v1/applications/{name}", (string name, HttpContext c) =>
    store.CrudApp(a => S(a, "name") == name && L(a["ownerId"]) == L(Me(c)["id"])) is { } a ? Json(a) : Error(404, "Application not found"));
app.MapPost("/api/crud/v1/applications/{id}/token", (string id, HttpContext c) =>
{
    if (store.CrudApp(a => S(a, "id") == id && L(a["ownerId"]) == L(Me(c)["id"])) is not { } app) return Error(404, "Application not found");
    return Json(store.NewHeaderToken(app));
});
app.MapPost("/api/crud/v1/applications", async (HttpRequest r, HttpContext c) =>
{
    var name = S(await Body(r), "name");
    if (string.IsNullOrWhiteSpace(name)) return Error(400, "An application name is required");
    if (store.CrudApp(a => S(a, "name") == name) != null) return Error(409, "An application of this name exists");
    return Json(store.NewCrudApp(name, L(Me(c)["id"])));
});

// ---- users --------------------------------------------------------------------------------
app.MapGet("/api/content/v2/users/me", (HttpContext c) => Json(store.UserV2(Me(c))));
app.MapGet("/api/content/v1/mobile/environment", (HttpContext c) => Json(new JsonObject
{
    ["user"] = store.UserV3(Me(c)), ["customer"] = S(store.Seed, "customer"), ["locale"] = "en-US", ["environment"] = "prod",
    ["melletraAppsDomain"] = c.Request.Host.ToString(),
}));
app.MapGet("/api/content/v2/users", () => Json(new JsonArray(store.Users.OfType<JsonObject>().Select(u => (JsonNode)store.UserV2(u)).ToArray())));
app.MapGet("/api/content/v3/users/{id:long}", (long id) => store.User(id) is { } u ? Json(store.UserV3(u)) : Error(404, "User not found"));
app.MapPost("/api/content/v3/users", async (HttpRequest r) =>
{
    var b = (await Body(r))?.AsObject();
    var u = new JsonObject { ["id"] = store.NextId(), ["role"] = "Participant", ["created"] = Now(), ["active"] = true, ["pending"] = true, ["userType"] = "USER" };
    store.ApplyUser(u, b ?? new JsonObject());
    if (string.IsNullOrEmpty(S(u, "emailAddress")) || string.IsNullOrEmpty(S(u, "displayName"))) return Error(400, "A name and an email address are required");
    if (store.UserByEmail(S(u, "emailAddress")) != null) return Error(409, "A user with this email address already exists");
    store.Users.Add(u);
    return Json(store.UserV3(u));
});
app.MapPut("/api/content/v3/users", async (HttpRequest r) =>
{
    var b = (await Body(r))?.AsObject();
    var u = store.User(L(b?["id"]));
    if (u == null) return Error(404, "User not found");
    var other = store.UserByEmail(S(b["detail"], "email"));
    if (other != null && other != u) return Error(409, "A user with this email address already exists");
    store.ApplyUser(u, b);
    return Results.Ok();
});
app.MapDelete("/domosaas/users/{id:long}", (long id) =>
{
    var u = store.User(id);
    if (u == null) return Error(404, "User not found");
    store.Users.Remove(u);
    foreach (var o in store.Groups.Concat(store.Pages).OfType<JsonObject>())
        Ids(o["userIds"]).Where(x => L(x) == id).ToList().ForEach(x => Ids(o["userIds"]).Remove(x));
    foreach (var s in store.Sessions.Where(s => s.Value == id).ToList()) store.Sessions.Remove(s.Key);
    return Results.Ok();
});
app.MapPut("/api/identity/v1/password", async (HttpRequest r) =>
{
    var b = await Body(r);
    var u = store.User(L(b?["userId"]));
    var pwd = S(b, "password");
    if (u == null) return Error(404, "User not found");
    if (string.IsNullOrEmpty(pwd)) return Error(400, "A password is required");
    u["password"] = pwd;
    return Results.Ok();
});
app.MapPost("/api/content/v3/users/directSignOn", async (HttpRequest r) =>
{
    var value = string.Equals(Q(r, "value"), "true", StringComparison.OrdinalIgnoreCase);
    foreach (var id in Ids(await Body(r)))
        if (store.User(L(id)) is { } u) u["directSignOn"] = value;
    return Results.Ok();
});

// ---- groups -------------------------------------------------------------------------------
app.MapGet("/api/content/v2/groups", () => Json(new JsonArray(store.Groups.OfType<JsonObject>().Select(g => (JsonNode)store.GroupJson(g)).ToArray())));
app.MapGet("/api/content/v2/groups/{id:long}", (long id) => ById(store.Groups, id) is { } g ? Json(store.GroupJson(g)) : Error(404, "Group not found"));
app.MapPost("/api/content/v2/groups", async (HttpRequest r, HttpContext c) =>
{
    var b = await Body(r);
    if (string.IsNullOrWhiteSpace(S(b, "name"))) return Error(400, "A group name is required");
    var g = new JsonObject
    {
        ["id"] = store.NextId(), ["name"] = S(b, "name"), ["type"] = S(b, "type") ?? "open", ["description"] = S(b, "description"),
        ["creatorId"] = L(Me(c)["id"]), ["userIds"] = new JsonArray(Ids(b["userIds"]).Where(x => store.User(L(x)) != null).Select(x => (JsonNode)L(x)).ToArray()),
    };
    store.Groups.Add(g);
    return Json(store.GroupJson(g));
});
app.MapPut("/api/content/v2/groups/{id:long}/user/{userId:long}", (long id, long userId) =>
{
    var g = ById(store.Groups, id);
    if (g == null || store.User(userId) == null) return Error(404, "Group or user not found");
    if (!HasId(g["userIds"], userId)) ((JsonArray)(g["userIds"] ??= new JsonArray())).Add(userId);
    return Json(store.GroupJson(g));
});
app.MapPut("/api/content/v2/groups/{id:long}/removeuser/{userId:long}", (long id, long userId) =>
{
    var g = ById(store.Groups, id);
    if (g == null) return Error(404, "Group not found");
    Ids(g["userIds"]).Where(x => L(x) == userId).ToList().ForEach(x => Ids(g["userIds"]).Remove(x));
    return Json(store.GroupJson(g));
});

// ---- pages --------------------------------------------------------------------------------
app.MapGet("/api/content/v1/pages/adminsummary", (HttpRequest r) => Json(new JsonObject
{
    ["pageAdminSummaries"] = Page(store.Pages.OfType<JsonObject>().Select(store.PageSummary), r, "skip"), ["totalPageCount"] = store.Pages.Count,
}));
app.MapPost("/api/content/v1/pages", async (HttpRequest r, HttpContext c) =>
{
    var b = await Body(r);
    var parent = LN(b?["parentPageId"]);
    if (string.IsNullOrWhiteSpace(S(b, "title"))) return Error(400, "A page title is required");
    if (parent != null && store.Page(parent.Value) == null) return Error(404, "Parent page not found");
    var p = new JsonObject
    {
        ["id"] = store.NextId(), ["title"] = S(b, "title"), ["parentPageId"] = parent, ["ownerId"] = L(Me(c)["id"]),
        ["locked"] = false, ["lastModified"] = Now(), ["userIds"] = new JsonArray(), ["groupIds"] = new JsonArray(),
    };
    store.Pages.Add(p);
    return Json(store.PageJson(p));
});
app.MapPut("/api/content/v1/pages/{id:long}/promote", (long id) =>
{
    if (store.Page(id) is not { } p) return Error(404, "Page not found");
    p["parentPageId"] = null;
    return Json(id);
});
app.MapPut("/api/content/v1/pages/{id:long}/demote/{parentId:long}", (long id, long parentId) =>
{
    if (store.Page(id) is not { } p || store.Page(parentId) == null) return Error(404, "Page not found");
    if (store.IsSelfOrAncestor(id, parentId)) return Error(400, "A page cannot be placed under itself or its own subpage");
    p["parentPageId"] = parentId;
    return Json(id);
});
app.MapGet("/api/content/v1/share/accesslist/page/{id:long}", (long id) => store.Page(id) is { } p ? Json(store.Access(p)) : Error(404, "Page not found"));
app.MapPost("/api/content/v1/share", async (HttpRequest r) =>
{
    var b = await Body(r);
    var pages = Ids(b?["resources"]).Where(x => string.Equals(S(x, "type"), "page", StringComparison.OrdinalIgnoreCase)).Select(x => store.Page(L(x["id"]))).ToList();
    if (pages.Count == 0 || pages.Any(p => p == null)) return Error(404, "Page not found");
    foreach (var rec in Ids(b["recipients"]))
    {
        var isGroup = string.Equals(S(rec, "type"), "group", StringComparison.OrdinalIgnoreCase);
        var id = L(rec["id"]);
        if (isGroup ? ById(store.Groups, id) == null : store.User(id) == null) return Error(404, $"Recipient {id} not found");
        foreach (var p in pages)
        {
            var key = isGroup ? "groupIds" : "userIds";
            if (!HasId(p[key], id)) ((JsonArray)(p[key] ??= new JsonArray())).Add(id);
        }
    }
    return Results.Ok();
});
app.MapGet("/api/content/v1/stacks/{id:long}", (long id) => store.Page(id) is { } p ? Json(new JsonObject
{
    ["id"] = id.ToString(), ["type"] = "page", ["title"] = S(p, "title"), ["locked"] = false, ["collections"] = new JsonArray(),
    ["cards"] = new JsonArray(store.CardsOnPage(id).Select(c => (JsonNode)new JsonObject { ["id"] = L(c["id"]).ToString(), ["size"] = "small" }).ToArray()),
}) : Error(404, "Page not found"));

// ---- cards --------------------------------------------------------------------------------
app.MapGet("/api/content/v1/cards/adminsummary", (HttpRequest r) =>
{
    var cards = store.Cards.OfType<JsonObject>().Where(c => LN(c["parentId"]) == null).ToList();
    return Json(new JsonObject { ["cardAdminSummaries"] = Page(cards.Select(store.CardSummary), r, "skip"), ["totalCardCount"] = cards.Count });
});
app.MapGet("/api/content/v1/cards", (HttpRequest r) => Json(new JsonArray((Q(r, "urns") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
    .Select(u => store.Card(long.TryParse(u, out var id) ? id : 0)).Where(c => c != null).Select(c => (JsonNode)store.CardJson(c)).ToArray())));
app.MapGet("/api/content/v1/charts/{id:long}", (long id) => store.Card(id) is { } c ? Json(new JsonObject
{
    ["id"] = id, ["urn"] = id.ToString(), ["title"] = S(c, "title"), ["datasources"] = store.CardDatasources(c),
}) : Error(404, "Card not found"));
app.MapGet("/dataaccess/loaddatasourcesummary", (HttpRequest r) =>
    store.Card(long.TryParse(Q(r, "kpiId"), out var id) ? id : 0) is { } c && store.KpiDataSet(c) is { } k ? Json(k) : Error(404, "Card or dataset not found"));
app.MapGet("/api/content/v1/cards/kpi/{id:long}", (long id) => store.Card(id) is { } c ? Json(store.CardEdit(c)) : Error(404, "Card not found"));
app.MapPost("/api/content/v1/cards/kpi/edit", async (HttpRequest r) =>
{
    var b = await Body(r);
    var cardId = LN(S(b, "urn"));
    var dsId = S(b, "dataSourceId");
    if (cardId != null) return store.Card(cardId.Value) is { } c ? Json(store.CardEdit(c)) : Error(404, "Card not found");
    return store.Dataset(dsId) != null ? Json(store.CardEdit(null, dsId)) : Error(404, "DataSet not found");
});
app.MapPost("/api/content/v1/cards/kpi", async (HttpRequest r, HttpContext c) =>
{
    var b = (await Body(r))?.AsObject() ?? new JsonObject();
    var pageId = LN(Q(r, "pageId"));
    var parentId = LN(Q(r, "parentUrn"));
    var parent = parentId == null ? null : store.Card(parentId.Value);
    if (parentId != null && parent == null) return Error(404, "Parent card not found");
    if (parent == null && pageId != null && store.Page(pageId.Value) == null) return Error(404, "Page not found");
    var card = new JsonObject
    {
        ["id"] = store.NextId(), ["type"] = "kpi", ["ownerId"] = L(Me(c)["id"]), ["locked"] = false,
        ["pageId"] = parent == null ? pageId : null, ["parentId"] = parentId, ["drillPath"] = new JsonArray(),
    };
    if (store.SaveDefinition(card, b) is { } err) return Error(400, err);
    store.Cards.Add(card);
    if (parent != null) ((JsonArray)(parent["drillPath"] ??= new JsonArray())).Add(L(card["id"]));
    return Json(store.CardEdit(card));
});
app.MapPut("/api/content/v1/cards/kpi/{id:long}", async (long id, HttpRequest r) =>
{
    if (store.Card(id) is not { } card) return Error(404, "Card not found");
    if (store.SaveDefinition(card, (await Body(r))?.AsObject() ?? new JsonObject()) is { } err) return Error(400, err);
    return Json(store.CardEdit(card));
});
app.MapPut("/api/content/v1/cards/{id:long}", async (long id, HttpRequest r) =>
{
    if (store.Card(id) is not { } card) return Error(404, "Card not found");
    var b = await Body(r);
    if (b?["allowTableDrill"] is { } drill) { card["allowTableDrill"] = drill.GetValue<bool>(); if (card["definition"] is JsonObject d) d["allowTableDrill"] = drill.GetValue<bool>(); }
    return Json(store.CardJson(card));
});

// ---- card images: chart images and table HTML with summaries, document previews, badges, page filters, navigation
app.MapPost("/api/content/v1/charts/{id:long}", async (long id, HttpRequest r) =>
{
    if (store.Card(id) is not { } c) return Error(404, "Card not found");
    var b = await Body(r);
    if ((Q(r, "parts") ?? "").Contains("graph"))
        return Evaluate(() => new JsonObject { ["html"] = store.TableHtml(c, b?["filters"]), ["summary"] = store.SummaryOf(c, b?["filters"]) });
    var (width, height) = S(b, "size") == "TINY" ? (200, 105) : ((int)L(b?["width"]), (int)L(b?["height"]));
    if (width <= 0 || height <= 0) return Error(400, "An image size is required");
    return Evaluate(() => new JsonObject { ["image"] = new JsonObject { ["data"] = Convert.ToBase64String(BlankPng(width, height)) }, ["summary"] = store.SummaryOf(c, b?["filters"]) });
});
app.MapPost("/api/content/v1/cards/kpi/{id:long}/render", async (long id, HttpRequest r) =>
{
    var filters = (await Body(r))?["filters"];
    return store.Card(id) is { } c ? Evaluate(() => new JsonObject { ["summary"] = store.SummaryOf(c, filters) }) : Error(404, "Card not found");
});
app.MapGet("/api/content/v1/doc-previews/{type}/{id:long}/PNG", (long id, HttpRequest r) =>
{
    var width = int.TryParse(Q(r, "width"), out var w) && w > 0 ? w : 1920;
    return store.Card(id) is { } c && S(c, "type") == "document" ? Results.File(BlankPng(width, width * 22 / 17), "image/png") : Error(404, "Document not found");
});
app.MapGet("/api/content/v2/badges", (HttpRequest r) => Json(new JsonArray((Q(r, "ids") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
    .Select(i => store.Card(long.TryParse(i, out var id) ? id : 0)).Where(c => c != null).Select(c => (JsonNode)store.Badge(c)).ToArray())));
app.MapGet("/api/content/v2/badges/{id:long}", (long id) => store.Card(id) is { } c ? Json(store.Badge(c)) : Error(404, "Card not found"));
app.MapGet("/api/content/v1/pages/{id:long}/analyzer/load", (long id) => store.Page(id) is { } p ? Json(store.PageFilters(p)) : Error(404, "Page not found"));
app.MapGet("/api/content/v1/pages/navigation", () => Json(store.Navigation()));
// An app card's page, where its app id leads (the apps domain stands here as this instance's /apps/).
app.MapGet("/apps/{appId}", (string appId, HttpContext ctx) =>
    store.Cards.OfType<JsonObject>().FirstOrDefault(c => S(c, "domoAppId") == appId) is { } c
        ? Results.Content($"<html><body><p>{WebUtility.HtmlEncode(S(c, "description"))}</p><p>Signed in as {WebUtility.HtmlEncode(S(Me(ctx), "displayName"))}</p></body></html>", "text/html")
        : Error(404, "App not found"));

// ---- datasets -----------------------------------------------------------------------------
app.MapGet("/api/data/v3/datasources", (HttpRequest r) =>
{
    var nameLike = Q(r, "nameLike"); var owner = Q(r, "ownerId"); var type = Q(r, "displayType");
    var all = store.Datasets.OfType<JsonObject>()
        .Where(d => nameLike == null || (S(d, "name") ?? "").Contains(nameLike, StringComparison.OrdinalIgnoreCase))
        .Where(d => owner == null || S(d, "ownerId") == owner).Where(d => type == null || S(d, "displayType") == type)
        .OrderBy(d => Q(r, "orderBy") == "name" ? S(d, "name") : "").ToList();
    var page = Page(all.Select(store.DatasourceJson), r);
    return Json(new JsonObject
    {
        ["dataSources"] = page,
        ["_metaData"] = new JsonObject { ["totalCount"] = all.Count, ["limit"] = int.TryParse(Q(r, "limit"), out var l) ? l : all.Count, ["offset"] = int.TryParse(Q(r, "offset"), out var o) ? o : 0 },
    });
});
app.MapGet("/api/data/v2/datasources/{id}", (string id) => store.Dataset(id) is { } d ? Json(store.DatasourceV2Get(d)) : Error(404, "DataSet not found"));
app.MapGet("/api/data/v3/datasources/{id}", (string id) => store.Dataset(id) is { } d ? Json(store.DatasourceV3(d)) : Error(404, "DataSet not found"));
app.MapDelete("/api/data/v3/datasources/{id}", (string id) =>
{
    if (store.Dataset(id) is not { } d) return Error(404, "DataSet not found");
    store.Datasets.Remove(d);
    return Results.Ok();
});
app.MapGet("/api/data/v2/datasources/{id}/schemas/{version}", (string id) => store.Dataset(id) is { } d
    ? Json(new JsonObject { ["schema"] = d["schema"]?.DeepClone() ?? new JsonObject { ["columns"] = new JsonArray() } }) : Error(404, "DataSet not found"));
app.MapGet("/api/data/v3/datasources/{id}/dataversions/details", (string id) => store.Dataset(id) is { } d
    ? Json(new JsonArray(Ids(d["versions"]).Select(v => { var o = v.DeepClone().AsObject(); o["dataSourceId"] = id; return (JsonNode)o; }).ToArray())) : Error(404, "DataSet not found"));
app.MapGet("/api/data/v2/onboard/imports/history", (HttpRequest r) => store.Dataset(Q(r, "dataSourceId")) is { } d
    ? Json(Page(store.History(d).Select(h => h.DeepClone()), r)) : Error(404, "DataSet not found"));
app.MapGet("/api/data/v1/onboard/imports/history/summary", (HttpRequest r) =>
{
    if (store.Dataset(Q(r, "dataSourceId")) is not { } d) return Error(404, "DataSet not found");
    var runs = Ids(d["versions"]).Select(v => (JsonNode)new JsonObject
    {
        ["id"] = L(v["dataVersionId"]), ["onboardImportId"] = L(v["dataVersionId"]), ["success"] = S(v, "status") == "SUCCESS",
        ["startTime"] = DateTimeOffset.Parse(S(v, "datetimeRecorded")).ToUnixTimeMilliseconds(),
        ["endTime"] = DateTimeOffset.Parse(S(v, "datetimeUploadCompleted")).ToUnixTimeMilliseconds(),
    }).ToList();
    return Json(new JsonObject
    {
        ["lastExecution"] = runs.LastOrDefault()?.DeepClone(), ["lastSuccessfulExecution"] = runs.LastOrDefault(x => x["success"].GetValue<bool>())?.DeepClone(),
        ["entries"] = new JsonArray(),
    });
});
app.MapGet("/api/query/v1/data-control/{id}", (string id) => store.Dataset(id) is { } d
    ? Json(new JsonObject { ["enabled"] = d["pdpEnabled"]?.GetValue<bool>() ?? false }) : Error(404, "DataSet not found"));
app.MapGet("/api/query/v1/data-control/{id}/filter-groups", (string id, HttpRequest r) =>
{
    if (store.Dataset(id) is not { } d) return Error(404, "DataSet not found");
    var withOpen = (Q(r, "options") ?? "").Contains("include_open_policy");
    return Json(new JsonArray(Ids(d["policies"]).Where(p => withOpen || S(p, "type") != "open").Select(p => (JsonNode)store.Policy(d, p)).ToArray()));
});
app.MapPost("/api/query/v1/data-control/{id}/filter-groups", async (string id, HttpRequest r) =>
{
    if (store.Dataset(id) is not { } d) return Error(404, "DataSet not found");
    var b = (await Body(r))?.AsObject();
    if (string.IsNullOrWhiteSpace(S(b, "name"))) return Error(400, "A policy name is required");
    var p = PolicyFrom(b, store.NextId());
    ((JsonArray)(d["policies"] ??= new JsonArray())).Add(p);
    d["pdpEnabled"] = true;
    return Json(store.Policy(d, p));
});
app.MapPut("/api/query/v1/data-control/{id}/filter-groups/{pid:long}", async (string id, long pid, HttpRequest r) =>
{
    if (store.Dataset(id) is not { } d) return Error(404, "DataSet not found");
    var list = Ids(d["policies"]);
    var old = list.FirstOrDefault(p => L(p["filterGroupId"]) == pid);
    if (old == null) return Error(404, "Policy not found");
    var p = PolicyFrom((await Body(r))?.AsObject() ?? new JsonObject(), pid);
    p["type"] = S(old, "type") == "open" ? "open" : p["type"]?.DeepClone();
    list[list.IndexOf(old)] = p;
    return Json(store.Policy(d, p));
});
app.MapDelete("/api/query/v1/data-control/{id}/filter-groups/{pid:long}", (string id, long pid) =>
{
    if (store.Dataset(id) is not { } d) return Error(404, "DataSet not found");
    var old = Ids(d["policies"]).FirstOrDefault(p => L(p["filterGroupId"]) == pid);
    if (old == null) return Error(404, "Policy not found");
    if (S(old, "type") == "open") return Error(400, "The open policy cannot be deleted");
    Ids(d["policies"]).Remove(old);
    return Results.Ok();
});
static JsonObject PolicyFrom(JsonObject b, long id) => new()
{
    ["filterGroupId"] = id, ["name"] = S(b, "name"), ["type"] = S(b, "type") ?? "user",
    ["userIds"] = Ids(b["userIds"]).DeepClone(), ["groupIds"] = Ids(b["groupIds"]).DeepClone(), ["parameters"] = Ids(b["parameters"]).DeepClone(),
};

// ---- dataset jobs: create and update, uploads and data versions, query, SUMO, export, data files --
IResult Evaluate(Func<JsonObject> query)
{
    try { return Json(query()); }
    catch (DataError ex) { return Error(400, ex.Message); }
}
app.MapPost("/api/data/v2/datasources/{id}/data", async (string id, HttpRequest r) =>
{
    var q = QueryOf(await Body(r));
    return store.Dataset(id) is { } d ? Evaluate(() => store.Query(d, q)) : Error(404, "DataSet not found");
});
app.MapPost("/api/content/v1/cards/{id:long}/data/sumo", async (long id, HttpRequest r) =>
{
    var q = QueryOf(await Body(r));
    return store.Card(id) is { } c ? Evaluate(() => store.CardQuery(c, q)) : Error(404, "Card not found");
});
app.MapMethods("/api/query/v1/execute/export/{id}", new[] { "GET", "POST" }, async (string id, HttpRequest r) =>
{
    var q = QueryOf(await Body(r));
    if (store.Dataset(id) is not { } d) return Error(404, "DataSet not found");
    try { return Results.Text(ToCsv(store.Query(d, q), Q(r, "includeHeader") != "false"), "text/csv"); }
    catch (DataError ex) { return Error(400, ex.Message); }
});
app.MapPost("/api/data/v2/datasources", async (HttpRequest r, HttpContext c) =>
{
    var b = await Body(r);
    if (string.IsNullOrWhiteSpace(S(b, "dataSourceName"))) return Error(400, "A dataset name is required");
    if (SchemaError(b["schema"]) is { } err) return Error(400, err);
    var d = new JsonObject
    {
        ["id"] = Guid.NewGuid().ToString(), ["name"] = S(b, "dataSourceName"), ["displayType"] = S(b, "dataSourceType") ?? "api", ["type"] = "API",
        ["dataProviderType"] = S(b, "dataSourceType") ?? "api", ["description"] = S(b, "dataSourceDescription"), ["ownerId"] = L(Me(c)["id"]),
        ["created"] = Now(), ["lastUpdated"] = Now(), ["rowCount"] = 0, ["versions"] = new JsonArray(), ["rows"] = new JsonArray(),
    };
    store.SetSchema(d, b["schema"]);
    d["schemaId"] = 1;
    store.Datasets.Add(d);
    return Json(new JsonObject { ["dataSource"] = new JsonObject { ["dataSourceId"] = S(d, "id"), ["dataSourceName"] = S(d, "name") } });
});
app.MapPost("/api/data/v2/datasources/{id}/schemas", async (string id, HttpRequest r) =>
{
    var b = await Body(r);
    if (store.Dataset(id) is not { } d) return Error(404, "DataSet not found");
    if (SchemaError(b) is { } err) return Error(400, err);
    store.SetSchema(d, b);
    return Results.Ok();
});
app.MapPut("/api/data/v3/datasources/{id}/properties", async (string id, HttpRequest r) =>
{
    var b = await Body(r);
    if (store.Dataset(id) is not { } d) return Error(404, "DataSet not found");
    if (b?["dataSourceName"] != null && string.IsNullOrWhiteSpace(S(b, "dataSourceName"))) return Error(400, "A dataset name is required");
    foreach (var (from, to) in new[] { ("dataSourceName", "name"), ("dataSourceDescription", "description"), ("dataProviderType", "dataProviderType") })
        if (S(b, from) is { } v) d[to] = v;
    return Results.Ok();
});
app.MapPut("/api/data/v2/datasources/{id}/responsibleUsers", async (string id, HttpRequest r) =>
{
    var owner = store.User(L((await Body(r))?["responsibleUserId"]));
    if (store.Dataset(id) is not { } d) return Error(404, "DataSet not found");
    if (owner == null) return Error(400, "Unknown user");
    d["ownerId"] = L(owner["id"]);
    return Results.Ok();
});
app.MapGet("/api/data/v2/datasources/providers", () => Json(new JsonArray(store.Datasets.OfType<JsonObject>().GroupBy(d => S(d, "dataProviderType") ?? "api")
    .OrderBy(p => p.Key).Select(p => (JsonNode)new JsonObject
    {
        ["key"] = p.Key, ["name"] = p.Key, ["authenticationScheme"] = "fields",
        ["accounts"] = new JsonArray(p.GroupBy(d => L(d["ownerId"])).Select(o => (JsonNode)new JsonObject
        {
            ["id"] = o.Key, ["name"] = $"{p.Key} ({S(store.User(o.Key), "displayName")})", ["userId"] = o.Key, ["displayName"] = S(store.User(o.Key), "displayName"),
            ["dataProviderType"] = p.Key, ["valid"] = true, ["expired"] = false, ["dataSourceCount"] = o.Count(),
        }).ToArray()),
    }).ToArray())));
app.MapGet("/api/data/v3/datasources/filters/owners", () => Json(new JsonArray(store.Datasets.Select(d => store.User(L(d["ownerId"]))).Where(u => u != null)
    .DistinctBy(u => L(u["id"])).OrderBy(u => S(u, "displayName"))
    .Select(u => (JsonNode)new JsonObject { ["key"] = L(u["id"]).ToString(), ["display"] = S(u, "displayName") }).ToArray())));
app.MapGet("/api/data/v3/datasources/filters/displaytypes", () => Json(new JsonArray(store.Datasets.Select(d => S(d, "displayType")).Where(t => t != null)
    .Distinct().Order().Select(t => (JsonNode)new JsonObject { ["key"] = t }).ToArray())));
app.MapGet("/api/data/v2/datasources/{id}/dataversionstatuses/{version:long}", (string id, long version) =>
{
    if (store.Dataset(id) is not { } d) return Error(404, "DataSet not found");
    if (Ids(d["versions"]).FirstOrDefault(v => L(v["dataVersionId"]) == version) is not { } v) return Error(404, "Data version not found");
    return Json(new JsonObject
    {
        ["status"] = new JsonObject
        {
            ["dataSourceId"] = id, ["dataVersionId"] = version, ["percentComplete"] = 100, ["dateCompleted"] = S(v, "datetimeUploadCompleted"),
            ["statusCode"] = S(v, "status"), ["message"] = S(v, "statusMessage") ?? S(v, "note"),
        },
    });
});
// a data version with no rows (clear) or with the rows as they are (data unchanged)
app.MapPost("/api/data/v2/datasources/{id}/dataversions", (string id, HttpRequest r) =>
{
    if (store.Dataset(id) is not { } d) return Error(404, "DataSet not found");
    var clear = Q(r, "norows") == "true";
    if (!clear && Q(r, "dataunchanged") != "true") return Error(400, "Either norows or dataunchanged is required");
    if (clear) d["rows"] = new JsonArray();
    store.NewVersion(d, "SUCCESS", null, 0, DateTime.UtcNow, clear ? "NO_ROWS" : "DATA_UNCHANGED");
    return Results.Ok();
});
app.MapPost("/api/data/v3/datasources/{id}/uploads", (string id) =>
{
    if (store.Dataset(id) == null) return Error(404, "DataSet not found");
    var uploadId = store.NextId();
    store.Uploads[uploadId] = new UploadState { DatasetId = id };
    return Json(new JsonObject { ["dataSourceId"] = id, ["uploadId"] = uploadId, ["requestedAsOf"] = Now() });
});
app.MapPut("/api/data/v3/datasources/{id}/uploads/{uploadId:long}/parts/{part:int}", async (string id, long uploadId, int part, HttpRequest r) =>
{
    if (!store.Uploads.TryGetValue(uploadId, out var up) || up.DatasetId != id) return Error(404, "Upload not found");
    var body = r.Body;
    if (r.Headers.ContentEncoding.ToString().Contains("gzip")) body = new System.IO.Compression.GZipStream(body, System.IO.Compression.CompressionMode.Decompress);
    up.Parts[part] = await new StreamReader(body).ReadToEndAsync();
    return Results.Ok();
});
app.MapPut("/api/data/v3/datasources/{id}/uploads/{uploadId:long}/{step}", async (string id, long uploadId, string step, HttpRequest r) =>
{
    var b = await Body(r);
    if (!store.Uploads.TryGetValue(uploadId, out var up) || up.DatasetId != id || store.Dataset(id) is not { } d) return Error(404, "Upload not found");
    if (step != "commit" && step != "abort") return Error(404, "Unknown upload step");
    store.Uploads.Remove(uploadId);
    if (step == "abort") return Results.Ok();
    var status = store.Commit(d, up, S(b, "action") == "APPEND" ? "APPEND" : "REPLACE");
    return Json(new JsonObject
    {
        ["dataSourceId"] = id, ["uploadId"] = uploadId, ["status"] = S(status["progress"], "status"),
        ["size"] = new JsonObject { ["rowCount"] = L(status["detail"]["rowCount"]), ["columnCount"] = L(status["detail"]["columnCount"]), ["partCount"] = up.Parts.Count },
        ["indexing"] = new JsonObject { ["requested"] = true, ["requestedOn"] = Now(), ["requestKey"] = S(status["progress"], "requestKey") },
    });
});
app.MapGet("/api/data/v3/datasources/{id}/indexes/{key}/statuses", (string id, string key) =>
    store.IndexStatuses.TryGetValue(key, out var s) && S(s, "dataSourceId") == id ? Json(s.DeepClone()) : Error(404, "Index request not found"));
app.MapPost("/api/data/v1/data-files", async (HttpRequest r, HttpContext c) =>
{
    using var content = new MemoryStream();
    await r.Body.CopyToAsync(content);
    var f = new JsonObject
    {
        ["dataFileId"] = store.NextId(), ["name"] = Q(r, "name"), ["description"] = Q(r, "description"), ["contentType"] = r.ContentType,
        ["public"] = Q(r, "public") == "True", ["entityType"] = Q(r, "entity-type"), ["entityId"] = Q(r, "entity-id"), ["ownerId"] = L(Me(c)["id"]),
        ["size"] = content.Length, ["content"] = Convert.ToBase64String(content.ToArray()),
        ["hash"] = Q(r, "withhash") == "True" ? Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(content.ToArray())).ToLowerInvariant() : null,
    };
    store.DataFiles.Add(f);
    return Json(new JsonObject { ["dataFileId"] = L(f["dataFileId"]) });
});

// ---- data flows, publication groups, agent logs ---------------------------------------------
app.MapGet("/api/dataprocessing/v2/dataflows", (HttpRequest r) => Json(new JsonObject
{
    ["metaData"] = new JsonObject { ["totalCount"] = store.DataFlows.Count },
    ["onboardFlows"] = Page(store.DataFlows.Select(f => f.DeepClone()), r),
}));
app.MapGet("/api/content/v1/saasaas/admin/getSpec", (HttpRequest r) =>
{
    var id = long.TryParse(Q(r, "id"), out var v) ? v : 0;
    if (id == 0)
        return Json(new JsonObject { ["specs"] = new JsonArray(store.PubGroups.Select(g => (JsonNode)new JsonObject { ["id"] = L(g["id"]), ["Title"] = S(g, "title") }).ToArray()) });
    return ById(store.PubGroups, id) is { } pg ? Json(store.PubGroupSpec(pg)) : Error(404, "Publication group not found");
});
app.MapGet("/api/content/v1/saasaas/admin/deleteSpec", (HttpRequest r) =>
{
    if (ById(store.PubGroups, long.TryParse(Q(r, "id"), out var v) ? v : 0) is not { } pg) return Error(404, "Publication group not found");
    store.PubGroups.Remove(pg);
    return Results.Ok();
});
app.MapPost("/api/content/v1/saasaas/admin/updateSpec", async (HttpRequest r) =>
{
    var b = (await Body(r))?.AsObject();
    if (string.IsNullOrWhiteSpace(S(b, "title"))) return Error(400, "A publication group title is required");
    var pg = ById(store.PubGroups, L(b["id"]));
    if (pg == null) store.PubGroups.Add(pg = new JsonObject { ["id"] = store.NextId() });
    pg["title"] = S(b, "title"); pg["landingPage"] = L(b["landingPage"]);
    pg["pages"] = Ids(b["pages"]).DeepClone(); pg["filters"] = Ids(b["filters"]).DeepClone(); pg["groups"] = Ids(b["groups"]).DeepClone();
    pg["dataSourceIds"] = new JsonArray(Ids(b["sources"]).Select(s => S(s["ds"], "dataSourceId")).Where(s => s != null).Select(s => (JsonNode)s).ToArray());
    return Results.Ok();
});
app.MapPost("/api/data/v1/onboard/agents/{agentId}/logs/{level}", async (string agentId, string level, HttpRequest r) =>
{
    store.Logs.Add(new JsonObject { ["agentId"] = agentId, ["level"] = level, ["received"] = Now(), ["log"] = await Body(r) });
    return Results.Ok();
});

// ---- agents and jobs, push channel, Buzz, data access keys, user replication
IResult NoAgent(long id) => Error(404, $"Agent {id} not found");
app.MapPost("/api/data/v1/onboard/agents", async (HttpRequest r, HttpContext c) =>
{
    var b = await Body(r);
    if (string.IsNullOrWhiteSpace(S(b, "name"))) return Error(400, "An agent name is required");
    var owner = L(b["ownerId"]) == 0 ? Me(c) : store.User(L(b["ownerId"]));
    if (owner == null) return Error(404, $"Owner {L(b["ownerId"])} not found");
    var a = new JsonObject
    {
        ["id"] = store.NextId(), ["ownerId"] = L(owner["id"]), ["name"] = S(b, "name"), ["type"] = S(b, "type"), ["ipAddress"] = S(b, "ipAddress"),
        ["localAccount"] = S(b, "localAccount"), ["publicKey"] = S(b, "publicKey"), ["created"] = Now(), ["started"] = 0, ["lastCheckin"] = Now(),
        ["dsnCollection"] = new JsonArray(), ["driverCollection"] = new JsonArray(), ["build"] = AgentBuild(r.Headers.UserAgent),
    };
    store.Agents.Add(a);
    return Json(AgentJson(a));
});
app.MapGet("/api/data/v1/onboard/agents", (HttpRequest r) => Json(new JsonArray(store.Agents.OfType<JsonObject>()
    .Where(a => Q(r, "name") == null || S(a, "name") == Q(r, "name")).Where(a => Q(r, "type") == null || S(a, "type") == Q(r, "type"))
    .Select(a => (JsonNode)AgentJson(a)).ToArray())));
app.MapGet("/api/data/v1/onboard/agents/{id:long}", (long id) => store.Agent(id) is { } a ? Json(AgentJson(a)) : NoAgent(id));
app.MapPut("/api/data/v1/onboard/agents/{id:long}", async (long id, HttpRequest r) =>
{
    if (store.Agent(id) is not { } a) return NoAgent(id);
    var b = await Body(r);
    if (string.IsNullOrWhiteSpace(S(b, "name"))) return Error(400, "An agent name is required");
    if (L(b["ownerId"]) != 0 && store.User(L(b["ownerId"])) == null) return Error(404, $"Owner {L(b["ownerId"])} not found");
    foreach (var key in new[] { "name", "type", "ipAddress", "localAccount", "publicKey" }) a[key] = S(b, key);
    if (L(b["ownerId"]) != 0) a["ownerId"] = L(b["ownerId"]);
    a["build"] = AgentBuild(r.Headers.UserAgent) ?? S(a, "build");
    return Json(AgentJson(a));
});
app.MapDelete("/api/data/v1/onboard/agents/{id:long}", (long id) =>
{
    if (store.Agent(id) is not { } a) return NoAgent(id);
    store.Agents.Remove(a);
    store.JobsOf(id).ToList().ForEach(j => store.AgentJobs.Remove(j));
    return Results.Ok();
});
app.MapPost("/api/data/v1/onboard/agents/{id:long}/start", async (long id, HttpRequest r) =>
{
    if (store.Agent(id) is not { } a) return NoAgent(id);
    var b = await Body(r);
    if (b?["dsnCollection"] is JsonArray dsns) a["dsnCollection"] = dsns.DeepClone();
    if (b?["driverCollection"] is JsonArray drivers) a["driverCollection"] = drivers.DeepClone();
    a["started"] = Now(); a["lastCheckin"] = L(a["started"]);
    a["build"] = AgentBuild(r.Headers.UserAgent) ?? S(a, "build");
    return Json(new JsonObject { ["jobs"] = new JsonArray(store.JobsOf(id).Select(j => (JsonNode)JobJson(j)).ToArray()) });
});
app.MapPost("/api/data/v1/onboard/agents/shouldAutoUpdate", async (HttpRequest r) =>
{
    var agents = Ids(await Body(r)).Select(x => (id: L(x), agent: store.Agent(L(x)))).ToList();
    if (agents.Count == 0) return Error(400, "No agent ids");
    if (agents.Where(x => x.agent == null).Select(x => (long?)x.id).FirstOrDefault() is { } missing) return NoAgent(missing);
    return Json(agents.All(x => ShouldAutoUpdate(x.agent)));
});
app.MapPost("/api/data/v1/onboard/agents/{id:long}/jobs", async (long id, HttpRequest r) =>
{
    if (store.Agent(id) == null) return NoAgent(id);
    var b = await Body(r);
    if (string.IsNullOrWhiteSpace(S(b, "name"))) return Error(400, "A job name is required");
    if (store.JobsOf(id).Any(j => S(j, "name") == S(b, "name"))) return Error(409, $"Agent {id} already has a job named {S(b, "name")}");
    var j = new JsonObject { ["id"] = store.NextId(), ["agentId"] = id, ["name"] = S(b, "name"), ["created"] = Now(), ["modified"] = Now(), ["executionTimeout"] = LN(b["executionTimeout"]) };
    store.AgentJobs.Add(j);
    return Json(JobJson(j));
});
app.MapGet("/api/data/v1/onboard/agents/{id:long}/jobs", (long id, HttpRequest r) => store.Agent(id) == null ? NoAgent(id)
    : Json(new JsonArray(store.JobsOf(id).Where(j => Q(r, "name") == null || S(j, "name") == Q(r, "name")).Select(j => (JsonNode)JobJson(j)).ToArray())));
IResult WithJob(long id, long jobId, Func<JsonObject, IResult> then) =>
    store.Agent(id) == null ? NoAgent(id) : store.AgentJob(id, jobId) is { } j ? then(j) : Error(404, $"Job {jobId} of agent {id} not found");
app.MapGet("/api/data/v1/onboard/agents/{id:long}/jobs/{jobId:long}", (long id, long jobId) => WithJob(id, jobId, j => Json(JobJson(j))));
app.MapPut("/api/data/v1/onboard/agents/{id:long}/jobs/{jobId:long}", async (long id, long jobId, HttpRequest r) =>
{
    var b = await Body(r);
    return WithJob(id, jobId, j =>
    {
        if (string.IsNullOrWhiteSpace(S(b, "name"))) return Error(400, "A job name is required");
        if (store.JobsOf(id).Any(o => o != j && S(o, "name") == S(b, "name"))) return Error(409, $"Agent {id} already has a job named {S(b, "name")}");
        j["name"] = S(b, "name"); j["executionTimeout"] = LN(b["executionTimeout"]); j["modified"] = Now();
        return Results.Ok();
    });
});
app.MapDelete("/api/data/v1/onboard/agents/{id:long}/jobs/{jobId:long}", (long id, long jobId) => WithJob(id, jobId, j => { store.AgentJobs.Remove(j); return Results.Ok(); }));
app.MapGet("/api/data/v1/onboard/agents/{id:long}/jobs/{jobId:long}/config", (long id, long jobId) => WithJob(id, jobId, j => Json(j["config"]?.DeepClone())));
app.MapPut("/api/data/v1/onboard/agents/{id:long}/jobs/{jobId:long}/config", async (long id, long jobId, HttpRequest r) =>
{
    var b = await Body(r);
    return WithJob(id, jobId, j => { SetJobConfig(j, b); return Results.Ok(); });
});
app.MapPut("/api/data/v1/onboard/agents/{id:long}/jobs/{jobId:long}/schedule", async (long id, long jobId, HttpRequest r) =>
{
    var b = await Body(r);
    return WithJob(id, jobId, j =>
    {
        if (string.IsNullOrWhiteSpace(S(b, "value"))) return Error(400, "A schedule value is required");
        j["schedule"] = new JsonObject { ["type"] = S(b, "type") is "1" or "Interval" ? "Interval" : "Cron", ["value"] = S(b, "value") };
        j["modified"] = Now();
        return Results.Ok();
    });
});
app.MapDelete("/api/data/v1/onboard/agents/{id:long}/jobs/{jobId:long}/schedule", (long id, long jobId) => WithJob(id, jobId, j => { j.Remove("schedule"); j["modified"] = Now(); return Results.Ok(); }));
app.MapPost("/api/data/v1/onboard/agents/{id:long}/jobs/{jobId:long}/executions", async (long id, long jobId, HttpRequest r) =>
{
    var b = await Body(r);
    return WithJob(id, jobId, j => { AddExecution(j, b); return Results.Ok(); });
});
app.MapGet("/api/data/v1/onboard/agents/{id:long}/jobs/{jobId:long}/executions", (long id, long jobId, HttpRequest r) =>
    WithJob(id, jobId, j => Json(ExecutionHistory(j, int.TryParse(Q(r, "limit"), out var l) && l >= 0 ? l : 10))));
app.MapPost("/api/social/v3/messages/{template}/send", async (string template, HttpRequest r) =>
    store.Notify(template, Q(r, "recipients"), await Body(r)) is { } err ? Error(400, err) : Results.Ok());
// the push channel: socket info, channel authorization, the Pusher socket, triggered events
app.UseWebSockets();
app.MapGet("/api/data/v1/onboard/agents/{id:long}/socket", (long id, HttpRequest r) => store.Agent(id) == null ? NoAgent(id) : Json(new JsonObject
{
    ["applicationKey"] = store.Push.Key, ["channel"] = AgentChannel(id), ["host"] = r.Host.ToString(), ["sslPort"] = (r.Host.Port ?? 443).ToString(),
}));
app.MapPost("/api/data/v1/onboard/agents/{id:long}/authenticate", async (long id, HttpRequest r) =>
{
    var b = await Body(r);
    if (store.Agent(id) == null) return NoAgent(id);
    if (S(b, "channel_name") != AgentChannel(id) || string.IsNullOrEmpty(S(b, "socket_id"))) return Error(403, $"Agent {id} may not subscribe to {S(b, "channel_name")}");
    return Json(new JsonObject { ["auth"] = store.Push.Sign(S(b, "socket_id"), S(b, "channel_name")) });
});
app.Map("/app/{key}", async (string key, HttpContext c) =>
{
    if (!c.WebSockets.IsWebSocketRequest) { c.Response.StatusCode = 400; return; }
    await store.Push.Serve(await c.WebSockets.AcceptWebSocketAsync(), key);
});
app.MapPost("/api/data/v1/onboard/agents/{id:long}/triggerPush", async (long id, HttpRequest r) =>
{
    var b = await Body(r);
    if (store.Agent(id) == null) return NoAgent(id);
    if (S(b, "channel") != AgentChannel(id) || string.IsNullOrEmpty(S(b, "event"))) return Error(400, $"Agent {id} pushes on {AgentChannel(id)} only, with an event name");
    var received = await store.Push.Trigger(S(b, "channel"), S(b, "event"), b["data"], S(b, "socketID"));
    return Json(new JsonObject { ["delivered"] = received });
});
// Buzz
app.MapGet("/api/buzz/v1/channels/", () => Json(store.BuzzChannelsJson()));
app.MapPost("/api/buzz/v1/channels/{channelId}/messages", async (string channelId, HttpRequest r, HttpContext c) =>
{
    var b = await Body(r);
    if (store.BuzzChannel(channelId) is not { } channel) return Error(404, $"Channel {channelId} not found");
    if (string.IsNullOrWhiteSpace(S(b?["content"], "text"))) return Error(400, "A message text is required");
    store.PostBuzz(channel, b, L(Me(c)["id"]));
    return Results.Ok();
});
// users' data access keys
app.MapPost("/api/data/v2/onboard/agents/datakey", async (HttpRequest r, HttpContext c) =>
{
    var b = (await Body(r))?.AsObject();
    if (store.Dataset(S(b, "dataSourceId")) == null) return Error(404, "DataSet not found");
    if (store.User(L(b["ownerId"])) == null) return Error(404, $"User {S(b, "ownerId")} not found");
    var key = (JsonObject)b.DeepClone();
    key["createdByUserId"] = L(Me(c)["id"]);
    store.SetDataKey(key);
    return Results.Ok();
});
app.MapGet("/api/data/v2/onboard/agents/datakey/{id}/useraccess", (string id) => store.Dataset(id) == null ? Error(404, "DataSet not found")
    : Json(new JsonArray(store.DataKeysOf(id).Select(k => k.DeepClone()).ToArray())));
app.MapDelete("/api/data/v2/onboard/agents/datakey/{id}", (string id, HttpRequest r) =>
{
    if (store.Dataset(id) == null) return Error(404, "DataSet not found");
    var users = (Q(r, "users") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(u => LN(u) ?? 0).ToList();
    if (users.Count == 0) return Error(400, "No users to revoke");
    store.RevokeDataKeys(id, users);
    return Results.Ok();
});
// user replication (https://replication.example): copies the origin's users, by id or email, onto
// the destination instance through both instances' own endpoints, with the tokens the request carries
var replicationHttp = new HttpClient();
app.MapPost("/api/v1/contentmanagement/users/replicate", async (HttpRequest r) =>
{
    var b = await Body(r);
    async Task<JsonNode> Call(string side, HttpMethod method, string path, JsonNode body = null)
    {
        using var request = new HttpRequestMessage(method, $"https://{S(b, side + "Domain")}{path}");
        request.Headers.Add("X-MELLETRA-Developer-Token", S(b, side + "AuthToken") ?? "");
        if (body != null) request.Content = new StringContent(body.ToJsonString(), System.Text.Encoding.UTF8, "application/json");
        using var response = await replicationHttp.SendAsync(request);
        var text = await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode)
            throw new BadHttpRequestException($"{side} {S(b, side + "Domain")}: {(int)response.StatusCode} {(text.StartsWith('{') ? S(JsonNode.Parse(text), "message") : response.ReasonPhrase)}", (int)response.StatusCode);
        return string.IsNullOrEmpty(text) ? null : JsonNode.Parse(text);
    }
    try
    {
        var originUsers = Ids(await Call("origin", HttpMethod.Get, "/api/content/v2/users"));
        var destinationUsers = Ids(await Call("destination", HttpMethod.Get, "/api/content/v2/users"));
        var emails = new List<string>();
        foreach (var wanted in Ids(b?["sourceUsers"]))
        {
            var u = originUsers.FirstOrDefault(x => L(wanted["sourceUserId"]) != 0 ? L(x["id"]) == L(wanted["sourceUserId"])
                : string.Equals(S(x, "emailAddress"), S(wanted, "sourceUserEmail"), StringComparison.OrdinalIgnoreCase));
            if (u == null) return Error(404, $"User {(L(wanted["sourceUserId"]) != 0 ? L(wanted["sourceUserId"]) : S(wanted, "sourceUserEmail"))} not found on {S(b, "originDomain")}");
            emails.Add(S(u, "emailAddress"));
            if (destinationUsers.Any(x => string.Equals(S(x, "emailAddress"), S(u, "emailAddress"), StringComparison.OrdinalIgnoreCase)))
            {
                if (S(b, "duplicateResourceHandling") is "1" or "produceError") return Error(409, $"{S(u, "emailAddress")} already exists on {S(b, "destinationDomain")}");
                continue;
            }
            await Call("destination", HttpMethod.Post, "/api/content/v3/users", new JsonObject
            {
                ["displayName"] = S(u, "displayName"), ["role"] = S(u, "role"),
                ["detail"] = new JsonObject { ["email"] = S(u, "emailAddress"), ["title"] = S(u, "title"), ["phoneNumber"] = S(u, "phoneNumber"), ["employeeNumber"] = S(u, "employeeNumber") },
            });
        }
        var replicated = Ids(await Call("destination", HttpMethod.Get, "/api/content/v2/users"))
            .Where(x => emails.Contains(S(x, "emailAddress"), StringComparer.OrdinalIgnoreCase)).Select(x => x.DeepClone()).ToArray();
        return Json(new JsonArray(replicated));
    }
    catch (BadHttpRequestException e) { return Error(e.StatusCode, e.Message); }
    catch (HttpRequestException e) { return Error(502, e.Message); }
});

app.Run();
