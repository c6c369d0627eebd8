using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Prism.Mvvm;

namespace JalsaVan.Views;

public partial class ManageParentDependentPage : ContentPage
{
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

        var itemTemplate = new DataTemplate();
        var templateFactory = new ItemTemplateFactory();
        templateFactory._scope0 = nameScope;
        templateFactory._scope1 = nameScope;
        templateFactory._scope2 = nameScope;
        templateFactory._scope3 = nameScope;
        templateFactory._scope4 = nameScope;
        templateFactory._scope5 = nameScope;
        templateFactory._scope6 = nameScope;
        templateFactory._scope7 = nameScope;
        templateFactory._scope8 = nameScope;
        templateFactory._scope9 = nameScope;
        templateFactory._scope10 = nameScope;
        templateFactory._scope11 = nameScope;
        templateFactory._scope12 = nameScope;
        templateFactory._scope13 = nameScope;
        templateFactory._scope14 = nameScope;
        templateFactory._scope15 = nameScope;
        templateFactory._scope16 = nameScope;
        templateFactory._scope17 = nameScope;
        templateFactory._scope18 = nameScope;
        templateFactory._scope19 = nameScope;
        templateFactory._scope20 = nameScope;
        templateFactory._scope21 = nameScope;
        templateFactory._scope22 = nameScope;
        templateFactory._scope23 = nameScope;
        templateFactory._scope24 = nameScope;
        templateFactory._scope25 = nameScope;
        templateFactory._scope26 = nameScope;
        templateFactory._scope27 = nameScope;
        templateFactory._scope28 = nameScope;
        templateFactory._scope29 = nameScope;
        templateFactory._scope30 = nameScope;
        templateFactory._scope31 = nameScope;
        templateFactory._scope32 = nameScope;
        templateFactory._scope33 = nameScope;
        templateFactory._scope34 = nameScope;
        templateFactory._scope35 = nameScope;
        templateFactory._scope36 = nameScope;
        templateFactory._scope37 = nameScope;
        templateFactory._scope38 = nameScope;
        templateFactory._scope39 = nameScope;
        templateFactory._scope40 = nameScope;
        templateFactory._scope41 = nameScope;
        templateFactory._scope42 = nameScope;
        templateFactory._scope43 = nameScope;
        templateFactory._scope44 = nameScope;
        templateFactory._scope45 = nameScope;
        templateFactory._scope46 = nameScope;
        templateFactory._scope47 = nameScope;
        templateFactory._scope48 = nameScope;
        templateFactory._scope49 = nameScope;
        templateFactory._scope50 = nameScope;
        templateFactory._scope51 = nameScope;
        templateFactory._scope52 = nameScope;
        templateFactory._scope53 = nameScope;
        templateFactory._scope54 = nameScope;
        templateFactory._scope55 = nameScope;
        templateFactory._scope56 = nameScope;
        templateFactory._scope57 = nameScope;
        templateFactory._scope58 = nameScope;
        templateFactory._scope59 = nameScope;
        templateFactory._scope60 = nameScope;
        templateFactory._scope61 = nameScope;
        templateFactory._scope62 = nameScope;
        templateFactory._scope63 = nameScope;
        templateFactory._scope64 = nameScope;
        templateFactory._scope65 = nameScope;
        templateFactory._scope66 = nameScope;
        templateFactory._scope67 = nameScope;
        templateFactory._scope68 = nameScope;
        templateFactory._scope69 = nameScope;
        templateFactory._scope70 = nameScope;
        templateFactory._scope71 = nameScope;
        templateFactory._scope72 = nameScope;
        templateFactory._scope73 = nameScope;
        templateFactory._scope74 = nameScope;
        templateFactory._scope75 = nameScope;
        templateFactory._scope76 = nameScope;
        templateFactory._scope77 = nameScope;
        templateFactory._scope78 = nameScope;
        templateFactory._scope79 = nameScope;
        templateFactory._scope80 = nameScope;
        templateFactory._scope81 = nameScope;
        templateFactory._scope82 = nameScope;
        templateFactory._scope83 = nameScope;
        templateFactory._scope84 = nameScope;
        templateFactory._scope85 = nameScope;
        templateFactory._scope86 = nameScope;
        templateFactory._scope87 = nameScope;
        templateFactory._scope88 = nameScope;
        templateFactory._scope89 = nameScope;
        templateFactory._scope90 = nameScope;
        templateFactory._scope91 = nameScope;
        templateFactory._scope92 = nameScope;
        templateFactory._scope93 = nameScope;
        templateFactory._scope94 = nameScope;
        templateFactory._scope95 = nameScope;
        templateFactory._scope96 = nameScope;
        templateFactory._scope97 = nameScope;
        templateFactory._scope98 = nameScope;
        templateFactory._scope99 = nameScope;
        templateFactory._scope100 = nameScope;
        templateFactory._scope101 = nameScope;
        templateFactory._scope102 = nameScope;
        templateFactory._scope103 = nameScope;
        templateFactory._scope104 = nameScope;
        templateFactory._scope105 = nameScope;
        templateFactory._scope106 = nameScope;
        templateFactory._scope107 = nameScope;
        templateFactory._scope108 = nameScope;
        templateFactory._scope109 = nameScope;
        templateFactory._scope110 = nameScope;
        templateFactory._scope111 = nameScope;
        templateFactory._scope112 = nameScope;
        templateFactory._scope113 = nameScope;
        templateFactory._scope114 = nameScope;
        templateFactory._scope115 = nameScope;
        templateFactory._scope116 = nameScope;
        templateFactory._scope117 = nameScope;
        templateFactory._scope118 = nameScope;
        templateFactory._scope119 = nameScope;
        templateFactory._scope120 = nameScope;
        templateFactory._scope121 = nameScope;
        templateFactory._scope122 = nameScope;
        templateFactory._scope123 = nameScope;
        templateFactory._scope124 = nameScope;
        templateFactory._scope125 = nameScope;
        templateFactory._scope126 = nameScope;
        templateFactory._scope127 = nameScope;
        templateFactory._scope128 = nameScope;
        templateFactory._scope129 = nameScope;
        templateFactory._scope130 = nameScope;
        templateFactory._scope131 = nameScope;
        templateFactory.parentValues = new object[] { itemTemplate, dependentList, contentLayout, rootLayout, this };
        templateFactory.root = this;
        itemTemplate.LoadTemplate = templateFactory.LoadDataTemplate;
        dependentList.ItemTemplate = itemTemplate;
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
