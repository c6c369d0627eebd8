using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Views;
using JalsaVan.Views.POPUPS;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Layouts;
using Prism.Mvvm;
using RGPopup.Maui.Pages;
using RGPopup.Maui.Services;

namespace JalsaVan.Views;

public partial class DocumentListPage : ContentPage
{
    /// <summary>
    /// Registered under this name in the page's name scope so bindings can reach the page by
    /// reference.
    /// </summary>
    DocumentListPage ModelPageID;
    ListView DocumentList;
    ListView CheckList;
    ContentView overlay;

    public DocumentListPage()
    {
        InitializeComponent();
    }

    private static Color GetResourceColor(string key)
    {
        return (Color)Application.Current.Resources[key];
    }

    /// <summary>
    /// Builds the view tree in code; rootLayout is an AbsoluteLayout so the busy overlay and
    /// no-internet notice, added after mainLayout, draw over it.
    /// </summary>
    private void InitializeComponent()
    {
        var nameScope = new NameScope();
        NameScope.SetNameScope(this, nameScope);

        ModelPageID = this;
        DocumentList = new ListView();
        CheckList = new ListView();
        overlay = new ContentView();

        ((INameScope)nameScope).RegisterName("ModelPageID", ModelPageID);
        ((INameScope)nameScope).RegisterName("DocumentList", DocumentList);
        ((INameScope)nameScope).RegisterName("CheckList", CheckList);
        ((INameScope)nameScope).RegisterName("overlay", overlay);

        SetValue(ViewModelLocator.AutowireViewModelProperty, ViewModelLocatorBehavior.Automatic);
        Title = "Uploaded Document ";
        this.SetAppThemeColor(BackgroundColorProperty, GetResourceColor("ContentBackgroundColor"), GetResourceColor("DarkContentBackgroundColor"));

        var rootLayout = new AbsoluteLayout();

        var mainLayout = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Spacing = 0
        };
        AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.All);
        AbsoluteLayout.SetLayoutBounds(mainLayout, new Rect(0, 0, 1, 1));

        // No record notice
        var noRecordLayout = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(0, 50, 0, 0)
        };
        noRecordLayout.SetBinding(IsVisibleProperty, new Binding("IsNorecord"));

        var oopsLabel = new Label
        {
            Text = "Oops !",
            FontAttributes = FontAttributes.Bold,
            FontSize = 20,
            HorizontalOptions = LayoutOptions.Center
        };
        oopsLabel.SetAppThemeColor(Label.TextColorProperty, GetResourceColor("BlackColor"), GetResourceColor("WhiteColor"));
        noRecordLayout.Children.Add(oopsLabel);

        var noRecordLabel = new Label
        {
            Text = "Sorry! No record found.",
            FontSize = 15,
            HorizontalOptions = LayoutOptions.Center
        };
        noRecordLabel.SetAppThemeColor(Label.TextColorProperty, GetResourceColor("BlackColor"), GetResourceColor("WhiteColor"));
        noRecordLayout.Children.Add(noRecordLabel);

        mainLayout.Children.Add(noRecordLayout);

        // Document number
        var documentNumberLayout = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(0, 5, 0, 0)
        };

        var documentNumberLabel = new Label
        {
            FontAttributes = FontAttributes.Bold,
            FontSize = 12,
            HorizontalOptions = LayoutOptions.Center
        };
        documentNumberLabel.SetBinding(Label.TextProperty, new Binding("DocumentNumber"));
        documentNumberLabel.SetAppThemeColor(Label.TextColorProperty, GetResourceColor("BlackColor"), GetResourceColor("WhiteColor"));
        documentNumberLayout.Children.Add(documentNumberLabel);

        mainLayout.Children.Add(documentNumberLayout);

        // Tabs
        var tabsGrid = new Grid();
        var tabsView = new ContentView();
        tabsView.SetBinding(IsVisibleProperty, new Binding("isTabs"));

        var tabsLayout = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        tabsLayout.SetAppThemeColor(BackgroundColorProperty, GetResourceColor("ThemeColor"), GetResourceColor("BlackColor"));

        var documentListButton = new Button
        {
            Text = "Document List",
            TextColor = Colors.White,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 50
        };
        documentListButton.SetBinding(Button.CommandProperty, new Binding("ButtonDocumentListCommand"));
        documentListButton.SetAppThemeColor(BackgroundColorProperty, GetResourceColor("ThemeColor"), GetResourceColor("BlackColor"));
        tabsLayout.Children.Add(documentListButton);

        var checkListButton = new Button
        {
            Text = "Check List",
            BackgroundColor = Colors.Gray,
            TextColor = Colors.White,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 50
        };
        checkListButton.SetBinding(Button.CommandProperty, new Binding("ButtonCheckListCommand"));
        tabsLayout.Children.Add(checkListButton);

        tabsView.Content = tabsLayout;
        tabsGrid.Children.Add(tabsView);
        mainLayout.Children.Add(tabsGrid);

        // Document list
        DocumentList.SetBinding(IsVisibleProperty, new Binding("isDocumnet"));
        DocumentList.SetBinding(ListView.ItemsSourceProperty, new Binding("DocumentList"));
        DocumentList.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
        DocumentList.BackgroundColor = Colors.Transparent;
        DocumentList.HasUnevenRows = true;
        DocumentList.SeparatorColor = Color.FromArgb("#DBDBDB");
        DocumentList.SeparatorVisibility = SeparatorVisibility.None;
        DocumentList.ItemTemplate = new DataTemplate(LoadDocumentTemplate);
        DocumentList.Footer = new StackLayout { HeightRequest = 70 };
        mainLayout.Children.Add(DocumentList);

        // Check list
        CheckList.SetBinding(IsVisibleProperty, new Binding("isCheckList"));
        CheckList.SetBinding(ListView.ItemsSourceProperty, new Binding("DocumentCheckList"));
        CheckList.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
        CheckList.BackgroundColor = Colors.Transparent;
        CheckList.HasUnevenRows = true;
        CheckList.SeparatorColor = Color.FromArgb("#DBDBDB");
        CheckList.SeparatorVisibility = SeparatorVisibility.None;
        CheckList.ItemTemplate = new DataTemplate(LoadCheckListTemplate);
        CheckList.Footer = new StackLayout { HeightRequest = 70 };
        mainLayout.Children.Add(CheckList);

        rootLayout.Children.Add(mainLayout);

        // Busy overlay
        overlay.SetBinding(IsVisibleProperty, new Binding("IsBusy"));
        AbsoluteLayout.SetLayoutBounds(overlay, new Rect(0, 0, 1, 1));
        AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);
        overlay.BackgroundColor = Colors.Transparent;
        overlay.Padding = new Thickness(10, 0);

        var busyLayout = new StackLayout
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
        busyIndicator.SetAppThemeColor(ActivityIndicator.ColorProperty, GetResourceColor("ThemeColor"), GetResourceColor("DarkThemeColor"));
        busyLayout.Children.Add(busyIndicator);

        overlay.Content = busyLayout;
        rootLayout.Children.Add(overlay);

        // No internet notice
        var noInternetView = new ContentView
        {
            BackgroundColor = Color.FromArgb("#C0808080")
        };
        noInternetView.SetBinding(IsVisibleProperty, new Binding("IsInternetConnected"));
        AbsoluteLayout.SetLayoutBounds(noInternetView, new Rect(0, 0, 1, 1));
        AbsoluteLayout.SetLayoutFlags(noInternetView, AbsoluteLayoutFlags.All);

        var noInternetLayout = new StackLayout
        {
            VerticalOptions = LayoutOptions.Start
        };
        noInternetLayout.SetValue(BackgroundColorProperty, Application.Current.Resources["NoInternetConnectionBackGroundColor"]);

        var noInternetLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            TextColor = Colors.White,
            Text = "No Internet Connection"
        };
        noInternetLayout.Children.Add(noInternetLabel);

        noInternetView.Content = noInternetLayout;
        rootLayout.Children.Add(noInternetView);

        Content = rootLayout;
    }
}
