/*
 * Covers the lookup tiles reached from the home page: hospital search by state, city and name,
 * hospital details, the branch locator with its free-text filter, the escalation matrix and the
 * contact page. Each test logs in through LoggedIn, acts on the screen and checks the result text.
 * It also checks the dialer, launcher and e-mail requests that the app records in Opened, in the
 * order they were made.
 */
namespace JalsaVan.Tests;

public class HospitalAndBranchTests
{
    /// <summary>
    /// The caller owns and disposes the returned session.
    /// </summary>
    static AppSession LoggedIn(string tile)
    {
        var app = new AppSession();
        app.LogIn("ravi.demo", "Ravi@1234");
        app.Phone.Tap(tile);
        return app;
    }

    [Fact]
    public void HospitalSearchListsTheCitysNetworkHospitalsAndClearShowsTheFormAgain()
    {
        using var app = LoggedIn("Hospital Search");
        app.Phone.Pick("Select", "Karnataka");
        // Picking a state loads its cities, which the city picker lists in braces.
        Assert.Contains("{Bengaluru | Mysuru}", app.Screen);
        app.Phone.Pick("Bengaluru", "Bengaluru");
        app.Phone.Tap("(Search)");
        Assert.Contains("Search Result(1)\n[2] Name: Example Garden City Hospital", app.Screen);
        // Results replace the search form, so the hospital-name field is gone.
        Assert.DoesNotContain("Hospital Name", app.Screen);

        app.Phone.Tap("(Clear Search)");
        Assert.DoesNotContain("Search Result", app.Screen);
        // Clear Search brings the form back with the state still chosen.
        Assert.Contains("Select: Karnataka", app.Screen);

        app.Phone.Pick("Select", "Maharashtra");
        app.Phone.Tap("(Search)");
        // Changing the state drops the chosen city, so the city is required again.
        Assert.Contains("City is required.", app.Screen);
        app.Phone.Pick("Mumbai", "Mumbai");
        app.Phone.Tap("(Search)");
        Assert.Contains("Search Result(2)\n[2] Name: Sample Care Multispeciality Hospital", app.Screen);
    }

    [Fact]
    public void HospitalSearchNeedsStateAndCityAndToastsWhenNothingMatches()
    {
        using var app = LoggedIn("Hospital Search");
        // The page's BindingContext is cast to the base view model to read its connectivity flag.
        var search = (JalsaVan.ViewModels.ViewModelBase)app.Phone.Top.BindingContext;
        Assert.True(search.IsInternetConnected);
        Assert.DoesNotContain("No Internet Connection", app.Screen);
        // SetNetwork toggles connectivity; the banner follows the flag both ways.
        app.Phone.SetNetwork(false);
        Assert.False(search.IsInternetConnected);
        Assert.Contains("No Internet Connection", app.Screen);
        app.Phone.SetNetwork(true);
        Assert.DoesNotContain("No Internet Connection", app.Screen);

        app.Phone.Tap("(Search)");
        Assert.Contains("State is required.", app.Screen);
        Assert.Contains("City is required.", app.Screen);

        app.Phone.Pick("Select", "Maharashtra");
        app.Phone.Pick("Mumbai", "Mumbai");
        // A name with no match in the city gives a toast, not an empty result list.
        app.Phone.Type("Enter hospital name", "heart");
        app.Phone.Tap("(Search)");
        Assert.Equal("Sorry ! No record found in your search criteria.", app.Toasts.Last());

        // Lower-case "sample" still finds the hospital, so the name match ignores case.
        app.Phone.Type("Enter hospital name", "sample");
        app.Phone.Tap("(Search)");
        Assert.Contains("Search Result(1)\n[2] Name: Sample Care Multispeciality Hospital", app.Screen);

        app.Phone.Tap("(Clear Search)");
        // With the server stopped, choosing a state cannot load cities, so the city stays empty
        // and is required.
        app.Server.StopAsync().GetAwaiter().GetResult();
        app.Phone.Pick("Select", "Karnataka");
        app.Phone.Tap("(Search)");
        Assert.Contains("City is required.", app.Screen);
    }

    [Fact]
    public void HospitalDetailsShowTheHospitalAndCallAndDirectionsLeaveTheApp()
    {
        using var app = LoggedIn("Hospital Search");
        app.Phone.Pick("Select", "Karnataka");
        app.Phone.Pick("Bengaluru", "Bengaluru");
        app.Phone.Tap("(Search)");
        app.Phone.Tap("Example Garden City Hospital");
        Assert.Contains("Hospital Name : Example Garden City Hospital Address : 45, Demo Layout, Indiranagar - 560038 City : Bengaluru State : Karnataka Contact Number : +91 8040000101", app.Screen);
        app.Phone.Tap("8040000101");
        app.Phone.Tap("Direction");
        // The dialer number loses its space, and the maps link carries the address with spaces
        // escaped as %20.
        Assert.Equal(new[] { "dialer: +918040000101", "launcher: http://maps.google.com/?daddr=45,%20Demo%20Layout,%20Indiranagar%20-%20560038" }, app.Opened);
    }

    [Fact]
    public void BranchLocatorListsFiltersAndShowsABranchToMailAndFind()
    {
        using var app = LoggedIn("Branch Locator");
        // All six branches are listed before any filter.
        Assert.Contains("Search Result(6)", app.Screen);
        app.Phone.Type("Branch, City, State, PIN", "zzz");
        app.Phone.Tap("(Search)");
        Assert.Contains("Search Result(0)", app.Screen);
        Assert.DoesNotContain("Name: Pune", app.Screen);
        // Part of a PIN code is enough to find the one branch.
        app.Phone.Type("Branch, City, State, PIN", "4110");
        app.Phone.Tap("(Search)");
        Assert.Contains("Search Result(1)\n[3] Name: Pune - Sample Nagar", app.Screen);

        app.Phone.Tap("Pune - Sample Nagar");
        Assert.Contains("Branch Name : Northwind Demo Health - Pune Branch Contact Person : Neha Demo Joshi", app.Screen);
        app.Phone.Tap("pune.branch@insurer.example");
        app.Phone.Tap("Direction");
        // The mail record names the recipient and an empty subject.
        Assert.Equal("e-mail: to pune.branch@insurer.example; subject ; ", app.Opened[0]);
        Assert.Equal("launcher: http://maps.google.com/?daddr=Office%2012,%20Demo%20Plaza,%20Sample%20Nagar,%20Pune,%20Maharashtra%20-%20411001", app.Opened[1]);
    }

    [Fact]
    public void EscalationMatrixListsTheLevelsAndMailsOne()
    {
        using var app = LoggedIn("Escalation Matrix");
        Assert.Contains("Level 2 - Grievance Officer grievance@insurer.example", app.Screen);
        app.Phone.Tap("grievance@insurer.example");
        // Assert.Single also checks that exactly one request was made.
        Assert.Equal("e-mail: to grievance@insurer.example; subject ; ", Assert.Single(app.Opened));
    }

    [Fact]
    public void ContactUsMailsAndDialsTheAddressAndNumbersShown()
    {
        using var app = LoggedIn("Contact Us");
        // Opened keeps the tap order; only the mail carries a subject, Enquiry.
        foreach (var link in new[] { "care@insurer.example", "1800 000 0101", "1800 000 0102", "1800 000 0103", "1800 000 0104" })
            app.Phone.Tap(link);
        Assert.Equal(new[] { "e-mail: to care@insurer.example; subject Enquiry; ", "dialer: 1800 000 0101", "dialer: 1800 000 0102",
            "dialer: 1800 000 0103", "dialer: 1800 000 0104" }, app.Opened);
    }
}
