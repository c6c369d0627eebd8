/*
 * Drives the enrolment pages of the phone app end to end through AppSession. Each test logs in,
 * taps through the profile to a list page, and acts on the screen's text and controls. It then
 * checks toasts, screen text and the JSON that the in-process server's Store holds for the card.
 * Held reads that record straight from the Store, so tests can both inspect results and change
 * server state while a page is open, such as flags, submitted markers and ids, to stand for the
 * insurer closing enrolment or another phone acting. After such a change a test reopens the page,
 * because the list is read again when the page opens. Server-down cases stop the host with
 * StopAsync, so every later call from the app fails.
 */
using System.Globalization;
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;

namespace JalsaVan.Tests;

/// <summary>Dependents, natural dependents, parents and the top-up of ravi.demo (card NWR1000101).</summary>
public class EnrolmentTests
{
    /// <summary>
    /// The confirmation prompt the final-submit tests expect on screen before choosing OK or
    /// CANCEL.
    /// </summary>
    const string Confirm = "Once submitted, the details cannot be changed. Do you want to submit?";

    /// <summary>Logs in and opens an enrolment entry of the profile.</summary>
    static AppSession Open(string entry)
    {
        // A new session on each call; the caller owns it and disposes it with using.
        var app = new AppSession();
        app.LogIn("ravi.demo", "Ravi@1234");
        app.Phone.Tap("Profile");
        // Entries are found by their visible text, so the profile must show an entry that reads
        // exactly entry.
        app.Phone.Tap(entry);
        return app;
    }

    /// <summary>What the server holds for the card.</summary>
    static JsonObject Held(AppSession app) =>
        (JsonObject)app.Server.Services.GetRequiredService<ApiServer.Store>().Data["enrollment"]!["NWR1000101"];

    /// <summary>
    /// Joins the DependentName of each row with commas and no spaces, in the server's array order,
    /// so a whole list compares against one string.
    /// </summary>
    static string Names(JsonNode rows) => string.Join(",", rows.AsArray().Select(r => (string)r["DependentName"]));

    /// <summary>
    /// Steps back whole years and then extra days from today, so the birthday has just passed and
    /// the age equals yearsAgo. Date(21) is 21 years and one day ago, age 21. Date(0, 60) is sixty
    /// days old, age 0.
    /// </summary>
    static string Date(int yearsAgo, int daysAgo = 1) => DateTime.Today.AddYears(-yearsAgo).AddDays(-daysAgo).ToString("dd/MM/yyyy");

    /// <summary>Taps the link (Edit, Delete, View File) of the list row that reads rowText.</summary>
    static void TapInRow(AppSession app, string rowText, string link)
    {
        // Show comes first so the control list read next belongs to the page now on screen.
        app.Phone.Show();
        var controls = app.Phone.Screen.Controls;
        // First throws if no row contains rowText, which fails the test here.
        var row = controls.First(c => c.Kind == "row" && c.Text.Contains(rowText));
        // Links are looked for after their row in control order, taking the first tap control with
        // the link text. This relies on a row's links coming before the next row's. Assert.Null
        // expects Do to report nothing back for the tap.
        Assert.Null(app.Phone.Do("tap " + controls.SkipWhile(c => c != row).First(c => c.Kind == "tap" && c.Text == link).Handle));
    }

    /// <summary>Makes the server give new dependents ids past 32767, the largest 16-bit number.</summary>
    static void LargeIds(AppSession app) => app.Server.Services.GetRequiredService<ApiServer.Store>().Data["enrollmentLastId"] = 40000;

    /// <summary>Runs a step with the phone set to a locale whose date separator is a dot.</summary>
    static void InGermanLocale(Action step)
    {
        // CurrentCulture is per thread, so the phone's UI thread culture is read and set through
        // that thread, not the test thread.
        var culture = Phone.UiThread.Instance.Invoke(() => CultureInfo.CurrentCulture);
        // de-DE uses a dot as date separator, so any date text built from the current culture no
        // longer matches dd/MM/yyyy.
        Phone.UiThread.Instance.Invoke(() => CultureInfo.CurrentCulture = new CultureInfo("de-DE"));
        // finally puts the old culture back even when the step throws, so later tests on the same
        // UI thread are not affected.
        try { step(); }
        finally { Phone.UiThread.Instance.Invoke(() => CultureInfo.CurrentCulture = culture); }
    }

