// Stand-in for the Melletra service's access lists and sign-in branches, and for the Labs services:
// what a user and a badge (card) can be seen by, computed from the pages' shares; customer states;
// two-factor challenges (the code is written to this process's output in place of a text or a mail);
// seeded access tokens; SAML responses of the stand-in's sign-in page and their exchange for a
// session; OAuth authorization codes and refresh tokens; Labs customers and CRUD applications.
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace MelletraServer;

public partial class Store
{
    readonly Dictionary<string, (long UserId, string Code, int Tries)> _twoFactor = new();
    readonly Dictionary<string, (long UserId, string ClientId, string RedirectUri, DateTime Expires)> _oauthCodes = new();
    readonly Dictionary<string, (long UserId, string ClientId)> _refreshTokens = new();
    readonly HashSet<string> _usedAssertions = new();
    readonly Dictionary<string, string> _labsCustomers = new();
    public JsonArray CrudApps = new();

    static string Random(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();

    // ---- access ---------------------------------------------------------------------------
    bool SharedWith(JsonObject p, long userId) => L(p["ownerId"]) == userId || HasId(p["userIds"], userId)
        || Ids(p["groupIds"]).Any(g => HasId(ById(Groups, L(g))?["userIds"], userId));

    /// The pages shared with the user or one of the user's groups (or owned), and their cards.
    public JsonObject UserAccess(long userId)
    {
        var pages = Pages.OfType<JsonObject>().Where(p => SharedWith(p, userId)).ToList();
        var byId = new JsonObject();
        foreach (var p in pages) byId[L(p["id"]).ToString()] = PageJson(p);
        return new JsonObject
        {
            ["pages"] = byId,
            ["cards"] = new JsonArray(pages.SelectMany(p => CardsOnPage(L(p["id"]))).Select(c => (JsonNode)CardJson(c)).ToArray()),
        };
    }

    /// Who sees a badge: the users and groups of the page it stands on (a drill card: its top card's), and its owner.
    public JsonObject BadgeAccess(JsonObject card)
    {
        var top = card;
        while (LN(top["parentId"]) is { } parent && Card(parent) is { } c) top = c;
        var page = Page(L(top["pageId"])) ?? new JsonObject { ["userIds"] = new JsonArray(), ["groupIds"] = new JsonArray() };
        var shares = page.DeepClone().AsObject();
        shares["id"] = L(card["id"]);
        shares["ownerId"] = L(card["ownerId"]);
        if (Page(L(top["pageId"])) is { } p) ((JsonArray)shares["userIds"]).Add(L(p["ownerId"]));
        var access = Access(shares);
        access["resource"] = new JsonObject { ["id"] = L(card["id"]).ToString(), ["type"] = "badge" };
        return access;
    }

    public JsonObject CustomerState(string name) => Seed["customerStates"]?[name] is JsonValue v
        ? new JsonObject { ["name"] = name, ["value"] = v.ToString() } : null;

    // ---- two-factor -----------------------------------------------------------------------
    public static bool TwoFactorOn(JsonObject u) => u["twoFactor"]?.GetValue<bool>() == true;

    static string PhoneMask(JsonObject u) => System.Text.RegularExpressions.Regex.Replace(S(u, "phoneNumber") ?? "", @"\d(?=.*\d\d)", "*");

    /// Starts a challenge for a user who signed in with the right password (it replaces the user's
    /// earlier one): the code goes to the log.
    public JsonObject TwoFactorChallenge(JsonObject u)
    {
        foreach (var old in _twoFactor.Where(t => t.Value.UserId == L(u["id"])).ToList()) _twoFactor.Remove(old.Key);
        var token = Random(16);
        _twoFactor[token] = (L(u["id"]), RandomNumberGenerator.GetInt32(1000000).ToString("D6"), 0);
        Console.WriteLine($"two-factor code for {S(u, "emailAddress")}: {_twoFactor[token].Code} (text to {PhoneMask(u)})");
        return new JsonObject { ["twoFactorInfo"] = new JsonObject { ["status"] = "REQUIRED", ["token"] = token, ["phoneMask"] = PhoneMask(u) } };
    }

    /// Sends the code of the user's open challenge by mail (to the log); false when none is open.
    public bool MailTwoFactorCode(string email)
    {
        var u = UserByEmail(email);
        if (u == null || !_twoFactor.Values.Any(t => t.UserId == L(u["id"]))) return false;
        Console.WriteLine($"two-factor code for {S(u, "emailAddress")}: {_twoFactor.Values.First(t => t.UserId == L(u["id"])).Code} (mail to {S(u, "emailAddress")})");
        return true;
    }

    /// The user when the code is the challenge's; a challenge ends when used or after three wrong codes.
    public JsonObject ValidateTwoFactor(string token, string code)
    {
        if (token == null || !_twoFactor.TryGetValue(token, out var t)) return null;
        if (t.Code == code?.Trim()) { _twoFactor.Remove(token); return User(t.UserId); }
        if (t.Tries >= 2) _twoFactor.Remove(token); else _twoFactor[token] = t with { Tries = t.Tries + 1 };
        return null;
    }

    /// A session for the user, as the password login answers it.
    public JsonObject NewSession(JsonObject u)
    {
        var sid = Random(16);
        Sessions[sid] = L(u["id"]);
        return new JsonObject
        {
            ["user"] = new JsonObject { ["USER_ID"] = L(u["id"]), ["USER_NAME"] = S(u, "emailAddress"), ["USER_FULLNAME"] = S(u, "displayName"), ["USER_ROLE"] = S(u, "role") },
            ["sid"] = sid, ["customerHash"] = S(Seed, "customer"), ["isCustomerWhitelabeled"] = false, ["systemUser"] = false,
        };
    }

    /// Access tokens listed in the seed (made in the service's own pages, e.g. for SSO users).
    long? SeededTokenOwner(string token) => Ids(Seed["accessTokens"]).FirstOrDefault(t => S(t, "token") == token) is { } t ? L(t["userId"]) : null;

    // ---- single sign-on -------------------------------------------------------------------
    /// The user the identity provider has signed in (the seed's "signOnUser").
    public JsonObject SignOnUser() => User(L(Seed["signOnUser"]));

    static readonly XNamespace Samlp = "urn:oasis:names:tc:SAML:2.0:protocol", Saml = "urn:oasis:names:tc:SAML:2.0:assertion";

    /// A signed SAML response (Base64 XML) naming the user, valid for five minutes, usable once.
    public string SamlResponse(JsonObject u, string issuer)
    {
        var (id, email, until) = ("_" + Random(16), S(u, "emailAddress"), DateTime.UtcNow.AddMinutes(5).ToString("o"));
        var xml = new XElement(Samlp + "Response", new XAttribute(XNamespace.Xmlns + "samlp", Samlp.NamespaceName),
            new XElement(Saml + "Assertion", new XAttribute("ID", id), new XAttribute(XNamespace.Xmlns + "saml", Saml.NamespaceName),
                new XElement(Saml + "Issuer", issuer), new XElement(Saml + "Subject", new XElement(Saml + "NameID", email)),
                new XElement(Saml + "Conditions", new XAttribute("NotOnOrAfter", until)),
                new XElement(Saml + "SignatureValue", Sign($"{id}|{email}|{until}"))));
        return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(xml.ToString(SaveOptions.DisableFormatting)));
    }

