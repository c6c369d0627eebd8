// Part of the stand-in for the insurer's server: enrolment of dependents, natural dependents (with a
// certificate), parents (with a premium) and the top-up, each with its final submission.
using System.Globalization;
using System.Text.Json.Nodes;

namespace ApiServer.Routes;

/// <summary>
/// Reference data (relations, genders, age bands, rate tables, GST) is in data.json "enrollmentSetup";
/// per-card state is in "enrollment".{card}: Flags, Self, Dependents, NaturalDependents, Parents,
/// TopUp and the *Submitted locks. Ages are always computed from the date of birth, premiums from
/// the rate tables (what the app sends as premium is not trusted).
/// </summary>
public static class EnrollmentRoutes
{
    public sealed class SaveDependent
    {
        public string CardID { get; set; }
        public string token { get; set; }
        public string Relationship { get; set; }
        public string Gender { get; set; }
        public int Age { get; set; }
        public string DateofBirth { get; set; }
        public string intcreatedBy { get; set; }
        public string vchIPAddress { get; set; }
        public string DateOfMarraige { get; set; }
        public string DependentName { get; set; }
        public string vchselfremark { get; set; }
        public string vchRelationCode { get; set; }
        public string DependentId { get; set; }
        public string BtnName { get; set; }
        public double mnySuminsured { get; set; }
        public double Parent_Premium { get; set; }
        public double Parent_GST { get; set; }
        public double Parent_Total { get; set; }
        public double mnyTopUpSI { get; set; }
        public string Attachment { get; set; }
        public string Attachment_FileName { get; set; }
        public string UserId { get; set; }
    }

    /// <summary>Delete (Flag "D") and final submission (Flag "V", Flag1 "DS"/"PS") requests.</summary>
    public sealed class DependentData
    {
        public string CardId { get; set; }
        public string token { get; set; }
        public int DependentId { get; set; }
        public string Flag { get; set; }
        public string Flag1 { get; set; }
        public string intcreatedBy { get; set; }
        public string vchIPAddress { get; set; }
    }

    public sealed class SaveTopUP
    {
        public string enumTopUPPremium { get; set; }
        public string intcreatedBy { get; set; }
        public int intTopUpFinalSubmitted { get; set; }
        public int mnyTopUpSI { get; set; }
        public string token { get; set; }
        public double TopUp_GST { get; set; }
        public double TopUpPremium { get; set; }
        public double TotalTopUp_Premium { get; set; }
        public string vchCardID { get; set; }
        public string vchclientcode { get; set; }
        public string vchIPAddress { get; set; }
    }

    /// <summary>One enrolment list: where its rows and lock live, which flag opens it, which relations it allows.</summary>
    sealed record Section(string ListKey, string SubmittedKey, string FlagName, string RelationsKey, string Noun);

    static readonly Section Dependents = new("Dependents", "DependentsSubmitted", "DependentFlag", "DependentRelations", "Dependent");
    static readonly Section Natural = new("NaturalDependents", "NaturalSubmitted", "NaturalFlag", "NaturalRelations", "Natural dependent");
    static readonly Section Parents = new("Parents", "ParentsSubmitted", "ParentFlag", "ParentRelations", "Parent");

    const string DateFormat = "dd/MM/yyyy";
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
    static readonly string[] CertificateTypes = { ".pdf", ".jpg", ".jpeg", ".png" };
    const int MaxCertificateBytes = 5 * 1024 * 1024;

    // ---- small readers (call with store.Sync held) ----

    static bool Bool(JsonNode node, string key) => node?[key] is JsonValue v && v.TryGetValue<bool>(out var b) && b;

    static double? Number(JsonNode node, string key)
    {
        if (node?[key] is not JsonValue v) return null;
        if (v.TryGetValue<double>(out var d)) return d;
        return double.TryParse(Store.Text(node, key), NumberStyles.Float, Invariant, out d) ? d : null;
    }

    static int IdOf(JsonNode row) => (int)(Number(row, "DependentId") ?? 0);

    static bool TryDate(string text, string format, out DateTime date) =>
        DateTime.TryParseExact((text ?? "").Trim(), format, Invariant, DateTimeStyles.None, out date);

    /// <summary>Whole years from the date of birth to today.</summary>
    public static int AgeOn(DateTime dob, DateTime today)
    {
        var age = today.Year - dob.Year;
        if (today.Month < dob.Month || (today.Month == dob.Month && today.Day < dob.Day)) age--;
        return Math.Max(age, 0);
    }

    static JsonObject Setup(Store store) => store.Data["enrollmentSetup"] as JsonObject ?? new JsonObject();

    /// <summary>The card's enrolment state; created (empty, flags hidden) when create is set.</summary>
    static JsonObject CardState(Store store, string card, bool create)
    {
        var all = store.Data["enrollment"] as JsonObject;
        if (all == null)
        {
            if (!create) return new JsonObject();
            all = new JsonObject();
            store.Data["enrollment"] = all;
        }
        if (all[card] is JsonObject state) return state;
        if (!create) return new JsonObject();
        state = new JsonObject();
        all[card] = state;
        return state;
    }

