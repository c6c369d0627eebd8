// Part of the stand-in for the insurer's server: e-cards (list, member card, the encrypted e-card
// letter page), downloadable forms, group policy benefit documents and the wellness log.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace ApiServer.Routes;

public static class ECardRoutes
{
    public sealed class SaveURLData
    {
        public string CardID { get; set; }
        public string token { get; set; }
        public string URL { get; set; }
        public string Salt { get; set; }
    }

    public sealed class Wellness
    {
        public string App { get; set; }
        public string ModuleType { get; set; }
        public string SecureIVKey { get; set; }
        public string Token { get; set; }
    }

    const string ECardPage = "/hbfgletter/cECardOnline.aspx";

    static IResult CommonResponse(int code, string message) => Results.Json(new { Code = code, Message = message });

    static IResult NullBody() => Results.Content("null", "application/json");

    static JsonArray ListAt(Store store, string key)
    {
        if (store.Data[key] is JsonArray list) return list;
        list = new JsonArray();
        store.Data[key] = list;
        return list;
    }

    static JsonObject MemberByCardNo(JsonObject policy, string cardNo) =>
        (policy?["Members"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
            .FirstOrDefault(m => string.Equals(Store.Text(m, "CardNo"), cardNo, StringComparison.OrdinalIgnoreCase));

    /// <summary>ecard.Sex.{CardNo} from the data; else what the relation implies; else "".</summary>
    static string SexOf(Store store, JsonObject member)
    {
        var given = Store.Text(store.Data["ecard"]?["Sex"], Store.Text(member, "CardNo"));
        if (given.Length > 0) return given;
        return Store.Text(member, "vchRelation").ToLowerInvariant() switch
        {
            "son" or "father" or "father-in-law" or "brother" => "Male",
            "daughter" or "mother" or "mother-in-law" or "sister" => "Female",
            _ => "",
        };
    }

    /// <summary>"/path?query" of a URL that may be absolute ("http://host:port/path?query") or already a path.</summary>
    static string PathAndQuery(string url)
    {
        url ??= "";
        var scheme = url.IndexOf("://", StringComparison.Ordinal);
        if (scheme < 0) return url.StartsWith('/') ? url : "/" + url;
        var slash = url.IndexOf('/', scheme + 3);
        return slash < 0 ? "/" : url[slash..];
    }

    /// <summary>
    /// The SaveEncriptURL entry ({CardID, Salt, URL}) whose URL is the one requested (path + "?" +
    /// raw query; escapes compared decoded), the latest if several, or null. For any letter page.
    /// </summary>
    public static JsonObject FindSavedUrl(Store store, HttpRequest request)
    {
        var requested = Uri.UnescapeDataString(request.Path.Value + request.QueryString.Value);
        lock (store.Sync)
            return (store.Data["savedUrls"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().Reverse()
                .FirstOrDefault(e => string.Equals(Uri.UnescapeDataString(PathAndQuery(Store.Text(e, "URL"))), requested, StringComparison.Ordinal))
                ?.DeepClone().AsObject();
    }

    /// <summary>
    /// The card that saved the requested letter link and the decrypted query as name/value pairs,
    /// or null when the link was never saved or does not decrypt with its salt.
    /// </summary>
    public static (string Card, Dictionary<string, string> Query)? ResolveLetterLink(Store store, HttpRequest request)
    {
        var entry = FindSavedUrl(store, request);
        if (entry == null) return null;
        var plain = QueryCipher.Decrypt((request.QueryString.Value ?? "").TrimStart('?'), Store.Text(entry, "Salt"));
        if (plain == null) return null;
        var query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var pair in plain.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var eq = pair.IndexOf('=');
            if (eq > 0) query[pair[..eq]] = Uri.UnescapeDataString(pair[(eq + 1)..]);
        }
        return (Store.Text(entry, "CardID"), query);
    }

    static JsonObject ECardMember(Store store, JsonObject policy, JsonObject member) => new()
    {
        ["insurerName"] = Store.Text(store.Data["ecard"], "InsurerName"),
        ["intClientId"] = int.TryParse(Store.Text(policy, "ClientId"), out var id) ? id : 0,
        ["Name"] = Store.Text(member, "Name"),
        ["Age"] = int.TryParse(Store.Text(member, "Age"), out var age) ? age : 0,
        ["Sex"] = SexOf(store, member),
        ["Relation"] = Store.Text(member, "vchRelation"),
        ["CardNo"] = Store.Text(member, "CardNo"),
        ["PolicyFrom"] = Store.Text(policy, "PolicyStartDate"),
        ["PolicyUpto"] = Store.Text(policy, "PolicyEndDate"),
        ["PhotoPath"] = "",
        ["PolicyNumber"] = Store.Text(policy, "PolicyNo"),
        ["InsuredName"] = Store.Text(policy, "ClientName"),
        ["CardURL"] = "",
    };

    static string Html(string title, IEnumerable<(string Label, string Value)> rows)
    {
        var sb = new StringBuilder();
        sb.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>").Append(WebUtility.HtmlEncode(title))
          .Append("</title></head><body><h1>").Append(WebUtility.HtmlEncode(title)).Append("</h1><table>");
        foreach (var (label, value) in rows)
            sb.Append("<tr><th align=\"left\">").Append(WebUtility.HtmlEncode(label)).Append("</th><td>")
              .Append(WebUtility.HtmlEncode(value)).Append("</td></tr>");
        sb.Append("</table></body></html>");
        return sb.ToString();
    }

    public static void Map(WebApplication app, Store store)
    {
        app.MapGet("api/ECard/ECard/{card}/{token}", (string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var list = new JsonArray();
                foreach (var m in (caller.Policy["Members"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    list.Add(new JsonObject { ["CardNo"] = Store.Text(m, "CardNo"), ["Name"] = Store.Text(m, "Name") });
                return Results.Json(new JsonObject { ["ECard"] = list });
            }
        });

        // GET ECardMember/{member CardNo}/{card}/{token}: one member of the caller's policy; JSON
        // null for a card number that is not on it.
        app.MapGet("api/ECard/ECardMember/{cardNo}/{card}/{token}", (string cardNo, string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var member = MemberByCardNo(caller.Policy, cardNo);
                return member == null ? NullBody() : Results.Json(ECardMember(store, caller.Policy, member));
            }
        });

        // The app saves the encrypted letter link with its salt before opening it; the letter
        // pages find it again by URL (see FindSavedUrl).
        app.MapPost("api/ECard/SaveEncriptURL", (SaveURLData body) =>
        {
            var caller = store.Authenticate(body?.CardID, body?.token);
            if (caller == null) return Store.Refused();
            var url = (body.URL ?? "").Trim();
            var salt = (body.Salt ?? "").Trim();
            if (salt.Length == 0) return CommonResponse(400, "Salt is required.");
            if (!url.Contains('?')) return CommonResponse(400, "A URL with an encrypted query is required.");
            lock (store.Sync)
            {
                var list = ListAt(store, "savedUrls");
                foreach (var old in list.OfType<JsonObject>().Where(e => Store.Text(e, "URL") == url).ToList())
                    list.Remove(old);
                list.Add(new JsonObject
                {
                    ["CardID"] = caller.CardId,
                    ["Salt"] = salt,
                    ["URL"] = url,
                    ["SavedAtUtc"] = DateTime.UtcNow.ToString("o"),
                });
            }
            return CommonResponse(200, "URL saved successfully.");
        });

        // GET /hbfgletter/cECardOnline.aspx?{encrypted "iType=1&SearchTxt={CardNo}"}: the e-card
        // letter, opened by the device's browser. Unknown, unsaved or undecryptable links: 404.
        app.MapGet(ECardPage, (HttpRequest request) =>
        {
            var link = ResolveLetterLink(store, request);
            if (link == null) return Results.NotFound();
            var (card, query) = link.Value;
            if (!query.TryGetValue("iType", out var type) || type != "1" || !query.TryGetValue("SearchTxt", out var cardNo))
                return Results.NotFound();
            lock (store.Sync)
            {
                var policy = store.FindPolicy(card);
                var member = MemberByCardNo(policy, cardNo);
                if (member == null) return Results.NotFound();
                var html = Html("E-Card", new[]
                {
                    ("Insurer", Store.Text(store.Data["ecard"], "InsurerName")),
                    ("Member Name", Store.Text(member, "Name")),
                    ("Card No", Store.Text(member, "CardNo")),
                    ("Relation", Store.Text(member, "vchRelation")),
                    ("Age / Sex", Store.Text(member, "Age") + " / " + SexOf(store, member)),
                    ("Policy No", Store.Text(policy, "PolicyNo")),
                    ("Product", Store.Text(policy, "ProductName")),
                    ("Proposer", Store.Text(policy, "ClientName")),
                    ("Policy Period", Store.Text(policy, "PolicyStartDate") + " to " + Store.Text(policy, "PolicyEndDate")),
                    ("Sum Insured", Store.Text(member, "SumInsured")),
                });
                return Results.Content(html, "text/html; charset=utf-8");
            }
        });

        // Forms for the caller's kind of policy (downloadForms[].PolicyTypes); JSON null when none.
        app.MapGet("api/Forms/DownloadForm/{card}/{token}", (string card, string token, HttpRequest request) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var type = Store.Text(caller.Policy, "Type");
                var list = new JsonArray();
                foreach (var f in (store.Data["downloadForms"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                {
                    var types = (f["PolicyTypes"] as JsonArray)?.Select(t => t?.ToString()).ToList();
                    if (types != null && !types.Contains(type)) continue;
                    list.Add(new JsonObject
                    {
                        ["PageName"] = Store.Text(f, "PageName"),
                        ["PageLink"] = Documents.BaseUrl(request) + "/Forms/" + Store.Text(f, "FormId") + ".pdf",
                    });
                }
                return list.Count == 0 ? NullBody() : Results.Json(new JsonObject { ["DownloadFormList"] = list });
            }
        });

        // The form behind PageLink (opened by the device's browser, so no card or token).
        app.MapGet("Forms/{file}", (string file) =>
        {
            lock (store.Sync)
            {
                var form = (store.Data["downloadForms"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                    .FirstOrDefault(f => string.Equals(Store.Text(f, "FormId") + ".pdf", file, StringComparison.OrdinalIgnoreCase));
                if (form == null) return Results.NotFound();
                var lines = (form["Lines"] as JsonArray ?? new JsonArray()).Select(l => l?.ToString() ?? "").ToList();
                return Documents.PdfResult(Store.Text(form, "PageName"), lines);
            }
        });

        // GET PolicyBenefit/{CorporateGroupID}/{EmployeeNo}/{card}/{card}/{token}. Retail members
        // have an empty group id and employee number, so the path is split by hand from the end.
        // Documents exist only for group policies whose group id and employee number are the
        // member's; otherwise the body is JSON null ("no records" in the app).
        app.MapGet("api/Forms/PolicyBenefit/{**rest}", (string rest, HttpRequest request) =>
        {
            var parts = (rest ?? "").Split('/');
            if (parts.Length < 3) return Store.Refused();
            var caller = store.Authenticate(parts[^3], parts[^1]);
            if (caller == null || store.OwnerOf(parts[^2]) != caller.User) return Store.Refused();
            var group = parts.Length >= 5 ? parts[^5] : "";
            var employee = parts.Length >= 4 ? parts[^4] : "";
            lock (store.Sync)
            {
                if (Store.Text(caller.Policy, "Type") != "G" ||
                    !string.Equals(group, Store.Text(caller.User, "CorporateGroupID"), StringComparison.OrdinalIgnoreCase) ||
                    !string.Equals(employee, Store.Text(caller.User, "EmployeeNo"), StringComparison.OrdinalIgnoreCase))
                    return NullBody();
                var docs = (store.Data["policyBenefits"]?[caller.CardId] as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
                if (docs.Count == 0) return NullBody();
                var list = new JsonArray();
                foreach (var d in docs)
                    list.Add(new JsonObject
                    {
                        ["PolicyNumber"] = Store.Text(caller.Policy, "PolicyNo"),
                        ["UploadedBy"] = Store.Text(d, "UploadedBy"),
                        ["createddate"] = Store.Text(d, "createddate"),
                        ["FilePath"] = Documents.BaseUrl(request) + "/BenefitDocs/" + Uri.EscapeDataString(caller.CardId) + "/" + Store.Text(d, "DocId") + ".pdf",
                    });
                return Results.Json(new JsonObject { ["PolicybenefitList"] = list });
            }
        });

        // The benefit document behind FilePath (opened by the device's browser, so no card or token).
        app.MapGet("BenefitDocs/{card}/{file}", (string card, string file) =>
        {
            lock (store.Sync)
            {
                var policy = store.FindPolicy(card);
                var doc = (store.Data["policyBenefits"]?[Store.Text(policy, "ClientCode")] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                    .FirstOrDefault(d => string.Equals(Store.Text(d, "DocId") + ".pdf", file, StringComparison.OrdinalIgnoreCase));
                if (policy == null || doc == null) return Results.NotFound();
                var lines = new List<string> { "Policy No : " + Store.Text(policy, "PolicyNo"), "Product : " + Store.Text(policy, "ProductName"), "" };
                lines.AddRange((doc["Lines"] as JsonArray ?? new JsonArray()).Select(l => l?.ToString() ?? ""));
                return Documents.PdfResult(Store.Text(doc, "Title"), lines);
            }
        });

        // POST WellnessLog: the app sends no card or token here (App, ModuleType, SecureIVKey, Token
        // only). Each accepted entry is appended to Data["wellnessLog"].
        app.MapPost("api/Home/WellnessLog", (Wellness body) =>
        {
            if (body == null || string.IsNullOrWhiteSpace(body.ModuleType))
                return CommonResponse(400, "ModuleType is required.");
            lock (store.Sync)
                ListAt(store, "wellnessLog").Add(new JsonObject
                {
                    ["App"] = body.App ?? "",
                    ["ModuleType"] = body.ModuleType,
                    ["SecureIVKey"] = body.SecureIVKey ?? "",
                    ["Token"] = body.Token ?? "",
                    ["LoggedAtUtc"] = DateTime.UtcNow.ToString("o"),
                });
            return CommonResponse(200, "Wellness log saved.");
        });
    }
}
