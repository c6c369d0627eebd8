using JalsaVan.AppServices.ConfigurationService;
using JalsaVan.AppServices.LoadingService;
using JalsaVan.Models;
using JalsaVan.ViewModels.PageViewModels.FileUpload;

namespace JalsaVan.Views;

public partial class DocumentListPage : ContentPage
{
    public DocumentListPage()
    {
        InitializeComponent();
    }

    private ViewCell CreateDocumentCell()
    {
        var frame = new Frame
        {
            CornerRadius = 10f,
            Margin = new Thickness(10, 5, 10, 0),
            Padding = new Thickness(10)
        };
        // The casts throw if a resource key holds something other than a Color.
        frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, (Color)FindResource("WhiteColor"), (Color)FindResource("BlackColor"));

        var content = new StackLayout();
        content.Children.Add(CreateDetailLabel("Document Type : ", "vchDocumentName"));
        content.Children.Add(CreateDetailLabel("File Name : ", "vchFileName"));
        content.Children.Add(CreateDetailLabel("Uploaded Date : ", "dtCreatedDate"));
        content.Children.Add(CreateDetailLabel("Uploaded By : ", "Uploadedby"));

        var actions = new StackLayout
        {
            Margin = new Thickness(0, 10, 0, 0),
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.End
        };

        var downloadLabel = new Label
        {
            Text = "Download File",
            FontSize = 15d,
            TextDecorations = TextDecorations.Underline,
            VerticalTextAlignment = TextAlignment.Center,
            Style = (Style)FindResource("FormContentSpanBoldStyle")
        };
        downloadLabel.SetAppThemeColor(Label.TextColorProperty, (Color)FindResource("ThemeColor"), (Color)FindResource("WhiteColor"));
        var downloadTap = new TapGestureRecognizer();
        // Binding to "." hands the entry itself, not one of its fields, to the download command.
        downloadTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
        // The cell's BindingContext is the entry, so the command is read from ModelPageID's
        // BindingContext instead, while the "." binding above passes the whole entry as the
        // parameter.
        downloadTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ButtonDownloadCommand", source: ModelPageID));
        downloadTap.NumberOfTapsRequired = 1;
        downloadLabel.GestureRecognizers.Add(downloadTap);
        actions.Children.Add(downloadLabel);

        var deleteLabel = new Label
        {
            Text = (string)FindResource("Delete"),
            FontSize = 15d,
            Margin = new Thickness(30, 0, 0, 0),
            TextDecorations = TextDecorations.Underline,
            VerticalTextAlignment = TextAlignment.Center,
            Style = (Style)FindResource("FormContentSpanBoldStyle")
        };
        // Delete is shown only when the entry's isDeleteFile is true; the tap target goes with it,
        // so hidden entries cannot be deleted from here.
        deleteLabel.SetBinding(VisualElement.IsVisibleProperty, "isDeleteFile");
        deleteLabel.SetAppThemeColor(Label.TextColorProperty, (Color)FindResource("ThemeColor"), (Color)FindResource("WhiteColor"));
        var deleteTap = new TapGestureRecognizer();
        deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
        // Same pattern as download: the command comes from ModelPageID's context and the tapped
        // entry is the parameter.
        deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ButtonDeleteCommand", source: ModelPageID));
        deleteTap.NumberOfTapsRequired = 1;
        deleteLabel.GestureRecognizers.Add(deleteTap);
        actions.Children.Add(deleteLabel);

        content.Children.Add(actions);
        frame.Content = content;

        return new ViewCell { View = frame };
    }

    private Label CreateDetailLabel(string caption, string valuePath)
    {
        var label = new Label
        {
            VerticalTextAlignment = TextAlignment.Center,
            Margin = new Thickness(0, 5, 0, 0),
            VerticalOptions = LayoutOptions.CenterAndExpand,
            HorizontalOptions = LayoutOptions.StartAndExpand
        };

        var formattedText = new FormattedString();
        formattedText.Spans.Add(new Span
        {
            Text = caption,
            Style = (Style)FindResource("FormContentSpanBoldStyle")
        });

        var valueSpan = new Span();
        // The path is resolved against each entry, so a misspelt property name leaves the value
        // blank rather than failing.
        valueSpan.SetBinding(Span.TextProperty, valuePath);
        valueSpan.TextColor = Colors.Gray;
        formattedText.Spans.Add(valueSpan);

        label.FormattedText = formattedText;
        return label;
    }

    /// <summary>
    /// Page resources win over application resources with the same key.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        // The application dictionary indexer throws for a missing key, so every key used in this
        // page must exist in one of the two dictionaries.
        return Application.Current.Resources[key];
    }
}