    /// The user a SAML response names, when its signature holds and it is neither stale nor used.
    public JsonObject SamlUser(string response)
    {
        try
        {
            var a = XDocument.Parse(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(response ?? ""))).Descendants(Saml + "Assertion").Single();
            var (id, email, until) = ((string)a.Attribute("ID"), (string)a.Element(Saml + "Subject")?.Element(Saml + "NameID"), (string)a.Element(Saml + "Conditions")?.Attribute("NotOnOrAfter"));
            if ((string)a.Element(Saml + "SignatureValue") != Sign($"{id}|{email}|{until}") || DateTime.Parse(until).ToUniversalTime() < DateTime.UtcNow || !_usedAssertions.Add(id)) return null;
            return UserByEmail(email);
        }
        catch (FormatException) { return null; }
        catch (System.Xml.XmlException) { return null; }
        catch (InvalidOperationException) { return null; }
    }

    // ---- OAuth authorization code ---------------------------------------------------------
    public string NewAuthorizationCode(long userId, string clientId, string redirectUri)
    {
        var code = Random(16);
        _oauthCodes[code] = (userId, clientId, redirectUri, DateTime.UtcNow.AddMinutes(5));
        return code;
    }

    /// The token endpoint: an authorization code (used once) or a refresh token for an access token.
    /// Returns the token response, or the OAuth error name.
    public JsonNode TokenGrant(Func<string, string> form)
    {
        long userId; string refresh;
        switch (form("grant_type"))
        {
            case "authorization_code":
                var code = form("code") ?? "";
                if (!_oauthCodes.Remove(code, out var c) || c.Expires < DateTime.UtcNow || c.ClientId != form("client_id") || c.RedirectUri != form("redirect_uri")) return "invalid_grant";
                (userId, refresh) = (c.UserId, Random(24));
                _refreshTokens[refresh] = (c.UserId, c.ClientId);
                break;
            case "refresh_token":
                refresh = form("refresh_token") ?? "";
                if (!_refreshTokens.TryGetValue(refresh, out var r) || r.ClientId != form("client_id") || User(r.UserId) == null) return "invalid_grant";
                userId = r.UserId;
                break;
            default:
                return "unsupported_grant_type";
        }
        return new JsonObject { ["access_token"] = NewToken(userId), ["refresh_token"] = refresh, ["token_type"] = "bearer", ["expires_in"] = 3600 };
    }

    // ---- Labs services --------------------------------------------------------------------
    /// Registers a customer's instance with one of its API keys; the same instance keeps its Labs token.
    public string RegisterLabsCustomer(string domain, string melletraApiKey)
    {
        if (string.IsNullOrEmpty(domain) || melletraApiKey == null || TokenOwner(melletraApiKey) is not { } owner || User(owner) == null) return null;
        return _labsCustomers.TryGetValue(domain, out var token) ? token : _labsCustomers[domain] = Random(20);
    }

    public JsonObject CrudApp(Func<JsonObject, bool> match) => CrudApps.OfType<JsonObject>().FirstOrDefault(match);

    public JsonObject NewCrudApp(string name, long ownerId)
    {
        var app = new JsonObject { ["id"] = NextId().ToString(), ["name"] = name, ["ownerId"] = ownerId };
        CrudApps.Add(app);
        return NewHeaderToken(app);
    }

    /// Gives the application a new header token; the old one stops working.
    public JsonObject NewHeaderToken(JsonObject app)
    {
        app["headerToken"] = Random(20);
        return app;
    }
}
