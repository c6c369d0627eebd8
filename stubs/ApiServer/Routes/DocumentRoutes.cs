// Part of the stand-in for the insurer's server: claim documents (types, check lists, uploads, the
// uploaded files and their deletion) and the bills of a claim (heads, add/update/delete, final submit).
using System.Globalization;
using System.Text.Json.Nodes;

namespace ApiServer.Routes;

/// <summary>
/// Data: "claimDocumentTypes" (vchomniCode, vchOmniName), "claimDocumentChecklists".{Lob}
/// (vchDocumentCode, vchDocumentName), "claimBillHeads"; per policy card: "claimDocuments".{card}
/// (uploaded files, content in base64), "claimCheckLists".{card} (check-list entries received with
/// uploads) and "claimBills".{card}. A claim's bills are locked by claims[].BillsFinalSubmitted.
/// </summary>
public static class DocumentRoutes
{
    public sealed class DocumentItem
    {
        public string vchDocumentName { get; set; }
        public string vchDocumentCode { get; set; }
        public string vchDocumentType { get; set; }
        public bool? Is_Checked { get; set; }
    }

    public sealed class DocumentRequest
    {
        public string CardID { get; set; }
        public string vchCardID { get; set; }
        public string token { get; set; }
        public string vchLOBCode { get; set; }
        public string vchType { get; set; }
        public string vchProductCode { get; set; }
        public string vchDCNNumber { get; set; }
        public string ClaimInfoId { get; set; }
        public int? intPolInwardFileId { get; set; }
        public int? intClaimQCId { get; set; }
    }

    public sealed class Attechment
    {
        public string Attachment_FileName { get; set; }
        public string Attachment { get; set; }
    }

    public sealed class UploadRequest
    {
        public string CardID { get; set; }
        public string vchCardID { get; set; }
        public string token { get; set; }
        public string DCNNumber { get; set; }
        public string ClaimInfoId { get; set; }
        public string AttachmentRemarks { get; set; }
        public string UserId { get; set; }
        public string IPAddress { get; set; }
        public string Platform { get; set; }
        public List<DocumentItem> CheckList { get; set; }
        public List<Attechment> AttachmentDetails { get; set; }
        public string DocumentName { get; set; }
    }

    public sealed class DRREPLY
    {
        public string ClientCode { get; set; }
        public string ClaimInfoId { get; set; }
        public string CreatedBy { get; set; }
        public string vchIPAddress { get; set; }
        public string token { get; set; }
    }

    /// <summary>BillDate and CreatedDate arrive as Newtonsoft DateTime text; only the date part is read.</summary>
    public sealed class BillRequest
    {
        public string CardID { get; set; }
        public string token { get; set; }
        public string ClaimInfoId { get; set; }
        public string BillHead { get; set; }
        public string BillNo { get; set; }
        public string BillDate { get; set; }
        public string BillAmount { get; set; }
        public string strMode { get; set; }
        public string ClaimExpenseBreakupId { get; set; }
        public int? FinalSubmitStatus { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string IPAddress { get; set; }
    }

    const int MaxFileBytes = 10 * 1024 * 1024;
    static readonly string[] FileTypes = { ".pdf", ".jpg", ".jpeg", ".png", ".heic", ".doc", ".docx", ".xls", ".xlsx", ".csv", ".txt" };
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    static IResult CommonResponse(int code, string message) => Results.Json(new { Code = code, Message = message });

    static IResult Common(string status, string message) => Results.Json(new { Message = message, Status = status });

    static bool Same(string a, string b) => ClaimRoutes.Same(a, b);

