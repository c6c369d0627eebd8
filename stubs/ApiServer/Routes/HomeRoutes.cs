// Part of the stand-in for the insurer's server: the home page calls and the password change.
using System.Text.Json.Nodes;

namespace ApiServer.Routes;

public static class HomeRoutes
{
    public sealed class ChangePassword
    {
        public string CardID { get; set; }
        public string token { get; set; }
        public string Password { get; set; }
        public string ClientProfileId { get; set; }
        public string OldPassword { get; set; }
        public string vchIPAddress { get; set; }
    }

    /// <summary>The policy's insured members; policy-wide fields (PId, Type, PolicyNo, dates) come from the policy.</summary>
    public static JsonArray MembersOf(JsonObject policy)
    {
        var result = new JsonArray();
        foreach (var m in (policy["Members"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
        {
            var member = m.DeepClone().AsObject();
            member["PId"] ??= Store.Text(policy, "PolicyInfoId");
            member["Type"] ??= Store.Text(policy, "Type");
            member["PolicyNo"] ??= Store.Text(policy, "PolicyNo");
            member["PolicyStartDate"] ??= Store.Text(policy, "PolicyStartDate");
            member["PolicyEndDate"] ??= Store.Text(policy, "PolicyEndDate");
            result.Add(member);
        }
        return result;
    }

    public static void Map(WebApplication app, Store store)
    {
        app.MapGet("api/Member/ViewMember/{card}/{token}", (string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
                return Results.Json(new JsonObject { ["Member"] = MembersOf(caller.Policy) });
        });

        // GET Notification/{card}/{card}/{token}: the app sends its card id twice; the first is
        // checked with the token, the second names whose notifications (it must be the same member).
        // No notifications: the body is JSON null, which is what makes the app show "No Record Found."
        app.MapGet("api/Home/Notification/{card}/{forCard}/{token}", (string card, string forCard, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null || store.OwnerOf(forCard) != caller.User) return Store.Refused();
            lock (store.Sync)
            {
                var list = (caller.User["Notifications"] as JsonArray)?.DeepClone().AsArray();
                if (list == null || list.Count == 0) return Results.Content("null", "application/json");
                return Results.Json(new JsonObject { ["NotificationList"] = list });
            }
        });

        // GET AppUpdate/{platform}: the app sends no card or token here.
        app.MapGet("api/Home/AppUpdate/{platform}", (string platform) =>
            Results.Json(new { MobileVersion = new[] { new { VersionName = Store.Text(store.Settings, "AppVersion") } } }));

        app.MapGet("api/Home/FirstTimePasswordChanged/{card}/{token}", (string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
                return Results.Json(new { PasswordChanged = caller.User["PasswordChanged"] is JsonValue v && v.TryGetValue<bool>(out var b) && b });
        });

        app.MapGet("api/Home/SystemDowntime/{card}/{token}", (string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var d = store.Settings["Downtime"];
                return Results.Json(new
                {
                    Data = new
                    {
                        IsScheduled = Store.Text(d, "IsScheduled") == "1" ? "1" : "0",
                        Title = Store.Text(d, "Title"),
                        msg = Store.Text(d, "msg"),
                    }
                });
            }
        });

        // POST ChangesPassword: OldPassword and Password arrive as typed (not digested).
        app.MapPost("api/Member/ChangesPassword", (ChangePassword body) =>
        {
            var caller = store.Authenticate(body?.CardID, body?.token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                if (body.OldPassword != Store.Text(caller.User, "Password"))
                    return Results.Json(new { Status = "Failure", Message = "Old password is incorrect." });
                if (string.IsNullOrWhiteSpace(body.Password))
                    return Results.Json(new { Status = "Failure", Message = "New password is required." });
                if (body.Password == body.OldPassword)
                    return Results.Json(new { Status = "Failure", Message = "New password must be different from the old password." });
                caller.User["Password"] = body.Password;
                caller.User["PasswordChanged"] = true;
                return Results.Json(new { Status = "Success", Message = "Password changed successfully." });
            }
        });
    }
}
