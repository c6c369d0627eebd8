/*
 * Builds a page in code that shows uploaded documents and a check list as two bound ListViews,
 * layered under a busy overlay and a no-connection cover, all bound by name to a view model that
 * Prism attaches automatically. The constructor runs InitializeComponent, which builds the tree
 * and registers named elements in a NameScope so the check-list template can find the page later.
 * Document rows come from CreateDocumentCell and CreateDetailLabel, and check-list rows from the
 * nested CheckListCellTemplate. Each row command is reached through the page's BindingContext, and
 * the row item itself is passed as the parameter.
 */
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Layouts;
using Prism.Mvvm;
using RGPopup.Maui.Pages;
using RGPopup.Maui.Services;

namespace JalsaVan.Views;

public partial class DocumentListPage : ContentPage
{
    /// <summary>
    /// Holds the page itself. Row bindings use it as their source, so "BindingContext.X" resolves
    /// against the page's view model instead of the row item.
    /// </summary>
    DocumentListPage ModelPageID;
    ListView DocumentList;
    ListView CheckList;
    ContentView overlay;

    public DocumentListPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Casts an application-level resource to Color. The dictionary indexer throws if the key is
    /// absent, and the cast fails if the value is not a Color.
    /// </summary>
    private static Color GetResourceColor(string key)
    {
        return (Color)Application.Current.Resources[key];
    }

    /// <summary>
    /// Called once from the constructor. Names are registered before any content is built, so later
    /// FindByName lookups from the check-list template can reach the page. The root AbsoluteLayout
    /// draws children in the order they are added: main content, then the busy overlay, then the
    /// no-internet cover. The cover therefore sits on top whenever several are visible. Which list
    /// shows depends only on the view-model flags isDocumnet and isCheckList. The 70-unit footers
    /// leave empty space below the last row.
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
        DocumentList.ItemTemplate = new DataTemplate(CreateDocumentCell);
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
        CheckList.ItemTemplate = new DataTemplate(new CheckListCellTemplate { parentValues = new object[] { CheckList, this } }.LoadDataTemplate);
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
        noInternetView.SetBinding(IsVisibleProperty, new Binding("IsNotConnected"));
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

    /// <summary>
    /// The DataTemplate calls this for each realised row. The row's BindingContext is the document
    /// item, so detail spans bind to item properties, while the commands bind through ModelPageID.
    /// </summary>
    private ViewCell CreateDocumentCell()
    {
        var frame = new Frame
        {
            CornerRadius = 10f,
            Margin = new Thickness(10, 5, 10, 0),
            Padding = new Thickness(10)
        };
        // Resolves each colour from page resources first and from application resources second.
        frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, (Color)FindResource("WhiteColor"), (Color)FindResource("BlackColor"));

        var content = new StackLayout();
        // Each line shows a bold caption followed by a grey value bound to the named item
        // property. dtCreatedDate has no format string, so it shows the value's default text.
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
        // The "." path passes the whole row item as the command parameter.
        downloadTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
        // Because the source is the page, this path reads the download command from the page's
        // view model, not from the item.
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
        // The delete link appears only when the item's isDeleteFile is true.
        deleteLabel.SetBinding(VisualElement.IsVisibleProperty, "isDeleteFile");
        deleteLabel.SetAppThemeColor(Label.TextColorProperty, (Color)FindResource("ThemeColor"), (Color)FindResource("WhiteColor"));
        var deleteTap = new TapGestureRecognizer();
        deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
        deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ButtonDeleteCommand", source: ModelPageID));
        deleteTap.NumberOfTapsRequired = 1;
        deleteLabel.GestureRecognizers.Add(deleteTap);
        actions.Children.Add(deleteLabel);

        content.Children.Add(actions);
        frame.Content = content;

