// Part of the stand-in for the insurer's server: the profile pages (enrolment flags, policy detail and
// policy copy) and the mobile / e-mail change with its one-time code.
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ApiServer.Routes;

public static class ProfileRoutes
{
    /// <summary>SendOTP carries the card in ClientCode, UpdateEmailMobileNo in vchCardID.</summary>
    public sealed class UpdateEmailMobileNo
    {
        public string vchCardID { get; set; }
        public string token { get; set; }
        public string MobileNo { get; set; }
        public string EmailID { get; set; }
        public string UpdateCategory { get; set; }
        public string ClientCode { get; set; }
    }

    static readonly string[] FlagNames = { "DependentFlag", "ParentFlag", "NaturalFlag", "TopUpFlag" };
    static readonly Regex MobilePattern = new(@"^\d{10}$");
    static readonly Regex EmailPattern = new(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    /// <summary>The policy's member whose vchRelation is "Self", or null.</summary>
    public static JsonObject SelfMember(JsonObject policy) =>
        (policy?["Members"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
            .FirstOrDefault(m => string.Equals(Store.Text(m, "vchRelation"), "Self", StringComparison.OrdinalIgnoreCase));

    /// <summary>The enrolment flag ("Show"/"Hide") of a card from enrollment.{card}.Flags; missing means "Hide".</summary>
    public static string Flag(Store store, string card, string name)
    {
        lock (store.Sync)
            return Store.Text(store.Data["enrollment"]?[card]?["Flags"], name) == "Show" ? "Show" : "Hide";
    }

    /// <summary>policyProfile.{card}: BalanceSI (remaining sum insured) and PolicyCopy (whether a copy can be downloaded).</summary>
    static JsonObject ProfileOf(Store store, string card) => store.Data["policyProfile"]?[card] as JsonObject;

    static string CopyFileName(JsonObject policy) => Documents.SafeName(Store.Text(policy, "PolicyNo")) + ".pdf";

    static bool HasCopy(Store store, string card) =>
        ProfileOf(store, card)?["PolicyCopy"] is JsonValue v && v.TryGetValue<bool>(out var b) && b;

    static IResult Answer(string status, string message) => Results.Json(new { Status = status, Message = message });

    /// <summary>Checks the mobile number and/or e-mail that the category needs; null when fine, else the message.</summary>
    static string CheckContact(string category, string mobile, string email)
    {
        var needMobile = category == "0" || category == "2";
        var needEmail = category == "1" || category == "2";
        if (!needMobile && !needEmail) return "Invalid update category.";
        if (needMobile)
        {
            if (mobile.Length == 0) return "Please enter the mobile number.";
            if (!MobilePattern.IsMatch(mobile)) return "Please enter a valid 10 digit mobile number.";
        }
        if (needEmail)
        {
            if (email.Length == 0) return "Please enter the email ID.";
            if (!EmailPattern.IsMatch(email)) return "Please enter a valid email ID.";
        }
        return null;
    }

    public static void Map(WebApplication app, Store store)
    {
        app.MapGet("api/Enrollment/EnrollmentFlag/{card}/{token}", (string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            var item = new JsonObject();
            foreach (var name in FlagNames) item[name] = Flag(store, caller.CardId, name);
            return Results.Json(new JsonObject { ["EnrollementFlagList"] = new JsonArray(item) });
        });

        // The policy card of the profile page. isGroup also decides whether the app shows the
        // "download policy copy" button; an empty PolicyCopyURL makes the app say it is not available.
        app.MapGet("api/Member/ViewProfile/{card}/{token}", (string card, string token, HttpRequest request) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var policy = caller.Policy;
                var self = SelfMember(policy);
                var members = (policy["Members"] as JsonArray)?.Count ?? 0;
                var sumInsured = self?["SumInsured"]?.DeepClone() ?? JsonValue.Create(0);
                var balance = ProfileOf(store, caller.CardId)?["BalanceSI"]?.DeepClone() ?? sumInsured.DeepClone();
                var item = new JsonObject
                {
                    ["InsuredName"] = self != null ? Store.Text(self, "Name") : Store.Text(policy, "ClientName"),
                    ["Product"] = Store.Text(policy, "ProductName"),
                    ["PolicyNumber"] = Store.Text(policy, "PolicyNo"),
                    ["PolicyFrom"] = Store.Text(policy, "PolicyStartDate"),
                    ["PolicyUpto"] = Store.Text(policy, "PolicyEndDate"),
                    ["SumInsured"] = sumInsured,
                    ["mnyBalSI"] = balance,
                    ["vchPolicyTypeCode"] = members > 1 ? "Floater" : "Individual",
                    ["isGroup"] = Store.Text(policy, "Type") == "G",
                    ["PolicyCopyURL"] = HasCopy(store, caller.CardId)
                        ? Documents.BaseUrl(request) + "/PolicyCopy/" + CopyFileName(policy)
                        : "",
                };
                return Results.Json(new JsonObject { ["Policy"] = new JsonArray(item) });
            }
        });

        // The policy copy behind PolicyCopyURL (opened by the device's browser, so no card or token).
        app.MapGet("PolicyCopy/{file}", (string file) =>
        {
            lock (store.Sync)
            {
                var policy = store.Policies.OfType<JsonObject>().FirstOrDefault(p =>
                    string.Equals(CopyFileName(p), file, StringComparison.OrdinalIgnoreCase));
                if (policy == null || !HasCopy(store, Store.Text(policy, "ClientCode"))) return Results.NotFound();
                var lines = new List<string>
                {
                    "Policy No : " + Store.Text(policy, "PolicyNo"),
                    "Product : " + Store.Text(policy, "ProductName"),
                    "Proposer : " + Store.Text(policy, "ClientName"),
                    "Period : " + Store.Text(policy, "PolicyStartDate") + " to " + Store.Text(policy, "PolicyEndDate"),
                    "",
                    "Insured members:",
                };
                foreach (var m in (policy["Members"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    lines.Add("  " + Store.Text(m, "Name") + " (" + Store.Text(m, "vchRelation") + "), card " +
                              Store.Text(m, "CardNo") + ", sum insured Rs. " + Store.Text(m, "SumInsured"));
                return Documents.PdfResult("Policy Schedule (copy)", lines);
            }
        });

        // A new random 6-digit code for each request. The app keeps Message as the expected code
        // and compares it on the device. Each code sent is kept in "sentCodes" (to, code), as the
        // SMS or mail that the member reads.
        app.MapPost("api/Member/SendOTP", (UpdateEmailMobileNo body) =>
        {
            var caller = store.Authenticate(body?.ClientCode, body?.token);
            if (caller == null) return Store.Refused();
            var category = (body.UpdateCategory ?? "").Trim();
            var problem = CheckContact(category, (body.MobileNo ?? "").Trim(), (body.EmailID ?? "").Trim());
            if (problem != null) return Answer("Failure", problem);
            var code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
            lock (store.Sync)
            {
                if (store.Data["sentCodes"] is not JsonArray sent) store.Data["sentCodes"] = sent = new JsonArray();
                sent.Add(new JsonObject { ["To"] = category == "1" ? body.EmailID : body.MobileNo, ["Code"] = code });
            }
            return Answer("Success", code);
        });

        // UpdateCategory "0" mobile, "1" e-mail, "2" both; the policy's "Self" member changes, so
        // ViewMember shows the new values from then on.
        app.MapPost("api/Member/UpdateEmailMobileNo", (UpdateEmailMobileNo body) =>
        {
            var caller = store.Authenticate(body?.vchCardID, body?.token);
            if (caller == null) return Store.Refused();
            var category = (body.UpdateCategory ?? "").Trim();
            var mobile = (body.MobileNo ?? "").Trim();
            var email = (body.EmailID ?? "").Trim();
            var problem = CheckContact(category, mobile, email);
            if (problem != null) return Answer("Failure", problem);
            lock (store.Sync)
            {
                var self = SelfMember(caller.Policy);
                if (self == null) return Answer("Failure", "Member details not found.");
                if (category != "1") self["MobileNo"] = mobile;
                if (category != "0") self["EmailID"] = email;
            }
            return Answer("Success", category switch
            {
                "0" => "Mobile number updated successfully.",
                "1" => "Email ID updated successfully.",
                _ => "Mobile number and email ID updated successfully.",
            });
        });
    }
}
