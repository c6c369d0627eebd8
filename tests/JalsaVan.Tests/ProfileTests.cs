/*
 * Checks the profile area against the in-process API server: the proposer summary, the refused
 * enrolment pages, policy and member details, the policy copy link, the password rules, and
 * changing mobile and e-mail through OTPs. The tests reach into the server's Store to read the
 * codes it sent, to check what was saved and, under its Sync lock, to change data between steps.
 * Each test logs in, taps Profile and disposes the session at the end.
 */
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using Settings = JalsaVan.Helpers.Settings;

namespace JalsaVan.Tests;

public class ProfileTests
{
    /// <summary>
    /// The session is returned open and left on the profile page, so the caller must dispose it.
    /// </summary>
    static AppSession OpenProfile(string user, string password)
    {
        var app = new AppSession();
        app.LogIn(user, password);
        app.Phone.Tap("Profile");
        return app;
    }

    /// <summary>
    /// Fetches the Store from the server's services so the tests can read and change its data
    /// without going through the app.
    /// </summary>
    static ApiServer.Store Store(AppSession app) => app.Server.Services.GetRequiredService<ApiServer.Store>();

    /// <summary>The last code the server sent, as the member reads it off the SMS or mail.</summary>
    static string SentCode(AppSession app) => (string)Store(app).Data["sentCodes"]!.AsArray().Last()!["Code"];

