using Prism.Mvvm;

namespace JalsaVan.Views;

[QueryProperty(nameof(ModelId), nameof(ModelId))]
public partial class ManageParentDependentPage : ContentPage
{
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
}
