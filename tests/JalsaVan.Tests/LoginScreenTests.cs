/*
 * Tests the login screen before any server call: its fields and version line, the five-character
 * captcha and its refresh, and the order of the local checks when Login is tapped.
 */
namespace JalsaVan.Tests;

public class LoginScreenTests
{
    /// <summary>
    /// AppSession.Captcha reads the captcha code from the rendered screen.
    /// </summary>
    static string Captcha(string screen) => AppSession.Captcha(screen);

    [Fact]
    public void StartWithoutRememberedLoginShowsTheLoginScreen()
    {
        using var app = new AppSession();
        var screen = app.Screen;
        Assert.Contains("=== Login ===", screen);
        Assert.Contains("User Name:", screen);
        Assert.Contains("Password:", screen);
        Assert.Contains("Enter Captcha:", screen);
        Assert.Matches("^[A-Za-z0-9]{5}$", Captcha(screen));
        Assert.Contains("App version: 1.0", screen);
    }

    [Fact]
    public void RefreshShowsANewCaptcha()
    {
        using var app = new AppSession();
        var before = Captcha(app.Screen);
        app.Phone.Tap("Refresh");
        var after = Captcha(app.Screen);
        Assert.Matches("^[A-Za-z0-9]{5}$", after);
        Assert.NotEqual(before, after);
    }

    [Fact]
    public void LoginChecksUserNamePasswordAndCaptchaBeforeCallingTheServer()
    {
        using var app = new AppSession();
        app.Phone.Tap("(Login)");
        // Checks run in order and stop at the first missing field, so each tap gives a single
        // toast.
        Assert.Equal("Enter User Name", app.Toasts.Last());

        app.Phone.Type("User Name", "ravi.demo");
        app.Phone.Tap("(Login)");
        Assert.Equal("Enter Password", app.Toasts.Last());

        app.Phone.Type("Password", "Ravi@1234");
        app.Phone.Type("Enter Captcha", "wrong");
        app.Phone.Tap("(Login)");
        // A wrong captcha stops the login before the server; the Login page stays.
        Assert.Equal("Invalid Captcha code", app.Toasts.Last());
        Assert.Contains("=== Login ===", app.Screen);
    }
}
