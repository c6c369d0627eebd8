// Part of the stand-in for the insurer's server: login, policy list and policy switch.
using System.Security.Cryptography;
using System.Text;

namespace ApiServer.Routes;

public static class LoginRoutes
{
    public sealed class LoginApiRequestModel
    {
        public string UID { get; set; }
        public string UserPass { get; set; }
    }

    public sealed class AccountToken
    {
        public string UID { get; set; }
    }

    /// <summary>The form of a password that EncryptData hands out and AuthUserName checks: SHA-256, lower-case hex.</summary>
    public static string Digest(string password) =>
        Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password))).ToLowerInvariant();

    static readonly UTF8Encoding StrictUtf8 = new(false, true);

    public static void Map(WebApplication app, Store store)
    {
        // GET EncryptData/{base64 of the UTF-8 password}; base64 may hold '/', hence the catch-all.
        app.MapGet("api/Login/EncryptData/{**pass}", (string pass) =>
        {
            var message = "";
            try
            {
                var text = StrictUtf8.GetString(Convert.FromBase64String(Uri.UnescapeDataString(pass ?? "")));
                if (text.Length > 0) message = Digest(text);
            }
            catch (FormatException) { }
            catch (ArgumentException) { }
            return Results.Json(new { Message = message });
        });

        app.MapPost("api/Login/AuthUserName", (LoginApiRequestModel body) =>
        {
            var user = store.FindUser(body?.UID);
            var password = Store.Text(user, "Password");
            if (user == null || password.Length == 0 ||
                !string.Equals(body.UserPass, Digest(password), StringComparison.OrdinalIgnoreCase))
                return Results.Json(new { status = "1", MSGCODE = "Invalid user name or password." });

            var policies = store.PoliciesOf(user);
            if (policies.Count == 0)
                return Results.Json(new { status = "1", MSGCODE = "No active policy found." });

            // The first policy's card is the login card; with several policies the app then asks
            // for the policy list and switches with SetAccountToken.
            var first = policies[0];
            var card = Store.Text(first, "ClientCode");
            var several = policies.Count > 1;
            return Results.Json(new
            {
                status = "",
                MSGCODE = "",
                CardId = card,
                vchTokenNumber = store.IssueToken(user, card),
                Type = Store.Text(first, "Type"),
                vchCorporateGroupID = Store.Text(user, "CorporateGroupID"),
                vchemployeenumber = Store.Text(user, "EmployeeNo"),
                PolicyInfoId = Store.Text(first, "PolicyInfoId"),
                PolicyCount = policies.Count,
                InsurerId = several ? Store.Text(user, "InsurerId") : Store.Text(first, "ClientId"),
                PerposerName = several ? Store.Text(user, "Name") : Store.Text(first, "ClientName"),
                PolicyNo = Store.Text(first, "PolicyNo"),
                ProductName = Store.Text(first, "ProductName"),
            });
        });

        // GET PolicyList/{card}/{CorporateGroupID}/{EmployeeNo}/{token}. The group id and employee
        // number are empty for retail members, so the path is split by hand: first piece is the
        // card, last is the token.
        app.MapGet("api/Login/PolicyList/{**rest}", (string rest) =>
        {
            var parts = (rest ?? "").Split('/');
            if (parts.Length < 2) return Store.Refused();
            var caller = store.Authenticate(parts[0], parts[^1]);
            if (caller == null) return Store.Refused();
            var list = store.PoliciesOf(caller.User).Select(p => new
            {
                ClientCode = Store.Text(p, "ClientCode"),
                ClientId = Store.Text(p, "ClientId"),
                ClientName = Store.Text(p, "ClientName"),
                PolicyInfoId = Store.Text(p, "PolicyInfoId"),
                PolicyNo = Store.Text(p, "PolicyNo"),
                PolicyType = Store.Text(p, "Type") == "G" ? "Group" : "Retail",
                ProductName = Store.Text(p, "ProductName"),
            }).ToList();
            return Results.Json(new { PolicyList = list });
        });

        // POST SetAccountToken {UID = ClientCode}. The app sends no card or token here, so the
        // only check is that the ClientCode is known. The new token is valid for that ClientCode,
        // which the app stores as its card id.
        app.MapPost("api/Login/SetAccountToken", (AccountToken body) =>
        {
            var card = body?.UID?.Trim();
            var policy = store.FindPolicy(card);
            var user = store.OwnerOf(card);
            if (policy == null || user == null)
                return Results.Json(new { vchTokenNumber = (string)null });
            return Results.Json(new { vchTokenNumber = store.IssueToken(user, Store.Text(policy, "ClientCode")) });
        });
    }
}
