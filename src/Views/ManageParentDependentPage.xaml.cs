using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Prism.Mvvm;

namespace JalsaVan.Views;

[QueryProperty(nameof(ModelId), nameof(ModelId))]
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
        noInternetView.SetBinding(VisualElement.IsVisibleProperty, "IsNotConnected");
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

    public ManageParentDependentPage()
    {
        InitializeComponent();
    }

	public string ModelId { get; set; } = null;

    /// <summary>
    /// Each access builds a new template; each call to CreateDependentCell yields a fresh cell
    /// whose bindings resolve against one dependent item.
    /// </summary>
    internal DataTemplate DependentItemTemplate => new DataTemplate(CreateDependentCell);

    private object CreateDependentCell()
    {
        var details = new StackLayout();
        details.Children.Add(CreateDetailLabel("Relationship : ", "Relationship"));
        details.Children.Add(CreateDetailLabel("Dependent Name : ", "DependentName"));
        details.Children.Add(CreateDetailLabel("Date of Marriage : ", "DateOfMarraige"));
        details.Children.Add(CreateDetailLabel("Date of Birth : ", "DateofBirth"));
        details.Children.Add(CreateDetailLabel("Age : ", "Age"));
        details.Children.Add(CreateDetailLabel("Gender : ", "Gender"));
        details.Children.Add(CreateDetailLabel("SumInsured : ", "mnySuminsured"));
        details.Children.Add(CreateDetailLabel("Premium : ", "Premium"));
        details.Children.Add(CreateDetailLabel("GST : ", "GST"));
        details.Children.Add(CreateDetailLabel("Total Premium : ", "TotalPremium"));

        var actions = new StackLayout
        {
            Margin = new Thickness(0, 10, 0, 0),
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.End
        };
        // The whole action row hides when the item's IsEdit is false, so Delete shows only when
        // both IsEdit and IsDelete are true.
        actions.SetBinding(VisualElement.IsVisibleProperty, "IsEdit");

        var editLabel = CreateActionLabel("Edit", "BindingContext.ButtonEditCommand");
        actions.Children.Add(editLabel);

        var deleteLabel = CreateActionLabel("Delete", "BindingContext.ButtonDeleteCommand");
        deleteLabel.SetBinding(VisualElement.IsVisibleProperty, "IsDelete");
        deleteLabel.Margin = new Thickness(20, 0, 0, 0);
        actions.Children.Add(deleteLabel);

        details.Children.Add(actions);

        var frame = new Frame
        {
            CornerRadius = 10,
            Margin = new Thickness(10, 5, 10, 0),
            Padding = new Thickness(10),
            Content = details
        };
        // Background follows the app theme: WhiteColor in light mode, BlackColor in dark.
        frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, GetResource("WhiteColor") as Color, GetResource("BlackColor") as Color);

        return new ViewCell { View = frame };
    }

    private Label CreateDetailLabel(string title, string path)
    {
        var titleSpan = new Span
        {
            Text = title,
            Style = GetResource("FormContentSpanBoldStyle") as Style
        };

        var valueSpan = new Span { TextColor = Colors.Gray };
        // Each path binds to a property of the dependent item, so spelling must match that item's
        // property names exactly.
        valueSpan.SetBinding(Span.TextProperty, path);

        var formatted = new FormattedString();
        formatted.Spans.Add(titleSpan);
        formatted.Spans.Add(valueSpan);

        return new Label
        {
            VerticalTextAlignment = TextAlignment.Center,
            Margin = new Thickness(0, 5, 0, 0),
            VerticalOptions = LayoutOptions.CenterAndExpand,
            HorizontalOptions = LayoutOptions.StartAndExpand,
            FormattedText = formatted
        };
    }

    private Label CreateActionLabel(string textKey, string commandPath)
    {
        var label = new Label
        {
            FontSize = 15,
            TextDecorations = TextDecorations.Underline,
            VerticalTextAlignment = TextAlignment.Center,
            Style = GetResource("FormContentSpanBoldStyle") as Style
        };
        // The text comes from a resource keyed by the word itself; if neither page nor application
        // defines "Edit" or "Delete", the label stays blank.
        label.SetValue(Label.TextProperty, GetResource(textKey));
        label.SetAppThemeColor(Label.TextColorProperty, GetResource("ThemeColor") as Color, GetResource("WhiteColor") as Color);

        var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "DependentId");
        // The command binds against the element named ModelPageID rather than the item, so the
        // path starts at that element's BindingContext; the tapped item's DependentId still goes
        // in as the parameter.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: FindByName("ModelPageID")));
        label.GestureRecognizers.Add(tap);

        return label;
    }

    /// <summary>
    /// Page resources win over application resources; null comes back when neither holds the key,
    /// so the "as" casts above then yield null.
    /// </summary>
    private object GetResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
        {
            return value;
        }
        return null;
    }

    /// <summary>
    /// Makes the rows of the dependent list: each load builds the dependent cell of the page in root.
    /// </summary>
    class ItemTemplateFactory
    {
        public INameScope _scope0, _scope1, _scope2, _scope3, _scope4, _scope5, _scope6, _scope7, _scope8, _scope9, _scope10, _scope11, _scope12, _scope13, _scope14, _scope15, _scope16, _scope17, _scope18, _scope19, _scope20, _scope21, _scope22, _scope23, _scope24, _scope25, _scope26, _scope27, _scope28, _scope29, _scope30, _scope31, _scope32, _scope33, _scope34, _scope35, _scope36, _scope37, _scope38, _scope39, _scope40, _scope41, _scope42, _scope43, _scope44, _scope45, _scope46, _scope47, _scope48, _scope49, _scope50, _scope51, _scope52, _scope53, _scope54, _scope55, _scope56, _scope57, _scope58, _scope59, _scope60, _scope61, _scope62, _scope63, _scope64, _scope65, _scope66, _scope67, _scope68, _scope69, _scope70, _scope71, _scope72, _scope73, _scope74, _scope75, _scope76, _scope77, _scope78, _scope79, _scope80, _scope81, _scope82, _scope83, _scope84, _scope85, _scope86, _scope87, _scope88, _scope89, _scope90, _scope91, _scope92, _scope93, _scope94, _scope95, _scope96, _scope97, _scope98, _scope99, _scope100, _scope101, _scope102, _scope103, _scope104, _scope105, _scope106, _scope107, _scope108, _scope109, _scope110, _scope111, _scope112, _scope113, _scope114, _scope115, _scope116, _scope117, _scope118, _scope119, _scope120, _scope121, _scope122, _scope123, _scope124, _scope125, _scope126, _scope127, _scope128, _scope129, _scope130, _scope131;
        public object[] parentValues;
        public ManageParentDependentPage root;

        public object LoadDataTemplate() => root.CreateDependentCell();
    }
}