    /// <summary>
    /// Fills the add or update form in a fixed order: relation, name, date of birth, gender.
    /// </summary>
    static void FillForm(AppSession app, string relation, string name, string dob, string gender)
    {
        app.Phone.Pick(relation, relation);
        app.Phone.Type("Enter Name", name);
        // Setting the date makes the form recompute the age, and on the parent form the premium,
        // which later asserts read.
        app.Phone.Use("date:", dob, "date");
        app.Phone.Pick(gender, gender);
    }

    [Fact]
    public void DependentsListShowsEveryRowWithItsLinks()
    {
        using var app = Open("Dependents");
        var screen = app.Screen;
        // Screen text joins each row's labels and values with single spaces, so each expectation
        // matches one whole row.
        Assert.Contains("=== Manage Dependent ===", screen);
        Assert.Contains("Relationship : Self Dependent Name : Ravi Demo Kumar", screen);
        Assert.Contains("Relationship : Spouse Dependent Name : Sunita Demo Kumar Date of Marriage : 20/11/2011 Date of Birth : 22/09/1988", screen);
        Assert.Contains("Relationship : Son Dependent Name : Arjun Demo Kumar", screen);
        // Self can be edited but not deleted; the others both.
        Assert.Equal(3, app.Phone.Screen.Controls.Count(c => c.Text == "Edit"));
        Assert.Equal(2, app.Phone.Screen.Controls.Count(c => c.Text == "Delete"));
        Assert.Contains("(Final Submit)", screen);
    }

    [Fact]
    public void AddingADependentAsksTheAgeAndShowsTheMarriageDateFromSixteen()
    {
        using var app = Open("Dependents");
        app.Phone.Tap("(Add)");
        FillForm(app, "Daughter", "Asha Demo Kumar", Date(11), "Female");
        // Date(11) gives age 11, shown after its label as ": 11".
        Assert.Contains(": 11", app.Screen);
        Assert.DoesNotContain("Date of Marriage", app.Screen);
        // Moving the birth date to 21 years ago recomputes the age; at 21, which is over sixteen,
        // the Date of Marriage field appears.
        app.Phone.Use("date:", Date(21), "date");
        Assert.Contains(": 21", app.Screen);
        Assert.Contains("Date of Marriage", app.Screen);

        app.Phone.Tap("(ADD)");
        Assert.Equal("Dependent added successfully.", app.Toasts.Last());
        // The marriage date was left empty, which leaves two spaces after its label.
        Assert.Contains("Relationship : Daughter Dependent Name : Asha Demo Kumar Date of Marriage :  Date of Birth : " + Date(21) + " Age : 21 Gender : Female", app.Screen);
        // Self is not in the server's Dependents array; the new row is appended after the seeded
        // spouse and son.
        Assert.Equal("Sunita Demo Kumar,Arjun Demo Kumar,Asha Demo Kumar", Names(Held(app)["Dependents"]));
    }

    [Fact]
    public void SavingADependentWithoutANameShowsItIsRequired()
    {
        using var app = Open("Dependents");
        var store = app.Server.Services.GetRequiredService<ApiServer.Store>();
        // A relation list that starts with a placeholder of code 0, as the insurer's may.
        lock (store.Sync) store.Data["enrollmentSetup"]["DependentRelations"].AsArray().Insert(0, new JsonObject { ["vchRelationCode"] = "0", ["vchRelation"] = "Select Relation" });
        app.Phone.Tap("(Add)");
        app.Phone.Pick("Daughter", "Daughter");
        app.Phone.Pick("Female", "Female");
        // A relation is picked but the name is not, so only the name error is shown.
        app.Phone.Tap("(ADD)");
        Assert.Contains("Dependent Name is required.", app.Screen);
        Assert.DoesNotContain("Relationship is required.", app.Screen);
        Assert.Equal("Please fill the required data.", app.Toasts.Last());

        app.Phone.Type("Enter Name", "Asha Demo Kumar");
        // Choosing the placeholder, whose code is 0, from the picker now showing Daughter must
        // count as no relation.
        app.Phone.Pick("Daughter", "Select Relation");
        app.Phone.Tap("(ADD)");
        Assert.Contains("Relationship is required.", app.Screen);
        // Neither failed save reached the server, which still holds the two seeded rows.
        Assert.Equal(2, Held(app)["Dependents"].AsArray().Count);
    }

