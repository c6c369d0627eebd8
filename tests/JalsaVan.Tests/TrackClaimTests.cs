/*
 * Checks Track Claim from start to finish. Picking a member and a claim type lists that member's
 * claims, and a claim's details show its figures and open the claim form and letter through the
 * launcher. Refused actions raise permission toasts, and cashless claims hide the process tiles.
 * The status page shows dated history, and a pre/post claim is validated and then saved on the
 * server. Some tests also change app-wide state within one session, such as the network flag,
 * PageNavigationService.Failed, the claim list in Utils, or the server itself.
 */
using System.Text.Json.Nodes;
using ApiServer;
using JalsaVan.CommonUtilit;
using JalsaVan.Models;
using Microsoft.Extensions.DependencyInjection;
using Prism.Navigation;

namespace JalsaVan.Tests;

public class TrackClaimTests
{
    /// <summary>Logs in, opens Track Claim by name and goes through member, claim type and claim.</summary>
    internal static AppSession OpenClaim(string user, string password, string member, string type, string claimNo)
    {
        var app = new AppSession();
        app.LogIn(user, password);
        app.Phone.Tap("Track Claim");
        app.Phone.Tap(member);
        app.Phone.Tap(type);
        app.Phone.Use(claimNo, null, "tap");
        return app;
    }

    [Fact]
    public void TrackClaimListsTheMembersAndTheClaimsOfAType()
    {
        using var app = new AppSession();
        app.LogIn("ravi.demo", "Ravi@1234");
        app.Phone.Tap("Track Claim");
        Assert.Contains("=== Track Claim ===", app.Screen);
        Assert.Contains("Sunita Demo Kumar", app.Screen);
        app.Phone.Tap("Ravi Demo Kumar");
        app.Phone.Tap("Cashless");
        // Ravi has no cashless claims, so an alert says so, and it must be dismissed with Ok
        // before another type can be tapped.
        Assert.Contains("No Record Found.", app.Screen);
        app.Phone.Choose("Ok");
        app.Phone.Tap("Reimbursement");
        Assert.Contains("=== Reimbursement Claim ===", app.Screen);
        Assert.Contains("NWC2026000031", app.Screen);
        // Only Ravi's own claim is listed, because NWC2026000017 is Sunita's.
        Assert.DoesNotContain("NWC2026000017", app.Screen);
    }

    [Fact]
    public async Task ClaimDetailsShowTheFiguresAndOpenTheClaimFormAndLetter()
    {
        using var app = OpenClaim("ravi.demo", "Ravi@1234", "Sunita", "Reimbursement", "NWC2026000017");
        var screen = app.Screen;
        Assert.Contains("=== Reimbursement Claim ===", screen);
        // The bracketed card is Sunita's, not the logged-in NWR1000101.
        Assert.Contains("(NWR1000102)", screen);
        Assert.Contains("Claim No : NWC2026000017\nStatus : Paid\nClaimed : Rs. 14,800", screen);

        app.Phone.Tap("Download Claim Form");
        var form = app.Opened.Last();
        Assert.StartsWith("launcher: http://127.0.0.1:", form);
        // The opened entry is "launcher: " followed by the URL, so that prefix is sliced off and
        // the page is fetched from the running test server.
        var page = await new HttpClient().GetStringAsync(form["launcher: ".Length..]);
        Assert.Contains("Claim Form - Part A (NWC2026000017)", page);

        app.Phone.Tap("Download Claim Letter");
        Assert.EndsWith("/ClaimLetter/NWC2026000017.pdf", app.Opened.Last());
        app.Phone.Tap("File Upload");
        Assert.Equal("Permission is not allowed", app.Toasts.Last());
    }

    [Fact]
    public void DeficientOrUnsettledClaimsRefuseWhatTheyCannotOffer()
    {
        using var app = OpenClaim("ravi.demo", "Ravi@1234", "Arjun", "Reimbursement", "NWC2026000023");
        Assert.DoesNotContain("Add Pre Post Claim", app.Screen);
        app.Phone.Tap("Download Claim Form");
        app.Phone.Tap("Download Claim Letter");
        // For claim NWC2026000023 both downloads are refused, and nothing reaches the launcher.
        Assert.Equal(new[] { "Permission is not allowed", "Permission is not allowed" }, app.Toasts.TakeLast(2));
        Assert.Empty(app.Opened);

        // Three backs return to the member list so Ravi's own claim can be opened.
        app.Phone.Back();
        app.Phone.Back();
        app.Phone.Back();
        app.Phone.Tap("Ravi Demo Kumar");
        app.Phone.Tap("Reimbursement");
        app.Phone.Use("NWC2026000031", null, "tap");
        app.Phone.Tap("Download Claim Letter");
        Assert.Equal("Sorry ! Claim Letter is not available.", app.Toasts.Last());

        // Navigation failures are collected in a list while the page opens, and the previous
        // handler is put back before the asserts.
        var failures = new List<Exception>();
        var report = PageNavigationService.Failed;
        PageNavigationService.Failed = failures.Add;
        // With an empty claim-detail list, the page must still open without a failure and without
        // the pre/post entry.
        Utils.lstTrackClaimCardResponseDetail = new List<TrackClaimCardResponseDetail>();
        app.Phone.OpenPage("TrackClaimCardDetailsPage");
        PageNavigationService.Failed = report;
        Assert.Empty(failures);
        Assert.DoesNotContain("Add Pre Post Claim", app.Screen);
    }

