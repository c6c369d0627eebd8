/*
 * Builds the dependent-management page entirely in code. A full-page AbsoluteLayout holds three
 * layers: the main content, a busy overlay and a no-connection banner, each shown by bindings to
 * the view model (IsNorecord, DList, IsFinalSubmitted, IsBusy, IsNotConnected). Each list row
 * comes from a DataTemplate of caption/value labels plus Edit and Delete links, whose taps run
 * commands on the page's binding context and pass the row's DependentId.
 */
using JalsaVan.ViewModels;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Layouts;
using Prism.Mvvm;

namespace JalsaVan.Views;

public partial class ManageDependentPage : ContentPage
{
    /// <summary>
    /// Set to the page itself and registered under the same name, so row templates can find the
    /// page with FindByName.
    /// </summary>
    private ManageDependentPage ModelPageID;
    private ContentView overlay;

    /// <summary>
    /// The view model is assigned after the layout is built, so the string-path bindings created in
    /// InitializeComponent resolve against it.
    /// </summary>
    public ManageDependentPage(ManageDependentPageViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    /// <summary>
    /// Unlike the non-generic FindResource, this reads only application resources and throws on a
    /// missing key or a wrong type instead of returning null.
    /// </summary>
    private static T FindResource<T>(string key) => (T)Application.Current!.Resources[key];

    /// <summary>
    /// Children of the root AbsoluteLayout are added in drawing order, so the busy overlay and the
    /// no-connection view cover the main layout when visible.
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
        noInternetView.SetBinding(IsVisibleProperty, "IsNotConnected");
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

    private DataTemplate CreateDependentTemplate()
    {
        // The factory runs once per realised row, and each cell's BindingContext becomes that
        // row's item.
        return new DataTemplate(() =>
        {
            var details = new StackLayout();
            details.Children.Add(CreateDetailLabel("Relationship : ", "Relationship"));
            details.Children.Add(CreateDetailLabel("Dependent Name : ", "DependentName"));
            details.Children.Add(CreateDetailLabel("Date of Marriage : ", "DateOfMarraige"));
            details.Children.Add(CreateDetailLabel("Date of Birth : ", "DateofBirth"));
            details.Children.Add(CreateDetailLabel("Age : ", "Age"));
            details.Children.Add(CreateDetailLabel("Gender : ", "Gender"));
            details.Children.Add(CreateDetailLabel("Top-Up Sum Insured : ", "TopUp_SumInsured"));
            details.Children.Add(CreateDetailLabel("Top-Up Premium(With GST) : ", "TotalTopUp_Premium"));

            var actions = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End
            };
            // The command paths start at the page's BindingContext, so the commands live on the
            // view model rather than on the row item.
            actions.Children.Add(CreateActionLabel("Edit", "isVisible", "BindingContext.ButtonEditCommand"));
            var deleteLabel = CreateActionLabel("Delete", "isDelete", "BindingContext.ButtonDeleteCommand");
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
            frame.SetAppTheme(VisualElement.BackgroundColorProperty, FindResource("WhiteColor"), FindResource("BlackColor"));

            return new ViewCell { View = frame };
        });
    }

    private Label CreateDetailLabel(string caption, string path)
    {
        // The caption is fixed bold text, and only the grey second span is bound to the row.
        var captionSpan = new Span { Text = caption, Style = FindResource("FormContentSpanBoldStyle") as Style };
        var valueSpan = new Span { TextColor = Colors.Gray };
        valueSpan.SetBinding(Span.TextProperty, path);

        return new Label
        {
            VerticalTextAlignment = TextAlignment.Center,
            Margin = new Thickness(0, 5, 0, 0),
            VerticalOptions = LayoutOptions.CenterAndExpand,
            HorizontalOptions = LayoutOptions.StartAndExpand,
            FormattedText = new FormattedString { Spans = { captionSpan, valueSpan } }
        };
    }

    private Label CreateActionLabel(string textKey, string visibilityPath, string commandPath)
    {
        var label = new Label
        {
            FontSize = 15,
            TextDecorations = TextDecorations.Underline,
            VerticalTextAlignment = TextAlignment.Center
        };
        // textKey is used as a resource key, not as literal text, so a missing resource leaves the
        // link with null text.
        label.SetValue(Label.TextProperty, FindResource(textKey));
        // The link is shown only when the row's isVisible or isDelete value is "true".
        label.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
        label.SetAppTheme(Label.TextColorProperty, FindResource("ThemeColor"), FindResource("WhiteColor"));
        label.Style = FindResource("FormContentSpanBoldStyle") as Style;

        var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "DependentId");
        // The explicit source is the named page, because the row's own context has no commands.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: FindByName("ModelPageID")));
        label.GestureRecognizers.Add(tap);

        return label;
    }

    /// <summary>
    /// Page resources take precedence over application resources, and null is returned when neither
    /// has the key.
    /// </summary>
    private object FindResource(string key)
    {
        object value;
        if (Resources != null && Resources.TryGetValue(key, out value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
