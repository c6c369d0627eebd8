/*
 * Drives the claim's upload, view-file and billing pages through the phone and checks two things:
 * the screen and the rows held by the Store of the in-process server. Each test opens ravi.demo's
 * claim NWC2026000031 through TrackClaimTests.OpenClaim and works through taps, picks and file
 * answers. It then reads the Store through Rows, which keeps rows of card NWR1000101 and claim
 * info 700031. One test stops the server partway through, to show that the pages keep their rows
 * and report a failure when a request cannot get through.
 */
using System.Text.Json.Nodes;
using ApiServer;
using Microsoft.Extensions.DependencyInjection;

namespace JalsaVan.Tests;

public class ClaimDocumentTests
{
    /// <summary>
    /// Each call makes its own temporary folder, so two files with one name never clash. The app
    /// still sees the plain name, such as bill.pdf, that the screen assertions look for.
    /// </summary>
    static string NewFile(string name, string content)
    {
        var path = Path.Combine(Path.GetTempPath(), "jalsavan-files-" + Guid.NewGuid().ToString("N"), name);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, content);
        return path;
    }

    /// <summary>
    /// Reads the server's Store directly at Data[key] for card NWR1000101 and keeps only rows of
    /// claim info 700031. A missing key or a missing array gives an empty list instead of throwing.
    /// </summary>
    static List<JsonObject> Rows(AppSession app, string key) =>
        (app.Server.Services.GetRequiredService<Store>().Data[key]?["NWR1000101"] as JsonArray ?? new JsonArray())
            .OfType<JsonObject>().Where(r => Store.Text(r, "ClaimInfoId") == "700031").ToList();

    /// <summary>Ravi's intimated claim, on its upload page with the note popup closed.</summary>
    static AppSession OpenUpload()
    {
        var app = TrackClaimTests.OpenClaim("ravi.demo", "Ravi@1234", "Ravi Demo Kumar", "Reimbursement", "NWC2026000031");
        app.Phone.Tap("File Upload");
        Assert.Contains("Document to be scanned in below order only.", app.Screen);
        app.Phone.Back();
        return app;
    }

    [Fact]
    public void UploadSendsTheCheckedDocumentsAndPickedFiles()
    {
        using var app = OpenUpload();
        // Upload is tapped before each input is given, so every missing input is reported in turn:
        // first the document, then the file, then the document type.
        app.Phone.Tap("(Upload)");
        Assert.Equal("Please select claim document.", app.Toasts.Last());

        app.Phone.Tap("Select Claim Document");
        app.Phone.Tap("(ADD)");
        Assert.Equal("Please select at least one document.", app.Toasts.Last());
        // The same unchecked label is used twice. The ADD(2) button shows that both calls ticked a
        // box, and the two ticks become the two check-list rows asserted at the end.
        app.Phone.Use("[ ]", null, "check");
        app.Phone.Use("[ ]", null, "check");
        app.Phone.Tap("(ADD(2))");
        Assert.Contains("Select Claim Document 2", app.Screen);
        app.Phone.Tap("(Upload)");
        Assert.Equal("Please select file.", app.Toasts.Last());

        app.Phone.Tap("Select File");
        // Three files are picked, and the photo goes through the photo button. The screen lists
        // the photo as an image, with a number before its name.
        foreach (var (button, file) in new[] { ("(Select File)", NewFile("bill.pdf", "%PDF bill")), ("(Select File)", NewFile("note.docx", "note")), ("(Select Photo)", NewFile("photo.png", "png photo")) })
        {
            app.Phone.Tap(button);
            app.Phone.AnswerFile(file);
        }
        Assert.Matches(@"Image: \d+ photo.png", app.Screen);
        // After one delete two files remain. The stored names checked further down show that
        // bill.pdf was the file removed and that photo.png is stored first.
        app.Phone.Use("Delete", null, "tap");
        Assert.Equal("Successfully Deleted", app.Toasts.Last());
        app.Phone.Tap("(Add)");
        Assert.Contains("Select File 2", app.Screen);
        app.Phone.Tap("(Upload)");
        Assert.Equal("Please select document type.", app.Toasts.Last());

        app.Phone.Pick("Select Document Type", "Hospital Bills");
        app.Phone.Tap("(Upload)");
        Assert.Contains("--- Success ---", app.Screen);
        Assert.Contains("2 file(s) uploaded successfully for claim NWC2026000031.", app.Screen);
        app.Phone.Choose("OK");
        Assert.Contains("=== Reimbursement Claim ===", app.Screen);
        var files = Rows(app, "claimDocuments");
        Assert.Equal(new[] { "photo.png", "note.docx" }, files.Select(f => Store.Text(f, "OriginalName")));
        // Content is kept as Base64, so decoding it must give back exactly the text that NewFile
        // wrote.
        Assert.Equal("png photo", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(Store.Text(files[0], "Content"))));
        Assert.Equal(2, Rows(app, "claimCheckLists").Count);
    }

    [Fact]
    public async Task ViewFileListsTheUploadsAndDownloadsAndDeletesThem()
    {
        using var app = OpenUpload();
        app.Phone.Tap("Select Claim Document");
        app.Phone.Use("[ ]", null, "check");
        app.Phone.Tap("(ADD(1))");
        app.Phone.Tap("Select File");
        app.Phone.Tap("(Select File)");
        app.Phone.AnswerFile(NewFile("bill.pdf", "%PDF bill"));
        app.Phone.Tap("(Add)");
        app.Phone.Pick("Select Document Type", "Hospital Bills");
        app.Phone.Tap("(Upload)");
        app.Phone.Choose("Close");

        app.Phone.Tap("Note");
        Assert.Contains("=== (popup)", app.Screen);
        app.Phone.Back();
        app.Phone.Tap("View File");
        Assert.Contains("Document Number : DCN2026000031", app.Screen);
        Assert.Contains("Document Type : Hospital Bills", app.Screen);
        Assert.Contains("File Name : 5002_bill.pdf", app.Screen);
        // The download link is handed to the launcher. Stripping that prefix leaves a URL on the
        // in-process server, and its body must be the uploaded text.
        app.Phone.Tap("Download File");
        var link = app.Opened.Last()["launcher: ".Length..];
        Assert.Equal("%PDF bill", await new HttpClient().GetStringAsync(link));

        app.Phone.Tap("(Check List)");
        Assert.Contains("Duly filled and signed claim form", app.Screen);
        app.Phone.Tap("(Document List)");
        // Deleting the only uploaded file empties both the list on screen and the store's rows for
        // this claim.
        app.Phone.Use("Delete", null, "tap");
        Assert.Equal("Successfully Deleted", app.Toasts.Last());
        Assert.Contains("Sorry! No record found.", app.Screen);
        Assert.Empty(Rows(app, "claimDocuments"));
    }

    [Fact]
    public void DeletesAndUploadSayTheyFailedAndKeepTheRowsWhenTheServerIsDown()
    {
        using var app = OpenUpload();
        app.Phone.Tap("Select Claim Document");
        app.Phone.Use("[ ]", null, "check");
        app.Phone.Tap("(ADD(1))");
        app.Phone.Tap("Select File");
        app.Phone.Tap("(Select File)");
        app.Phone.AnswerFile(NewFile("bill.pdf", "%PDF bill"));
        app.Phone.Tap("(Add)");
        app.Phone.Pick("Select Document Type", "Hospital Bills");
        app.Phone.Tap("(Upload)");
        app.Phone.Choose("Close");
        app.Phone.Tap("View File");
        // Both pages are opened while the server still runs, so their lists are already loaded
        // when the server is stopped.
        app.Phone.OpenPage("ManageBillingListPage");
        app.Server.StopAsync().GetAwaiter().GetResult();

        // Billing delete fails with a dialog and the bill stays. Back then returns to the
        // view-file page, where the file delete and the check-list delete fail with a toast. After
        // that the upload page's Upload fails again with a dialog.
        app.Phone.Use("Delete", null, "tap");
        Assert.Contains("--- Fail ---", app.Screen);
        app.Phone.Choose("Ok");
        Assert.Contains("Bill No : ERH/2026/1187", app.Screen);
        app.Phone.Back();
        app.Phone.Use("Delete", null, "tap");
        Assert.Equal("Please try again.", app.Toasts.Last());
        Assert.Contains("File Name : 5002_bill.pdf", app.Screen);
        app.Phone.Tap("(Check List)");
        app.Phone.Use("Delete", null, "tap");
        Assert.Equal("Please try again.", app.Toasts.Last());
        Assert.Contains("Duly filled and signed claim form", app.Screen);
        app.Phone.Back();
        app.Phone.Tap("(Upload)");
        Assert.Contains("--- Fail ---", app.Screen);
    }

    [Fact]
    public void BillingAddsEditsDeletesAndFinallySubmitsBills()
    {
        using var app = TrackClaimTests.OpenClaim("ravi.demo", "Ravi@1234", "Ravi Demo Kumar", "Reimbursement", "NWC2026000031");
        app.Phone.OpenPage("ManageBillingListPage");
        Assert.Contains("Bill No : ERH/2026/1187", app.Screen);
        app.Phone.Tap("(Add Billing)");
        Assert.Contains("=== Add Billing ===", app.Screen);
        // ADD on an empty form shows all three field messages at once, not one at a time.
        app.Phone.Tap("(ADD)");
        Assert.Contains("Please select Bill Head.", app.Screen);
        Assert.Contains("Bill Number is required.", app.Screen);
        Assert.Contains("Bill Amount is required.", app.Screen);
        app.Phone.Pick("Select Bill Head", "ICU Charges");
        app.Phone.Type("Bill Number", "ICU/77");
        app.Phone.Use("date", "01/12/2026", "date");
        app.Phone.Type("Bill Amount", "1500");
        app.Phone.Tap("(ADD)");
        Assert.Contains("Bill added successfully.", app.Screen);
        app.Phone.Choose("Ok");

        // Edit and Delete act on the first bill, ERH/2026/1187. After the delete, the seeded
        // ERH/PH/2026/4410 and the new ICU/77 remain, in that order.
        app.Phone.Use("Edit", null, "tap");
        Assert.Contains("=== Update Billing ===", app.Screen);
        Assert.Contains("Bill Number: ERH/2026/1187", app.Screen);
        app.Phone.Type("Bill Amount", "9100");
        app.Phone.Tap("(UPDATE)");
        app.Phone.Choose("Ok");
        Assert.Contains("Bill Amount : 9100.00", app.Screen);
        app.Phone.Use("Delete", null, "tap");
        Assert.Equal("Successfully Deleted", app.Toasts.Last());
        var bills = Rows(app, "claimBills");
        Assert.Equal(new[] { "ERH/PH/2026/4410", "ICU/77" }, bills.Select(b => Store.Text(b, "vchBillNo")));
        // The date is stored in the same text form that the date control was given.
        Assert.Equal("01/12/2026", Store.Text(bills[1], "dtBillDate"));

        // Final Submit totals the remaining bills: 5750.50 less ICU/77's 1500 leaves 4250.50 for
        // ERH/PH/2026/4410. Once the bills are submitted, the list offers neither Add Billing nor
        // Edit.
        app.Phone.Tap("(Final Submit)");
        Assert.Contains("2 bill(s) of Rs. 5750.50 submitted successfully.", app.Screen);
        app.Phone.Choose("Ok");
        app.Phone.OpenPage("ManageBillingListPage");
        Assert.DoesNotContain("(Add Billing)", app.Screen);
        Assert.DoesNotContain("Edit", app.Screen);
    }

    [Fact]
    public void AddBillingShowsTheReasonTheServerRefusesABill()
    {
        using var app = TrackClaimTests.OpenClaim("ravi.demo", "Ravi@1234", "Ravi Demo Kumar", "Reimbursement", "NWC2026000031");
        app.Phone.OpenPage("ManageBillingListPage");
        app.Phone.Tap("(Add Billing)");
        app.Phone.Pick("Select Bill Head", "ICU Charges");
        // The claim already has this bill number, so the server refuses it, and the alert shows
        // the server's reason word for word.
        app.Phone.Type("Bill Number", "ERH/2026/1187");
        app.Phone.Type("Bill Amount", "100");
        app.Phone.Tap("(ADD)");
        Assert.Contains("--- Alert ! ---\nBill number ERH/2026/1187 is already added for this claim.", app.Screen);
        app.Phone.Choose("Ok");
        Assert.Contains("=== Add Billing ===", app.Screen);
        // Two is the number of seeded bills, so the refused bill added nothing.
        Assert.Equal(2, Rows(app, "claimBills").Count);
    }
}
