/*
 * Checks home-page flows after login against the in-process server: the notification bell, the
 * update prompt, the first password change, the downtime alert, switching policy and a refused or
 * expired token. Several tests first change the server Store's Settings so the next login sees a
 * newer version, a scheduled downtime or a short token life. The unqualified Settings is the app's
 * own static holder of card, policy and token, read directly to check state after a switch or a
 * forced logout.
 */
using System.Net.Http.Json;
using System.Text;
using ApiServer;
using JalsaVan.Helpers;
using Microsoft.Extensions.DependencyInjection;

namespace JalsaVan.Tests;

public class HomeTests
{
    /// <summary>
    /// Resolves the server's Store from its services; changes made through it apply to the next
    /// request.
    /// </summary>
    static Store Store(AppSession app) => app.Server.Services.GetRequiredService<Store>();

    [Fact]
    public void BellCountsTheNotificationsAndListsThem()
    {
        using var app = new AppSession();
        app.LogIn("ravi.demo", "Ravi@1234");
        // The bell count stands on its own line; carriage returns are dropped so the match holds
        // for either line ending.
        Assert.Contains("\n3\n", app.Screen.Replace("\r", ""));
        app.Phone.Tap("Notifications");
        var list = app.Screen;
        Assert.Contains("=== Notifications ===", list);
        Assert.Contains("has been renewed", list);
        Assert.Contains("02/04/2026", list);
        Assert.DoesNotContain("No Record Found.", list);
    }

    [Fact]
    public void MemberWithoutNotificationsSeesNoRecord()
    {
        using var app = new AppSession();
        app.LogIn("meera.demo", "Meera@1234");
        // Tapping the policy opens the password update page for this member; Back goes on to the
        // home page.
        app.Phone.Tap("NWA/G/2026/000201");
        app.Phone.Back();
        app.Phone.Tap("Notifications");
        Assert.Contains("No Record Found.", app.Screen);
    }

    [Fact]
    public void NewerServerVersionOffersTheUpdate()
    {
        using var app = new AppSession();
        // A server version above the app's 1.0 makes login offer the update.
        Store(app).Settings["AppVersion"] = "2.0";
        app.LogIn("ravi.demo", "Ravi@1234");
        Assert.Contains("New Version Updates !", app.Screen);
        app.Phone.Tap("CANCEL");
        Assert.Contains("=== Home Page ===", app.Screen);

        // After a restart the prompt is shown again, so UPDATE can be tapped.
        app.Restart();
        app.Phone.Tap("UPDATE");
        Assert.Contains("launcher: https://play.google.com/store/apps/details?id=com.example.healthapp&hl=en_IN", app.Opened);
        Assert.Contains("=== Home Page ===", app.Screen);
    }

    [Fact]
    public void FirstPasswordMustBeChangedOnce()
    {
        using var app = new AppSession();
        app.LogIn("meera.demo", "Meera@1234");
        app.Phone.Tap("NWA/G/2026/000201");
        Assert.Contains("Password Update", app.Screen);

        app.Phone.Type("Old Password", "Meera@1234");
        app.Phone.Type("New Password", "weak");
        app.Phone.Type("Confirm Password", "weak");
        app.Phone.Tap("(UPDATE)");
        // "weak" has no uppercase letter, so the change is refused and the page stays.
        Assert.Contains("New password must be contain at least 1 uppercase alphabet", app.Screen);

        app.Phone.Type("New Password", "Meera@5678");
        app.Phone.Type("Confirm Password", "Meera@5678");
        app.Phone.Tap("(UPDATE)");
        Assert.Equal("Password changed successfully.", app.Toasts.Last());
        Assert.Contains("=== Home Page ===", app.Screen);

        app.Phone.Tap("Logout");
        // Logging in with the new password and choosing the policy no longer asks for a change.
        app.LogIn("meera.demo", "Meera@5678");
        app.Phone.Tap("NWA/G/2026/000201");
        Assert.DoesNotContain("Password Update", app.Screen);
        Assert.Contains("=== Home Page ===", app.Screen);
    }

    [Fact]
    public void ScheduledDowntimeShowsTheSystemAlert()
    {
        using var app = new AppSession();
        var downtime = Store(app).Settings["Downtime"]!.AsObject();
        // IsScheduled is set as the string "1".
        downtime["IsScheduled"] = "1";
        downtime["Title"] = "Maintenance tonight";
        downtime["msg"] = "Services are down from 10 PM to 11 PM.";
        app.LogIn("ravi.demo", "Ravi@1234");
        var screen = app.Screen;
        Assert.Contains("System Alert!", screen);
        Assert.Contains("Maintenance tonight", screen);
        Assert.Contains("Services are down from 10 PM to 11 PM.", screen);
    }

    [Fact]
    public void SwitchAccountSetsAnotherPolicy()
    {
        using var app = new AppSession();
        app.LogIn("meera.demo", "Meera@1234");
        app.Phone.Tap("NWA/G/2026/000201");
        app.Phone.Back();
        app.Phone.Tap("Switch Account");
        Assert.Contains("Switch Policy", app.Screen);
        // This member has two policies, each with its own SET ACCOUNT.
        Assert.Equal(2, app.Phone.Screen.Controls.Count(c => c.Text == "SET ACCOUNT"));
        var oldToken = Settings.AuthToken;

        app.Phone.Tap("SET ACCOUNT");
        Assert.Contains("Password Update", app.Screen);
        app.Phone.Back();
        Assert.Contains("=== Home Page ===", app.Screen);
        Assert.Equal("NWG2000301", Settings.CardId);
        Assert.Equal("NWA/G/2026/000301", Settings.PolicyNo);
        // Switching policy gets a new token.
        Assert.NotEqual(oldToken, Settings.AuthToken);
    }

    [Fact]
    public void RefusedTokenReturnsToTheLoginScreen()
    {
        using var app = new AppSession();
        app.LogIn("ravi.demo", "Ravi@1234");
        // A second login for the same user outside the app makes the server refuse the app's older
        // token.
        LogInElsewhere(app, "ravi.demo", "Ravi@1234");
        // Any request runs into the refusal; the app then returns to login and clears the stored
        // card.
        app.Phone.Tap("Notifications");
        app.Phone.Back();
        Assert.Contains("=== Login ===", app.Screen);
        Assert.Equal("", Settings.CardId);

        // 0.05 minutes is 3 seconds, so the 3.5-second sleep outlasts the token.
        Store(app).Settings["TokenMinutes"] = 0.05;
        app.LogIn("ravi.demo", "Ravi@1234");
        Assert.Contains("=== Home Page ===", app.Screen);
        Thread.Sleep(3500);
        app.Phone.Tap("Notifications");
        app.Phone.Back();
        Assert.Contains("=== Login ===", app.Screen);
    }

    static void LogInElsewhere(AppSession app, string user, string password)
    {
        // Calls the API directly at the URL the test host exports, bypassing the app.
        using var http = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("JALSAVAN_API_URL")!) };
        // The server first encrypts the Base64 of the password; its Message is what the login call
        // takes.
        var encrypted = http.GetFromJsonAsync<Dictionary<string, string>>("api/Login/EncryptData/" + Convert.ToBase64String(Encoding.UTF8.GetBytes(password))).Result!["Message"];
        // EnsureSuccessStatusCode fails the test if this second login is refused.
        http.PostAsJsonAsync("api/Login/AuthUserName", new { UID = user, UserPass = encrypted }).Result.EnsureSuccessStatusCode();
    }
}
