/*
 * Builds a .NET MAUI page in code: an AbsoluteLayout holds a full-size content stack (a no-record
 * message, a list bound to DList, and Add and Final Submit buttons) under two full-size overlays
 * shown by the IsBusy and IsNotConnected bindings. Prism's ViewModelLocator autowires the view
 * model, and the bindings resolve against it. ItemTemplateFactory calls CreateDependentCell for
 * each list row. Each row's Edit and Delete commands bind to the page's BindingContext through the
 * name "ModelPageID", which InitializeComponent registers, so rows can only be built after it has
 * run.
 */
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
    /// The local Resource helper reads application resources through the indexer, so a missing key
    /// throws here instead of returning null as GetResource does.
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
            SeparatorColor = Color.FromArgb("#DBDBDB"),
            SeparatorVisibility = SeparatorVisibility.None
        };
        dependentList.SetBinding(ListView.ItemsSourceProperty, "DList");

        var itemTemplate = new DataTemplate();
        var templateFactory = new ItemTemplateFactory();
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
            BackgroundColor = Color.FromArgb("#C0808080")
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

	/// <summary>
	/// The QueryProperty attribute fills this from the navigation query parameter of the same name;
	/// it stays null until navigation supplies one.
	/// </summary>
	public string ModelId { get; set; } = null;

    /// <summary>
    /// Each access creates a new template over the same cell builder; the list itself uses
    /// ItemTemplateFactory.
    /// </summary>
    internal DataTemplate DependentItemTemplate => new DataTemplate(CreateDependentCell);

    private object CreateDependentCell()
    {
        // Each detail row binds to a property of the row's item, so these paths must match the
        // item type's property names exactly.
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
        // The action row shows only when the item's IsEdit is true, and Delete also needs
        // IsDelete.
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
        // If either resource key is missing, the cast yields null for that theme.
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
        // The text argument is used as a resource key, not as literal text; with no matching key,
        // GetResource returns null and the label is blank.
        label.SetValue(Label.TextProperty, GetResource(textKey));
        label.SetAppThemeColor(Label.TextColorProperty, GetResource("ThemeColor") as Color, GetResource("WhiteColor") as Color);

        var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
        // The parameter comes from the row item, while the command comes from the page's view
        // model, so the view-model command receives the item's DependentId.
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "DependentId");
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: FindByName("ModelPageID")));
        label.GestureRecognizers.Add(tap);

        return label;
    }

    /// <summary>
    /// Page resources are checked before application resources; null is returned if neither has the
    /// key.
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
        /// <summary>
        /// Set by InitializeComponent before the template is assigned; every load dereferences it.
        /// </summary>
        public ManageParentDependentPage root;

        public object LoadDataTemplate() => root.CreateDependentCell();
    }
}
