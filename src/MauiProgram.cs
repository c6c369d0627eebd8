/*
 * Builds the single MauiApp. It registers the app root, the toolkit and popup plugins, fonts and
 * InputKit handlers, and sets up Prism as the container and navigator. The REST client singleton
 * goes into the container as IRestClient, and each page is paired with its view model so it can be
 * reached by name. Once the container is built, the client gets the event aggregator. The first
 * window then opens either the login page or the home page, depending on whether a saved login
 * preference exists.
 */
using CommunityToolkit.Maui;
using JalsaVan.Interfaces;
using JalsaVan.Services;
using JalsaVan.Views;
using InputKit.Handlers;
using Prism;
using Prism.Events;
using Prism.Ioc;
using RGPopup.Maui.Extensions;

namespace JalsaVan;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        // The calls below register services and callbacks on this builder; the Prism OnInitialized
        // and CreateWindow callbacks run only later, once the container exists and the first
        // window is created.
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .UseMauiRGPopup(config => {
                config.BackPressHandler = null;
                // Asks the popup library to keep popup content clear of the on-screen keyboard, so
                // input fields inside popups stay visible while typing.
                config.FixKeyboardOverlap = true;
            })
            .UsePrism(prism => prism
                .RegisterTypes(containerRegistry =>
                {
                    //Register API
                    containerRegistry.RegisterInstance(typeof(IRestClient), RestClient.Instance);

                    // Register for Navigation
                    containerRegistry.RegisterForNavigation<LoginPage, ViewModels.LoginPageViewModel>();
                    // Each registration binds a page type to its view model, so Prism creates and
                    // attaches the view model whenever it navigates to that page. The navigation
                    // key is the page's class name, which is why CreateWindow can use strings such
                    // as "LoginPage" and "HomePage"; a page left out of this list cannot be
                    // reached by name.
                    containerRegistry.RegisterForNavigation<HomePage, ViewModels.HomePageViewModel>();
                    containerRegistry.RegisterForNavigation<ViewProfilePage, ViewModels.ViewProfilePageViewModel>();
                    containerRegistry.RegisterForNavigation<ViewECardPage, ViewModels.ViewECardPageViewModel>();
                    containerRegistry.RegisterForNavigation<ClaimIntimationPage, ViewModels.ClaimIntimationPageViewModel>();
                    containerRegistry.RegisterForNavigation<HospitalSearchPage, ViewModels.HospitalSearchPageViewModel>();
                    containerRegistry.RegisterForNavigation<TrackClaimPage, ViewModels.TrackClaimPageViewModel>();
                    containerRegistry.RegisterForNavigation<ContactUsPage, ViewModels.ContactUsPageViewModel>();
                    containerRegistry.RegisterForNavigation<BranchDetailsPage, ViewModels.BranchDetailsPageViewModel>();
                    containerRegistry.RegisterForNavigation<EscalationMatrixPage, ViewModels.EscalationMatrixPageViewModel>();
                    containerRegistry.RegisterForNavigation<HealthTipsPage, ViewModels.HealthTipsPageViewModel>();
                    containerRegistry.RegisterForNavigation<WellnessPage, ViewModels.WellnessPageViewModel>();
                    containerRegistry.RegisterForNavigation<ProfileDetailPage, ViewModels.ProfileDetailPageViewModel>();
                    containerRegistry.RegisterForNavigation<ECardMemberPage, ViewModels.ECardMemberPageViewModel>();
                    containerRegistry.RegisterForNavigation<HospitalDetailPage, ViewModels.HospitalDetailPageViewModel>();
                    containerRegistry.RegisterForNavigation<TrackClaimOptionsPage, ViewModels.TrackClaimOptionsPageViewModel>();
                    containerRegistry.RegisterForNavigation<TrackClaimCardDetailsPage, ViewModels.TrackClaimCardDetailsPageViewModel>();
                    containerRegistry.RegisterForNavigation<TrackClaimCardStatusDetail, ViewModels.TrackClaimCardStatusDetailViewModel>();
                    containerRegistry.RegisterForNavigation<BranchSearchedPage, ViewModels.BranchSearchedPageViewModel>();
                    // Popup pages are registered the same way as full pages, so they too can be
                    // opened through the navigation service by name.
                    containerRegistry.RegisterForNavigation<UpdateAppVersionPopupPage, ViewModels.UpdateAppVersionPopupPageViewModel>();
                    containerRegistry.RegisterForNavigation<ShowMessagePopupPage, ViewModels.ShowMessagePopupPageViewModel>();
                    containerRegistry.RegisterForNavigation<FileUploadPage, ViewModels.FileUploadPageViewModel>();
                    containerRegistry.RegisterForNavigation<FileUploadListPage, ViewModels.FileUploadListPageViewModel>();
                    containerRegistry.RegisterForNavigation<DocumentCheckListPage, ViewModels.DocumentCheckListPageViewModel>();
                    containerRegistry.RegisterForNavigation<ManageBillingListPage, ViewModels.ManageBillingListPageViewModel>();
                    containerRegistry.RegisterForNavigation<AddBillingPage, ViewModels.AddBillingPageViewModel>();
                    containerRegistry.RegisterForNavigation<DocumentListPage, ViewModels.DocumentListPageViewModel>();
                    containerRegistry.RegisterForNavigation<IntimationSuccessPopupPage, ViewModels.IntimationSuccessPopupPageViewModel>();
                    containerRegistry.RegisterForNavigation<SecondMedicPage, ViewModels.SecondMedicPageViewModel>();
                    containerRegistry.RegisterForNavigation<AddDependentPage, ViewModels.AddDependentPageViewModel>();
                    containerRegistry.RegisterForNavigation<ManageDependentPage, ViewModels.ManageDependentPageViewModel>();
                    containerRegistry.RegisterForNavigation<NaturalDependentPage, ViewModels.NaturalDependentPageViewModel>();
                    containerRegistry.RegisterForNavigation<ManageNaturalDependentPage, ViewModels.ManageNaturalDependentPageViewModel>();
                    containerRegistry.RegisterForNavigation<AddParentDependentPage, ViewModels.AddParentDependentPageViewModel>();
                    containerRegistry.RegisterForNavigation<ManageParentDependentPage, ViewModels.ManageParentDependentPageViewModel>();
                    containerRegistry.RegisterForNavigation<TopUpPage, ViewModels.TopUpPageViewModel>();
                    containerRegistry.RegisterForNavigation<GSTPremiunRatePage, ViewModels.GSTPremiunRatePageViewModel>();
                    containerRegistry.RegisterForNavigation<ChangePasswordPage, ViewModels.ChangePasswordPageViewModel>();
                    containerRegistry.RegisterForNavigation<ChangeEmailMobilePage, ViewModels.ChangeEmailMobilePageViewModel>();
                    containerRegistry.RegisterForNavigation<DownloadFormPage, ViewModels.DownloadFormPageViewModel>();
                    containerRegistry.RegisterForNavigation<FileNotePopupPage, ViewModels.FileNotePopupPageViewModel>();
                    containerRegistry.RegisterForNavigation<PrePostClaimPage, ViewModels.PrePostClaimPageViewModel>();
                    containerRegistry.RegisterForNavigation<NoteSuggestionPage, ViewModels.NoteSuggestionPageViewModel>();
                    containerRegistry.RegisterForNavigation<PolicyListLoginPage, ViewModels.PolicyListLoginPageViewModel>();
                    containerRegistry.RegisterForNavigation<SwitchAccountPage, ViewModels.SwitchAccountPageViewModel>();
                    containerRegistry.RegisterForNavigation<FirstTimePasswordUpdatePopupPage, ViewModels.FirstTimePasswordUpdatePopupPageViewModel>();
                    containerRegistry.RegisterForNavigation<ClaimVarificationPage, ViewModels.ClaimVarificationPageViewModel>();
                    containerRegistry.RegisterForNavigation<IntimationDeclarationPopupPage, ViewModels.IntimationDeclarationPopupPageViewModel>();
                    // Pairing is by generic type, not by name, so a page and its view model are
                    // matched even where their names differ in spelling or casing, as in the last
                    // registration.
                    containerRegistry.RegisterForNavigation<BankNameSearchPage,ViewModels.BankNameSearchPageViewModel >();
                    containerRegistry.RegisterForNavigation<IFSCSearchPage,ViewModels.IFSCSearchPageViewModel >();
                    containerRegistry.RegisterForNavigation<NotificationsPage, ViewModels.NotificationsPageViewModel>();
                    containerRegistry.RegisterForNavigation<ClaimHistoryPage, ViewModels.ClaimHistoryPageViewModel>();
                    containerRegistry.RegisterForNavigation<PolicybenefitPage, ViewModels.PolicybenefitPageViewModel>();
                    containerRegistry.RegisterForNavigation<SystemDownTimeScheduledPopupPage, ViewModels.SystemDowntimescheduledPopupPageViewModel>();
                })
                .OnInitialized(container =>
                {
                    // The resolve call needs the container to be built, so it must stay inside
                    // OnInitialized. The REST client publishes AutoLogout through the aggregator.
                    RestClient.Instance.EventAggregator = container.Resolve<IEventAggregator>();
                })
                .CreateWindow(async navigationService =>
                {
                    // Only emptiness is tested: null or "" opens LoginPage, and any other stored
                    // value skips login and goes straight to HomePage.
                    if (string.IsNullOrEmpty(Helpers.Settings.LoginPreference))
                    {
                        // LoginPage becomes the root page directly, with no NavigationPage around
                        // it.
                        await navigationService.NavigateAsync("LoginPage");
                    }
                    else
                    {
                        // The two-segment URI makes a NavigationPage the root and pushes HomePage
                        // inside it, so pages opened from home get a navigation bar and back
                        // stack.
                        await navigationService.NavigateAsync("NavigationPage/HomePage");
                    }
                })
             )
            .ConfigureFonts(fonts =>
            {
                // The second argument is the alias used as FontFamily in XAML and code; the first
                // must match a font file bundled with the app.
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                // The two Font Awesome files give solid glyphs under FontAwesomebold and regular
                // glyphs under FontAwesome, and icons choose one by alias.
                fonts.AddFont("fa-solid-900.ttf", "FontAwesomebold");
                fonts.AddFont("GothamRounded-Bold.otf","GothamRoundedBold");
                fonts.AddFont("fa-regular-400.ttf","FontAwesome");
            })
            .ConfigureMauiHandlers(handlers =>
            {
		        // Registers the platform handlers for InputKit controls; without them those
		        // controls would have no native implementation to render with.
		        handlers.AddInputKitHandlers();
            });
        // Build creates the service provider that the Prism callbacks above depend on, and returns
        // the configured app.
        return builder.Build();
    }
}
