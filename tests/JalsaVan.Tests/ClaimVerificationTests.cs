/*
 * Tests claim verification: the declaration popup first, then sending an OTP to a mobile number
 * and saving the code the server sent. OpenVerification sets the shared Utils claim numbers before
 * opening the popup by name, so the popup belongs to ravi.demo's claim NWC2026000031. It returns
 * with one OTP already sent. SentOtp reads that code from the Store's sentCodes list, as the SMS
 * would bring it. Two tests wait out the resend countdown in real time, so they take about a
 * minute each.
 */
using System.Text.Json.Nodes;
using JalsaVan.CommonUtilit;
using Microsoft.Extensions.DependencyInjection;

namespace JalsaVan.Tests;

public class ClaimVerificationTests
{
    /// <summary>Logs ravi.demo in, opens the declaration popup by name for his intimated claim and accepts it.</summary>
    static AppSession OpenVerification()
    {
        var app = new AppSession();
        app.LogIn("ravi.demo", "Ravi@1234");
        Utils.ClaimNo = "NWC2026000031";
        Utils.TrackClaimNo = "";
        app.Phone.OpenPage("IntimationDeclarationPopupPage");
        // The popup is opened twice: CANCEL must close it without leaving the page, and only the
        // second popup is agreed to.
        app.Phone.Tap("CANCEL");
        Assert.DoesNotContain("(popup)", app.Screen);
        app.Phone.OpenPage("IntimationDeclarationPopupPage");
        Assert.Contains("Declaration", app.Screen);
        app.Phone.Tap("I AGREE");
        Assert.Contains("=== Claim Verification ===", app.Screen);
        Assert.Contains("Relation with Patient: Self", app.Screen);
        app.Phone.Type("Mobile Number", "9800000101");
        app.Phone.Tap("(SEND)");
        Assert.Equal("OTP has been sent successfully.", app.Toasts.Last());
        return app;
    }

    /// <summary>The last code the server sent, as the SMS brings it.</summary>
    static string SentOtp(AppSession app)
        => (string)app.Server.Services.GetRequiredService<ApiServer.Store>().Data["sentCodes"]!.AsArray().Last()!["Code"];

    [Fact]
    public void DeclarationThenOtpVerificationSavesTheVerificationLog()
    {
        using var app = OpenVerification();
        var otp = SentOtp(app);
        app.Phone.Tap("(SAVE)");
        Assert.Equal("OTP required.", app.Toasts.Last());
        // The wrong code must differ from the real one: if 111111 was sent, 222222 is typed,
        // otherwise 111111.
        app.Phone.Type("Enter OTP", otp == "111111" ? "222222" : "111111");
        app.Phone.Tap("(SAVE)");
        Assert.Equal("OTP not match.", app.Toasts.Last());

        app.Phone.Type("Enter OTP", otp);
        app.Phone.SetNetwork(false);
        app.Phone.Tap("(SAVE)");
        Assert.Equal("No internet connection.", app.Toasts.Last());
        app.Phone.SetNetwork(true);
        app.Phone.Tap("(SAVE)");
        Assert.Equal("Please Upload Document First.", app.Toasts.Last());
        var data = app.Server.Services.GetRequiredService<ApiServer.Store>().Data;
        var log = (JsonObject)data["claimVerifiedLogs"]["NWR1000101"][0];
        Assert.Equal("NWC2026000031", (string)log["ClaimNo"]);
        // The screen shows Self, while the log stores the relation as the code 1.
        Assert.Equal("1", (string)log["RelationwithPatient"]);
        Assert.True((bool)data["claims"]["NWR1000101"].AsArray().Single(c => (string)c["ClaimNo"] == "NWC2026000031")["isVerified"]);
    }

    [Fact]
    public void ResendAppearsWhenTheCountdownEndsAndSendsANewOtp()
    {
        using var app = OpenVerification();
        // A second send restarts the countdown, and the time is taken right after it.
        app.Phone.Tap("(SEND)");
        var sent = DateTime.UtcNow;
        Assert.DoesNotContain("RESEND OTP", app.Screen);
        var deadline = sent.AddSeconds(70);
        while (!app.Screen.Contains("RESEND OTP") && DateTime.UtcNow < deadline) Thread.Sleep(1000);
        Assert.InRange((DateTime.UtcNow - sent).TotalSeconds, 55, 70);
        Assert.Contains("\n0 second", app.Screen);

        app.Phone.Tap("RESEND OTP");
        // There are three sends in all: the one in OpenVerification, the one above and the resend.
        Assert.Equal(3, app.Toasts.Count(t => t == "OTP has been sent successfully."));
        Assert.DoesNotContain("\n0 second", app.Screen);
        Assert.DoesNotContain("RESEND OTP", app.Screen);
        app.Phone.Type("Enter OTP", SentOtp(app));
        app.Phone.Tap("(SAVE)");
        Assert.Equal("Please Upload Document First.", app.Toasts.Last());
    }

    [Fact]
    public void SendAndResendTellTheUserWhenTheServerCannotBeReached()
    {
        using var app = OpenVerification();
        // With the server stopped the send fails, but the countdown still runs. The resend link
        // therefore appears, and its failure gives the second toast.
        app.Server.StopAsync().GetAwaiter().GetResult();
        app.Phone.Tap("(SEND)");
        Assert.Equal("Please try again.", app.Toasts.Last());
        var deadline = DateTime.UtcNow.AddSeconds(70);
        while (!app.Screen.Contains("RESEND OTP") && DateTime.UtcNow < deadline) Thread.Sleep(1000);
        app.Phone.Tap("RESEND OTP");
        Assert.Equal(2, app.Toasts.Count(t => t == "Please try again."));
    }
}
