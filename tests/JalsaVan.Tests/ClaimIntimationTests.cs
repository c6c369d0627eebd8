/*
 * Tests claim intimation end to end: ravi.demo logs in and opens the claim form, and each test
 * checks the screen and the claims array that the server's Store keeps under card NWR1000101. Most
 * tests start from OpenClaimForm, which leaves the form with patient and ailment filled; hospital,
 * amount and bank fields are filled per test. The static Utils.ClaimNo and Utils.isVerified carry
 * the new claim onward, so they are read after the popup's buttons are tapped. Tests in this
 * assembly do not run in parallel, so that shared state is never mixed between them.
 */
using System.Text.Json.Nodes;
using JalsaVan.CommonUtilit;
using JalsaVan.Models;
using Microsoft.Extensions.DependencyInjection;

namespace JalsaVan.Tests;

public class ClaimIntimationTests
{
    /// <summary>Logs ravi.demo in and opens the claim form from home tile 3, which the server allows him.</summary>
    static AppSession OpenClaimForm()
    {
        var app = new AppSession();
        app.LogIn("ravi.demo", "Ravi@1234");
        app.Phone.Tap("Claim Intimation");
        app.Phone.Pick("Patient Name", "Ravi Demo Kumar");
        app.Phone.Type("Ailment", "Fever");
        return app;
    }

    /// <summary>
    /// Picks the network hospital whose address and code H100101 the tests then expect.
    /// </summary>
    static void ChooseNetworkHospital(AppSession app)
    {
        app.Phone.Pick("State", "Maharashtra");
        app.Phone.Pick("City", "Mumbai");
        app.Phone.Pick("Hospital:", "Sample Care Multispeciality Hospital");
    }

    /// <summary>
    /// Reads the store's own claims array for the card. The cast fails if the card has no array.
    /// </summary>
    static JsonArray Claims(AppSession app) => (JsonArray)app.Server.Services.GetRequiredService<ApiServer.Store>().Data["claims"]["NWR1000101"];

    /// <summary>
    /// Single throws unless exactly one claim has the number, so a duplicate filing also fails the
    /// test.
    /// </summary>
    static JsonObject Claim(AppSession app, string claimNo) => Claims(app).OfType<JsonObject>().Single(c => (string)c["ClaimNo"] == claimNo);

    /// <summary>
    /// Takes the first run of digits prefixed with NWC in the text, or an empty string when there
    /// is none.
    /// </summary>
    static string ClaimNoIn(string text) => System.Text.RegularExpressions.Regex.Match(text, @"NWC\d+").Value;

    [Fact]
    public void Tile3OpensTheFormOnlyForAMemberAllowedToIntimate()
    {
        using var app = new AppSession();
        // kiran.demo is a member the server does not allow to intimate, so the tile shows an alert
        // instead of the form.
        app.LogIn("kiran.demo", "Kiran@1234");
        app.Phone.Tap("Claim Intimation");
        Assert.Contains("--- Alert ! ---\nPermission is not allowed", app.Screen);
    }

    [Fact]
    public void NetworkHospitalWithinTheLimitShowsThePopupAndUploadLaterAcknowledgesTheClaim()
    {
        using var app = OpenClaimForm();
        ChooseNetworkHospital(app);
        Assert.Contains("Hospital Address: 12, Example Road, Andheri East", app.Screen);
        app.Phone.Type("Estimated Amount", "25000");
        // Typing the amount also writes it out in words under the field.
        Assert.Contains("INR: TWENTY FIVE THOUSAND", app.Screen);
        app.Phone.Tap("(Submit)");

        var popup = app.Screen;
        Assert.Contains("=== (popup)", popup);
        Assert.Contains("Your intimation has been registered successfully.", popup);
        var claimNo = ClaimNoIn(popup);
        // claim is the node in the store's array, fetched before UPLOAD LATER is tapped. The later
        // check on its JSON sees the acknowledgement only if the server changes that same node.
        var claim = Claim(app, claimNo);
        Assert.Equal("Intimated", (string)claim["Status"]);
        Assert.Equal("H100101", (string)claim["HospitalCode"]);
        Assert.Equal(25000, (double)claim["Amount"]);

        app.Phone.Tap("UPLOAD LATER");
        Assert.Contains("=== Home Page ===", app.Screen);
        Assert.Contains("Intimation Acknowledged", claim.ToJsonString());
        // Upload later clears the shared claim number, while upload now, in the next test, keeps
        // it.
        Assert.Equal("", Utils.ClaimNo);
    }

    [Fact]
    public void UploadNowLeavesThePopupForTheClaimsDocuments()
    {
        using var app = OpenClaimForm();
        ChooseNetworkHospital(app);
        app.Phone.Type("Estimated Amount", "50000");
        app.Phone.Tap("(Submit)");
        var claimNo = ClaimNoIn(app.Screen);

        app.Phone.Tap("UPLOAD NOW");
        // Upload now closes the popup, and a toast asks for documents. The screen behind shows the
        // new claim, and the shared state holds its number, marked as verified.
        Assert.Equal("Please Upload Document First.", app.Toasts.Last());
        Assert.DoesNotContain("(popup)", app.Screen);
        Assert.Contains(claimNo, app.Screen);
        Assert.Equal(claimNo, Utils.ClaimNo);
        Assert.True(Utils.isVerified);
    }

