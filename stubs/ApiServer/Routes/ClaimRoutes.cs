// Part of the stand-in for the insurer's server: claim intimation (permission, categories, balance
// sum insured, the form, bank look-ups, the status update and the verification log), plus the claim
// helpers that the track-claim and document routes share.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ApiServer.Routes;

/// <summary>
/// Data: "claimSetup".{card} (IntimationAllowed, Lob, ProductCode, SchemeCode of each policy card),
/// "claimCovers".{Lob} (claim categories; Limit = a sub-limit), "banks" (with their branches) and
/// "claims".{card} (the claims of that policy card's members). Claim numbers are
/// "NWC" + year + a 6-digit sequence that runs over all claims; intClaimInfoId is 700000 + sequence
/// and the DCN is "DCN" + year + sequence.
/// </summary>
public static class ClaimRoutes
{
    public sealed class ClaimCategory
    {
        public int? PolicyInfoId { get; set; }
        public string CardNo { get; set; }
        public string Token { get; set; }
        public string CardId { get; set; }
        public string CoverCode { get; set; }
    }

    /// <summary>The app sends dtDOA/dtDOD as Newtonsoft DateTime text; only the date part is read.</summary>
    public sealed class ClaimIntimationModel
    {
        public string vchCardID { get; set; }
        public string vchPatientName { get; set; }
        public string vchClaimType { get; set; }
        public string vchHospitalName { get; set; }
        public string vchContactNo { get; set; }
        public string dtDOA { get; set; }
        public string dtDOD { get; set; }
        public string ailment { get; set; }
        public string vchEmail { get; set; }
        public double? mnyEstimatedAmt { get; set; }
        public int? intnspid { get; set; }
        public string token { get; set; }
        public string HospitalCode { get; set; }
        public string ClaimCategory { get; set; }
        public string OtherHospitalContactNo { get; set; }
        public string Platform { get; set; }
        public string LOBCode { get; set; }
        public string PolicyTypeCode { get; set; }
        public string CoverCode { get; set; }
        public string CardNo { get; set; }
        public string MemberCode { get; set; }
        public string UserID { get; set; }
        public string DeviceId { get; set; }
        public string PolicyNumber { get; set; }
        public string HospiAddress { get; set; }
        public int? enumIsOther { get; set; }
        public string vchBankName { get; set; }
        public string vchBankBranch { get; set; }
        public string vchMICRCode { get; set; }
        public string vchIFSCCode { get; set; }
        public string vchAccountNumber { get; set; }
        public string vchAccountType { get; set; }
    }

    public sealed class SearchBankRequest
    {
        public string BankCode { get; set; }
        public string CardID { get; set; }
        public string SearchTxt { get; set; }
        public string token { get; set; }
    }

    public sealed class ClaimUpdate
    {
        public string ClientCode { get; set; }
        public string ClaimNumber { get; set; }
        public string UserId { get; set; }
        public string token { get; set; }
    }

    public sealed class ClaimLogData
    {
        public string CardID { get; set; }
        public string token { get; set; }
        public string strMode { get; set; }
        public string ClaimNo { get; set; }
        public string MobileNo { get; set; }
        public string RelationwithPatient { get; set; }
    }

    public const string DateFormat = "dd/MM/yyyy";
    public const string StampFormat = "dd/MM/yyyy hh:mm tt";
    public static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    /// <summary>The code the app sends for a hospital typed in by hand ("other hospital").</summary>
    public const string OtherHospitalCode = "H590862";

    /// <summary>Statuses after which the app offers a pre/post claim (TrackClaimCardDetailsPageViewModel).</summary>
    public static readonly string[] PrePostStatuses = { "Paid", "Paid By Bank", "Repudiated", "Rejected", "Authorized" };

    /// <summary>Statuses in which documents may be uploaded (TrackClaimCardDetailsPageViewModel).</summary>
    public static readonly string[] UploadStatuses = { "Intimated", "Additional Document Required" };

    /// <summary>Statuses whose amounts count against the sum insured: settled amount once paid, claimed amount while authorised.</summary>
    static readonly string[] PaidStatuses = { "Paid", "Paid By Bank" };