    static JsonArray Rows(JsonObject state, Section s)
    {
        if (state[s.ListKey] is JsonArray rows) return rows;
        rows = new JsonArray();
        state[s.ListKey] = rows;
        return rows;
    }

    static IEnumerable<JsonObject> RowsOf(JsonObject state, Section s) =>
        (state[s.ListKey] as JsonArray ?? new JsonArray()).OfType<JsonObject>();

    /// <summary>Rows among which a "Unique" relation (Spouse, Father, ...) may appear once.</summary>
    static IEnumerable<JsonObject> UniquenessScope(JsonObject state, Section s) =>
        s == Parents ? RowsOf(state, Parents) : RowsOf(state, Dependents).Concat(RowsOf(state, Natural));

    static IEnumerable<JsonObject> Relations(Store store, Section s) =>
        (Setup(store)[s.RelationsKey] as JsonArray ?? new JsonArray()).OfType<JsonObject>();

    static JsonObject FindRelation(Store store, Section s, string code, string name) =>
        Relations(store, s).FirstOrDefault(r => !string.IsNullOrEmpty(code) && Store.Text(r, "vchRelationCode") == code)
        ?? Relations(store, s).FirstOrDefault(r => string.IsNullOrEmpty(code) && !string.IsNullOrEmpty(name) &&
                                                   string.Equals(Store.Text(r, "vchRelation"), name, StringComparison.OrdinalIgnoreCase));

    static bool Locked(JsonObject state, Section s) => Bool(state, s.SubmittedKey);

    static string Open(Store store, string card, Section s) => ProfileRoutes.Flag(store, card, s.FlagName);

    /// <summary>
    /// A new dependent id, unique over every card's lists and never reused after a delete (the last
    /// one given is kept in Data["enrollmentLastId"]).
    /// </summary>
    static int NextId(Store store)
    {
        var max = Math.Max(100, (int)(Number(store.Data, "enrollmentLastId") ?? 0));
        foreach (var state in (store.Data["enrollment"] as JsonObject ?? new JsonObject()).Select(kv => kv.Value).OfType<JsonObject>())
            foreach (var s in new[] { Dependents, Natural, Parents })
                foreach (var row in RowsOf(state, s))
                    max = Math.Max(max, IdOf(row));
        store.Data["enrollmentLastId"] = max + 1;
        return max + 1;
    }