    [Fact]
    public void OtherHospitalAboveTheLimitIsCongratulatedWithItsClaimNumber()
    {
        using var app = OpenClaimForm();
        // Other Hospital takes a typed name instead of the state, city and hospital picks. The
        // server still stores a hospital code for the claim.
        app.Phone.Tap("Other Hospital");
        app.Phone.Type("Hospital Name", "Example Care Clinic");
        app.Phone.Type("Estimated Amount", "60000");
        app.Phone.Tap("(Submit)");

        var screen = app.Screen;
        Assert.Contains("--- Success", screen);
        Assert.Contains("Congratulations !", screen);
        var claim = Claim(app, ClaimNoIn(screen));
        Assert.Equal("Example Care Clinic", (string)claim["hospitalName"]);
        Assert.Equal("H590862", (string)claim["HospitalCode"]);
        app.Phone.Choose("OK");
        Assert.Contains("=== Claim Intimation ===", app.Screen);
    }

    [Fact]
    public void SubmitWithFieldsMissingOrWrongShowsEachMessageAndFilesNothing()
    {
        using var app = OpenClaimForm();
        // Counted before submitting, so the end of the test can show that neither attempt filed a
        // claim.
        var before = Claims(app).Count;
        app.Phone.Type("Ailment", "");
        app.Phone.Type("Mobile Number", "98765");
        app.Phone.Type("Email Id", "ravi@");
        // 1200.50 is refused because of its decimal point, and 999 does not match the account
        // number, which gives the toast.
        app.Phone.Type("Estimated Amount", "1200.50");
        app.Phone.Type("Re-Account Number", "999");
        app.Phone.Tap("(Submit)");
        var screen = app.Screen;
        foreach (var message in new[] { "State is required.", "Hospital is required.", "Ailment is required.", "Invalid Mobile Number.", "Invalid Email Id.", "Dot is not Allowed." })
            Assert.Contains(message, screen);
        Assert.Equal("Account Number and Re-Account Number do not match.", app.Toasts.Last());

        app.Phone.Type("Mobile Number", "");
        app.Phone.Type("Email Id", "");
        app.Phone.Type("Estimated Amount", "");
        // In the second round the emptied fields give their required messages, and an admission
        // date of 01/01/2026 falls outside the policy period. Ok then dismisses the dialog left on
        // screen.
        app.Phone.Use("date:", "01/01/2026", "date");
        app.Phone.Tap("(Submit)");
        screen = app.Screen;
        foreach (var message in new[] { "Mobile no is required.", "Email Id is required.", "Amount is required", "Date of Admission and Date of Discharge must be in Policy period." })
            Assert.Contains(message, screen);
        app.Phone.Choose("Ok");
        Assert.Equal(before, Claims(app).Count);
    }

    [Fact]
    public void BankAndIfscSearchFillTheBankDetails()
    {
        using var app = OpenClaimForm();
        // The search is tried with an empty name, then with a name that matches nothing, then with
        // one that has a single match; each gives its own message.
        app.Phone.Tap("Search Bank Name");
        app.Phone.Tap("(Search)");
        Assert.Equal("Please enter Bank Name.", app.Toasts.Last());
        app.Phone.Type("Enter Bank Name", "zzz");
        app.Phone.Tap("(Search)");
        Assert.Equal("Sorry ! No record found in your search criteria.", app.Toasts.Last());
        app.Phone.Type("Enter Bank Name", "sample");
        app.Phone.Tap("(Search)");
        Assert.Contains("Search Result(1)", app.Screen);
        app.Phone.Tap("Name: Sample Cooperative Bank");
        var form = app.Screen;
        Assert.Contains("Bank Name: Sample Cooperative Bank", form);
        // Picking a bank fills its name but leaves the branch empty, so the branch message shows
        // until an IFSC is chosen.
        Assert.Contains("Bank Branch Name is required.", form);

        app.Phone.Tap("Search IFSC Code");
        app.Phone.Type("Enter IFSC Code", "pune");
        app.Phone.Tap("(Search)");
        Assert.Contains("IFSC Code: SAMP0000202 City: Pune", app.Screen);
        app.Phone.Tap("IFSC Code: SAMP0000202");
        form = app.Screen;
        Assert.Contains("Bank Branch Name: Demo Chowk", form);
        Assert.Contains("IFSC Code: SAMP0000202", form);
        Assert.Contains("MICR Code: 411000202", form);

        // Choosing another bank afterwards clears the IFSC details taken from the earlier bank.
        app.Phone.Tap("Search Bank Name");
        app.Phone.Type("Enter Bank Name", "demo");
        app.Phone.Tap("(Search)");
        app.Phone.Tap("Name: Demo Bank of Examples");
        form = app.Screen;
        Assert.Contains("Bank Name: Demo Bank of Examples", form);
        Assert.Contains("Bank Branch Name is required.", form);
        Assert.DoesNotContain("SAMP0000202", form);
    }

    [Fact]
    public void DisclaimerAndMailLinks()
    {
        using var app = OpenClaimForm();
        app.Phone.Tap("Write to us");
        // Write to us hands the mail app a mail with this address and subject.
        Assert.Equal("e-mail: to support@insurer.example; subject Enquiry; ", app.Opened.Last());
        app.Phone.Tap("Disclaimer");
        var popup = app.Screen;
        Assert.Contains("=== (popup)", popup);
        Assert.Contains("Its admission is subject to the terms and conditions of the policy", popup);
        // Back closes the disclaimer popup and leaves the form in front.
        app.Phone.Back();
        Assert.Contains("=== Claim Intimation ===", app.Screen);
    }
}
