// Part of the stand-in for the insurer's server: claim tracking (a member's claims, a claim's
// details and history), the default claim form, the claim-form and claim-letter pages and
// pre/post-hospitalisation claims.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ApiServer.Routes;

/// <summary>Reads and changes the claims kept in data.json "claims".{policy card} (see <see cref="ClaimRoutes"/>).</summary>
public static class TrackClaimRoutes
{
    public sealed class PrePost
    {
        public string intClaimInfoId { get; set; }
        public string intCreatedBy { get; set; }
        public string vchIPAddress { get; set; }
        public string vchDCNNumber { get; set; }
        public string mnyEstimatedAmt { get; set; }
        public string vchContactNumber { get; set; }
        public string vchEmailDetails { get; set; }
        public string vchClientCode { get; set; }
        public string vchTokenNo { get; set; }
    }

    const string ClaimFormPage = "/hbfgletter/ViewLetter.aspx";
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
    static readonly Regex Mobile = new("^[0-9]{10}$");
    static readonly Regex Email = new(@"^[\w.\-]+@[\w\-]+(\.\w{2,})+$");
    static readonly Regex Amount = new("^[0-9]+$");

    static bool Same(string a, string b) => ClaimRoutes.Same(a, b);

    /// <summary>"Reimbursement"/"Cashless" from what the app sends ("Reimbursement", "Cashless", "R" or "C"), else null.</summary>
    static string TypeName(string type) => (type ?? "").Trim().ToUpperInvariant() switch
    {
        "R" or "REIMBURSEMENT" => "Reimbursement",
        "C" or "CASHLESS" => "Cashless",
        _ => null,
    };

    static string LetterTitle(string status) => status switch
    {
        "Paid" or "Paid By Bank" => "Claim Settlement Letter",
        "Repudiated" or "Rejected" => "Claim Repudiation Letter",
        "Authorized" => "Cashless Authorisation Letter",
        _ => null,
    };

    static string Rupees(double? amount) => "Rs. " + (amount ?? 0).ToString("#,##0", Invariant);

    /// <summary>One row of TackClaimCardNoSelectMemb: everything the claim-details page reads and shows.</summary>
    static JsonObject Detail(HttpRequest request, JsonObject claim)
    {
        var status = Store.Text(claim, "Status");
        var claimNo = Store.Text(claim, "ClaimNo");
        return new JsonObject
        {
            ["ClaimNo"] = claimNo,
            ["CardNo"] = Store.Text(claim, "CardNo"),
            ["DCNNo"] = Store.Text(claim, "DCNNo"),
            ["Amount"] = ClaimRoutes.Number(claim, "Amount") ?? 0,
            ["Status"] = status,
            ["intClaimInfoId"] = Store.Text(claim, "intClaimInfoId"),
            ["LetterURL"] = LetterTitle(status) != null ? Documents.BaseUrl(request) + "/ClaimLetter/" + claimNo + ".pdf" : "",
            ["PolicyType"] = Store.Text(claim, "PolicyType"),
            ["productCode"] = Store.Text(claim, "productCode"),
            ["SchemeCode"] = Store.Text(claim, "SchemeCode"),
            ["ClaimType"] = Store.Text(claim, "ClaimType"),
            ["hospitalName"] = Store.Text(claim, "hospitalName"),
            ["RequestDate"] = Store.Text(claim, "RequestDate"),
            ["SetteledAmount"] = ClaimRoutes.Number(claim, "SetteledAmount") ?? 0,
            ["DeductedAmount"] = ClaimRoutes.Number(claim, "DeductedAmount") ?? 0,
            ["Image"] = ClaimRoutes.ImageFor(status),
            ["LabelCaption"] = "Claim No : " + claimNo + "\nStatus : " + status + "\nClaimed : " + Rupees(ClaimRoutes.Number(claim, "Amount")),
        };
    }