    static string BandOf(Store store, int age) =>
        (Setup(store)["AgeBands"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
            .Where(b => age >= (Number(b, "MinAge") ?? 0) && age <= (Number(b, "MaxAge") ?? int.MaxValue))
            .Select(b => Store.Text(b, "Code")).FirstOrDefault();

    /// <summary>Premium, GST and total for the sum insured and age from a rate table, or null when there is no rate.</summary>
    static (double Premium, double Gst, double Total)? Price(Store store, string tableKey, string siKey, double si, int age)
    {
        var band = BandOf(store, age);
        if (band == null) return null;
        var row = (Setup(store)[tableKey] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
            .FirstOrDefault(r => Number(r, siKey) == si);
        var premium = Number(row, band);
        if (premium == null) return null;
        var gst = Math.Round(premium.Value * (Number(Setup(store), "GSTPercent") ?? 18) / 100, 2, MidpointRounding.AwayFromZero);
        return (premium.Value, gst, premium.Value + gst);
    }

    static double PolicySumInsured(JsonObject policy) => Number(ProfileRoutes.SelfMember(policy), "SumInsured") ?? 0;

    static int RowAge(JsonObject row) =>
        TryDate(Store.Text(row, "DateofBirth"), DateFormat, out var dob) ? AgeOn(dob, DateTime.Today) : (int)(Number(row, "Age") ?? 0);

    /// <summary>The eldest age among the policy's members and the enrolled family: the top-up premium is rated on it.</summary>
    static int EldestAge(JsonObject policy, JsonObject state)
    {
        var ages = (policy["Members"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().Select(m => (int)(Number(m, "Age") ?? 0))
            .Concat(RowsOf(state, Dependents).Concat(RowsOf(state, Natural)).Select(RowAge));
        if (state["Self"] is JsonObject self && TryDate(Store.Text(self, "DateofBirth"), DateFormat, out var dob))
            ages = ages.Append(AgeOn(dob, DateTime.Today));
        return ages.DefaultIfEmpty(0).Max();
    }

    static double TopUpSI(JsonObject state) => Number(state["TopUp"], "TopUpSI") ?? 0;

    static (double Premium, double Gst, double Total) TopUpPrice(Store store, JsonObject policy, JsonObject state) =>
        TopUpSI(state) > 0 ? Price(store, "TopUpRates", "TopUp_SumInsured", TopUpSI(state), EldestAge(policy, state)) ?? (0, 0, 0) : (0, 0, 0);

    static DateTime PolicyStart(JsonObject policy) =>
        TryDate(Store.Text(policy, "PolicyStartDate"), DateFormat, out var d) ? d : DateTime.Today;

    static string Iso(DateTime d) => d.ToString("yyyy-MM-dd'T'00:00:00", Invariant);

    /// <summary>The "Self" row that heads the dependent and natural lists (id 0; cannot be deleted).</summary>
    static JsonObject SelfRow(JsonObject policy, JsonObject state)
    {
        var member = ProfileRoutes.SelfMember(policy);
        var self = state["Self"] as JsonObject ?? new JsonObject();
        var row = new JsonObject
        {
            ["DependentId"] = 0,
            ["Relationship"] = "Self",
            ["vchRelationCode"] = "SELF",
            ["DependentName"] = member != null ? Store.Text(member, "Name") : Store.Text(policy, "ClientName"),
            ["DateofBirth"] = Store.Text(self, "DateofBirth"),
            ["Gender"] = Store.Text(self, "Gender"),
            ["DateOfMarraige"] = Store.Text(self, "DateOfMarraige"),
            ["vchselfremark"] = Store.Text(self, "vchselfremark"),
            ["Age"] = (int)(Number(member, "Age") ?? 0),
        };
        return row;
    }

    static JsonObject DependentRow(JsonObject row, string card, JsonObject policy, JsonObject state, bool locked,
                                   (double Premium, double Gst, double Total) topUp)
    {
        var isSelf = IdOf(row) == 0;
        var si = TopUpSI(state);
        return new JsonObject
        {
            ["DependentId"] = IdOf(row),
            ["Relationship"] = Store.Text(row, "Relationship"),
            ["DependentName"] = Store.Text(row, "DependentName"),
            ["DateOfMarraige"] = Store.Text(row, "DateOfMarraige"),
            ["DateofBirth"] = Store.Text(row, "DateofBirth"),
            ["Age"] = RowAge(row),
            ["Gender"] = Store.Text(row, "Gender"),
            ["vchClientCode"] = card,
            ["enumIsVerified"] = locked ? 1 : 0,
            ["vchselfremark"] = Store.Text(row, "vchselfremark"),
            ["enumiswithoutself1"] = 0,
            ["intdepependentuploaded"] = 0,
            ["intPolicyEndorsementId"] = 0,
            ["mnySuminsured"] = PolicySumInsured(policy),
            ["Premium"] = 0,
            ["TopUp_SumInsured"] = si,
            ["enumTopUPPremium"] = si > 0 ? 1 : 0,
            ["TopUpPremium"] = topUp.Premium,
            ["dtPolStrtdate"] = Store.Text(policy, "PolicyStartDate"),
            ["enumisrdpolvarint"] = 0,
            ["IsTopupPremium"] = si > 0,
            ["TopUp_GST"] = topUp.Gst,
            ["TotalTopUp_Premium"] = topUp.Total,
            ["IsEdit"] = !locked,
            ["IsDelete"] = !locked && !isSelf,
        };
    }

    static string FileUrl(HttpRequest request, string card, JsonObject row) =>
        string.IsNullOrEmpty(Store.Text(row, "Attachment")) ? "" :
            Documents.BaseUrl(request) + "/EnrollmentFiles/" + Uri.EscapeDataString(card) + "/" + IdOf(row) + "/" +
            Uri.EscapeDataString(Store.Text(row, "Attachment_FileName"));

    static JsonObject NaturalRow(JsonObject row, string card, JsonObject policy, JsonObject state, bool locked,
                                 (double Premium, double Gst, double Total) topUp, HttpRequest request)
    {
        var isSelf = IdOf(row) == 0;
        var si = TopUpSI(state);
        var file = FileUrl(request, card, row);
        var added = TryDate(Store.Text(row, "AddedOn"), DateFormat, out var a) ? a : PolicyStart(policy);
        return new JsonObject
        {
            ["DependentId"] = IdOf(row),
            ["Relationship"] = Store.Text(row, "Relationship"),
            ["DependentName"] = Store.Text(row, "DependentName"),
            ["DateOfMarraige"] = Store.Text(row, "DateOfMarraige"),
            ["DateofBirth"] = Store.Text(row, "DateofBirth"),
            ["Age"] = RowAge(row),
            ["Gender"] = Store.Text(row, "Gender"),
            ["vchClientCode"] = card,
            ["enumIsVerified"] = locked ? 1 : 0,
            ["vchselfremark"] = Store.Text(row, "vchselfremark"),
            ["enumiswithoutself1"] = 0,
            ["intdepependentuploaded"] = 0,
            ["intPolicyEndorsementId"] = 0,
            ["dtPolStrtdate"] = Iso(PolicyStart(policy)),
            ["enumisrdpolvarint"] = 0,
            ["TopUp_SumInsured"] = si.ToString(Invariant),
            ["enumTopUPPremium"] = si > 0 ? 1 : 0,
            ["TopUpPremium"] = topUp.Premium.ToString(Invariant),
            ["dtPolStrtdate1"] = Iso(added),
            ["IsTopupPremium"] = si > 0,
            ["DepUpload"] = file.Length > 0 ? 1 : 0,
            ["vchFileName"] = file,
            ["vchDisclaimerNDA"] = "",
            ["IsViewFile"] = file.Length > 0,
            ["IsEdit"] = !locked && !isSelf,
            ["IsDelete"] = !locked && !isSelf,
        };
    }

    static JsonObject ParentRow(Store store, JsonObject row, string card, JsonObject policy, bool locked)
    {
        var si = Number(row, "mnySuminsured") ?? 0;
        var price = Price(store, "ParentPremiumRates", "mnySuminsured", si, RowAge(row)) ?? (0, 0, 0);
        return new JsonObject
        {
            ["DependentId"] = IdOf(row),
            ["Relationship"] = Store.Text(row, "Relationship"),
            ["DependentName"] = Store.Text(row, "DependentName"),
            ["DateOfMarraige"] = Store.Text(row, "DateOfMarraige"),
            ["DateofBirth"] = Store.Text(row, "DateofBirth"),
            ["Age"] = RowAge(row),
            ["Gender"] = Store.Text(row, "Gender"),
            ["vchclientCode"] = card,
            ["enumIsVerified"] = locked,
            ["vchselfremark"] = Store.Text(row, "vchselfremark"),
            ["enumiswithoutself1"] = 0,
            ["intdepependentuploaded"] = 0,
            ["intPolicyEndorsementId"] = 0,
            ["mnySuminsured"] = si,
            ["Premium"] = price.Premium,
            ["GST"] = price.Gst,
            ["TotalPremium"] = price.Total,
            ["dtPolStrtdate"] = Store.Text(policy, "PolicyStartDate"),
        };
    }

    static IResult Common(string status, string message) => Results.Json(new { Status = status, Message = message });
    static IResult CommonResponse(int code, string message) => Results.Json(new { Code = code, Message = message });

    /// <summary>Relations offered for adding (isEdit 0) or for editing dependent id (isEdit 1): a unique relation already taken by another row is left out; Self only when editing id 0.</summary>
    static JsonArray RelationChoices(Store store, JsonObject state, Section s, int dependentId, bool isEdit)
    {
        var list = new JsonArray();
        foreach (var r in Relations(store, s))
        {
            var code = Store.Text(r, "vchRelationCode");
            if (Bool(r, "SelfOnly"))
            {
                if (!(isEdit && dependentId == 0)) continue;
            }
            else if (Bool(r, "Unique") && UniquenessScope(state, s).Any(row =>
                         Store.Text(row, "vchRelationCode") == code && !(isEdit && IdOf(row) == dependentId)))
                continue;
            list.Add(new JsonObject { ["vchRelation"] = Store.Text(r, "vchRelation"), ["vchRelationCode"] = code });
        }
        return list;
    }

    static JsonArray GenderChoices(Store store, Section s, string relationCode)
    {
        var relation = FindRelation(store, s, relationCode, null);
        var allowed = (relation?["Genders"] as JsonArray ?? new JsonArray()).Select(g => g?.ToString()).ToHashSet();
        var list = new JsonArray();
        foreach (var g in (Setup(store)["Genders"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            if (allowed.Contains(Store.Text(g, "GenderId")))
                list.Add(g.DeepClone());
        return list;
    }

    /// <summary>Checks and stores an add (DependentId "0") or update; the answer is the app's Common {Status, Message}.</summary>
    static IResult Save(Store store, SaveDependent body, Section s)
    {
        var caller = store.Authenticate(body?.CardID, body?.token);
        if (caller == null) return Store.Refused();
        lock (store.Sync)
        {
            var card = caller.CardId;
            var state = CardState(store, card, create: true);
            if (Open(store, card, s) != "Show") return Common("Failure", s.Noun + " enrolment is not open for this policy.");
            if (Locked(state, s)) return Common("Failure", s.Noun + " details are already submitted; changes are not allowed.");
            if (!int.TryParse(string.IsNullOrWhiteSpace(body.DependentId) ? "0" : body.DependentId.Trim(), out var id) || id < 0)
                return Common("Failure", "Invalid dependent id.");

            var relation = FindRelation(store, s, body.vchRelationCode?.Trim(), body.Relationship?.Trim());
            var rows = Rows(state, s);
            var today = DateTime.Today;

            // The member's own row (id 0, relation Self): only the marriage date and remark can change.
            if (s == Dependents && id == 0 && Bool(relation, "SelfOnly"))
            {
                var marriageText = (body.DateOfMarraige ?? "").Trim();
                var self = state["Self"] as JsonObject ?? new JsonObject();
                if (marriageText.Length > 0)
                {
                    if (!TryDate(marriageText, DateFormat, out var married) || married > today)
                        return Common("Failure", "Please enter a valid date of marriage (dd/MM/yyyy).");
                    if (TryDate(Store.Text(self, "DateofBirth"), DateFormat, out var selfDob) && married < selfDob)
                        return Common("Failure", "Date of marriage cannot be before the date of birth.");
                }
                self["DateOfMarraige"] = marriageText;
                self["vchselfremark"] = (body.vchselfremark ?? "").Trim();
                state["Self"] = self;
                return Common("Success", "Self details updated successfully.");
            }

            var existing = id == 0 ? null : rows.OfType<JsonObject>().FirstOrDefault(r => IdOf(r) == id);
            if (id != 0 && existing == null) return Common("Failure", s.Noun + " not found.");

            var name = (body.DependentName ?? "").Trim();
            if (name.Length == 0) return Common("Failure", "Please enter the name.");
            if (name.Length > 100) return Common("Failure", "The name is too long (100 characters at most).");
            if (relation == null || Bool(relation, "SelfOnly")) return Common("Failure", "Please select the relationship.");
            var relationName = Store.Text(relation, "vchRelation");
            var relationCode = Store.Text(relation, "vchRelationCode");

            var gender = GenderChoices(store, s, relationCode).OfType<JsonObject>().FirstOrDefault(g =>
                string.Equals(Store.Text(g, "Gender"), (body.Gender ?? "").Trim(), StringComparison.OrdinalIgnoreCase) ||
                string.Equals(Store.Text(g, "GenderId"), (body.Gender ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
            if (gender == null) return Common("Failure", "Please select a valid gender for " + relationName + ".");

            if (!TryDate(body.DateofBirth, DateFormat, out var dob)) return Common("Failure", "Please enter a valid date of birth (dd/MM/yyyy).");
            if (dob > today) return Common("Failure", "Date of birth cannot be in the future.");
            var age = AgeOn(dob, today);
            var minAge = Number(relation, "MinAge");
            var maxAge = Number(relation, "MaxAge");
            if (minAge != null && age < minAge) return Common("Failure", relationName + " must be at least " + minAge + " years old.");
            if (maxAge != null && age > maxAge)
                return Common("Failure", maxAge == 0
                    ? relationName + " must be less than one year old."
                    : relationName + " must not be older than " + maxAge + " years.");

            var marriage = (body.DateOfMarraige ?? "").Trim();
            if (marriage.Length > 0)
            {
                if (!TryDate(marriage, DateFormat, out var married)) return Common("Failure", "Please enter a valid date of marriage (dd/MM/yyyy).");
                if (married > today) return Common("Failure", "Date of marriage cannot be in the future.");
                if (married < dob) return Common("Failure", "Date of marriage cannot be before the date of birth.");
            }
            else if (Bool(relation, "NeedsMarriageDate"))
                return Common("Failure", "Please enter the date of marriage.");

            if (Bool(relation, "Unique") && UniquenessScope(state, s).Any(r => Store.Text(r, "vchRelationCode") == relationCode && IdOf(r) != id))
                return Common("Failure", relationName + " is already added.");

            double si = 0;
            if (s == Parents)
            {
                si = body.mnySuminsured;
                if (Price(store, "ParentPremiumRates", "mnySuminsured", si, age) == null)
                    return Common("Failure", "Please select a valid sum insured.");
            }

            string fileName = null, attachment = null;
            if (s == Natural)
            {
                if (!string.IsNullOrWhiteSpace(body.Attachment))
                {
                    byte[] bytes;
                    try { bytes = Convert.FromBase64String(body.Attachment.Trim()); }
                    catch (FormatException) { return Common("Failure", "The certificate could not be read."); }
                    fileName = Path.GetFileName((body.Attachment_FileName ?? "").Trim());
                    if (fileName.Length == 0 || !CertificateTypes.Contains(Path.GetExtension(fileName).ToLowerInvariant()))
                        return Common("Failure", "The certificate must be a PDF, JPG or PNG file.");
                    if (bytes.Length == 0 || bytes.Length > MaxCertificateBytes)
                        return Common("Failure", "The certificate must be between 1 byte and 5 MB.");
                    attachment = Convert.ToBase64String(bytes);
                }
                else if (existing == null)
                    return Common("Failure", "Please upload the certificate.");
            }

            var row = existing ?? new JsonObject { ["DependentId"] = NextId(store) };
            row["Relationship"] = relationName;
            row["vchRelationCode"] = relationCode;
            row["DependentName"] = name;
            row["DateofBirth"] = dob.ToString(DateFormat, Invariant);
            row["Gender"] = Store.Text(gender, "Gender");
            row["DateOfMarraige"] = marriage;
            row["vchselfremark"] = (body.vchselfremark ?? "").Trim();
            row["intcreatedBy"] = body.intcreatedBy ?? "";
            if (s == Parents) row["mnySuminsured"] = si;
            if (attachment != null)
            {
                row["Attachment_FileName"] = fileName;
                row["Attachment"] = attachment;
            }
            if (existing == null)
            {
                row["AddedOn"] = today.ToString(DateFormat, Invariant);
                rows.Add(row);
                return Common("Success", s.Noun + " added successfully.");
            }
            return Common("Success", s.Noun + " updated successfully.");
        }
    }

    /// <summary>Removes the row with the id from the first of the sections that holds it.</summary>
    static IResult Delete(Store store, DependentData body, params Section[] sections)
    {
        var caller = store.Authenticate(body?.CardId, body?.token);
        if (caller == null) return Store.Refused();
        if (body.Flag != "D") return CommonResponse(400, "Invalid request.");
        if (body.DependentId == 0) return CommonResponse(400, "The self record cannot be deleted.");
        lock (store.Sync)
        {
            var state = CardState(store, caller.CardId, create: false);
            foreach (var s in sections)
            {
                var rows = state[s.ListKey] as JsonArray;
                var row = rows?.OfType<JsonObject>().FirstOrDefault(r => IdOf(r) == body.DependentId);
                if (row == null) continue;
                if (Open(store, caller.CardId, s) != "Show") return CommonResponse(400, s.Noun + " enrolment is not open for this policy.");
                if (Locked(state, s)) return CommonResponse(400, s.Noun + " details are already submitted; changes are not allowed.");
                rows.Remove(row);
                return CommonResponse(200, s.Noun + " deleted successfully.");
            }
            return CommonResponse(404, "Dependent not found.");
        }
    }

    /// <summary>Locks a section: its rows then report enumIsVerified and can no longer be changed.</summary>
    static IResult Final(Store store, DependentData body, Section s)
    {
        var caller = store.Authenticate(body?.CardId, body?.token);
        if (caller == null) return Store.Refused();
        if (body.Flag != "V") return CommonResponse(400, "Invalid request.");
        lock (store.Sync)
        {
            var state = CardState(store, caller.CardId, create: true);
            if (Open(store, caller.CardId, s) != "Show") return CommonResponse(400, s.Noun + " enrolment is not open for this policy.");
            if (Locked(state, s)) return CommonResponse(400, s.Noun + " details are already submitted.");
            if (!RowsOf(state, s).Any()) return CommonResponse(400, "Please add at least one " + s.Noun.ToLowerInvariant() + " before the final submission.");
            state[s.SubmittedKey] = true;
            state[s.SubmittedKey + "By"] = body.intcreatedBy ?? "";
            state[s.SubmittedKey + "On"] = DateTime.Today.ToString(DateFormat, Invariant);
            return CommonResponse(200, s.Noun + " details have been submitted successfully.");
        }
    }

    public static void Map(WebApplication app, Store store)
    {
        // ---- dependents ----
        app.MapGet("api/Enrollment/DependentList/{card}/{zero}/{token}", (string card, string zero, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var state = CardState(store, caller.CardId, create: false);
                var locked = Locked(state, Dependents);
                var topUp = TopUpPrice(store, caller.Policy, state);
                var list = new JsonArray();
                foreach (var row in new[] { SelfRow(caller.Policy, state) }.Concat(RowsOf(state, Dependents).OrderBy(IdOf)))
                    list.Add(DependentRow(row, caller.CardId, caller.Policy, state, locked, topUp));
                return Results.Json(new JsonObject { ["DependentList"] = list });
            }
        });

        app.MapGet("api/Enrollment/Relation/{card}/{dependentId:int}/{isEdit:int}/{token}", (string card, int dependentId, int isEdit, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
                return Results.Json(new JsonObject { ["RelationList"] = RelationChoices(store, CardState(store, caller.CardId, false), Dependents, dependentId, isEdit == 1) });
        });

        app.MapGet("api/Enrollment/Gender/{relationCode}/{card}/{token}", (string relationCode, string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
                return Results.Json(new JsonObject { ["DependentGenderList"] = GenderChoices(store, Dependents, relationCode) });
        });

        // GET Age/{dd-MM-yyyy}/{card}/{token}: whole years up to today.
        app.MapGet("api/Enrollment/Age/{dob}/{card}/{token}", (string dob, string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            if (!TryDate(dob, "dd-MM-yyyy", out var date) || date > DateTime.Today)
                return Results.Json(new { Status = "Failure", Data = (object)null });
            return Results.Json(new { Status = "Success", Data = new { Age = AgeOn(date, DateTime.Today) } });
        });

        // TopUpFlag 1 when the card has a saved top-up.
        app.MapGet("api/Enrollment/IsTopUp/{card}/{token}", (string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var flag = TopUpSI(CardState(store, caller.CardId, false)) > 0 ? 1 : 0;
                return Results.Json(new { ValiDateIsTopUp = new[] { new { TopUpFlag = flag } } });
            }
        });

        app.MapPost("api/Enrollment/AddEditDependent", (SaveDependent body) => Save(store, body, Dependents));
        // Also used by the parent page: the id is looked up among dependents, then parents.
        app.MapPost("api/Enrollment/DeleteDependent", (DependentData body) => Delete(store, body, Dependents, Parents));
        // Flag1 "DS" locks the dependents, "PS" the parents.
        app.MapPost("api/Enrollment/DependentFinal", (DependentData body) =>
        {
            var section = body?.Flag1 == "DS" ? Dependents : body?.Flag1 == "PS" ? Parents : null;
            if (section == null)
            {
                if (store.Authenticate(body?.CardId, body?.token) == null) return Store.Refused();
                return CommonResponse(400, "Invalid request.");
            }
            return Final(store, body, section);
        });

        // ---- natural dependents ----
        app.MapGet("api/Enrollment/NaturalDependentList/{zero}/{card}/{token}", (string zero, string card, string token, HttpRequest request) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var state = CardState(store, caller.CardId, create: false);
                var locked = Locked(state, Natural);
                var topUp = TopUpPrice(store, caller.Policy, state);
                var list = new JsonArray();
                foreach (var row in new[] { SelfRow(caller.Policy, state) }.Concat(RowsOf(state, Natural).OrderBy(IdOf)))
                    list.Add(NaturalRow(row, caller.CardId, caller.Policy, state, locked, topUp, request));
                return Results.Json(new JsonObject { ["NaturalDependentList"] = list });
            }
        });

        app.MapGet("api/Enrollment/NaturalRelation/{card}/{dependentId:int}/{isEdit:int}/{token}", (string card, int dependentId, int isEdit, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
                return Results.Json(new JsonObject { ["NaturalRelationList"] = RelationChoices(store, CardState(store, caller.CardId, false), Natural, dependentId, isEdit == 1) });
        });

        app.MapGet("api/Enrollment/NaturalGender/{relationCode}/{card}/{token}", (string relationCode, string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
                return Results.Json(new JsonObject { ["NaturalGenderList"] = GenderChoices(store, Natural, relationCode) });
        });

        app.MapPost("api/Enrollment/AddEditNaturalDependent", (SaveDependent body) => Save(store, body, Natural));
        app.MapPost("api/Enrollment/DeleteNaturalDependent", (DependentData body) => Delete(store, body, Natural));
        app.MapPost("api/Enrollment/NaturalDependentFinal", (DependentData body) => Final(store, body, Natural));

        // The certificate behind vchFileName (opened by the device's browser, so no card or token).
        app.MapGet("EnrollmentFiles/{card}/{id:int}/{name}", (string card, int id, string name) =>
        {
            lock (store.Sync)
            {
                var row = RowsOf(CardState(store, card, false), Natural).FirstOrDefault(r => IdOf(r) == id);
                var fileName = Store.Text(row, "Attachment_FileName");
                if (row == null || !string.Equals(fileName, name, StringComparison.Ordinal) || Store.Text(row, "Attachment").Length == 0)
                    return Results.NotFound();
                var type = Path.GetExtension(fileName).ToLowerInvariant() switch
                {
                    ".pdf" => "application/pdf",
                    ".png" => "image/png",
                    ".jpg" or ".jpeg" => "image/jpeg",
                    _ => "application/octet-stream",
                };
                return Results.Bytes(Convert.FromBase64String(Store.Text(row, "Attachment")), type);
            }
        });

        // ---- parents ----
        // No parents yet: the body is JSON null, which is what makes the app show "No Record Found"
        // (an empty list would let it offer the final submission of nothing).
        app.MapGet("api/Enrollment/ParentDependentList/{card}/{zero}/{token}", (string card, string zero, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var state = CardState(store, caller.CardId, create: false);
                var rows = RowsOf(state, Parents).OrderBy(IdOf).ToList();
                if (rows.Count == 0) return Results.Content("null", "application/json");
                var locked = Locked(state, Parents);
                var list = new JsonArray();
                foreach (var row in rows) list.Add(ParentRow(store, row, caller.CardId, caller.Policy, locked));
                return Results.Json(new JsonObject { ["ParentDependentList"] = list });
            }
        });

        app.MapGet("api/Enrollment/ParentRelation/{card}/{dependentId:int}/{isEdit:int}/{token}", (string card, int dependentId, int isEdit, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
                return Results.Json(new JsonObject { ["ParentRelationList"] = RelationChoices(store, CardState(store, caller.CardId, false), Parents, dependentId, isEdit == 1) });
        });

        app.MapGet("api/Enrollment/ParentGender/{relationCode}/{card}/{token}", (string relationCode, string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
                return Results.Json(new JsonObject { ["ParentGenderList"] = GenderChoices(store, Parents, relationCode) });
        });

        app.MapGet("api/Enrollment/ParentSI/{card}/{token}", (string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var list = new JsonArray();
                foreach (var row in (Setup(store)["ParentPremiumRates"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    list.Add(new JsonObject { ["mnySuminsured"] = Number(row, "mnySuminsured") ?? 0 });
                return Results.Json(new JsonObject { ["ParentSumInsuredList"] = list });
            }
        });

        // GET Premium/{sum insured}/{age}/{card}/{token}: an empty list when the table has no rate.
        app.MapGet("api/Enrollment/Premium/{amount}/{age}/{card}/{token}", (string amount, string age, string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            var list = new JsonArray();
            if (double.TryParse(amount, NumberStyles.Float, Invariant, out var si) && int.TryParse(age, out var years))
                lock (store.Sync)
                    if (Price(store, "ParentPremiumRates", "mnySuminsured", si, years) is { } p)
                        list.Add(new JsonObject { ["Parent_Premium"] = p.Premium, ["Parent_GST"] = p.Gst, ["Parent_Total"] = p.Total });
            return Results.Json(new JsonObject { ["ParentPremiumsBySI"] = list });
        });

        // The parent rate table as the GST/premium page shows it (premiums exclude GST).
        app.MapGet("api/Enrollment/PremiumRate/{card}/{token}", (string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
                return Results.Json(new JsonObject { ["ParentPremiumList"] = (Setup(store)["ParentPremiumRates"] as JsonArray ?? new JsonArray()).DeepClone() });
        });

        app.MapPost("api/Enrollment/AddEditParentDependent", (SaveDependent body) => Save(store, body, Parents));

        // ---- top-up ----
        app.MapGet("api/Enrollment/TopUpSI/{card}/{token}", (string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var list = new JsonArray();
                foreach (var row in (Setup(store)["TopUpRates"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    list.Add(new JsonObject { ["TopUp_SumInsured"] = (int)(Number(row, "TopUp_SumInsured") ?? 0) });
                return Results.Json(new JsonObject { ["SumInsuredList"] = list });
            }
        });

        // The card's saved top-up (TopUpSI 0 when none), priced on the eldest member's age.
        app.MapGet("api/Enrollment/TopUpDetail/{card}/{token}", (string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var state = CardState(store, caller.CardId, create: false);
                var price = TopUpPrice(store, caller.Policy, state);
                return Results.Json(new
                {
                    Data = new
                    {
                        TopUpSI = (int)TopUpSI(state),
                        TopUpPremium = price.Premium,
                        TopUp_GST = price.Gst,
                        TotalTopUp_Premium = price.Total,
                        TopUpFinalSubmitted = Bool(state["TopUp"], "TopUpFinalSubmitted") ? 1 : 0,
                    }
                });
            }
        });

        // GET TopUpPremium/{card}/{sum insured}/{token}: an empty list when the table has no rate.
        app.MapGet("api/Enrollment/TopUpPremium/{card}/{si}/{token}", (string card, string si, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            var list = new JsonArray();
            if (double.TryParse(si, NumberStyles.Float, Invariant, out var amount))
                lock (store.Sync)
                    if (Price(store, "TopUpRates", "TopUp_SumInsured", amount, EldestAge(caller.Policy, CardState(store, caller.CardId, false))) is { } p)
                        list.Add(new JsonObject { ["TopUp_Premium"] = p.Premium, ["TopUp_GST"] = p.Gst, ["TotalTopUp_Premium"] = p.Total });
            return Results.Json(new JsonObject { ["PremiumValueBySI"] = list });
        });

        app.MapPost("api/Enrollment/TopUpSave", (SaveTopUP body) =>
        {
            var caller = store.Authenticate(body?.vchCardID ?? body?.vchclientcode, body?.token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var state = CardState(store, caller.CardId, create: true);
                if (ProfileRoutes.Flag(store, caller.CardId, "TopUpFlag") != "Show") return Common("Failure", "Top-up is not open for this policy.");
                if (Bool(state["TopUp"], "TopUpFinalSubmitted")) return Common("Failure", "Top-up is already submitted; changes are not allowed.");
                var price = Price(store, "TopUpRates", "TopUp_SumInsured", body.mnyTopUpSI, EldestAge(caller.Policy, state));
                if (price == null) return Common("Failure", "Please select a valid top-up sum insured.");
                var updating = TopUpSI(state) > 0;
                state["TopUp"] = new JsonObject
                {
                    ["TopUpSI"] = body.mnyTopUpSI,
                    ["TopUpFinalSubmitted"] = false,
                    ["intcreatedBy"] = body.intcreatedBy ?? "",
                    ["SavedOn"] = DateTime.Today.ToString(DateFormat, Invariant),
                };
                return Common("Success", (updating ? "Top-up updated successfully" : "Top-up saved successfully") +
                                         ". Total premium Rs. " + price.Value.Total.ToString("0.##", Invariant) + " (incl. GST).");
            }
        });

        app.MapPost("api/Enrollment/TopUpFinal", (SaveTopUP body) =>
        {
            var caller = store.Authenticate(body?.vchclientcode ?? body?.vchCardID, body?.token);
            if (caller == null) return Store.Refused();
            if (body.intTopUpFinalSubmitted != 1) return CommonResponse(400, "Invalid request.");
            lock (store.Sync)
            {
                var state = CardState(store, caller.CardId, create: true);
                if (ProfileRoutes.Flag(store, caller.CardId, "TopUpFlag") != "Show") return CommonResponse(400, "Top-up is not open for this policy.");
                if (TopUpSI(state) <= 0) return CommonResponse(400, "Please add the top-up first.");
                var topUp = (JsonObject)state["TopUp"];
                if (Bool(topUp, "TopUpFinalSubmitted")) return CommonResponse(400, "Top-up is already submitted.");
                topUp["TopUpFinalSubmitted"] = true;
                topUp["SubmittedOn"] = DateTime.Today.ToString(DateFormat, Invariant);
                return CommonResponse(200, "Top-up has been submitted successfully.");
            }
        });
    }
}
