using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Prism.Mvvm;

namespace JalsaVan.Views;

public partial class ManageParentDependentPage : ContentPage
{
    private ManageParentDependentPage ModelPageID;
    private ContentView overlay;

    /// <summary>
    /// Builds the page in code; later overlays stack above earlier ones in rootLayout.
    /// </summary>
    private void InitializeComponent()
    {
        object Resource(string key) => Application.Current.Resources[key];

        var nameScope = NameScope.GetNameScope(this) as NameScope ?? new NameScope();
        NameScope.SetNameScope(this, nameScope);

        var rootLayout = new AbsoluteLayout();

        var contentLayout = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Spacing = 0
        };
        AbsoluteLayout.SetLayoutFlags(contentLayout, AbsoluteLayoutFlags.All);
        AbsoluteLayout.SetLayoutBounds(contentLayout, new Rect(0, 0, 1, 1));

        var noRecordLayout = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(0, 50, 0, 0)
        };
        noRecordLayout.SetBinding(VisualElement.IsVisibleProperty, "IsNorecord");

        var oopsLabel = new Label
        {
            Text = "Oops !",
            FontAttributes = FontAttributes.Bold,
            FontSize = 20,
            HorizontalOptions = LayoutOptions.Center
        };
        oopsLabel.SetAppThemeColor(Label.TextColorProperty, (Color)Resource("BlackColor"), (Color)Resource("WhiteColor"));
        noRecordLayout.Children.Add(oopsLabel);

        var noRecordLabel = new Label
        {
            Text = "No Record Found.",
            FontSize = 15,
            HorizontalOptions = LayoutOptions.Center
        };
        noRecordLabel.SetAppThemeColor(Label.TextColorProperty, (Color)Resource("BlackColor"), (Color)Resource("WhiteColor"));
        noRecordLayout.Children.Add(noRecordLabel);
        contentLayout.Children.Add(noRecordLayout);

        var dependentList = new ListView
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Never,
            BackgroundColor = Colors.Transparent,
            HasUnevenRows = true,
            SeparatorColor = new Color(0.85882354f, 0.85882354f, 0.85882354f, 1f),
            SeparatorVisibility = SeparatorVisibility.None
        };
        dependentList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "DList");

        dependentList.ItemTemplate = DependentItemTemplate;
        dependentList.Footer = new StackLayout { HeightRequest = 70 };
        contentLayout.Children.Add(dependentList);

        var bottomLayout = new StackLayout
        {
            VerticalOptions = LayoutOptions.EndAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        var bottomContent = new ContentView();
        var buttonsLayout = new StackLayout { Orientation = StackOrientation.Vertical };

        var buttonRow = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        buttonRow.SetBinding(VisualElement.IsVisibleProperty, "IsFinalSubmitted");
        buttonRow.SetAppThemeColor(VisualElement.BackgroundColorProperty, (Color)Resource("ThemeColor"), (Color)Resource("DarkThemeColor"));

        var addButton = new Button { Text = "Add" };
        addButton.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled");
        addButton.SetBinding(Button.CommandProperty, "ButtonAddCommand");
        addButton.Style = (Style)Resource("ButtonSend");
        addButton.SetAppThemeColor(VisualElement.BackgroundColorProperty, (Color)Resource("ThemeColor"), (Color)Resource("DarkThemeColor"));
        addButton.TextColor = Colors.White;
        addButton.HorizontalOptions = LayoutOptions.FillAndExpand;
        addButton.VerticalOptions = LayoutOptions.FillAndExpand;
        addButton.HeightRequest = 50;
        buttonRow.Children.Add(addButton);

        var finalSubmitButton = new Button { Text = "Final Submit" };
        finalSubmitButton.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled");
        finalSubmitButton.SetBinding(Button.CommandProperty, "ButtonFinalCommand");
        finalSubmitButton.BackgroundColor = Colors.Green;
        finalSubmitButton.TextColor = Colors.White;
        finalSubmitButton.HorizontalOptions = LayoutOptions.FillAndExpand;
        finalSubmitButton.VerticalOptions = LayoutOptions.FillAndExpand;
        finalSubmitButton.HeightRequest = 50;
        buttonRow.Children.Add(finalSubmitButton);

        buttonsLayout.Children.Add(buttonRow);
        bottomContent.Content = buttonsLayout;
        bottomLayout.Children.Add(bottomContent);
        contentLayout.Children.Add(bottomLayout);
        rootLayout.Children.Add(contentLayout);

        var busyOverlay = new ContentView
        {
            BackgroundColor = Colors.Transparent,
            Padding = new Thickness(10, 0)
        };
        busyOverlay.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
        AbsoluteLayout.SetLayoutBounds(busyOverlay, new Rect(0, 0, 1, 1));
        AbsoluteLayout.SetLayoutFlags(busyOverlay, AbsoluteLayoutFlags.All);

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
        busyIndicator.SetAppThemeColor(ActivityIndicator.ColorProperty, (Color)Resource("ThemeColor"), (Color)Resource("DarkThemeColor"));
        busyLayout.Children.Add(busyIndicator);
        busyOverlay.Content = busyLayout;
        rootLayout.Children.Add(busyOverlay);

        var noInternetView = new ContentView
        {
            BackgroundColor = new Color(0.5019608f, 0.5019608f, 0.5019608f, 0.7529412f)
        };
        noInternetView.SetBinding(VisualElement.IsVisibleProperty, "IsInternetConnected");
        AbsoluteLayout.SetLayoutBounds(noInternetView, new Rect(0, 0, 1, 1));
        AbsoluteLayout.SetLayoutFlags(noInternetView, AbsoluteLayoutFlags.All);

        var noInternetLayout = new StackLayout
        {
            VerticalOptions = LayoutOptions.Start,
            BackgroundColor = (Color)Resource("NoInternetConnectionBackGroundColor")
        };
        noInternetLayout.Children.Add(new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            TextColor = Colors.White,
            Text = "No Internet Connection"
        });
        noInternetView.Content = noInternetLayout;
        rootLayout.Children.Add(noInternetView);

        ((INameScope)nameScope).RegisterName("ModelPageID", this);
        ((INameScope)nameScope).RegisterName("overlay", busyOverlay);
        ModelPageID = this;
        overlay = busyOverlay;

        SetValue(ViewModelLocator.AutowireViewModelProperty, ViewModelLocatorBehavior.Automatic);
        Title = "Manage Dependent Parent";
        this.SetAppThemeColor(VisualElement.BackgroundColorProperty, (Color)Resource("ContentBackgroundColor"), (Color)Resource("DarkContentBackgroundColor"));

        Content = rootLayout;
    }
}
