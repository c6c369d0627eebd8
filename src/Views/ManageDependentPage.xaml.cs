using JalsaVan.ViewModels;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Layouts;
using Prism.Mvvm;

namespace JalsaVan.Views;

public partial class ManageDependentPage : ContentPage
{
    private ManageDependentPage ModelPageID;
    private ContentView overlay;

    public ManageDependentPage(ManageDependentPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    private static T FindResource<T>(string key) => (T)Application.Current!.Resources[key];

    /// <summary>
    /// Builds the page in code; children added to rootLayout later draw on top, so the no-internet
    /// banner covers the spinner.
    /// </summary>
    private void InitializeComponent()
    {
        if (StyleId == null)
        {
            StyleId = "ModelPageID";
        }
        ModelPageID = this;
        var nameScope = new NameScope();
        NameScope.SetNameScope(this, nameScope);
        ((INameScope)nameScope).RegisterName("ModelPageID", this);

        SetValue(ViewModelLocator.AutowireViewModelProperty, ViewModelLocatorBehavior.Automatic);
        Title = "Manage Dependent";
        this.SetAppThemeColor(BackgroundColorProperty,
            FindResource<Color>("ContentBackgroundColor"),
            FindResource<Color>("DarkContentBackgroundColor"));

        var rootLayout = new AbsoluteLayout();

        var mainLayout = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Spacing = 0d
        };
        AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.All);
        AbsoluteLayout.SetLayoutBounds(mainLayout, new Rect(0d, 0d, 1d, 1d));

        var noRecordLayout = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(0d, 50d, 0d, 0d)
        };
        noRecordLayout.SetBinding(IsVisibleProperty, "IsNorecord");

        var oopsLabel = new Label
        {
            Text = "Oops !",
            FontAttributes = FontAttributes.Bold,
            FontSize = 20d,
            HorizontalOptions = LayoutOptions.Center
        };
        oopsLabel.SetAppThemeColor(Label.TextColorProperty,
            FindResource<Color>("BlackColor"),
            FindResource<Color>("WhiteColor"));
        noRecordLayout.Children.Add(oopsLabel);

        var noRecordLabel = new Label
        {
            Text = "No Record Found.",
            FontSize = 15d,
            HorizontalOptions = LayoutOptions.Center
        };
        noRecordLabel.SetAppThemeColor(Label.TextColorProperty,
            FindResource<Color>("BlackColor"),
            FindResource<Color>("WhiteColor"));
        noRecordLayout.Children.Add(noRecordLabel);
        mainLayout.Children.Add(noRecordLayout);

        var dependentList = new ListView
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Never,
            BackgroundColor = Colors.Transparent,
            HasUnevenRows = true,
            SeparatorColor = Color.FromArgb("#DBDBDB"),
            SeparatorVisibility = SeparatorVisibility.None,
            ItemTemplate = CreateDependentTemplate(),
            Footer = new StackLayout { HeightRequest = 70d }
        };
        dependentList.SetBinding(ListView.ItemsSourceProperty, "DList");
        mainLayout.Children.Add(dependentList);

        var bottomLayout = new StackLayout
        {
            VerticalOptions = LayoutOptions.EndAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        var bottomContent = new ContentView();
        var buttonsContainer = new StackLayout { Orientation = StackOrientation.Vertical };

        var buttonsLayout = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        buttonsLayout.SetBinding(IsVisibleProperty, "IsFinalSubmitted");
        buttonsLayout.SetAppThemeColor(BackgroundColorProperty,
            FindResource<Color>("ThemeColor"),
            FindResource<Color>("DarkThemeColor"));

        var addButton = new Button
        {
            Text = "Add",
            Style = FindResource<Style>("ButtonSend"),
            TextColor = Colors.White,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 50d
        };
        addButton.SetBinding(IsEnabledProperty, "IsEnabled");
        addButton.SetBinding(Button.CommandProperty, "ButtonAddCommand");
        addButton.SetAppThemeColor(BackgroundColorProperty,
            FindResource<Color>("ThemeColor"),
            FindResource<Color>("DarkThemeColor"));
        buttonsLayout.Children.Add(addButton);

        var finalSubmitButton = new Button
        {
            Text = "Final Submit",
            BackgroundColor = Colors.Green,
            TextColor = Colors.White,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 50d
        };
        finalSubmitButton.SetBinding(IsEnabledProperty, "IsEnabled");
        finalSubmitButton.SetBinding(Button.CommandProperty, "ButtonFinalCommand");
        buttonsLayout.Children.Add(finalSubmitButton);

        buttonsContainer.Children.Add(buttonsLayout);
        bottomContent.Content = buttonsContainer;
        bottomLayout.Children.Add(bottomContent);
        mainLayout.Children.Add(bottomLayout);
        rootLayout.Children.Add(mainLayout);

        overlay = new ContentView
        {
            StyleId = "overlay",
            BackgroundColor = Colors.Transparent,
            Padding = new Thickness(10d, 0d)
        };
        overlay.SetBinding(IsVisibleProperty, "IsBusy");
        AbsoluteLayout.SetLayoutBounds(overlay, new Rect(0d, 0d, 1d, 1d));
        AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);

        var busyLayout = new StackLayout
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        var busyIndicator = new ActivityIndicator
        {
            WidthRequest = 100d,
            HeightRequest = 70d,
            IsRunning = true,
            IsVisible = true
        };
        busyIndicator.SetAppThemeColor(ActivityIndicator.ColorProperty,
            FindResource<Color>("ThemeColor"),
            FindResource<Color>("DarkThemeColor"));
        busyLayout.Children.Add(busyIndicator);
        overlay.Content = busyLayout;
        rootLayout.Children.Add(overlay);

        var noInternetView = new ContentView
        {
            BackgroundColor = Color.FromArgb("#C0808080")
        };
        noInternetView.SetBinding(IsVisibleProperty, "IsInternetConnected");
        AbsoluteLayout.SetLayoutBounds(noInternetView, new Rect(0d, 0d, 1d, 1d));
        AbsoluteLayout.SetLayoutFlags(noInternetView, AbsoluteLayoutFlags.All);

        var noInternetLayout = new StackLayout
        {
            VerticalOptions = LayoutOptions.Start,
            BackgroundColor = FindResource<Color>("NoInternetConnectionBackGroundColor")
        };
        noInternetLayout.Children.Add(new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            TextColor = Colors.White,
            Text = "No Internet Connection"
        });
        noInternetView.Content = noInternetLayout;
        rootLayout.Children.Add(noInternetView);

        Content = rootLayout;
    }
}
