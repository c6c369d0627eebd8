/*
 * Builds a page entirely in code where the user picks files or photos, or takes a photo, then
 * reviews them in two preview lists before pressing Add. Every button, label and list binds by
 * path name to commands, collections and visibility flags on a view model that Prism attaches
 * automatically. Each list row comes from one shared row builder, whose tap actions bind back to
 * the page's view model. All theme colors are read from application resources by key.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Prism.Mvvm;

namespace JalsaVan.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileUploadPage : ContentPage
    {
        private static readonly Color FileButtonColor = Color.FromRgb(90, 65, 185);
        private static readonly Color AccentColor = Color.FromRgb(0, 174, 157);
        private static readonly Color TakePhotoColor = Color.FromRgb(0, 104, 174);

        /// <summary>
        /// Points back at this page; CreateAction uses it as the binding source so row taps reach
        /// the page's view model rather than the row item.
        /// </summary>
        FileUploadPage ModelPageID;
        Button btnSave;

        public FileUploadPage()
        {
            InitializeComponent();
        }

        private static Color ResourceColor(string key)
        {
            // A missing key or a value that is not a Color makes this lookup or cast throw.
            return (Color)Application.Current.Resources[key];
        }

        private void InitializeComponent()
        {
            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("ModelPageID", this);
            if (StyleId == null)
            {
                StyleId = "ModelPageID";
            }

            SetValue(ViewModelLocator.AutowireViewModelProperty, ViewModelLocatorBehavior.Automatic);
            this.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                ResourceColor("ContentBackgroundColor"), ResourceColor("DarkContentBackgroundColor"));
            Title = "Multiple File Upload";

            var selectFileButton = new Button
            {
                Text = "Select File",
                BackgroundColor = FileButtonColor,
                Margin = new Thickness(20, 10, 20, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 25,
                HeightRequest = 50,
                TextColor = Colors.White
            };
            selectFileButton.SetBinding(Button.CommandProperty, "ButtonFileCommand");

            var selectPhotoButton = new Button
            {
                Text = "Select Photo",
                BackgroundColor = AccentColor,
                Margin = new Thickness(20, 0, 20, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Colors.White,
                CornerRadius = 25,
                HeightRequest = 50
            };
            selectPhotoButton.SetBinding(Button.CommandProperty, "ButtonPhotoCommand");

            var orLabel = new Label
            {
                Margin = new Thickness(5, 0, 5, 5),
                Text = "---- OR ----",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 15
            };
            orLabel.SetAppThemeColor(Label.TextColorProperty,
                ResourceColor("BlackColor"), ResourceColor("WhiteColor"));

            var takePhotoButton = new Button
            {
                Text = "Take Photo",
                BackgroundColor = TakePhotoColor,
                Margin = new Thickness(20, 0, 20, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Colors.White,
                CornerRadius = 25,
                HeightRequest = 50
            };
            takePhotoButton.SetBinding(Button.CommandProperty, "ButtonTakeCommand");

            var pickerStack = new StackLayout { Orientation = StackOrientation.Vertical };
            pickerStack.Children.Add(selectFileButton);
            pickerStack.Children.Add(selectPhotoButton);
            pickerStack.Children.Add(orLabel);
            pickerStack.Children.Add(takePhotoButton);

            var pickerFrame = new Frame
            {
                CornerRadius = 10,
                Margin = new Thickness(10, 5, 10, 0),
                Padding = new Thickness(10),
                Content = pickerStack
            };
            pickerFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                ResourceColor("WhiteColor"), ResourceColor("BlackColor"));

            var filePreviewLabel = new Label
            {
                Margin = new Thickness(20, 0, 20, 5),
                Text = "File Preview",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = AccentColor,
                FontSize = 15
            };
            filePreviewLabel.SetBinding(VisualElement.IsVisibleProperty, "lbl_file");

            var fileList = new ListView
            {
                Margin = new Thickness(0, 3, 0, 0),
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(LoadFileTemplate),
                Footer = new StackLayout { HeightRequest = 10 }
            };
            fileList.SetBinding(ListView.ItemsSourceProperty, "FFileDataList");
            fileList.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                ResourceColor("ContentBackgroundColor"), ResourceColor("GreyBackgroundColor"));
            fileList.SetBinding(VisualElement.IsVisibleProperty, "lv_file");

            var imagePreviewLabel = new Label
            {
                Margin = new Thickness(20, 0, 20, 5),
                Text = "Image Preview",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = AccentColor,
                FontSize = 15
            };
            imagePreviewLabel.SetBinding(VisualElement.IsVisibleProperty, "lbl_image");

            var imageList = new ListView
            {
                Margin = new Thickness(0, 3, 0, 0),
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(LoadImageTemplate),
                Footer = new StackLayout { HeightRequest = 50 }
            };
            imageList.SetBinding(ListView.ItemsSourceProperty, "MFileListModel");
            imageList.SetBinding(VisualElement.IsVisibleProperty, "lv_image");
            imageList.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                ResourceColor("ContentBackgroundColor"), ResourceColor("GreyBackgroundColor"));

            var previewStack = new StackLayout
            {
                HeightRequest = 400,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 2, 0, 0),
                Orientation = StackOrientation.Vertical
            };
            previewStack.Children.Add(fileList);
            previewStack.Children.Add(imagePreviewLabel);
            previewStack.Children.Add(imageList);

            var saveButton = new Button
            {
                TextColor = Colors.White,
                Text = "Add",
                CornerRadius = 30,
                WidthRequest = 300,
                Margin = new Thickness(0, 10)
            };
            saveButton.SetBinding(Button.CommandProperty, "ButtonUploadCommand");
            saveButton.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled");
            saveButton.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                ResourceColor("ThemeColor"), ResourceColor("DarkThemeColor"));
            nameScope.RegisterName("btnSave", saveButton);
            if (saveButton.StyleId == null)
            {
                saveButton.StyleId = "btnSave";
            }

            var buttonStack = new StackLayout { Orientation = StackOrientation.Vertical };
            buttonStack.Children.Add(saveButton);

            var mainStack = new StackLayout { Orientation = StackOrientation.Vertical };
            mainStack.Children.Add(pickerFrame);
            mainStack.Children.Add(filePreviewLabel);
            mainStack.Children.Add(previewStack);
            mainStack.Children.Add(buttonStack);

            var scrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10),
                Content = mainStack
            };
            AbsoluteLayout.SetLayoutFlags(scrollView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(scrollView, new Rect(0, 0, 1, 1));

            var rootLayout = new AbsoluteLayout();
            rootLayout.Children.Add(scrollView);

            ModelPageID = this;
            btnSave = saveButton;

            Content = rootLayout;
        }

        /// <summary>A picked document: its number and name, with View and Delete.</summary>
        private object LoadFileTemplate()
        {
            // Document rows show the lblFileName caption and the FileName value, and get both a
            // View and a Delete action.
            return CreateRow("lblFileName", "FileName", "ButtonFileViewCommand", "ButtonFileDeleteCommand");
        }

        /// <summary>A picked or taken photo: its number and name, with Delete.</summary>
        private object LoadImageTemplate()
        {
            // Passing null for the view command leaves image rows with only a Delete action.
            return CreateRow("lblImageName", "mediaData", null, "ButtonImageDeleteCommand");
        }

        private ViewCell CreateRow(string captionPath, string namePath, string viewCommand, string deleteCommand)
        {
            var caption = new Label { FontAttributes = FontAttributes.Bold };
            caption.SetBinding(Label.TextProperty, captionPath);
            var name = new Label { TextColor = Colors.Gray };
            name.SetBinding(Label.TextProperty, namePath);
            var nameLabel = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { caption, name } };

            var actions = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End };
            if (viewCommand != null)
            {
                actions.Children.Add(CreateAction("View", viewCommand));
            }
            // The Delete caption is read from application resources, so a "Delete" entry must
            // exist there.
            actions.Children.Add(CreateAction((string)Application.Current.Resources["Delete"], deleteCommand));

            var content = new StackLayout();
            content.Children.Add(nameLabel);
            content.Children.Add(actions);
            var frame = new Frame { CornerRadius = 10, Margin = new Thickness(10, 5, 10, 0), Padding = new Thickness(10), Content = content };
            frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, ResourceColor("WhiteColor"), ResourceColor("BlackColor"));
            return new ViewCell { View = frame };
        }

        // The row's BindingContext is the item, so the command comes from the page's view model
        // and the item itself is the parameter.
        private Label CreateAction(string text, string command)
        {
            var label = new Label { Text = text, Margin = new Thickness(30, 0, 0, 0), TextDecorations = TextDecorations.Underline };
            label.SetAppThemeColor(Label.TextColorProperty, ResourceColor("ThemeColor"), ResourceColor("WhiteColor"));
            var tap = new TapGestureRecognizer();
            // The "." path makes the row's own item the command parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext." + command, source: ModelPageID));
            label.GestureRecognizers.Add(tap);
            return label;
        }
    }
}