    static string Html(string title, IEnumerable<(string Label, string Value)> rows, string footer)
    {
        var sb = new StringBuilder();
        sb.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>").Append(WebUtility.HtmlEncode(title))
          .Append("</title></head><body><h1>").Append(WebUtility.HtmlEncode(title)).Append("</h1><table border=\"1\" cellpadding=\"4\">");
        foreach (var (label, value) in rows)
            sb.Append("<tr><th align=\"left\">").Append(WebUtility.HtmlEncode(label)).Append("</th><td>")
              .Append(WebUtility.HtmlEncode(value)).Append("</td></tr>");
        sb.Append("</table><p>").Append(WebUtility.HtmlEncode(footer)).Append("</p></body></html>");
        return sb.ToString();
    }

    static IResult Common(string status, string message) => Results.Json(new { Message = message, Status = status });

    static IResult CommonResponse(int code, string message) => Results.Json(new { Code = code, Message = message });

    public static void Map(WebApplication app, Store store)
    {
        // GET PatientDetail/{member CardNo}/{Reimbursement|Cashless}/{card}/{token}: the member's claims
        // of that type, newest first ([] when none, or when the member is not on the login's policies).
        app.MapGet("api/TrackClaim/PatientDetail/{memberCard}/{type}/{card}/{token}", (string memberCard, string type, string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var list = new JsonArray();
                var (policy, member) = ClaimRoutes.FindMember(store, caller.User, memberCard);
                var typeName = TypeName(type);
                if (member == null || typeName == null) return Results.Json(list);
                var claims = ClaimRoutes.PerCard(store, "claims", Store.Text(policy, "ClientCode"), false).OfType<JsonObject>()
                    .Where(c => Same(Store.Text(c, "CardNo"), memberCard) && Store.Text(c, "ClaimType") == typeName)
                    .OrderByDescending(c => ClaimRoutes.TryDate(Store.Text(c, "RequestDate"), out var d) ? d : DateTime.MinValue)
                    .ThenByDescending(c => Store.Text(c, "ClaimNo"), StringComparer.Ordinal);
                foreach (var c in claims)
                    list.Add(new JsonObject
                    {
                        ["claimNo"] = Store.Text(c, "ClaimNo"),
                        ["ClaimType"] = Store.Text(c, "ClaimType"),
                        ["isVerified"] = ClaimRoutes.Bool(c, "isVerified"),
                    });
                return Results.Json(list);
            }
        });

        // GET ClaimDetail/{claimNo}/{ClaimType}/Mobile/{card}/{token}. ClaimType is what PatientDetail
        // gave ("Reimbursement"/"Cashless"; "R"/"C" accepted); after an intimation the app sends
        // "Reimbursement". [] when the claim is unknown, of another type or not the login's.
        app.MapGet("api/TrackClaim/ClaimDetail/{claimNo}/{type}/{channel}/{card}/{token}",
            (string claimNo, string type, string channel, string card, string token, HttpRequest request) =>
            {
                var caller = store.Authenticate(card, token);
                if (caller == null) return Store.Refused();
                lock (store.Sync)
                {
                    var list = new JsonArray();
                    var claim = ClaimRoutes.CallersClaim(store, caller, claimNo);
                    if (claim != null && Store.Text(claim, "ClaimType") == TypeName(type))
                        list.Add(Detail(request, claim));
                    return Results.Json(list);
                }
            });