    [Fact]
    public void CashlessClaimDetailsHideTheClaimProcessTiles()
    {
        using var app = OpenClaim("kiran.demo", "Kiran@1234", "Priya", "Cashless", "NWC2026000012");
        Assert.Contains("=== Cashless Claim ===", app.Screen);
        Assert.Contains("Status : Paid", app.Screen);
        Assert.DoesNotContain("Download Claim Form", app.Screen);
    }

    [Fact]
    public void ClaimStatusShowsTheHistoryWithDates()
    {
        using var app = new AppSession();
        app.LogIn("ravi.demo", "Ravi@1234");
        app.Phone.Tap("Track Claim");
        app.Phone.Tap("Sunita");
        app.Phone.Tap("Reimbursement");
        app.Phone.Use("Claim Status", null, "tap");
        var screen = app.Screen;
        Assert.Contains("=== Claim Status ===", screen);
        // Each history row joins the date as day/month/year, a 12-hour time with AM or PM, and the
        // status.
        Assert.Contains("14/08/2026 11:05 AM Intimated", screen);
        Assert.Contains("18/09/2026 04:40 PM Paid", screen);
    }

    [Fact]
    public void PrePostClaimChecksItsFieldsThenSavesANewClaim()
    {
        using var app = OpenClaim("ravi.demo", "Ravi@1234", "Sunita", "Reimbursement", "NWC2026000017");
        app.Phone.Tap("Add Pre Post Claim");
        app.Phone.Tap("(Save)");
        Assert.Contains("Mobile no is required.\n", app.Screen);
        Assert.Contains("Email Id is required.\n", app.Screen);
        Assert.Contains("Amount is required\n", app.Screen);
        app.Phone.Type("Mobile Number", "98000");
        app.Phone.Type("Email Id", "sunita@example");
        // A decimal amount is rejected with "Dot is not Allowed.", and nothing is saved while any
        // field is invalid.
        app.Phone.Type("Estimated Amount", "2500.50");
        app.Phone.Tap("(Save)");
        Assert.Contains("Invalid Mobile Number.", app.Screen);
        Assert.Contains("Invalid Email Id.", app.Screen);
        Assert.Contains("Dot is not Allowed.", app.Screen);
        Assert.DoesNotContain("Data Saved successfully.", app.Toasts);

        app.Phone.Type("Mobile Number", "9800000102");
        app.Phone.Type("Email Id", "sunita@example.com");
        app.Phone.Type("Estimated Amount", "2500");
        // The amount is spelled out as it is typed, so 2500 reads TWO THOUSAND FIVE HUNDRED.
        Assert.Contains("INR: TWO THOUSAND FIVE HUNDRED", app.Screen);
        // With the network off, Save stops at a toast, and turning the network back on lets the
        // same form save.
        app.Phone.SetNetwork(false);
        app.Phone.Tap("(Save)");
        Assert.Equal("No internet connection.", app.Toasts.Last());
        app.Phone.SetNetwork(true);
        app.Phone.Tap("(Save)");
        Assert.Equal("Data Saved successfully.", app.Toasts.Last());
        var store = app.Server.Services.GetRequiredService<Store>();
        // The new claim is found by its ParentClaimNo under card NWR1000101, the logged-in
        // member's card, although the parent claim is Sunita's. Single also fails if two claims
        // were saved.
        var saved = store.Data["claims"]!["NWR1000101"]!.AsArray().OfType<JsonObject>()
            .Single(c => Store.Text(c, "ParentClaimNo") == "NWC2026000017");
        Assert.Equal(2500, (double)saved["Amount"]!);
        Assert.Contains("=== (popup)", app.Screen);
        Assert.Contains("Kindly note your claim no: " + Store.Text(saved, "ClaimNo"), app.Screen);
    }

    [Fact]
    public void PrePostSaveAndClaimStatusTellTheUserWhenTheServerCannotBeReached()
    {
        using var app = OpenClaim("ravi.demo", "Ravi@1234", "Sunita", "Reimbursement", "NWC2026000017");
        app.Phone.Tap("Add Pre Post Claim");
        app.Phone.Type("Mobile Number", "9800000102");
        app.Phone.Type("Email Id", "sunita@example.com");
        app.Phone.Type("Estimated Amount", "2500");
        // Stopping the server makes the requests fail while the phone stays online, so the app
        // shows "Please try again." rather than the no-internet toast.
        app.Server.StopAsync().GetAwaiter().GetResult();
        app.Phone.Tap("(Save)");
        Assert.Equal("Please try again.", app.Toasts.Last());

        app.Phone.Back();
        app.Phone.Back();
        app.Phone.Use("Claim Status", null, "tap");
        Assert.Contains("No Record Found.", app.Screen);
        // Two such toasts show that both the save and the status page reported the failure.
        Assert.Equal(2, app.Toasts.Count(t => t == "Please try again."));
    }
}