    [Fact]
    public void EditingAndDeletingADependentChangeWhatTheServerHolds()
    {
        using var app = Open("Dependents");
        // An id beyond 16 bits; the list is read again when the page opens.
        lock (app.Server.Services.GetRequiredService<ApiServer.Store>().Sync) Held(app)["Dependents"][1]["DependentId"] = 40000;
        // Going back and reopening Dependents makes the app fetch the list with the 40000 id, so
        // the edit and delete below must carry an id above 32767.
        app.Phone.Back();
        app.Phone.Tap("Dependents");
        TapInRow(app, "Arjun Demo Kumar", "Edit");
        Assert.Contains("=== Update Dependent ===", app.Screen);
        // The update form opens with the row's relation already chosen.
        Assert.Contains("Select: Son", app.Screen);
        app.Phone.Type("Enter Name", "Arjun D Kumar");
        app.Phone.Tap("(UPDATE)");
        Assert.Equal("Dependent updated successfully.", app.Toasts.Last());
        Assert.Contains("Dependent Name : Arjun D Kumar", app.Screen);

        // The row is found by its new name, so the update must have refreshed the list.
        TapInRow(app, "Arjun D Kumar", "Delete");
        Assert.Equal("Successfully Deleted", app.Toasts.Last());
        Assert.DoesNotContain("Arjun", app.Screen);
        Assert.Equal("Sunita Demo Kumar", Names(Held(app)["Dependents"]));

        // With only Self left there is nothing to submit.
        TapInRow(app, "Sunita Demo Kumar", "Delete");
        app.Phone.Tap("(Final Submit)");
        Assert.Contains("Sorry ! Final submit is not allowed.", app.Screen);
        // Dismisses the refusal dialog.
        app.Phone.Choose("Ok");
    }

    [Fact]
    public void FinalSubmitOfDependentsAsksFirstThenLocksTheList()
    {
        using var app = Open("Dependents");
        app.Phone.Tap("(Final Submit)");
        Assert.Contains(Confirm, app.Screen);
        // After CANCEL the server still reports the list as not submitted.
        app.Phone.Choose("CANCEL");
        Assert.False((bool)Held(app)["DependentsSubmitted"]);

        app.Phone.Tap("(Final Submit)");
        app.Phone.Choose("OK");
        Assert.Contains("Dependent details have been submitted successfully.", app.Screen);
        app.Phone.Choose("Ok");
        Assert.True((bool)Held(app)["DependentsSubmitted"]);

        // Dependents is tapped again from the page shown after the dialog, to reopen the list.
        app.Phone.Tap("Dependents");
        var screen = app.Screen;
        Assert.Contains("Sunita Demo Kumar", screen);
        // A submitted list is read-only: its rows stay, but no Add, Edit or Delete links are
        // shown.
        Assert.DoesNotContain("(Add)", screen);
        Assert.DoesNotContain("Edit", screen);
        Assert.DoesNotContain("Delete", screen);
    }

    [Fact]
    public void RefusedOrFailedDependentAndTopUpRequestsShowAFailureAndChangeNothing()
    {
        using var app = Open("Top-Up");
        var store = app.Server.Services.GetRequiredService<ApiServer.Store>();
        app.Phone.Pick("1000000", "1000000");
        app.Phone.Tap("(ADD)");
        // Saving a 1000000 top-up leaves the page; reopening it gives a saved top-up to submit.
        app.Phone.Tap("Top-Up");
        // The insurer closes the top-up while the page is open: the final submission is refused.
        lock (store.Sync) Held(app)["Flags"]["TopUpFlag"] = "Hide";
        app.Phone.Tap("(Final Submit)");
        app.Phone.Choose("OK");
        Assert.Contains("Please try again.", app.Screen);
        app.Phone.Choose("Ok");
        // After the failure the app stays on the top-up page.
        Assert.Contains("=== Top Up ===", app.Screen);
        Assert.False((bool)Held(app)["TopUp"]["TopUpFinalSubmitted"]);

        app.Phone.Back();
        app.Phone.Tap("Dependents");
        // Hiding the dependent flag while the list is open makes the server refuse the dependents'
        // final submit the same way.
        lock (store.Sync) Held(app)["Flags"]["DependentFlag"] = "Hide";
        app.Phone.Tap("(Final Submit)");
        app.Phone.Choose("OK");
        Assert.Contains("Please try again.", app.Screen);
        app.Phone.Choose("Ok");
        Assert.False((bool)Held(app)["DependentsSubmitted"]);

        // A delete that does not reach the server keeps the row.
        app.Server.StopAsync().GetAwaiter().GetResult();
        // The Dependents list is still open from above, so the delete is tapped without reloading
        // it.
        TapInRow(app, "Arjun Demo Kumar", "Delete");
        Assert.Contains("Please try again.", app.Screen);
        app.Phone.Choose("Ok");
        Assert.Contains("Arjun Demo Kumar", app.Screen);
        Assert.DoesNotContain("Successfully Deleted", app.Toasts);
    }

