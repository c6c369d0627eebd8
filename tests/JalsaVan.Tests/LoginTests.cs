/*
 * Drives the app through an AppSession to check login. A member with one policy lands on the home
 * page, with the card, token, policy number, proposer and login preference written to Settings. A
 * wrong password leaves the login page with the server's message and a changed captcha. A member
 * with several policies picks one from a list. A remembered login survives a restart until logout
 * clears the token.
 */
using JalsaVan.Helpers;

namespace JalsaVan.Tests;

public class LoginTests
{
    [Fact]
    public void SinglePolicyMemberLogsInToTheHomeScreen()
    {
        using var app = new AppSession();
        app.LogIn("ravi.demo", "Ravi@1234");
        Assert.Contains("=== Home Page ===", app.Screen);
        Assert.Equal("NWR1000101", Settings.CardId);
        Assert.False(string.IsNullOrEmpty(Settings.AuthToken));
        Assert.Equal("NWA/R/2026/000101", Settings.PolicyNo);
        Assert.False(string.IsNullOrEmpty(Settings.ProposerName));
        Assert.Equal("Login", Settings.LoginPreference);
    }

    [Fact]
    public void WrongPasswordShowsTheServersMessageAndANewCaptcha()
    {
        using var app = new AppSession();
        var captcha = AppSession.Captcha(app.Screen);
        app.LogIn("ravi.demo", "wrong");
        Assert.Equal("Invalid user name or password.", app.Toasts.Last());
        var screen = app.Screen;
        Assert.Contains("=== Login ===", screen);
        // Carriage returns are stripped so the check holds for any line ending, and the prompt
        // followed directly by a line break shows that the captcha field is empty again.
        Assert.Contains("[4] Enter Captcha:\n", screen.Replace("\r", ""));
        Assert.NotEqual(captcha, AppSession.Captcha(screen));
    }

    [Fact]
    public void SeveralPolicyMemberPicksAPolicyFromTheList()
    {
        using var app = new AppSession();
        app.LogIn("meera.demo", "Meera@1234");
        var list = app.Screen;
        Assert.Contains("=== Policy List ===", list);
        Assert.Contains("NWA/G/2026/000201", list);
        Assert.Contains("NWA/G/2026/000301", list);
        Assert.Contains("NWA/G/2026/000401", list);

        // This chooses the third policy rather than the first and then goes back, so the Settings
        // checks prove that home opened with the chosen policy's card and number.
        app.Phone.Tap("NWA/G/2026/000401");
        app.Phone.Back();
        Assert.Contains("=== Home Page ===", app.Screen);
        Assert.Equal("NWG2000401", Settings.CardId);
        Assert.Equal("NWA/G/2026/000401", Settings.PolicyNo);
        Assert.Equal("Login", Settings.LoginPreference);
    }

    [Fact]
    public void RememberedLoginOpensHomeUntilLogout()
    {
        using var app = new AppSession();
        app.LogIn("ravi.demo", "Ravi@1234");
        // The saved login survives the restart, so the app reopens straight on home.
        app.Restart();
        Assert.Contains("=== Home Page ===", app.Screen);

        app.Phone.Tap("Logout");
        Assert.Contains("=== Login ===", app.Screen);
        // Logout empties the token, so the next restart opens the login page instead of home.
        Assert.Equal("", Settings.AuthToken);
        app.Restart();
        Assert.Contains("=== Login ===", app.Screen);
    }
}
