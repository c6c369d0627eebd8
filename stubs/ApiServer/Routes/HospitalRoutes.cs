// Part of the stand-in for the insurer's server: states and cities, hospital search and details,
// branch search and details, and the escalation matrix.
using System.Text.Json.Nodes;

namespace ApiServer.Routes;

/// <summary>
/// Data: "states" (StateId, State_Name, Cities [CityId, CityName]), "hospitals" (NspId, Name, StateId,
/// CityId, Address, Pin, PhoneNumberDialerCode, ContactNumberBumber, Fax, Networks = the lines of
/// business, "Group" and/or "Retail", whose network the hospital is in), "branches" (BranchId,
/// BranchShortName, BranchName, Contact_Person, Address, City, State, Pin, Contact_No, Fax_No, Email)
/// and "escalationMatrix".{G|R} (vchLebel, vchEmail).
/// </summary>
public static class HospitalRoutes
{
    static JsonArray Items(Store store, string key) => store.Data[key] as JsonArray ?? new JsonArray();

    static bool Same(string a, string b) => ClaimRoutes.Same(a, b);

    static JsonObject State(Store store, string stateId) =>
        Items(store, "states").OfType<JsonObject>().FirstOrDefault(s => Store.Text(s, "StateId") == stateId);

    static JsonObject City(JsonObject state, string cityId) =>
        (state?["Cities"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().FirstOrDefault(c => Store.Text(c, "CityId") == cityId);

    static JsonObject Hospital(Store store, string nspId) =>
        Items(store, "hospitals").OfType<JsonObject>().FirstOrDefault(h => Same(Store.Text(h, "NspId"), nspId));

    static bool InNetwork(JsonObject hospital, string lob) =>
        (hospital["Networks"] as JsonArray ?? new JsonArray()).Any(n => Same(n?.ToString(), lob));

    /// <summary>Street address, city, state and PIN of a hospital as one line.</summary>
    static string FullAddress(Store store, JsonObject h)
    {
        var state = State(store, Store.Text(h, "StateId"));
        var city = City(state, Store.Text(h, "CityId"));
        return Store.Text(h, "Address") + ", " + Store.Text(city, "CityName") + ", " + Store.Text(state, "State_Name") + " - " + Store.Text(h, "Pin");
    }

    /// <summary>
    /// Hospitals of a city of a state. kind "Reimbursement" (the claim form) lists every hospital there,
    /// network or not; anything else (the search form sends "null") lists the hospitals in the network
    /// of the line of business ("Group" or "Retail"). A name other than "null" keeps the hospitals
    /// whose name contains it (case-insensitive).
    /// </summary>
    static IResult Search(Store store, string cityId, string stateId, string name, string kind, string lob)
    {
        lock (store.Sync)
        {
            var list = new JsonArray();
            var state = State(store, stateId);
            if (state == null || City(state, cityId) == null || (!Same(lob, "Group") && !Same(lob, "Retail")))
                return Results.Json(list);
            var part = Same(name, "null") ? "" : (name ?? "").Trim();
            var everyHospital = Same(kind, "Reimbursement");
            foreach (var h in Items(store, "hospitals").OfType<JsonObject>())
            {
                if (Store.Text(h, "StateId") != stateId || Store.Text(h, "CityId") != cityId) continue;
                if (!everyHospital && !InNetwork(h, lob)) continue;
                if (part.Length > 0 && !Store.Text(h, "Name").Contains(part, StringComparison.OrdinalIgnoreCase)) continue;
                list.Add(new JsonObject { ["NspId"] = Store.Text(h, "NspId"), ["Name"] = Store.Text(h, "Name") });
            }
            return Results.Json(list);
        }
    }

    /// <summary>The branch e-mail as the app parses it: the text between the first '&gt;' and the next '&lt;'.</summary>
    static string EmailLink(string email) => "<a href=\"mailto:" + email + "\">" + email + "</a>";

    public static void Map(WebApplication app, Store store)
    {
        app.MapGet("api/Hospital/State/{card}/{token}", (string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var list = new JsonArray();
                foreach (var s in Items(store, "states").OfType<JsonObject>())
                    list.Add(new JsonObject { ["StateId"] = Store.Text(s, "StateId"), ["State_Name"] = Store.Text(s, "State_Name") });
                return Results.Json(list);
            }
        });

        // GET City/{stateId}/{card}/{token}: [] for an unknown state.
        app.MapGet("api/Hospital/City/{stateId}/{card}/{token}", (string stateId, string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var list = new JsonArray();
                foreach (var c in (State(store, stateId)?["Cities"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    list.Add(new JsonObject { ["CityId"] = Store.Text(c, "CityId"), ["CityName"] = Store.Text(c, "CityName") });
                return Results.Json(list);
            }
        });

        // Search form: {city}/{state}/{name|null}/null/{Group|Retail}/{card}/{token};
        // claim form:  {city}/{state}/null/Reimbursement/{Group|Retail}/{card}/{token}.
        app.MapGet("api/Hospital/Hospital/{cityId}/{stateId}/{name}/{kind}/{lob}/{card}/{token}",
            (string cityId, string stateId, string name, string kind, string lob, string card, string token) =>
            {
                var caller = store.Authenticate(card, token);
                if (caller == null) return Store.Refused();
                return Search(store, cityId, stateId, name, kind, lob);
            });

        // The search page's unused FillHospitalData omits the Group/Retail piece: the caller's policy decides.
        app.MapGet("api/Hospital/Hospital/{cityId}/{stateId}/{name}/{kind}/{card}/{token}",
            (string cityId, string stateId, string name, string kind, string card, string token) =>
            {
                var caller = store.Authenticate(card, token);
                if (caller == null) return Store.Refused();
                return Search(store, cityId, stateId, name, kind, Store.Text(caller.Policy, "Type") == "G" ? "Group" : "Retail");
            });

        // GET HospitalAddress/{NspId}/{card}/{token}: [{vchAddress}], [] for an unknown hospital.
        app.MapGet("api/Hospital/HospitalAddress/{nspId}/{card}/{token}", (string nspId, string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var h = Hospital(store, nspId);
                var list = new JsonArray();
                if (h != null) list.Add(new JsonObject { ["vchAddress"] = FullAddress(store, h) });
                return Results.Json(list);
            }
        });

        // GET HospitalDetails/{NspId}/null/{card}/{token}: the second piece is always "null" from the app.
        app.MapGet("api/Hospital/HospitalDetails/{nspId}/{unused}/{card}/{token}", (string nspId, string unused, string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var h = Hospital(store, nspId);
                var list = new JsonArray();
                if (h != null)
                {
                    var state = State(store, Store.Text(h, "StateId"));
                    list.Add(new JsonObject
                    {
                        ["HospitalName"] = Store.Text(h, "Name"),
                        ["Address"] = Store.Text(h, "Address") + " - " + Store.Text(h, "Pin"),
                        ["City"] = Store.Text(City(state, Store.Text(h, "CityId")), "CityName"),
                        ["State"] = Store.Text(state, "State_Name"),
                        ["PhoneNumberDialerCode"] = Store.Text(h, "PhoneNumberDialerCode"),
                        ["ContactNumberBumber"] = Store.Text(h, "ContactNumberBumber"),
                        ["Fax"] = Store.Text(h, "Fax"),
                    });
                }
                return Results.Json(list);
            }
        });

        // GET BranchSearch/{term}/{card}/{token}. The app sends "a" for an empty box, so "a" lists
        // every branch; any other term keeps the branches whose short name, name, city or state
        // contains it or whose PIN starts with it.
        app.MapGet("api/Branch/BranchSearch/{term}/{card}/{token}", (string term, string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            term = (term ?? "").Trim();
            lock (store.Sync)
            {
                var list = new JsonArray();
                foreach (var b in Items(store, "branches").OfType<JsonObject>())
                {
                    var match = term == "a" ||
                        new[] { "BranchShortName", "BranchName", "City", "State" }.Any(k => Store.Text(b, k).Contains(term, StringComparison.OrdinalIgnoreCase)) ||
                        (term.Length > 0 && term.All(char.IsDigit) && Store.Text(b, "Pin").StartsWith(term, StringComparison.Ordinal));
                    if (term.Length > 0 && match)
                        list.Add(new JsonObject { ["BranchId"] = b["BranchId"]?.DeepClone(), ["BranchShortName"] = Store.Text(b, "BranchShortName") });
                }
                return Results.Json(list);
            }
        });

        // GET BranchDetails/{BranchId}/{card}/{token}: [] for an unknown branch.
        app.MapGet("api/Branch/BranchDetails/{branchId}/{card}/{token}", (string branchId, string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var list = new JsonArray();
                var b = Items(store, "branches").OfType<JsonObject>().FirstOrDefault(x => Store.Text(x, "BranchId") == branchId);
                if (b != null)
                {
                    var address = Store.Text(b, "Address") + ", " + Store.Text(b, "City") + ", " + Store.Text(b, "State") + " - " + Store.Text(b, "Pin");
                    list.Add(new JsonObject
                    {
                        ["BranchName"] = Store.Text(b, "BranchName"),
                        ["Contact_Person"] = Store.Text(b, "Contact_Person"),
                        ["Address"] = address,
                        ["Contact_No"] = Store.Text(b, "Contact_No"),
                        ["Fax_No"] = Store.Text(b, "Fax_No"),
                        ["Email"] = EmailLink(Store.Text(b, "Email")),
                        ["GoogleURl"] = "https://maps.google.com/?q=" + Uri.EscapeDataString(address),
                    });
                }
                return Results.Json(list);
            }
        });

        // GET EscalationDetail/{card}/{token}: the levels for the caller's kind of policy (G or R).
        app.MapGet("api/Branch/EscalationDetail/{card}/{token}", (string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var list = new JsonArray();
                foreach (var e in (store.Data["escalationMatrix"]?[Store.Text(caller.Policy, "Type")] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    list.Add(new JsonObject { ["vchLebel"] = Store.Text(e, "vchLebel"), ["vchEmail"] = Store.Text(e, "vchEmail") });
                return Results.Json(list);
            }
        });
    }
}
