/*
 * Tests the home tiles that open cards, forms, benefits and outside links, each on a fresh session
 * logged in by LoggedIn. Links the app hands to the launcher or browser are read from Opened.
 * Those served by the in-process server are fetched over HTTP to check their content. The wellness
 * test decrypts the link's id with the server's QueryCipher and compares the link with the log the
 * server keeps.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Text.RegularExpressions;
using ApiServer;

namespace JalsaVan.Tests;

public class ECardAndFormsTests
{
    static AppSession LoggedIn(string user, string password)
    {
        var app = new AppSession();
        app.LogIn(user, password);
        return app;
    }

    [Fact]
    public void ECardListsTheFamilyShowsAMemberAndDownloadsThatCardsECard()
    {
        using var app = LoggedIn("kiran.demo", "Kiran@1234");
        app.Phone.Tap("E-Card");
        Assert.Contains("Card No: NWG3000501 Name: Kiran Demo Rao", app.Screen);
        Assert.Contains("Card No: NWG3000502 Name: Priya Demo Rao", app.Screen);

        // Priya's card is the spouse's, not the logged-in member's, so the download must carry her
        // name and ID.
        app.Phone.Tap("Priya Demo Rao");
        Assert.Contains("Member Name: Priya Demo Rao Gender: Female Age: 27 Relation: Spouse Member ID: NWG3000502", app.Screen);
        Assert.Contains("Policy Period: 01/04/2026 To 31/03/2027", app.Screen);

        app.Phone.Tap("(Download)");
        var link = Assert.Single(app.Opened, o => o.StartsWith("launcher: ")).Substring("launcher: ".Length);
        // The link must end with a single query value and no further parameters.
        Assert.Matches(@"/hbfgletter/cECardOnline\.aspx\?[^&]+$", link);
        var page = new HttpClient().GetStringAsync(link).Result;
        Assert.Contains("Priya Demo Rao", page);
        Assert.Contains("NWG3000502", page);
    }

    [Fact]
    public void ECardWithARefusedTokenToastsNoRecordAndGoesBack()
    {
        using var app = LoggedIn("ravi.demo", "Ravi@1234");
        // Overwriting the stored token after login makes the server refuse the next call, so the
        // app toasts and goes back to the login screen.
        JalsaVan.Helpers.Settings.AuthToken = "expired";
        app.Phone.Tap("E-Card");
        Assert.Equal("No Record Found.", app.Toasts.Last());
        Assert.Contains("=== Login ===", app.Screen);
    }

    [Fact]
    public void DownloadFormsListsTheFormsAndDownloadOpensTheFormsLink()
    {
        using var app = LoggedIn("ravi.demo", "Ravi@1234");
        app.Phone.Tap("Download Forms");
        Assert.Contains("Claim Form - Part A (Insured) Download", app.Screen);
        app.Phone.Tap("Download");
        var link = Assert.Single(app.Opened).Substring("launcher: ".Length);
        Assert.EndsWith("/Forms/claim-form-part-a.pdf", link);
        Assert.StartsWith("%PDF", new HttpClient().GetStringAsync(link).Result);
    }

    [Fact]
    public void PolicyBenefitsListAGroupMembersDocumentsAndARetailMemberHasNoTile()
    {
        // Both sessions use AppSession's single port, so the first is disposed before the second
        // starts its server.
        using (var app = LoggedIn("kiran.demo", "Kiran@1234"))
        {
            app.Phone.Tap("Policy Benefits");
            Assert.Contains("Policy no : NWA/G/2026/000501", app.Screen);
            Assert.Contains("Uploaded by : HR - Contoso Demo Works", app.Screen);
            // Taps the element labelled with this character, which opens the member's benefit
            // document.
            app.Phone.Tap("\uf019");
            Assert.EndsWith("/BenefitDocs/NWG3000501/benefit-summary.pdf", Assert.Single(app.Opened));
        }
        using (var app = LoggedIn("ravi.demo", "Ravi@1234"))
            Assert.DoesNotContain("Policy Benefits", app.Screen);
    }

    [Fact]
    public void TeleConsultationNeedsTenDigitsThenOpensTheLinkWithTheMobileInHex()
    {
        using var app = LoggedIn("ravi.demo", "Ravi@1234");
        app.Phone.Tap("Tele-Consultation");
        // Nine digits are refused and nothing is opened, while ten digits open the browser.
        app.Phone.Type("Enter Mobile Number", "980000010");
        app.Phone.Tap("(Proceed)");
        Assert.Contains("Invalid Mobile Number.", app.Screen);
        Assert.Empty(app.Opened);

        app.Phone.Type("Enter Mobile Number", "9800000101");
        app.Phone.Tap("(Proceed)");
        Assert.DoesNotContain("Invalid Mobile Number.", app.Screen);
        // AbsoluteUri normalises the opened text before the prefix and the query are compared.
        var link = new Uri(Assert.Single(app.Opened).Substring("browser: ".Length)).AbsoluteUri;
        Assert.StartsWith("https://www.secondmedic.com/webapp/Venappv1/access?pp=", link);
        Assert.Contains("&number=39383030303030313031&member_card_id=NWR1000101&source=FGHealth", link);
    }

    [Fact]
    public void WellnessTileOpensTheLaunchLinkWithTheEncryptedUserIdAndLogsIt()
    {
        using var app = LoggedIn("ravi.demo", "Ravi@1234");
        app.Phone.Tap("Wellness");
        // Captures the encrypted id and the 16-character key that decrypts it. The server's
        // wellness log must hold the same pair.
        var link = Regex.Match(Assert.Single(app.Opened), @"^browser: https://wellness\.invalid/launch\?id=(.+)&key=([A-Za-z0-9]{16})$");
        Assert.True(link.Success);
        Assert.Equal("710101", ApiServer.Routes.QueryCipher.Decrypt(link.Groups[1].Value, link.Groups[2].Value));
        var log = Assert.Single(app.Server.Services.GetRequiredService<Store>().Data["wellnessLog"]!.AsArray())!;
        Assert.Equal(link.Groups[2].Value, (string)log["SecureIVKey"]);
        Assert.Equal(link.Groups[1].Value, (string)log["Token"]);
        Assert.Equal("Wellness", (string)log["ModuleType"]);
    }

    [Fact]
    public void HealthTipsAndWellnessOpenByName()
    {
        using var app = LoggedIn("ravi.demo", "Ravi@1234");
        // Both pages are opened by name, and the wellness page shows its title and nothing else.
        app.Phone.OpenPage("HealthTipsPage");
        Assert.Contains("=== Health Tips ===\nTips of the Day\nTo help your child maintain ideal weight", app.Screen);
        app.Phone.OpenPage("WellnessPage");
        Assert.Equal("=== Wellness ===\n", app.Screen);
    }
}