    [Fact]
    public void ANaturalDependentIsAddedWithItsCertificateAndViewFileOpensIt()
    {
        // A unique temp name, checked later both on screen and at the end of the view URL.
        var certificate = Path.Combine(Path.GetTempPath(), "birth-" + Guid.NewGuid().ToString("N") + ".pdf");
        File.WriteAllText(certificate, "%PDF-1.4 birth certificate");
        using var app = Open("Natural Dependents");
        app.Phone.Tap("(Add)");
        Assert.Contains("=== Add Natural Dependent ===", app.Screen);
        FillForm(app, "Daughter", "Baby Demo Kumar", Date(0, 60), "Female");
        app.Phone.Tap("File Upload");
        app.Phone.Choose("Select File");
        // AnswerFile answers the file picker with this path.
        app.Phone.AnswerFile(certificate);
        Assert.Contains("Selected File : " + Path.GetFileName(certificate), app.Screen);
        // Saving under de-DE checks that the birth date still reaches the server in a form it
        // accepts despite the dot separator.
        InGermanLocale(() => app.Phone.Tap("(ADD)"));
        Assert.Equal("Natural dependent added successfully.", app.Toasts.Last());

        TapInRow(app, "Baby Demo Kumar", "View File");
        // Opened records launches as "launcher: " followed by the URL; the prefix is cut off.
        var url = app.Opened.Last()["launcher: ".Length..];
        Assert.EndsWith("/" + Path.GetFileName(certificate), url);
        // Downloading the URL gives back exactly the text written, so the upload is stored and
        // served with the same bytes.
        Assert.Equal("%PDF-1.4 birth certificate", new HttpClient().GetStringAsync(url).Result);
        File.Delete(certificate);
    }