    [Fact]
    public void ProfileShowsTheProposerAndAllowsOnlyTheEnrolmentPagesWhoseFlagIsOn()
    {
        using (var app = OpenProfile("kiran.demo", "Kiran@1234"))
        {
            var screen = app.Screen;
            Assert.Contains("Proposer Name : Kiran Demo Rao", screen);
            Assert.Contains("Product Name : Group Health - Contoso Demo Works", screen);
            Assert.Contains("Policy No : NWA/G/2026/000501 (Group)", screen);
            // Kiran's group policy refuses all four entries, and each alert must be dismissed with
            // Ok before the next entry can be tapped.
            foreach (var entry in new[] { "Dependents", "Parent Dependents", "Natural Dependents", "Top-Up" })
            {
                app.Phone.Tap(entry);
                Assert.Contains("--- Alert ! ---\nPermission is not allowed", app.Screen);
                app.Phone.Choose("Ok");
            }
        }
        // Ravi's retail policy is the contrast: its detail page has no download entry, and
        // Dependents opens without the alert.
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
        // The whole line is matched at once, so any change to field order, labels or date format
        // fails it.
        Assert.Contains("Policy No : NWA/G/2026/000501 Policy From : 01/04/2026 Policy Upto : 31/03/2027 Sum Insured : 400000 Remaining SI : 365000", screen);
        app.Phone.Tap("(Download Policy Copy)");
        // The copy opens through the launcher at the local server's address, with the policy
        // number's slashes turned into dashes, so NWA/G/2026/000501 becomes NWA-G-2026-000501.pdf.
        Assert.Matches(@"^launcher: http://127\.0\.0\.1:\d+/PolicyCopy/NWA-G-2026-000501\.pdf$", app.Opened.Last());

        // Without a copy on the server the app says so instead of opening anything.
        lock (Store(app).Sync) Store(app).Data["policyProfile"]["NWG3000501"]["PolicyCopy"] = false;
        // The page is left and reopened so the changed PolicyCopy flag is read before the second
        // download tap.
        app.Phone.Back();
        app.Phone.Tap("Policy Detail");
        app.Phone.Tap("(Download Policy Copy)");
        Assert.Equal("Policy copy is not available.", app.Toasts.Last());
        // Single proves that the second tap launched nothing and only the first open remains.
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

    [Fact]
    public void ChangePasswordChecksItsRulesAndSavesTheNewPassword()
    {
        using var app = OpenProfile("ravi.demo", "Ravi@1234");
        app.Phone.Tap("Change Password");
        app.Phone.Tap("(UPDATE)");
        var screen = app.Screen;
        // With every field empty, UPDATE shows one required message per field at once.
        Assert.Contains("Old Password is required.", screen);
        Assert.Contains("New Password is required.", screen);
        Assert.Contains("Confirm Password is required.", screen);

        app.Phone.Type("Old Password", "Ravi@1234");
        app.Phone.Type("New Password", "ravi1234");
        // The uppercase rule appears as soon as New Password is typed, before UPDATE is tapped.
        Assert.Contains("New password must be contain at least 1 uppercase alphabet", app.Screen);

        // Fills all three fields and taps UPDATE. The calls below break one rule each, in this
        // order: confirm mismatch, new password equal to the old one, wrong old password, and then
        // a valid change.
        void Update(string old, string @new, string confirm)
        {
            app.Phone.Type("Old Password", old);
            app.Phone.Type("New Password", @new);
            app.Phone.Type("Confirm Password", confirm);
            app.Phone.Tap("(UPDATE)");
        }
        Update("Ravi@1234", "Ravi@5678", "Ravi@5679");
        Assert.Equal("Confirm Password does not match.", app.Toasts.Last());
        Update("Ravi@1234", "Ravi@1234", "Ravi@1234");
        Assert.Equal("New Password must be different with old password.", app.Toasts.Last());
        Update("Wrong@1234", "Ravi@5678", "Ravi@5678");
        Assert.Equal("Old password is incorrect.", app.Toasts.Last());
        Update("Ravi@1234", "Ravi@5678", "Ravi@5678");
        Assert.Equal("Password changed successfully.", app.Toasts.Last());
        Assert.Contains("=== Profile ===", app.Screen);

        // Logging out and back in shows that the server stored the change: the old password now
        // fails and the new one reaches home.
        app.Phone.Back();
        app.Phone.Tap("Logout");
        app.LogIn("ravi.demo", "Ravi@1234");
        Assert.Equal("Invalid user name or password.", app.Toasts.Last());
        app.LogIn("ravi.demo", "Ravi@5678");
        Assert.Contains("=== Home Page ===", app.Screen);
    }

    [Fact]
    public void ChangeMobileNeedsAVerifiedOtpAndIsSavedOnTheServer()
    {
        using var app = OpenProfile("ravi.demo", "Ravi@1234");
        app.Phone.Tap("Change E-mail / Mobile No.");
        // SEND with the mobile field empty is refused with a toast.
        app.Phone.Tap("(SEND)");
        Assert.Equal("Please Enter Mobile No", app.Toasts.Last());

        app.Phone.Type("Enter Mobile No", "9811122233");
        app.Phone.Tap("(SEND)");
        Assert.Equal("OTP has been sent successfully.", app.Toasts.Last());
        // SAVE is refused until the number is verified, even after a code has been sent.
        app.Phone.Tap("(SAVE)");
        Assert.Equal("Please Verify the Mobile No.", app.Toasts.Last());

        // A wrong code is rejected first, and then the real code is read from the Store, as the
        // member would read it from the SMS.
        app.Phone.Type("Enter Mobile OTP", "12345");
        app.Phone.Tap("(VERIFY)");
        Assert.Equal("OTP not match.", app.Toasts.Last());
        app.Phone.Type("Enter Mobile OTP", SentCode(app));
        app.Phone.Tap("(VERIFY)");
        Assert.Equal("OTP verified successfully.", app.Toasts.Last());
        Assert.Contains("Mobile verified", app.Screen);

        app.Phone.Tap("(SAVE)");
        Assert.Equal("Mobile number updated successfully.", app.Toasts.Last());
        Assert.Contains("=== Profile ===", app.Screen);
        // The record that SelfMember returns for policy NWR1000101 holds the new mobile, and its
        // e-mail is unchanged.
        var self = ApiServer.Routes.ProfileRoutes.SelfMember(Store(app).FindPolicy("NWR1000101"));
        Assert.Equal("9811122233", (string)self["MobileNo"]);
        Assert.Equal("ravi.demo@example.com", (string)self["EmailID"]);

        app.Phone.Back();
        // Claim Intimation shows the new number for the patient, so the saved change reaches other
        // pages.
        app.Phone.Tap("Claim Intimation");
        app.Phone.Pick("Patient Name", "Ravi Demo Kumar");
        Assert.Contains("Mobile Number: 9811122233", app.Screen);
    }

    [Fact]
    public void ChangeEmailAloneOrWithTheMobileSavesWhatWasChosen()
    {
        using var app = OpenProfile("ravi.demo", "Ravi@1234");
        // The node is fetched once, before any change. The later asserts on it pass only because
        // each save updates this same node in place.
        var self = ApiServer.Routes.ProfileRoutes.SelfMember(Store(app).FindPolicy("NWR1000101"));
        // Types the latest sent code into the matching OTP field, for example Enter Email OTP.
        void Verify(string kind) => app.Phone.Type($"Enter {kind} OTP", SentCode(app));

        app.Phone.Tap("Change E-mail / Mobile No.");
        // Choosing the Email Id radio hides the mobile fields.
        app.Phone.Use("Email Id", null, "radio");
        Assert.DoesNotContain("Enter Mobile No", app.Screen);
        app.Phone.Type("Enter Email Id", "ravi.new@example.com");
        app.Phone.Tap("(SEND)");
        Verify("Email");
        app.Phone.Tap("(VERIFY)");
        app.Phone.Tap("(SAVE)");
        Assert.Equal("Email ID updated successfully.", app.Toasts.Last());
        Assert.Equal("ravi.new@example.com", (string)self["EmailID"]);
        // When only e-mail is chosen, the mobile keeps its stored value.
        Assert.Equal("9800000101", (string)self["MobileNo"]);

        app.Phone.Tap("Change E-mail / Mobile No.");
        // With Both, SAVE checks the mobile first and then the e-mail, refusing until each one is
        // verified. Each Verify must follow its own SEND, because it reads the code sent last.
        app.Phone.Use("Both", null, "radio");
        app.Phone.Type("Enter Mobile No", "9822233344");
        app.Phone.Type("Enter Email Id", "ravi.both@example.com");
        app.Phone.Tap("(SAVE)");
        Assert.Equal("Please Verify the Mobile No.", app.Toasts.Last());
        app.Phone.Tap("(SEND)");
        Verify("Mobile");
        app.Phone.Tap("(VERIFY)");
        app.Phone.Tap("(SAVE)");
        Assert.Equal("Please Verify the Email Id.", app.Toasts.Last());
        app.Phone.Tap("(SEND)");
        Verify("Email");
        app.Phone.Tap("(VERIFY)");
        app.Phone.Tap("(SAVE)");
        Assert.Equal("Mobile number and email ID updated successfully.", app.Toasts.Last());
        Assert.Equal("9822233344", (string)self["MobileNo"]);
        Assert.Equal("ravi.both@example.com", (string)self["EmailID"]);
    }
}