        // GET ClaimHistory/{claimNo}/{card}/{token}: ClaimProcessList null for an unknown claim.
        app.MapGet("api/TrackClaim/ClaimHistory/{claimNo}/{card}/{token}", (string claimNo, string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var claim = ClaimRoutes.CallersClaim(store, caller, claimNo);
                if (claim == null) return Results.Json(new JsonObject { ["ClaimProcessList"] = null });
                var list = new JsonArray();
                foreach (var h in (claim["History"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    list.Add(new JsonObject
                    {
                        ["ClaimStatus"] = Store.Text(h, "ClaimStatus"),
                        ["ClaimUpdatedate"] = Store.Text(h, "ClaimUpdatedate"),
                        ["imagename"] = Store.Text(h, "imagename"),
                    });
                return Results.Json(new JsonObject { ["ClaimProcessList"] = list });
            }
        });

        // GET ClaimFormUpload/{PolicyType}/{SchemeCode}/{productCode}/{ClaimInfoId}/{DCN}/{UserID}: no
        // token in this URL, so every piece must match the claim and UserID must be its owner's (the
        // login's InsurerId or a ClientId of its policies). Files the default claim form once.
        app.MapGet("api/TrackClaim/ClaimFormUpload/{policyType}/{schemeCode}/{productCode}/{infoId}/{dcn}/{userId}",
            (string policyType, string schemeCode, string productCode, string infoId, string dcn, string userId) =>
            {
                lock (store.Sync)
                {
                    var (card, claim) = ClaimRoutes.ClaimByInfoId(store, infoId);
                    if (claim == null) return CommonResponse(404, "Claim not found.");
                    var owner = store.OwnerOf(card);
                    var userIds = store.PoliciesOf(owner).Select(p => Store.Text(p, "ClientId")).Append(Store.Text(owner, "InsurerId"));
                    if (!userIds.Contains(userId)) return CommonResponse(403, "This claim does not belong to the user.");
                    if (!Same(Store.Text(claim, "PolicyType"), policyType) || !Same(Store.Text(claim, "SchemeCode"), schemeCode) ||
                        !Same(Store.Text(claim, "productCode"), productCode) || !Same(Store.Text(claim, "DCNNo"), dcn))
                        return CommonResponse(400, "Claim details do not match.");
                    if (ClaimRoutes.Bool(claim, "ClaimFormUploaded"))
                        return CommonResponse(200, "Claim form is already uploaded.");
                    var claimNo = Store.Text(claim, "ClaimNo");
                    var pdf = Documents.Pdf("Claim Form - " + claimNo, ClaimFormLines(store, card, claim));
                    DocumentRoutes.AddDocument(store, card, claim, "Claim Form", "ClaimForm_" + claimNo + ".pdf", pdf, "System", "Default claim form");
                    claim["ClaimFormUploaded"] = true;
                    ClaimRoutes.AddHistory(claim, "Claim Form Uploaded", "Default claim form generated.");
                    return CommonResponse(200, "Claim form uploaded successfully.");
                }
            });

        // GET /hbfgletter/ViewLetter.aspx?{encrypted "CId=..&Pcode=..&Scode=0&st=1&eType=G|R"}: the
        // claim form as a page. The link must have been saved with SaveEncriptURL by the claim's
        // policy card or another card of the same login; otherwise 404.
        app.MapGet(ClaimFormPage, (HttpRequest request) =>
        {
            var link = ECardRoutes.ResolveLetterLink(store, request);
            if (link == null) return Results.NotFound();
            var (savedBy, query) = link.Value;
            query.TryGetValue("CId", out var infoId);
            query.TryGetValue("Pcode", out var pcode);
            query.TryGetValue("st", out var st);
            query.TryGetValue("eType", out var eType);
            lock (store.Sync)
            {
                var (card, claim) = ClaimRoutes.ClaimByInfoId(store, infoId);
                if (claim == null || store.OwnerOf(card) == null || store.OwnerOf(card) != store.OwnerOf(savedBy)) return Results.NotFound();
                if (!Same(pcode, Store.Text(claim, "productCode")) || st != "1") return Results.NotFound();
                var rows = ClaimFormRows(store, card, claim);
                if (!string.IsNullOrEmpty(eType) && !Same(eType, Store.Text(claim, "PolicyType")))
                    rows.Add(("Note", "Policy type in the link (" + eType + ") differs from the claim's (" + Store.Text(claim, "PolicyType") + ")."));
                var html = Html("Claim Form - Part A (" + Store.Text(claim, "ClaimNo") + ")", rows,
                    "Please print, sign and upload this form with the claim documents.");
                return Results.Content(html, "text/html; charset=utf-8");
            }
        });

        // GET ClaimLetter/{ClaimNo}.pdf: the letter of a settled, repudiated or authorised claim
        // (LetterURL, opened by the device's browser, so no card or token).
        app.MapGet("ClaimLetter/{file}", (string file) =>
        {
            lock (store.Sync)
            {
                var claimNo = file.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) ? file[..^4] : file;
                var (card, claim) = ClaimRoutes.AllClaims(store).FirstOrDefault(c => Same(Store.Text(c.Claim, "ClaimNo"), claimNo));
                var title = LetterTitle(Store.Text(claim, "Status"));
                if (claim == null || title == null) return Results.NotFound();
                var member = ClaimRoutes.MemberOfClaim(store, card, claim);
                var lines = new List<string>
                {
                    "Claim No : " + Store.Text(claim, "ClaimNo") + "    DCN : " + Store.Text(claim, "DCNNo"),
                    "Policy No : " + Store.Text(claim, "PolicyNo"),
                    "Patient : " + Store.Text(member, "Name") + " (card " + Store.Text(claim, "CardNo") + ")",
                    "Hospital : " + Store.Text(claim, "hospitalName"),
                    "Admission : " + Store.Text(claim, "DOA") + "    Discharge : " + Store.Text(claim, "DOD"),
                    "Claim type : " + Store.Text(claim, "ClaimType"),
                    "Amount claimed : " + Rupees(ClaimRoutes.Number(claim, "Amount")),
                    "",
                };
                var status = Store.Text(claim, "Status");
                if (status == "Paid" || status == "Paid By Bank")
                {
                    lines.Add("Amount settled : " + Rupees(ClaimRoutes.Number(claim, "SetteledAmount")));
                    lines.Add("Amount deducted : " + Rupees(ClaimRoutes.Number(claim, "DeductedAmount")));
                    lines.Add("Reason for deduction : " + Store.Text(claim, "DeductionReason"));
                    lines.Add("Paid on : " + Store.Text(claim, "SettledOn") + " to " + (Store.Text(claim, "ClaimType") == "Cashless" ? "the hospital" : "the member's bank account"));
                }
                else if (status == "Authorized")
                    lines.Add("Amount authorised : " + Rupees(ClaimRoutes.Number(claim, "Amount")));
                else
                    lines.Add("Reason : " + Store.Text(claim, "RepudiationReason"));
                return Documents.PdfResult(title, lines);
            }
        });

        // POST PrePostSave {vchClientCode, vchTokenNo, intClaimInfoId, vchDCNNumber, mnyEstimatedAmt,
        // vchContactNumber, vchEmailDetails}: a new reimbursement claim linked to a closed claim;
        // Message = the new claim number.
        app.MapPost("api/TrackClaim/PrePostSave", (PrePost body) =>
        {
            var caller = store.Authenticate(body?.vchClientCode, body?.vchTokenNo);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var (card, original) = ClaimRoutes.ClaimByInfoId(store, body.intClaimInfoId);
                if (original == null || store.OwnerOf(card) != caller.User) return Common("Failure", "Claim not found.");
                if (!Same(body.vchDCNNumber, Store.Text(original, "DCNNo"))) return Common("Failure", "Document number does not match the claim.");
                if (!ClaimRoutes.PrePostStatuses.Contains(Store.Text(original, "Status")))
                    return Common("Failure", "Pre/post claim can be added only after the claim is settled.");
                if (!string.IsNullOrEmpty(Store.Text(original, "ParentClaimNo")))
                    return Common("Failure", "A pre/post claim cannot be added to another pre/post claim.");
                var mobile = (body.vchContactNumber ?? "").Trim();
                if (mobile.Length == 0) return Common("Failure", "Mobile no is required.");
                if (!Mobile.IsMatch(mobile)) return Common("Failure", "Invalid Mobile Number.");
                var email = (body.vchEmailDetails ?? "").Trim();
                if (email.Length == 0) return Common("Failure", "Email Id is required.");
                if (!Email.IsMatch(email)) return Common("Failure", "Invalid Email Id.");
                var amountText = (body.mnyEstimatedAmt ?? "").Trim();
                if (amountText.Length == 0) return Common("Failure", "Amount is required");
                if (!Amount.IsMatch(amountText)) return Common("Failure", "Dot is not Allowed.");
                var amount = double.Parse(amountText, Invariant);
                if (amount <= 0) return Common("Failure", "Amount must be more than zero.");
                var member = ClaimRoutes.MemberOfClaim(store, card, original);
                var balance = ClaimRoutes.BalanceSI(store, card, member, Store.Text(original, "CoverCode"));
                if (amount > balance) return Common("Failure", "Amount exceeds the balance sum insured (Rs. " + balance.ToString("0", Invariant) + ").");

                var fields = new JsonObject
                {
                    ["CardNo"] = Store.Text(original, "CardNo"),
                    ["MemberCode"] = Store.Text(original, "MemberCode"),
                    ["PatientName"] = Store.Text(member, "Name"),
                    ["ClaimType"] = "Reimbursement",
                    ["ParentClaimNo"] = Store.Text(original, "ClaimNo"),
                    ["CoverCode"] = Store.Text(original, "CoverCode"),
                    ["CoverDesc"] = Store.Text(original, "CoverDesc"),
                    ["HospitalCode"] = Store.Text(original, "HospitalCode"),
                    ["hospitalName"] = Store.Text(original, "hospitalName"),
                    ["HospitalAddress"] = Store.Text(original, "HospitalAddress"),
                    ["DOA"] = Store.Text(original, "DOA"),
                    ["DOD"] = Store.Text(original, "DOD"),
                    ["Ailment"] = "Pre/post hospitalisation: " + Store.Text(original, "Ailment"),
                    ["Amount"] = amount,
                    ["ContactNo"] = mobile,
                    ["Email"] = email,
                    ["CreatedBy"] = body.intCreatedBy ?? "",
                };
                var claim = ClaimRoutes.NewClaim(store, card, store.FindPolicy(card), fields,
                    "Pre/post hospitalisation claim for " + Store.Text(original, "ClaimNo") + ".");
                ClaimRoutes.AddHistory(original, "Pre/Post Claim Added", "Pre/post hospitalisation claim " + Store.Text(claim, "ClaimNo") + " filed.");
                return Common("Success", Store.Text(claim, "ClaimNo"));
            }
        });
    }

    static List<(string Label, string Value)> ClaimFormRows(Store store, string card, JsonObject claim)
    {
        var policy = store.FindPolicy(card);
        var member = ClaimRoutes.MemberOfClaim(store, card, claim);
        return new List<(string, string)>
        {
            ("Claim No", Store.Text(claim, "ClaimNo")),
            ("Document No (DCN)", Store.Text(claim, "DCNNo")),
            ("Policy No", Store.Text(policy, "PolicyNo")),
            ("Product", Store.Text(policy, "ProductName")),
            ("Proposer", Store.Text(policy, "ClientName")),
            ("Patient", Store.Text(member, "Name")),
            ("Relation", Store.Text(member, "vchRelation")),
            ("Card No", Store.Text(claim, "CardNo")),
            ("Claim Type", Store.Text(claim, "ClaimType")),
            ("Claim Category", Store.Text(claim, "CoverDesc")),
            ("Hospital", Store.Text(claim, "hospitalName")),
            ("Hospital Address", Store.Text(claim, "HospitalAddress")),
            ("Date of Admission", Store.Text(claim, "DOA")),
            ("Date of Discharge", Store.Text(claim, "DOD")),
            ("Ailment", Store.Text(claim, "Ailment")),
            ("Amount Claimed", Rupees(ClaimRoutes.Number(claim, "Amount"))),
            ("Contact No", Store.Text(claim, "ContactNo")),
            ("Email", Store.Text(claim, "Email")),
            ("Bank", Store.Text(claim, "BankName") + " " + Store.Text(claim, "BankBranch") + " " + Store.Text(claim, "IFSCCode")),
            ("Account No", Store.Text(claim, "AccountNumber")),
        };
    }

    static IEnumerable<string> ClaimFormLines(Store store, string card, JsonObject claim) =>
        ClaimFormRows(store, card, claim).Select(r => r.Label + " : " + r.Value);
}