    static readonly Regex Mobile = new("^[0-9]{10}$");
    static readonly Regex Email = new(@"^[\w.\-]+@[\w\-]+(\.\w{2,})+$");
    static readonly Regex Ifsc = new("^[A-Z]{4}0[A-Z0-9]{6}$");
    static readonly Regex Micr = new("^[0-9]{9}$");
    static readonly Regex Account = new("^[0-9]{6,18}$");
    static readonly Regex NamePattern = new("^[-. a-zA-Z0-9&()']+$");

    // ---- small readers and shared helpers (call with store.Sync held) ----

    public static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

    public static bool Bool(JsonNode node, string key) => node?[key] is JsonValue v && v.TryGetValue<bool>(out var b) && b;

    public static double? Number(JsonNode node, string key)
    {
        if (node?[key] is not JsonValue v) return null;
        if (v.TryGetValue<double>(out var d)) return d;
        return double.TryParse(Store.Text(node, key), NumberStyles.Float, Invariant, out d) ? d : null;
    }

    public static bool TryDate(string text, out DateTime date) =>
        DateTime.TryParseExact((text ?? "").Trim(), DateFormat, Invariant, DateTimeStyles.None, out date);

    /// <summary>
    /// The calendar date of a DateTime as JSON text ("2026-12-13T00:00:00", "2026-12-13T10:20:30.1+05:30",
    /// "2026-12-13") or of dd/MM/yyyy; the time and offset are ignored so that the device's day is kept.
    /// </summary>
    public static bool TryDayOf(string text, out DateTime date)
    {
        text = (text ?? "").Trim();
        if (text.Length >= 10 && DateTime.TryParseExact(text[..10], "yyyy-MM-dd", Invariant, DateTimeStyles.None, out date))
            return date.Year > 1;
        return TryDate(text, out date);
    }

    public static string Stamp(DateTime when) => when.ToString(StampFormat, Invariant);

    public static JsonObject Setup(Store store, string card) => store.Data["claimSetup"]?[card ?? ""] as JsonObject;

    /// <summary>The line of business of a policy card (first two letters of its cover and product codes).</summary>
    public static string Lob(Store store, string card) => Store.Text(Setup(store, card), "Lob");

    public static IEnumerable<JsonObject> CoversOf(Store store, string card) =>
        (store.Data["claimCovers"]?[Lob(store, card)] as JsonArray ?? new JsonArray()).OfType<JsonObject>();

    /// <summary>The list at data[key][card], created when asked.</summary>
    public static JsonArray PerCard(Store store, string key, string card, bool create)
    {
        var all = store.Data[key] as JsonObject;
        if (all == null)
        {
            if (!create) return new JsonArray();
            all = new JsonObject();
            store.Data[key] = all;
        }
        if (all[card] is JsonArray list) return list;
        if (!create) return new JsonArray();
        list = new JsonArray();
        all[card] = list;
        return list;
    }

