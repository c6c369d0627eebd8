using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;

namespace JalsaVan.Tests;

public class ProfileTests
{
    static AppSession OpenProfile(string user, string password)
    {
        var app = new AppSession();
        app.LogIn(user, password);
        app.Phone.OpenPage("ViewProfilePage");
        return app;
    }

    static ApiServer.Store Store(AppSession app) => app.Server.Services.GetRequiredService<ApiServer.Store>();

    [Fact]
    public void ProfileShowsTheProposerAndAllowsOnlyTheEnrolmentPagesWhoseFlagIsOn()
    {
        using (var app = OpenProfile("kiran.demo", "Kiran@1234"))
        {
            var screen = app.Screen;
            Assert.Contains("Proposer Name : Kiran Demo Rao", screen);
            Assert.Contains("Product Name : Group Health - Contoso Demo Works", screen);
            Assert.Contains("Policy No : NWA/G/2026/000501 (Group)", screen);
            foreach (var entry in new[] { "Dependents", "Parent Dependents", "Natural Dependents", "Top-Up" })
            {
                app.Phone.Tap(entry);
                Assert.Contains("--- Alert ! ---\nPermission is not allowed", app.Screen);
                app.Phone.Choose("Ok");
            }
        }
        using (var app = OpenProfile("ravi.demo", "Ravi@1234"))
        {
            Assert.Contains("Policy No : NWA/R/2026/000101 (Retail)", app.Screen);
            // A retail policy has no copy to download.
            app.Phone.Tap("Policy Detail");
            Assert.Contains("Insured Name : Ravi Demo Kumar", app.Screen);
            Assert.DoesNotContain("Download", app.Screen);
            app.Phone.Back();
            app.Phone.Tap("Dependents");
            Assert.DoesNotContain("Permission is not allowed", app.Screen);
        }
    }

    [Fact]
    public void PolicyDetailShowsThePolicyAndOpensItsCopy()
    {
        using var app = OpenProfile("kiran.demo", "Kiran@1234");
        app.Phone.Tap("Policy Detail");
        var screen = app.Screen;
        Assert.Contains("=== Policy Detail ===", screen);
        Assert.Contains("Policy No : NWA/G/2026/000501 Policy From : 01/04/2026 Policy Upto : 31/03/2027 Sum Insured : 400000 Remaining SI : 365000", screen);
        app.Phone.Tap("(Download Policy Copy)");
        Assert.Matches(@"^launcher: http://127\.0\.0\.1:\d+/PolicyCopy/NWA-G-2026-000501\.pdf$", app.Opened.Last());

        // Without a copy on the server the app says so instead of opening anything.
        lock (Store(app).Sync) Store(app).Data["policyProfile"]["NWG3000501"]["PolicyCopy"] = false;
        app.Phone.Back();
        app.Phone.Tap("Policy Detail");
        app.Phone.Tap("(Download Policy Copy)");
        Assert.Equal("Policy copy is not available.", app.Toasts.Last());
        Assert.Single(app.Opened);
    }

    [Fact]
    public void MemberDetailShowsEachInsuredMember()
    {
        using var app = OpenProfile("ravi.demo", "Ravi@1234");
        app.Phone.Tap("Member Detail");
        var screen = app.Screen;
        Assert.Contains("=== Members Detail ===", screen);
        Assert.Contains("Name : Ravi Demo Kumar Age : 41 Relation : Self Sum Insured : 500000", screen);
        Assert.Contains("Name : Sunita Demo Kumar Age : 38 Relation : Spouse Sum Insured : 500000", screen);
        Assert.Contains("Name : Arjun Demo Kumar Age : 12 Relation : Son Sum Insured : 500000", screen);
    }
}