        return new ViewCell { View = frame };
    }

    /// <summary>
    /// For example, ("File Name : ", "vchFileName") gives "File Name : " in the bold span style,
    /// followed by the item's vchFileName in grey. The value span takes its text from the row's
    /// BindingContext.
    /// </summary>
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
        valueSpan.SetBinding(Span.TextProperty, valuePath);
        valueSpan.TextColor = Colors.Gray;
        formattedText.Spans.Add(valueSpan);

        label.FormattedText = formattedText;
        return label;
    }

    /// <summary>
    /// Looks in page resources first. If the key is in neither dictionary, the application indexer
    /// throws.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        return Application.Current.Resources[key];
    }

    private sealed partial class CheckListCellTemplate
    {
        /// <summary>
        /// Holds CheckList and the page, in that order. Both resource and name lookups search them
        /// in that order.
        /// </summary>
        internal object[] parentValues;

        /// <summary>
        /// The DataTemplate calls this factory for every row, and each call builds a fresh cell. A
        /// missing resource key makes it throw KeyNotFoundException.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var cell = new ViewCell();

            var frame = new Frame
            {
                CornerRadius = 10f,
                Margin = new Thickness(10, 5, 10, 0),
                Padding = new Thickness(10)
            };
            frame.SetAppTheme<object>(VisualElement.BackgroundColorProperty, FindResource("WhiteColor"), FindResource("BlackColor"));

            var contentLayout = new StackLayout();

            var titleLabel = new Label();
            titleLabel.SetValue(Label.TextProperty, "Check List Name");
            titleLabel.SetAppTheme<object>(Label.TextColorProperty, FindResource("BlackColor"), FindResource("WhiteColor"));
            titleLabel.SetValue(VisualElement.StyleProperty, FindResource("FormContentSpanBoldStyle"));
            titleLabel.SetValue(View.MarginProperty, new Thickness(0, 5, 0, 0));
            titleLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
            contentLayout.Children.Add(titleLabel);

            var nameLabel = new Label();
            nameLabel.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
            nameLabel.SetValue(View.MarginProperty, new Thickness(0, 5, 0, 0));
            nameLabel.SetValue(Label.TextColorProperty, Colors.Gray);
            nameLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);
            nameLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
            var nameText = new FormattedString();
            var nameSpan = new Span();
            nameSpan.SetBinding(Span.TextProperty, "vchQCName");
            nameText.Spans.Add(nameSpan);
            nameLabel.SetValue(Label.FormattedTextProperty, nameText);
            contentLayout.Children.Add(nameLabel);

            var actionLayout = new StackLayout();
            actionLayout.SetValue(View.MarginProperty, new Thickness(0, 10, 0, 0));
            actionLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
            actionLayout.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);

            var deleteLabel = new Label();
            deleteLabel.SetValue(Label.TextProperty, FindResource("Delete"));
            deleteLabel.SetBinding(VisualElement.IsVisibleProperty, "isDeleteFile");
            deleteLabel.SetValue(Label.FontSizeProperty, 15d);
            deleteLabel.SetValue(Label.TextDecorationsProperty, TextDecorations.Underline);
            deleteLabel.SetAppTheme<object>(Label.TextColorProperty, FindResource("ThemeColor"), FindResource("WhiteColor"));
            deleteLabel.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
            deleteLabel.SetValue(VisualElement.StyleProperty, FindResource("FormContentSpanBoldStyle"));

            var deleteTap = new TapGestureRecognizer();
            deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            // Resolves the page through name lookup on parentValues. The command path then reads
            // ButtonDeleteCheckListCommand from the page's view model, and the row item is passed
            // as the parameter.
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ButtonDeleteCheckListCommand", source: FindReference("ModelPageID")));
            deleteTap.SetValue(TapGestureRecognizer.NumberOfTapsRequiredProperty, 1);
            deleteLabel.GestureRecognizers.Add(deleteTap);

            actionLayout.Children.Add(deleteLabel);
            contentLayout.Children.Add(actionLayout);
            frame.SetValue(ContentView.ContentProperty, contentLayout);
            cell.View = frame;
            return cell;
        }

        /// <summary>
        /// Checks each parent's own Resources dictionary, skipping any that is not a VisualElement,
        /// then checks the application. If no one holds the key, it throws instead of returning
        /// null.
        /// </summary>
        private object FindResource(string key)
        {
            foreach (var parent in parentValues)
            {
                if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
                    return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }

        /// <summary>
        /// Returns the first non-null FindByName result among the parents, or null if none matches.
        /// A null result leaves the delete binding without its page source.
        /// </summary>
        private object FindReference(string name)
        {
            foreach (var parent in parentValues)
            {
                if (parent is Element element)
                {
                    var found = element.FindByName<object>(name);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }
    }
}