    /// <summary>Every claim with the policy card it is filed under.</summary>
    public static IEnumerable<(string Card, JsonObject Claim)> AllClaims(Store store)
    {
        foreach (var (card, list) in store.Data["claims"] as JsonObject ?? new JsonObject())
            foreach (var claim in (list as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                yield return (card, claim);
    }

    /// <summary>The claim with this number whose policy card belongs to the caller's login, or null.</summary>
    public static JsonObject CallersClaim(Store store, Caller caller, string claimNo)
    {
        if (string.IsNullOrWhiteSpace(claimNo)) return null;
        foreach (var (card, claim) in AllClaims(store))
            if (Same(Store.Text(claim, "ClaimNo"), claimNo))
                return store.OwnerOf(card) == caller.User ? claim : null;
        return null;
    }

    /// <summary>The claim with this intClaimInfoId (and its policy card), or (null, null).</summary>
    public static (string Card, JsonObject Claim) ClaimByInfoId(Store store, string infoId)
    {
        if (string.IsNullOrWhiteSpace(infoId)) return (null, null);
        foreach (var (card, claim) in AllClaims(store))
            if (Store.Text(claim, "intClaimInfoId") == infoId.Trim()) return (card, claim);
        return (null, null);
    }

    /// <summary>The caller's claim with this intClaimInfoId, or null.</summary>
    public static JsonObject CallersClaimByInfoId(Store store, Caller caller, string infoId)
    {
        var (card, claim) = ClaimByInfoId(store, infoId);
        return claim != null && store.OwnerOf(card) == caller.User ? claim : null;
    }

    public static string PolicyCardOf(Store store, JsonObject claim) =>
        AllClaims(store).Where(c => c.Claim == claim).Select(c => c.Card).FirstOrDefault();

    /// <summary>A member of one of the user's policies, found by the member's CardNo (and MemberCode when given).</summary>
    public static (JsonObject Policy, JsonObject Member) FindMember(Store store, JsonObject user, string cardNo, string memberCode = null)
    {
        foreach (var policy in store.PoliciesOf(user))
            foreach (var m in (policy["Members"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                if (cardNo != null && !Same(Store.Text(m, "CardNo"), cardNo)) continue;
                if (memberCode != null && !Same(Store.Text(m, "MemberCode"), memberCode)) continue;
                return (policy, m);
            }
        return (null, null);
    }

    public static JsonObject MemberOfClaim(Store store, string card, JsonObject claim) =>
        (store.FindPolicy(card)?["Members"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
            .FirstOrDefault(m => Same(Store.Text(m, "CardNo"), Store.Text(claim, "CardNo")));

    static double UsedBy(JsonObject claim)
    {
        var status = Store.Text(claim, "Status");
        if (PaidStatuses.Contains(status)) return Number(claim, "SetteledAmount") ?? 0;
        if (status == "Authorized") return Number(claim, "Amount") ?? 0;
        return 0;
    }

    /// <summary>
    /// The balance sum insured of a member for a cover: the member's sum insured less what paid and
    /// authorised claims of the policy have used (every policy with more than one member is a floater),
    /// and, for a cover with a Limit, no more than that limit less what the cover's claims used.
    /// </summary>
    public static double BalanceSI(Store store, string card, JsonObject member, string coverCode)
    {
        var claims = PerCard(store, "claims", card, false).OfType<JsonObject>().ToList();
        var balance = (Number(member, "SumInsured") ?? 0) - claims.Sum(UsedBy);
        var cover = CoversOf(store, card).FirstOrDefault(c => Same(Store.Text(c, "vchCoverCode"), coverCode));
        var limit = Number(cover, "Limit");
        if (limit != null)
            balance = Math.Min(balance, limit.Value - claims.Where(c => Same(Store.Text(c, "CoverCode"), coverCode)).Sum(UsedBy));
        return Math.Max(0, balance);
    }

    public static string ImageFor(string status) =>
        "ic_status_" + Regex.Replace((status ?? "").ToLowerInvariant(), "[^a-z0-9]+", "_").Trim('_') + ".png";

    /// <summary>Appends a history entry; when setStatus, the claim's status becomes that status.</summary>
    public static void AddHistory(JsonObject claim, string status, string remark = "", bool setStatus = false)
    {
        if (claim["History"] is not JsonArray history)
        {
            history = new JsonArray();
            claim["History"] = history;
        }
        history.Add(new JsonObject
        {
            ["ClaimStatus"] = status,
            ["ClaimUpdatedate"] = Stamp(DateTime.Now),
            ["imagename"] = ImageFor(status),
            ["Remark"] = remark ?? "",
        });
        if (setStatus) claim["Status"] = status;
    }

    /// <summary>A new claim number and its ids, one past the highest sequence of any claim.</summary>
    static (string ClaimNo, string InfoId, string Dcn) NextNumbers(Store store)
    {
        var max = 0;
        foreach (var (_, claim) in AllClaims(store))
        {
            var no = Store.Text(claim, "ClaimNo");
            if (no.Length >= 6 && int.TryParse(no[^6..], out var seq)) max = Math.Max(max, seq);
        }
        var next = max + 1;
        var year = DateTime.Today.Year.ToString(Invariant);
        return ("NWC" + year + next.ToString("D6", Invariant), (700000 + next).ToString(Invariant), "DCN" + year + next.ToString("D6", Invariant));
    }

    /// <summary>Files a new claim (status Intimated, first history entry) under the policy card and returns it.</summary>
    public static JsonObject NewClaim(Store store, string card, JsonObject policy, JsonObject fields, string remark)
    {
        var (claimNo, infoId, dcn) = NextNumbers(store);
        var setup = Setup(store, card);
        var claim = new JsonObject
        {
            ["ClaimNo"] = claimNo,
            ["intClaimInfoId"] = infoId,
            ["DCNNo"] = dcn,
            ["PolicyInfoId"] = Store.Text(policy, "PolicyInfoId"),
            ["PolicyNo"] = Store.Text(policy, "PolicyNo"),
            ["PolicyType"] = Store.Text(policy, "Type"),
            ["productCode"] = Store.Text(setup, "ProductCode"),
            ["SchemeCode"] = Store.Text(setup, "SchemeCode"),
            ["RequestDate"] = DateTime.Today.ToString(DateFormat, Invariant),
            ["Status"] = "Intimated",
            ["SetteledAmount"] = 0,
            ["DeductedAmount"] = 0,
            ["isVerified"] = false,
            ["ClaimFormUploaded"] = false,
        };
        foreach (var (key, value) in fields) claim[key] = value?.DeepClone();
        AddHistory(claim, "Intimated", remark);
        PerCard(store, "claims", card, true).Add(claim);
        return claim;
    }

    static IResult NullBody() => Results.Content("null", "application/json");

    static IResult Common(string status, string message) => Results.Json(new { Message = message, Status = status });

    static IResult Intimation(string claimNo, string error) => Results.Json(new { ClaimNo = claimNo, ErrorMessage = error });

    /// <summary>The first problem with a claim intimation, or null when it can be filed.</summary>
    static string CheckIntimation(Store store, Caller caller, ClaimIntimationModel b, out string card, out JsonObject policy, out JsonObject member, out JsonObject hospital)
    {
        card = null; hospital = null;
        (policy, member) = FindMember(store, caller.User, b.CardNo ?? "", b.MemberCode ?? "");
        if (member == null) return "Patient details not found for card no " + (b.CardNo ?? "") + ".";
        card = Store.Text(policy, "ClientCode");
        if (!Bool(Setup(store, card), "IntimationAllowed")) return "Claim intimation is not allowed for this policy.";
        if (!Same(b.PolicyNumber, Store.Text(policy, "PolicyNo"))) return "Policy number does not match the patient's policy.";
        if (!string.IsNullOrEmpty(b.PolicyTypeCode) && !Same(b.PolicyTypeCode, Store.Text(policy, "Type"))) return "Policy type does not match the patient's policy.";
        if (string.IsNullOrWhiteSpace(b.vchPatientName)) return "Patient name is required.";
        if (!Same(b.vchPatientName, Store.Text(member, "Name"))) return "Patient name does not match the card no.";
        if (!Same(b.vchClaimType, "Reimbursement")) return "Only reimbursement claims can be intimated.";

        var coverCode = b.CoverCode ?? "";
        if (!CoversOf(store, card).Any(c => Same(Store.Text(c, "vchCoverCode"), coverCode))) return "Please select a valid claim category.";
        if (coverCode.Length < 2 || !Same(b.LOBCode, coverCode[..2])) return "LOB code does not match the claim category.";

        if (b.enumIsOther == 1)
        {
            var name = (b.vchHospitalName ?? "").Trim();
            if (name.Length == 0 || Same(name, "Not Applicable")) return "Hospital name is required.";
            if (!NamePattern.IsMatch(name)) return "Invalid hospital name.";
        }
        else
        {
            hospital = (store.Data["hospitals"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                .FirstOrDefault(h => Same(Store.Text(h, "NspId"), b.HospitalCode));
            if (hospital == null) return "Please select a valid hospital.";
            if (string.IsNullOrWhiteSpace(b.HospiAddress)) return "Hospital address is required.";
        }

        if (string.IsNullOrWhiteSpace(b.vchContactNo)) return "Mobile no is required.";
        if (!Mobile.IsMatch(b.vchContactNo.Trim())) return "Invalid Mobile Number.";
        if (string.IsNullOrWhiteSpace(b.vchEmail)) return "Email Id is required.";
        if (!Email.IsMatch(b.vchEmail.Trim())) return "Invalid Email Id.";
        if (string.IsNullOrWhiteSpace(b.ailment)) return "Ailment is required.";

        if (!TryDayOf(b.dtDOA, out var doa)) return "Date of Admission is required.";
        if (!TryDayOf(b.dtDOD, out var dod)) return "Date of Discharge is required.";
        if (dod < doa) return "Date of Discharge cannot be before Date of Admission.";
        TryDate(Store.Text(policy, "PolicyStartDate"), out var start);
        TryDate(Store.Text(policy, "PolicyEndDate"), out var end);
        if (TryDate(Store.Text(member, "MemberEnrtyDate"), out var entry) && entry > start) start = entry;
        if (TryDate(Store.Text(member, "MemberExitDate"), out var exit) && exit < end) end = exit;
        if (doa < start || dod > end) return "Date of Admission and Date of Discharge must be in Policy period.";

        var amount = b.mnyEstimatedAmt ?? 0;
        if (amount <= 0) return "Amount is required";
        if (amount != Math.Floor(amount)) return "Dot is not Allowed.";
        var balance = BalanceSI(store, card, member, coverCode);
        if (amount > balance) return "Estimated amount exceeds the balance sum insured (Rs. " + balance.ToString("0", Invariant) + ").";

        if (!Same(Store.Text(member, "vchBeneficiaryType"), "Corporate"))
        {
            if (string.IsNullOrWhiteSpace(b.vchBankName)) return "Bank Name is required.";
            if (!NamePattern.IsMatch(b.vchBankName.Trim())) return "Invalid Bank Name.";
            if (string.IsNullOrWhiteSpace(b.vchBankBranch)) return "Bank Branch Name is required.";
            if (string.IsNullOrWhiteSpace(b.vchIFSCCode)) return "IFSC Code is required.";
            if (!Ifsc.IsMatch(b.vchIFSCCode.Trim().ToUpperInvariant())) return "Invalid IFSC Code.";
            if (string.IsNullOrWhiteSpace(b.vchMICRCode)) return "MICR Code is required.";
            if (!Micr.IsMatch(b.vchMICRCode.Trim())) return "Invalid MICR Code.";
            if (string.IsNullOrWhiteSpace(b.vchAccountNumber)) return "Account Number is required.";
            if (!Account.IsMatch(b.vchAccountNumber.Trim())) return "Invalid Account Number.";
            if (b.vchAccountType != "Saving" && b.vchAccountType != "Current") return "Account type must be Saving or Current.";
        }

        var cardNo = Store.Text(member, "CardNo");
        var duplicate = PerCard(store, "claims", card, false).OfType<JsonObject>().FirstOrDefault(c =>
            Same(Store.Text(c, "CardNo"), cardNo) && Store.Text(c, "DOA") == doa.ToString(DateFormat, Invariant) &&
            !PrePostStatuses.Contains(Store.Text(c, "Status")) && string.IsNullOrEmpty(Store.Text(c, "ParentClaimNo")));
        if (duplicate != null) return "A claim is already intimated for this patient and date of admission: " + Store.Text(duplicate, "ClaimNo") + ".";
        return null;
    }

    public static void Map(WebApplication app, Store store)
    {
        // GET CheckClaim/{card}/{PolicyInfoId}/{token}: Flag 1 when claimSetup.{policy card}.IntimationAllowed.
        app.MapGet("api/Home/CheckClaim/{card}/{policyInfoId}/{token}", (string card, string policyInfoId, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var policy = store.PoliciesOf(caller.User).FirstOrDefault(p => Store.Text(p, "PolicyInfoId") == policyInfoId);
                var allowed = policy != null && Bool(Setup(store, Store.Text(policy, "ClientCode")), "IntimationAllowed");
                return Results.Json(new { IntimationFlag = new[] { new { Flag = allowed ? 1 : 0 } } });
            }
        });

        // POST ClaimCategory {CardId, Token, CardNo = the member's MemberCode, PolicyInfoId}: the covers
        // of the member's policy (its line of business); [] for an unknown member.
        app.MapPost("api/Claim/ClaimCategory", (ClaimCategory body) =>
        {
            var caller = store.Authenticate(body?.CardId, body?.Token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var (policy, member) = FindMember(store, caller.User, null, body.CardNo ?? "");
                if (member == null || Store.Text(policy, "PolicyInfoId") != body.PolicyInfoId?.ToString(Invariant))
                    return Results.Json(new JsonArray());
                var list = new JsonArray();
                foreach (var c in CoversOf(store, Store.Text(policy, "ClientCode")))
                    list.Add(new JsonObject
                    {
                        ["vchCoverCode"] = Store.Text(c, "vchCoverCode"),
                        ["vchCoverDesc"] = Store.Text(c, "vchCoverDesc"),
                        ["vchCoverType"] = Store.Text(c, "vchCoverType"),
                    });
                return Results.Json(list);
            }
        });

        // POST BalanceSumInsured {..., CardNo = MemberCode, PolicyInfoId, CoverCode}: JSON null when
        // the member or cover is unknown (the app then says "No record found").
        app.MapPost("api/Claim/BalanceSumInsured", (ClaimCategory body) =>
        {
            var caller = store.Authenticate(body?.CardId, body?.Token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var (policy, member) = FindMember(store, caller.User, null, body.CardNo ?? "");
                if (member == null || Store.Text(policy, "PolicyInfoId") != body.PolicyInfoId?.ToString(Invariant)) return NullBody();
                var card = Store.Text(policy, "ClientCode");
                if (!CoversOf(store, card).Any(c => Same(Store.Text(c, "vchCoverCode"), body.CoverCode))) return NullBody();
                return Results.Json(new { mnyBalSI = BalanceSI(store, card, member, body.CoverCode) });
            }
        });

        // POST FormSubmit: checks the intimation; files a new reimbursement claim (status Intimated).
        app.MapPost("api/Claim/FormSubmit", (ClaimIntimationModel body) =>
        {
            var caller = store.Authenticate(body?.vchCardID, body?.token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var error = CheckIntimation(store, caller, body, out var card, out var policy, out var member, out var hospital);
                if (error != null) return Intimation("", error);
                TryDayOf(body.dtDOA, out var doa);
                TryDayOf(body.dtDOD, out var dod);
                var cover = CoversOf(store, card).First(c => Same(Store.Text(c, "vchCoverCode"), body.CoverCode));
                var corporate = Same(Store.Text(member, "vchBeneficiaryType"), "Corporate");
                var fields = new JsonObject
                {
                    ["CardNo"] = Store.Text(member, "CardNo"),
                    ["MemberCode"] = Store.Text(member, "MemberCode"),
                    ["PatientName"] = Store.Text(member, "Name"),
                    ["ClaimType"] = "Reimbursement",
                    ["CoverCode"] = Store.Text(cover, "vchCoverCode"),
                    ["CoverDesc"] = Store.Text(cover, "vchCoverDesc"),
                    ["HospitalCode"] = hospital != null ? Store.Text(hospital, "NspId") : OtherHospitalCode,
                    ["hospitalName"] = hospital != null ? Store.Text(hospital, "Name") : body.vchHospitalName.Trim(),
                    ["HospitalAddress"] = hospital != null ? body.HospiAddress.Trim() : "N/A",
                    ["IsOtherHospital"] = hospital == null,
                    ["DOA"] = doa.ToString(DateFormat, Invariant),
                    ["DOD"] = dod.ToString(DateFormat, Invariant),
                    ["Ailment"] = body.ailment.Trim(),
                    ["Amount"] = body.mnyEstimatedAmt,
                    ["ContactNo"] = body.vchContactNo.Trim(),
                    ["Email"] = body.vchEmail.Trim(),
                    ["BankName"] = corporate ? "" : body.vchBankName.Trim(),
                    ["BankBranch"] = corporate ? "" : body.vchBankBranch.Trim(),
                    ["IFSCCode"] = corporate ? "" : body.vchIFSCCode.Trim().ToUpperInvariant(),
                    ["MICRCode"] = corporate ? "" : body.vchMICRCode.Trim(),
                    ["AccountNumber"] = corporate ? "" : body.vchAccountNumber.Trim(),
                    ["AccountType"] = corporate ? "" : body.vchAccountType,
                    ["Platform"] = body.Platform ?? "",
                    ["DeviceId"] = body.DeviceId ?? "",
                };
                var claim = NewClaim(store, card, policy, fields, "Claim intimated through the mobile app.");
                return Intimation(Store.Text(claim, "ClaimNo"), "");
            }
        });

        // POST BankName {SearchTxt}: banks whose name (or code) contains the text; BankNameList null
        // when none does.
        app.MapPost("api/Claim/BankName", (SearchBankRequest body) =>
        {
            var caller = store.Authenticate(body?.CardID, body?.token);
            if (caller == null) return Store.Refused();
            var text = (body.SearchTxt ?? "").Trim();
            lock (store.Sync)
            {
                var list = new JsonArray();
                if (text.Length > 0)
                    foreach (var bank in (store.Data["banks"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    {
                        if (!Store.Text(bank, "vchMstBankName").Contains(text, StringComparison.OrdinalIgnoreCase) &&
                            !Same(Store.Text(bank, "vchMstBankCode"), text)) continue;
                        list.Add(new JsonObject
                        {
                            ["intMstBankId"] = bank["intMstBankId"]?.DeepClone(),
                            ["vchMstBankCode"] = Store.Text(bank, "vchMstBankCode"),
                            ["vchMstBankName"] = Store.Text(bank, "vchMstBankName"),
                        });
                    }
                return Results.Json(new JsonObject { ["BankNameList"] = list.Count == 0 ? null : list });
            }
        });

        // POST BankBranch {SearchTxt, BankCode}: branches of that bank whose branch name, IFSC or city
        // contains the text; BankBranchNameList null when none does.
        app.MapPost("api/Claim/BankBranch", (SearchBankRequest body) =>
        {
            var caller = store.Authenticate(body?.CardID, body?.token);
            if (caller == null) return Store.Refused();
            var text = (body.SearchTxt ?? "").Trim();
            lock (store.Sync)
            {
                var bank = (store.Data["banks"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                    .FirstOrDefault(b => !string.IsNullOrEmpty(body.BankCode) && Same(Store.Text(b, "vchMstBankCode"), body.BankCode));
                var list = new JsonArray();
                if (bank != null && text.Length > 0)
                    foreach (var br in (bank["Branches"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    {
                        if (!new[] { "vchBranch", "vchIFSC", "vchCity" }.Any(k => Store.Text(br, k).Contains(text, StringComparison.OrdinalIgnoreCase)))
                            continue;
                        list.Add(new JsonObject
                        {
                            ["intBankIFSCId"] = br["intBankIFSCId"]?.DeepClone(),
                            ["vchBranch"] = Store.Text(br, "vchBranch"),
                            ["vchIFSC"] = Store.Text(br, "vchIFSC"),
                            ["vchMICRNo"] = Store.Text(br, "vchMICRNo"),
                            ["vchCity"] = Store.Text(br, "vchCity"),
                        });
                    }
                return Results.Json(new JsonObject { ["BankBranchNameList"] = list.Count == 0 ? null : list });
            }
        });

        // POST StatusUpdate {ClientCode, token, ClaimNumber, UserId}: sent when the member closes the
        // intimation success popup; the claim's history records the acknowledgement.
        app.MapPost("api/Claim/StatusUpdate", (ClaimUpdate body) =>
        {
            var caller = store.Authenticate(body?.ClientCode, body?.token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var claim = CallersClaim(store, caller, body.ClaimNumber);
                if (claim == null) return Common("Failure", "Claim not found.");
                AddHistory(claim, "Intimation Acknowledged", "Acknowledged by user " + (body.UserId ?? "") + ".");
                return Common("Success", "Claim " + Store.Text(claim, "ClaimNo") + " updated successfully.");
            }
        });

        // POST SaveClaimVerifiedLog {CardID, token, strMode "A", ClaimNo, MobileNo, RelationwithPatient 1|2|3}:
        // stores the log in claimVerifiedLogs.{card} and marks the claim verified.
        app.MapPost("api/Claim/SaveClaimVerifiedLog", (ClaimLogData body) =>
        {
            var caller = store.Authenticate(body?.CardID, body?.token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                if (body.strMode != "A") return Common("Failure", "Invalid mode.");
                var claim = CallersClaim(store, caller, body.ClaimNo);
                if (claim == null) return Common("Failure", "Claim not found.");
                if (!Mobile.IsMatch((body.MobileNo ?? "").Trim())) return Common("Failure", "Please Enter valid Mobile No");
                var relation = (body.RelationwithPatient ?? "").Trim() switch
                {
                    "1" => "Self",
                    "2" => "Broker/Agent",
                    "3" => "Corporate HR",
                    _ => null,
                };
                if (relation == null) return Common("Failure", "Please select the relation with the patient.");
                PerCard(store, "claimVerifiedLogs", caller.CardId, true).Add(new JsonObject
                {
                    ["ClaimNo"] = Store.Text(claim, "ClaimNo"),
                    ["MobileNo"] = body.MobileNo.Trim(),
                    ["RelationwithPatient"] = body.RelationwithPatient.Trim(),
                    ["Relation"] = relation,
                    ["LoggedOn"] = Stamp(DateTime.Now),
                });
                claim["isVerified"] = true;
                AddHistory(claim, "Claim Verified", "Verified by OTP on " + body.MobileNo.Trim() + " (" + relation + ").");
                return Common("Success", "Claim verified successfully.");
            }
        });
    }
}