    static int NextId(Store store, string key, string idKey, int floor)
    {
        var max = floor;
        foreach (var (_, list) in store.Data[key] as JsonObject ?? new JsonObject())
            foreach (var row in (list as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                max = Math.Max(max, (int)(ClaimRoutes.Number(row, idKey) ?? 0));
        return max + 1;
    }

    static bool UploadOpen(JsonObject claim) => ClaimRoutes.UploadStatuses.Contains(Store.Text(claim, "Status"));

    static string Today() => DateTime.Today.ToString(ClaimRoutes.DateFormat, Invariant);

    /// <summary>Stores one file for a claim and returns its row (intPolInwardFileId, vchFileName = its name under UploadedFiles/).</summary>
    public static JsonObject AddDocument(Store store, string card, JsonObject claim, string documentName, string originalName, byte[] content, string uploadedBy, string remarks)
    {
        var id = NextId(store, "claimDocuments", "intPolInwardFileId", 5000);
        var row = new JsonObject
        {
            ["intPolInwardFileId"] = id,
            ["ClaimInfoId"] = Store.Text(claim, "intClaimInfoId"),
            ["DCNNumber"] = Store.Text(claim, "DCNNo"),
            ["vchDocumentName"] = documentName,
            ["vchFileName"] = id.ToString(Invariant) + "_" + Documents.SafeName(originalName),
            ["OriginalName"] = originalName,
            ["dtCreatedDate"] = ClaimRoutes.Stamp(DateTime.Now),
            ["Uploadedby"] = uploadedBy,
            ["vchRemarks"] = remarks ?? "",
            ["Content"] = Convert.ToBase64String(content),
        };
        ClaimRoutes.PerCard(store, "claimDocuments", card, true).Add(row);
        return row;
    }

    static string ContentType(string name) => Path.GetExtension(name).ToLowerInvariant() switch
    {
        ".pdf" => "application/pdf",
        ".jpg" or ".jpeg" => "image/jpeg",
        ".png" => "image/png",
        ".heic" => "image/heic",
        ".doc" => "application/msword",
        ".docx" => "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
        ".xls" => "application/vnd.ms-excel",
        ".xlsx" => "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
        ".csv" => "text/csv",
        ".txt" => "text/plain; charset=utf-8",
        _ => "application/octet-stream",
    };

    /// <summary>The caller's claim (and its policy card) with this intClaimInfoId, or (null, null).</summary>
    static (string Card, JsonObject Claim) CallersClaim(Store store, Caller caller, string infoId)
    {
        var (card, claim) = ClaimRoutes.ClaimByInfoId(store, infoId);
        return claim != null && store.OwnerOf(card) == caller.User ? (card, claim) : (null, null);
    }

    /// <summary>Finds a row by id in data[key] over the login's policy cards: (card, row) or (null, null).</summary>
    static (string Card, JsonObject Row) CallersRow(Store store, Caller caller, string key, string idKey, int? id)
    {
        if (id == null) return (null, null);
        foreach (var p in store.PoliciesOf(caller.User))
        {
            var card = Store.Text(p, "ClientCode");
            var row = ClaimRoutes.PerCard(store, key, card, false).OfType<JsonObject>()
                .FirstOrDefault(r => (int)(ClaimRoutes.Number(r, idKey) ?? -1) == id);
            if (row != null) return (card, row);
        }
        return (null, null);
    }

    static JsonObject BillHead(Store store, string code) =>
        (store.Data["claimBillHeads"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
            .FirstOrDefault(h => !string.IsNullOrEmpty(code) && Same(Store.Text(h, "vchExpenseTypeCode"), code));

    static bool TryAmount(string text, out double amount)
    {
        amount = 0;
        text = (text ?? "").Trim();
        if (text.Length == 0 || !double.TryParse(text, NumberStyles.AllowDecimalPoint, Invariant, out amount)) return false;
        var dot = text.IndexOf('.');
        return dot < 0 || text.Length - dot - 1 <= 2;
    }

    public static void Map(WebApplication app, Store store)
    {
        app.MapGet("api/Document/DocumentType/{card}/{token}", (string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var list = new JsonArray();
                foreach (var t in (store.Data["claimDocumentTypes"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    list.Add(new JsonObject { ["vchomniCode"] = Store.Text(t, "vchomniCode"), ["vchOmniName"] = Store.Text(t, "vchOmniName") });
                return Results.Json(new JsonObject { ["GetOmniList"] = list });
            }
        });

        // POST DocumentCheckList {vchCardID, token, vchType "Claim", vchLOBCode, vchDCNNumber}: the
        // check list of that line of business ([] for an unknown one or a type other than Claim).
        app.MapPost("api/Document/DocumentCheckList", (DocumentRequest body) =>
        {
            var caller = store.Authenticate(body?.vchCardID ?? body?.CardID, body?.token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var list = new JsonArray();
                if (Same(body.vchType ?? "Claim", "Claim"))
                    foreach (var d in (store.Data["claimDocumentChecklists"]?[(body.vchLOBCode ?? "").Trim().ToUpperInvariant()] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                        list.Add(new JsonObject
                        {
                            ["vchDocumentCode"] = Store.Text(d, "vchDocumentCode"),
                            ["vchDocumentName"] = Store.Text(d, "vchDocumentName"),
                            ["vchDocumentType"] = "Claim",
                            ["Is_Checked"] = false,
                        });
                return Results.Json(new JsonObject { ["DocumentList"] = list });
            }
        });

        // POST UploadFile: stores every attachment (base64) for the claim under the chosen document
        // type, and the checked check-list entries. Code 200 on success; 400 with a message otherwise.
        app.MapPost("api/Document/UploadFile", (UploadRequest body) =>
        {
            var caller = store.Authenticate(body?.CardID ?? body?.vchCardID, body?.token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var (card, claim) = CallersClaim(store, caller, body.ClaimInfoId);
                if (claim == null) return CommonResponse(400, "Claim not found.");
                if (!Same(body.DCNNumber, Store.Text(claim, "DCNNo"))) return CommonResponse(400, "Document number does not match the claim.");
                if (!UploadOpen(claim)) return CommonResponse(400, "Documents cannot be uploaded for a claim in status " + Store.Text(claim, "Status") + ".");
                var type = (store.Data["claimDocumentTypes"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                    .FirstOrDefault(t => Same(Store.Text(t, "vchOmniName"), body.DocumentName) || Same(Store.Text(t, "vchomniCode"), body.DocumentName));
                if (type == null) return CommonResponse(400, "Please select the document type.");
                var lob = Store.Text(claim, "productCode");
                lob = lob.Length >= 2 ? lob[..2] : "";
                var known = (store.Data["claimDocumentChecklists"]?[lob] as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
                var checkList = (body.CheckList ?? new List<DocumentItem>()).Where(d => d != null).ToList();
                if (checkList.Count == 0) return CommonResponse(400, "Please select the claim documents.");
                foreach (var d in checkList)
                    if (!known.Any(k => Same(Store.Text(k, "vchDocumentCode"), d.vchDocumentCode)))
                        return CommonResponse(400, "Unknown claim document " + (d.vchDocumentCode ?? "") + ".");
                var files = new List<(string Name, byte[] Bytes)>();
                foreach (var a in (body.AttachmentDetails ?? new List<Attechment>()).Where(a => a != null))
                {
                    var name = Path.GetFileName((a.Attachment_FileName ?? "").Trim());
                    if (name.Length == 0) return CommonResponse(400, "A file name is missing.");
                    if (!FileTypes.Contains(Path.GetExtension(name).ToLowerInvariant())) return CommonResponse(400, "File type not allowed: " + name + ".");
                    byte[] bytes;
                    try { bytes = Convert.FromBase64String(a.Attachment ?? ""); }
                    catch (FormatException) { return CommonResponse(400, "File " + name + " is not valid base64."); }
                    if (bytes.Length == 0) return CommonResponse(400, "File " + name + " is empty.");
                    if (bytes.Length > MaxFileBytes) return CommonResponse(400, "File " + name + " is larger than 10 MB.");
                    files.Add((name, bytes));
                }
                if (files.Count == 0) return CommonResponse(400, "Please select a file.");

                var uploadedBy = Store.Text(caller.User, "Name");
                foreach (var (name, bytes) in files)
                    AddDocument(store, card, claim, Store.Text(type, "vchOmniName"), name, bytes, uploadedBy, body.AttachmentRemarks);
                var qcList = ClaimRoutes.PerCard(store, "claimCheckLists", card, true);
                foreach (var d in checkList)
                {
                    var entry = known.First(k => Same(Store.Text(k, "vchDocumentCode"), d.vchDocumentCode));
                    if (qcList.OfType<JsonObject>().Any(q => Store.Text(q, "ClaimInfoId") == Store.Text(claim, "intClaimInfoId") &&
                                                          Same(Store.Text(q, "vchDocumentCode"), d.vchDocumentCode))) continue;
                    qcList.Add(new JsonObject
                    {
                        ["intClaimQCId"] = NextId(store, "claimCheckLists", "intClaimQCId", 9000),
                        ["ClaimInfoId"] = Store.Text(claim, "intClaimInfoId"),
                        ["vchDocumentCode"] = Store.Text(entry, "vchDocumentCode"),
                        ["vchQCName"] = Store.Text(entry, "vchDocumentName"),
                        ["dtCreatedDate"] = ClaimRoutes.Stamp(DateTime.Now),
                    });
                }
                ClaimRoutes.AddHistory(claim, "Documents Uploaded", files.Count + " file(s): " + string.Join(", ", files.Select(f => f.Name)) + ".");
                return CommonResponse(200, files.Count + " file(s) uploaded successfully for claim " + Store.Text(claim, "ClaimNo") + ".");
            }
        });

        // POST DRReply {ClientCode, token, ClaimInfoId, CreatedBy}: the member has replied to the
        // document request; recorded in the claim's history (the status stays as it is).
        app.MapPost("api/Document/DRReply", (DRREPLY body) =>
        {
            var caller = store.Authenticate(body?.ClientCode, body?.token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var (_, claim) = CallersClaim(store, caller, body.ClaimInfoId);
                if (claim == null) return Common("Failure", "Claim not found.");
                ClaimRoutes.AddHistory(claim, "Document Reply Received", "Reply by user " + (body.CreatedBy ?? "") + ".");
                return Common("Success", "Document reply recorded.");
            }
        });

        // POST UploadedDocumentList {CardID, token, ClaimInfoId, vchDCNNumber}: the claim's files.
        app.MapPost("api/Document/UploadedDocumentList", (DocumentRequest body) =>
        {
            var caller = store.Authenticate(body?.CardID ?? body?.vchCardID, body?.token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var list = new JsonArray();
                var (card, claim) = CallersClaim(store, caller, body.ClaimInfoId);
                if (claim != null && (string.IsNullOrEmpty(body.vchDCNNumber) || Same(body.vchDCNNumber, Store.Text(claim, "DCNNo"))))
                    foreach (var d in ClaimRoutes.PerCard(store, "claimDocuments", card, false).OfType<JsonObject>()
                                 .Where(d => Store.Text(d, "ClaimInfoId") == Store.Text(claim, "intClaimInfoId")))
                        list.Add(new JsonObject
                        {
                            ["vchDocumentName"] = Store.Text(d, "vchDocumentName"),
                            ["vchFileName"] = Store.Text(d, "vchFileName"),
                            ["dtCreatedDate"] = Store.Text(d, "dtCreatedDate"),
                            ["Uploadedby"] = Store.Text(d, "Uploadedby"),
                            ["vchRemarks"] = Store.Text(d, "vchRemarks"),
                            ["vchDCNNumber"] = Store.Text(d, "DCNNumber"),
                            ["intPolInwardFileId"] = d["intPolInwardFileId"]?.DeepClone(),
                            ["isDeleteFile"] = UploadOpen(claim) && Store.Text(d, "Uploadedby") != "System",
                        });
                return Results.Json(new JsonObject { ["DocumentList"] = list });
            }
        });

        // POST UploadedCheckList {CardID, token, ClaimInfoId}: the check-list entries received for the claim.
        app.MapPost("api/Document/UploadedCheckList", (DocumentRequest body) =>
        {
            var caller = store.Authenticate(body?.CardID ?? body?.vchCardID, body?.token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var list = new JsonArray();
                var (card, claim) = CallersClaim(store, caller, body.ClaimInfoId);
                if (claim != null)
                    foreach (var q in ClaimRoutes.PerCard(store, "claimCheckLists", card, false).OfType<JsonObject>()
                                 .Where(q => Store.Text(q, "ClaimInfoId") == Store.Text(claim, "intClaimInfoId")))
                        list.Add(new JsonObject
                        {
                            ["vchQCName"] = Store.Text(q, "vchQCName"),
                            ["vchDocumentCode"] = Store.Text(q, "vchDocumentCode"),
                            ["intClaimQCId"] = q["intClaimQCId"]?.DeepClone(),
                            ["isDeleteFile"] = UploadOpen(claim),
                        });
                return Results.Json(new JsonObject { ["DocumentCheckList"] = list });
            }
        });

        // POST DeleteDocument {CardID, token, intPolInwardFileId}.
        app.MapPost("api/Document/DeleteDocument", (DocumentRequest body) =>
        {
            var caller = store.Authenticate(body?.CardID ?? body?.vchCardID, body?.token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var (card, row) = CallersRow(store, caller, "claimDocuments", "intPolInwardFileId", body.intPolInwardFileId);
                if (row == null) return CommonResponse(404, "Document not found.");
                var (_, claim) = ClaimRoutes.ClaimByInfoId(store, Store.Text(row, "ClaimInfoId"));
                if (claim == null || !UploadOpen(claim) || Store.Text(row, "Uploadedby") == "System")
                    return CommonResponse(400, "This document cannot be deleted.");
                ClaimRoutes.PerCard(store, "claimDocuments", card, false).Remove(row);
                ClaimRoutes.AddHistory(claim, "Document Deleted", Store.Text(row, "OriginalName") + " deleted by the member.");
                return CommonResponse(200, "Document deleted successfully.");
            }
        });

        // POST DeleteCheckList {CardID, token, intClaimQCId}.
        app.MapPost("api/Document/DeleteCheckList", (DocumentRequest body) =>
        {
            var caller = store.Authenticate(body?.CardID ?? body?.vchCardID, body?.token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var (card, row) = CallersRow(store, caller, "claimCheckLists", "intClaimQCId", body.intClaimQCId);
                if (row == null) return CommonResponse(404, "Check list entry not found.");
                var (_, claim) = ClaimRoutes.ClaimByInfoId(store, Store.Text(row, "ClaimInfoId"));
                if (claim == null || !UploadOpen(claim)) return CommonResponse(400, "This check list entry cannot be deleted.");
                ClaimRoutes.PerCard(store, "claimCheckLists", card, false).Remove(row);
                return CommonResponse(200, "Check list entry deleted successfully.");
            }
        });

        // GET UploadedFiles/{vchFileName}: the stored bytes (opened by the device's browser, so no card or token).
        app.MapGet("UploadedFiles/{file}", (string file) =>
        {
            lock (store.Sync)
            {
                foreach (var (_, list) in store.Data["claimDocuments"] as JsonObject ?? new JsonObject())
                {
                    var row = (list as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                        .FirstOrDefault(d => string.Equals(Store.Text(d, "vchFileName"), file, StringComparison.OrdinalIgnoreCase));
                    if (row != null)
                        return Results.Bytes(Convert.FromBase64String(Store.Text(row, "Content")), ContentType(file));
                }
                return Results.NotFound();
            }
        });

        // GET BillingDetails/{ClaimInfoId}/{card}/{token}: the claim's bills; JSON null when it has none
        // (the app then shows "no record"). intFinalSubmitStatus "1" once FinalSubmit has run.
        app.MapGet("api/Billing/BillingDetails/{infoId}/{card}/{token}", (string infoId, string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var (policyCard, claim) = CallersClaim(store, caller, infoId);
                if (claim == null) return Results.Content("null", "application/json");
                var final = ClaimRoutes.Bool(claim, "BillsFinalSubmitted");
                var list = new JsonArray();
                foreach (var b in ClaimRoutes.PerCard(store, "claimBills", policyCard, false).OfType<JsonObject>()
                             .Where(b => Store.Text(b, "ClaimInfoId") == infoId))
                {
                    var head = BillHead(store, Store.Text(b, "vchExpenseTypeCode"));
                    list.Add(new JsonObject
                    {
                        ["intClaimExpenseId"] = Store.Text(claim, "intClaimInfoId"),
                        ["intClaimExpenseBreakupId"] = Store.Text(b, "intClaimExpenseBreakupId"),
                        ["vchCoverType"] = Store.Text(claim, "CoverDesc"),
                        ["vchCoverCode"] = Store.Text(claim, "CoverCode"),
                        ["mnyBillAmount"] = Store.Text(b, "mnyBillAmount"),
                        ["vchBillHead"] = Store.Text(head, "vchExpenseTypeDesc"),
                        ["vchBillNo"] = Store.Text(b, "vchBillNo"),
                        ["dtBillDate"] = Store.Text(b, "dtBillDate"),
                        ["intFinalSubmitStatus"] = final ? "1" : "0",
                        ["IsEditDelete"] = !final,
                        ["vchExpenseTypeCode"] = Store.Text(b, "vchExpenseTypeCode"),
                    });
                }
                return list.Count == 0 ? Results.Content("null", "application/json") : Results.Json(new JsonObject { ["BillList"] = list });
            }
        });

        app.MapGet("api/Billing/BillingHead/{card}/{token}", (string card, string token) =>
        {
            var caller = store.Authenticate(card, token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
                return Results.Json(new JsonObject { ["BillHead"] = (store.Data["claimBillHeads"] as JsonArray ?? new JsonArray()).DeepClone() });
        });

        // POST AddUpdateBill: strMode "" adds, "Update" changes ClaimExpenseBreakupId. Code 200 with a
        // message on success; Code 18 with the reason otherwise.
        app.MapPost("api/Billing/AddUpdateBill", (BillRequest body) =>
        {
            var caller = store.Authenticate(body?.CardID, body?.token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var (card, claim) = CallersClaim(store, caller, body.ClaimInfoId);
                if (claim == null) return CommonResponse(18, "Claim not found.");
                if (ClaimRoutes.Bool(claim, "BillsFinalSubmitted")) return CommonResponse(18, "Bills have already been final submitted for this claim.");
                if (!UploadOpen(claim)) return CommonResponse(18, "Bills cannot be changed for a claim in status " + Store.Text(claim, "Status") + ".");
                var mode = body.strMode ?? "";
                if (mode != "" && mode != "Update") return CommonResponse(18, "Invalid mode.");
                var head = BillHead(store, body.BillHead);
                if (head == null) return CommonResponse(18, "Please select the bill head.");
                var billNo = (body.BillNo ?? "").Trim();
                if (billNo.Length == 0) return CommonResponse(18, "Bill number is required.");
                if (!TryAmount(body.BillAmount, out var amount) || amount <= 0) return CommonResponse(18, "Please enter a valid bill amount (up to 2 decimals).");
                if (!ClaimRoutes.TryDayOf(body.BillDate, out var billDate)) return CommonResponse(18, "Bill date is required.");
                if (billDate > DateTime.Today) return CommonResponse(18, "Bill date cannot be in the future.");
                var policy = store.FindPolicy(card);
                if (ClaimRoutes.TryDate(Store.Text(policy, "PolicyStartDate"), out var start) && billDate < start)
                    return CommonResponse(18, "Bill date must be within the policy period.");

                var bills = ClaimRoutes.PerCard(store, "claimBills", card, true);
                var infoId = Store.Text(claim, "intClaimInfoId");
                JsonObject bill = null;
                if (mode == "Update")
                {
                    bill = bills.OfType<JsonObject>().FirstOrDefault(b => Store.Text(b, "ClaimInfoId") == infoId &&
                        Store.Text(b, "intClaimExpenseBreakupId") == (body.ClaimExpenseBreakupId ?? "").Trim());
                    if (bill == null) return CommonResponse(18, "Bill not found.");
                }
                if (bills.OfType<JsonObject>().Any(b => b != bill && Store.Text(b, "ClaimInfoId") == infoId && Same(Store.Text(b, "vchBillNo"), billNo)))
                    return CommonResponse(18, "Bill number " + billNo + " is already added for this claim.");
                if (bill == null)
                {
                    bill = new JsonObject
                    {
                        ["intClaimExpenseBreakupId"] = NextId(store, "claimBills", "intClaimExpenseBreakupId", 3000).ToString(Invariant),
                        ["ClaimInfoId"] = infoId,
                    };
                    bills.Add(bill);
                }
                bill["vchExpenseTypeCode"] = Store.Text(head, "vchExpenseTypeCode");
                bill["vchBillNo"] = billNo;
                bill["dtBillDate"] = billDate.ToString(ClaimRoutes.DateFormat, Invariant);
                bill["mnyBillAmount"] = amount.ToString("0.00", Invariant);
                return CommonResponse(200, mode == "Update" ? "Bill updated successfully." : "Bill added successfully.");
            }
        });

        // POST DeleteBilling {CardID, token, ClaimInfoId, strMode "D", ClaimExpenseBreakupId}.
        app.MapPost("api/Billing/DeleteBilling", (BillRequest body) =>
        {
            var caller = store.Authenticate(body?.CardID, body?.token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var (card, claim) = CallersClaim(store, caller, body.ClaimInfoId);
                if (claim == null) return CommonResponse(18, "Claim not found.");
                if (body.strMode != "D") return CommonResponse(18, "Invalid mode.");
                if (ClaimRoutes.Bool(claim, "BillsFinalSubmitted")) return CommonResponse(18, "Bills have already been final submitted for this claim.");
                var bills = ClaimRoutes.PerCard(store, "claimBills", card, false);
                var bill = bills.OfType<JsonObject>().FirstOrDefault(b => Store.Text(b, "ClaimInfoId") == Store.Text(claim, "intClaimInfoId") &&
                    Store.Text(b, "intClaimExpenseBreakupId") == (body.ClaimExpenseBreakupId ?? "").Trim());
                if (bill == null) return CommonResponse(18, "Bill not found.");
                bills.Remove(bill);
                return CommonResponse(200, "Bill deleted successfully.");
            }
        });

        // POST FinalSubmit {CardID, token, FinalSubmitStatus 1, CreatedBy, ClaimInfoId}: locks the bills.
        app.MapPost("api/Billing/FinalSubmit", (BillRequest body) =>
        {
            var caller = store.Authenticate(body?.CardID, body?.token);
            if (caller == null) return Store.Refused();
            lock (store.Sync)
            {
                var (card, claim) = CallersClaim(store, caller, body.ClaimInfoId);
                if (claim == null) return CommonResponse(18, "Claim not found.");
                if (body.FinalSubmitStatus != 1) return CommonResponse(18, "Invalid final submit status.");
                if (ClaimRoutes.Bool(claim, "BillsFinalSubmitted")) return CommonResponse(18, "Bills have already been final submitted for this claim.");
                var bills = ClaimRoutes.PerCard(store, "claimBills", card, false).OfType<JsonObject>()
                    .Where(b => Store.Text(b, "ClaimInfoId") == Store.Text(claim, "intClaimInfoId")).ToList();
                if (bills.Count == 0) return CommonResponse(18, "Please add at least one bill before the final submit.");
                claim["BillsFinalSubmitted"] = true;
                var total = bills.Sum(b => ClaimRoutes.Number(b, "mnyBillAmount") ?? 0);
                ClaimRoutes.AddHistory(claim, "Bills Submitted", bills.Count + " bill(s), total Rs. " + total.ToString("0.00", Invariant) + ", by user " + (body.CreatedBy ?? "") + ".");
                return CommonResponse(200, bills.Count + " bill(s) of Rs. " + total.ToString("0.00", Invariant) + " submitted successfully.");
            }
        });
    }
}