    [Fact]
    public void ANaturalDependentsCertificateCanBeAPhotoAndTheListIsSubmittedLikeTheOthers()
    {
        var photo = Path.Combine(Path.GetTempPath(), "photo-" + Guid.NewGuid().ToString("N") + ".png");
        File.WriteAllText(photo, "png bytes");
        using var app = Open("Natural Dependents");
        // New ids above 32767 make the save and the later edit carry an id that does not fit in 16
        // bits.
        LargeIds(app);
        app.Phone.Tap("(Add)");
        FillForm(app, "Son", "Little Demo Kumar", Date(0, 30), "Male");
        // A photo that cannot be read is reported, and another can be taken.
        app.Phone.Tap("File Upload");
        app.Phone.Choose("Take Photo");
        // The ".gone" suffix names a file that was never written, so reading it fails and a toast
        // is shown.
        app.Phone.AnswerFile(photo + ".gone");
        Assert.Equal("Please try again.", app.Toasts.Last());
        app.Phone.Tap("File Upload");
        app.Phone.Choose("Take Photo");
        app.Phone.AnswerFile(photo);
        app.Phone.Tap("(ADD)");
        // Single also checks that exactly one natural dependent was stored.
        var row = Held(app)["NaturalDependents"].AsArray().Single();
        Assert.Equal(Path.GetFileName(photo), (string)row["Attachment_FileName"]);
        // The attachment is sent as Base64 of the file's bytes; decoding it gives back the written
        // text.
        Assert.Equal("png bytes", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)row["Attachment"])));

        TapInRow(app, "Little Demo Kumar", "Edit");
        Assert.Contains("=== Update Natural Dependent ===", app.Screen);
        app.Phone.Type("Enter Name", "Little D Kumar");
        app.Phone.Tap("(UPDATE)");
        Assert.Contains("Dependent Name : Little D Kumar", app.Screen);

        // Enrolment closed meanwhile: the server's refusal is not shown as a success.
        Held(app)["Flags"]["NaturalFlag"] = "Hide";
        app.Phone.Tap("(Final Submit)");
        app.Phone.Choose("OK");
        // The failure dialog shows its title line and message joined by a newline.
        Assert.Contains("--- Fail ---\nPlease try again.", app.Screen);
        app.Phone.Choose("Ok");
        // Restored so the next submit is accepted.
        Held(app)["Flags"]["NaturalFlag"] = "Show";

        app.Phone.Tap("(Final Submit)");
        app.Phone.Choose("OK");
        // The success dialog is dismissed unread; the server's flag is the check.
        app.Phone.Choose("Ok");
        Assert.True((bool)Held(app)["NaturalSubmitted"]);
        File.Delete(photo);
    }

    [Fact]
    public void AParentIsAddedWithThePremiumOfTheChosenSumInsured()
    {
        using var app = Open("Parent Dependents");
        LargeIds(app);
        // This card starts with no parents.
        Assert.Contains("No Record Found.", app.Screen);
        app.Phone.Tap("(Add)");
        FillForm(app, "Mother", "Kamala Demo Kumar", Date(60), "Female");
        // Choosing a sum insured prices the parent at once from the age band. 18 % of 20500 is
        // 3690, and 20500 + 3690 = 24190.
        app.Phone.Pick("300000", "300000");
        // Age 60 is in the 56-65 band: 20500 + 18 % GST.
        Assert.Contains("Premium : 20500\nGST : 3690\nTotal Premium : 24190", app.Screen);
        InGermanLocale(() => app.Phone.Tap("(ADD)"));
        Assert.Equal("Parent added successfully.", app.Toasts.Last());
        Assert.Contains("Relationship : Mother Dependent Name : Kamala Demo Kumar", app.Screen);
        Assert.Contains("SumInsured : 300000 Premium : 20500 GST : 3690 Total Premium : 24190", app.Screen);
        // The sum insured is stored as a JSON number and read as double.
        Assert.Equal(300000, (double)Held(app)["Parents"][0]["mnySuminsured"]);

        TapInRow(app, "Kamala Demo Kumar", "Edit");
        Assert.Contains("=== Update Dependent Parent ===", app.Screen);
        // Removed on the server meanwhile (e.g. from another phone): the list no longer shows her.
        var parents = Held(app)["Parents"];
        // The server list is emptied while the update form is open; going back must reload the
        // list rather than reuse it.
        Held(app)["Parents"] = new JsonArray();
        app.Phone.Back();
        Assert.DoesNotContain("Kamala Demo Kumar", app.Screen);
        // Restored, then Add and Back reopen the list so the parent is fetched again before the
        // submit checks.
        Held(app)["Parents"] = parents;
        app.Phone.Tap("(Add)");
        app.Phone.Back();

        // Submitted meanwhile from another phone: the server's refusal is not shown as a success.
        Held(app)["ParentsSubmitted"] = true;
        app.Phone.Tap("(Final Submit)");
        app.Phone.Choose("OK");
        Assert.Contains("--- Fail ---\nPlease try again.", app.Screen);
        app.Phone.Choose("Ok");
        // Reset so the last submit is accepted.
        Held(app)["ParentsSubmitted"] = false;

        app.Phone.Tap("(Final Submit)");
        Assert.Contains(Confirm, app.Screen);
        app.Phone.Choose("OK");
        app.Phone.Choose("Ok");
        Assert.True((bool)Held(app)["ParentsSubmitted"]);
    }

    /// <summary>
    /// Opens the list with one seeded row, fills the add form, then stops the server: saving and
    /// deleting say so, and the row stays.
    /// </summary>
    static void SaveAndDeleteWithTheServerDown(AppSession app, string entry, string row, Action fill)
    {
        // Seeds one natural dependent and one parent before login, so either list opens with a row
        // to delete.
        Held(app)["NaturalDependents"] = JsonNode.Parse("""[{ "DependentId": 201, "Relationship": "Daughter", "DependentName": "Baby Demo Kumar" }]""");
        Held(app)["Parents"] = JsonNode.Parse("""[{ "DependentId": 202, "Relationship": "Mother", "DependentName": "Kamala Demo Kumar" }]""");
        // The session passed in is new, so login and navigation happen here, after seeding.
        app.LogIn("ravi.demo", "Ravi@1234");
        app.Phone.Tap("Profile");
        app.Phone.Tap(entry);
        app.Phone.Tap("(Add)");
        fill();
        // The server is stopped only after the form is filled, so relations and prices were loaded
        // first.
        app.Server.StopAsync().GetAwaiter().GetResult();
        app.Phone.Tap("(ADD)");
        // LastOrDefault gives null when no toast was shown, which still fails the equality instead
        // of throwing.
        Assert.Equal("Please try again.", app.Toasts.LastOrDefault());
        // Back returns to the list that was loaded before the stop.
        app.Phone.Back();
        TapInRow(app, row, "Delete");
        Assert.Contains("--- Fail ---\nPlease try again.", app.Screen);
        app.Phone.Choose("Ok");
        Assert.Contains(row, app.Screen);
        Assert.DoesNotContain("Successfully Deleted", app.Toasts);
    }

    [Fact]
    public void WithTheServerDownSavingOrDeletingANaturalDependentOrParentSaysSoAndKeepsTheRow()
    {
        // Each entry gets its own session, since the helper stops that session's server.
        using (var app = new AppSession())
        {
            SaveAndDeleteWithTheServerDown(app, "Natural Dependents", "Baby Demo Kumar", () => FillForm(app, "Son", "Little Demo Kumar", Date(0, 30), "Male"));
            // With no relations loaded, saving asks for one instead of failing unseen.
            app.Phone.Tap("(Add)");
            // With the server down the reopened form has no relations to pick, so only the name is
            // filled.
            app.Phone.Type("Enter Name", "Little Demo Kumar");
            app.Phone.Tap("(ADD)");
            Assert.Equal("Please fill the required data.", app.Toasts.Last());
            Assert.Contains("Relationship is required.", app.Screen);
        }
        using (var app = new AppSession())
        {
            SaveAndDeleteWithTheServerDown(app, "Parent Dependents", "Kamala Demo Kumar", () =>
            {
                FillForm(app, "Father", "Gopal Demo Kumar", Date(62), "Male");
                app.Phone.Pick("300000", "300000");
            });
        }
    }

    [Fact]
    public void TheRatePageListsTheParentPremiumTable()
    {
        using var app = Open("Parent Dependents");
        app.Phone.Tap("(Add)");
        app.Phone.Tap("Premium Rates");
        var screen = app.Screen;
        Assert.Contains("=== Parental Premium ===", screen);
        // One table per sum insured, each with its nine age bands and premiums.
        Assert.Contains("Sum Insured : 100000 Age Band Premium 0-17 2500 18-35 3500 36-45 5000 46-55 7000 56-65 10000 66-70 14000 71-75 17500 76-80 21000 Above 80 25000", screen);
        // Four list rows are expected on this page.
        Assert.Equal(4, app.Phone.Screen.Controls.Count(c => c.Kind == "row"));
    }

    [Fact]
    public void ATopUpIsPricedSavedAndThenFinallySubmitted()
    {
        using var app = Open("Top-Up");
        app.Phone.Tap("(Final Submit)");
        // Submitting before a top-up is saved only shows a toast.
        Assert.Equal("Please Add the Top-Up first.", app.Toasts.Last());

        app.Phone.Pick("1000000", "1000000");
        // Rated on the eldest member, Ravi (36-45 band): 3800 + 18 % GST.
        Assert.Contains("Premium : 3800\nGST : 684\nTotal Premium : 4484", app.Screen);
        // 18 % of 3800 is 684, and 3800 + 684 = 4484.
        app.Phone.Tap("(ADD)");
        // StartsWith, as more text can follow the saved message.
        Assert.StartsWith("Top-up saved successfully.", app.Toasts.Last());
        Assert.Equal(1000000, (int)Held(app)["TopUp"]["TopUpSI"]);

        app.Phone.Tap("Top-Up");
        // Reopening shows the saved sum insured already chosen.
        Assert.Contains("Select: 1000000", app.Screen);
        app.Phone.Tap("(Final Submit)");
        Assert.Contains(Confirm, app.Screen);
        app.Phone.Choose("OK");
        Assert.Contains("Data has been sumitted successfully.", app.Screen);
        app.Phone.Choose("Ok");
        Assert.True((bool)Held(app)["TopUp"]["TopUpFinalSubmitted"]);
        app.Phone.Tap("Top-Up");
        // Once submitted, the page no longer offers Final Submit.
        Assert.DoesNotContain("(Final Submit)", app.Screen);
    }
}
