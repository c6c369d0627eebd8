using JalsaVan.Resources;
using Microsoft.Maui.Layouts;
using Prism.Mvvm;
namespace JalsaVan.Views;

public partial class ProfileDetailPage : ContentPage
{
	private ProfileDetailPage PolicyDetailModelPageID;
	private ListView listview;
	private ContentView overlay;

	public ProfileDetailPage()
	{
		 
		InitializeComponent();
         
	}

    /// <summary>
    /// Children added later draw on top, so the connection banner covers the spinner and lists.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = Microsoft.Maui.Controls.Application.Current.Resources;

        PolicyDetailModelPageID = this;
        SetValue(ViewModelLocator.AutowireViewModelProperty, ViewModelLocatorBehavior.Automatic);
        this.SetAppTheme<object>(BackgroundColorProperty, resources["ContentBackgroundColor"], resources["DarkContentBackgroundColor"]);
        this.SetBinding(TitleProperty, "Title");

        var rootLayout = new AbsoluteLayout
        {
            Margin = new Thickness(2)
        };

        var mainStack = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Spacing = 0
        };
        AbsoluteLayout.SetLayoutFlags(mainStack, AbsoluteLayoutFlags.All);
        AbsoluteLayout.SetLayoutBounds(mainStack, new Rect(0, 0, 1, 1));

        // Policy list
        var policyStack = new StackLayout();
        policyStack.SetBinding(IsVisibleProperty, "IspolicyDetail");

        var policyList = new ListView
        {
            HasUnevenRows = true,
            BackgroundColor = Colors.Transparent,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            SeparatorVisibility = SeparatorVisibility.None
        };
        policyList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "PolicyDetailModel.Policy");
        policyList.ItemTemplate = new DataTemplate(new PolicyItemTemplate { root = this }.LoadDataTemplate);
        policyList.Footer = new StackLayout
        {
            HeightRequest = (double)resources["value_80"]
        };
        policyStack.Children.Add(policyList);
        mainStack.Children.Add(policyStack);

        // Member list
        var memberStack = new StackLayout
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        memberStack.SetBinding(IsVisibleProperty, "IsmemberDetail");

        listview = new ListView
        {
            BackgroundColor = Colors.Transparent,
            HasUnevenRows = true,
            SeparatorVisibility = SeparatorVisibility.None
        };
        listview.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "MemberDetailModel.Member");
        listview.ItemTemplate = new DataTemplate(new MemberItemTemplate { root = this }.LoadDataTemplate);
        listview.Footer = new StackLayout
        {
            HeightRequest = (double)resources["value_80"]
        };
        memberStack.Children.Add(listview);
        mainStack.Children.Add(memberStack);

        rootLayout.Children.Add(mainStack);

        // Busy overlay
        overlay = new ContentView
        {
            BackgroundColor = Colors.Transparent,
            Padding = new Thickness(10, 0)
        };
        overlay.SetBinding(IsVisibleProperty, "IsBusy");
        AbsoluteLayout.SetLayoutBounds(overlay, new Rect(0, 0, 1, 1));
        AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);

        var busyStack = new StackLayout
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        var busyIndicator = new ActivityIndicator
        {
            WidthRequest = 100,
            HeightRequest = 70,
            IsRunning = true,
            IsVisible = true
        };
        busyIndicator.SetAppTheme<object>(ActivityIndicator.ColorProperty, resources["ThemeColor"], resources["DarkThemeColor"]);
        busyStack.Children.Add(busyIndicator);
        overlay.Content = busyStack;
        rootLayout.Children.Add(overlay);

        // Connection banner
        var connectionView = new ContentView
        {
            BackgroundColor = new Color(0.5019608f, 0.5019608f, 0.5019608f, 0.7529412f)
        };
        connectionView.SetBinding(IsVisibleProperty, "IsInternetConnected");
        AbsoluteLayout.SetLayoutBounds(connectionView, new Rect(0, 0, 1, 1));
        AbsoluteLayout.SetLayoutFlags(connectionView, AbsoluteLayoutFlags.All);

        var connectionStack = new StackLayout
        {
            VerticalOptions = LayoutOptions.Start
        };
        connectionStack.SetValue(BackgroundColorProperty, resources["NoInternetConnectionBackGroundColor"]);
        connectionStack.Children.Add(new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            TextColor = Colors.White,
            Text = "No Internet Connection"
        });
        connectionView.Content = connectionStack;
        rootLayout.Children.Add(connectionView);

        Content = rootLayout;
    }
}
