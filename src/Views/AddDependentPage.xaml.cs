/*
 * Builds the dependent-detail form in code: relationship and gender pickers, a name entry,
 * date-of-birth and marriage date pickers, a read-only age field, a remarks editor and a save
 * button. Every value, visibility and enabled state is bound by property name to the view model
 * that Prism's locator attaches. The form scrolls inside an absolute layout, under a busy overlay
 * and a no-connection banner that show when view-model flags are set. Static helpers build each
 * repeated control kind and fetch styles, colors and some header texts from application resources
 * by key.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Prism.Mvvm;

namespace JalsaVan.Views
{
    public partial class AddDependentPage : ContentPage
    {
        private Button btnSave;
        private ContentView overlay;

        public AddDependentPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Child order in the final AbsoluteLayout sets stacking: scroll view first, then the busy
        /// overlay, then the connection banner on top. Each fills the page through proportional
        /// bounds (0,0,1,1).
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(ViewModelLocator.AutowireViewModelProperty, ViewModelLocatorBehavior.Automatic);
            SetBinding(Page.TitleProperty, new Binding("PageTitle"));
            this.SetAppTheme(VisualElement.BackgroundColorProperty, FindResource("ContentBackgroundColor"), FindResource("DarkContentBackgroundColor"));

            var titleLabel = new Label
            {
                Text = "Dependent Detail",
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 18,
                FontAttributes = FontAttributes.Bold
            };
            titleLabel.SetValue(VisualElement.StyleProperty, FindResource("SubHeaderStyle_forms"));

            // Relationship
            var relationHeader = CreateHeaderLabel("Select_RelationShip");
            relationHeader.Margin = new Thickness(5, 0, 0, 0);
            var relationHeaderRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { relationHeader, CreateRequiredMark() }
            };

            var relationPicker = CreatePicker("RelationModelSelectedItem", "RelationSelectedIndex", "vchRelation", "RelationList");
            var relationSection = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    CreateFrame(new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { relationPicker, CreateDropDownImage() }
                    }),
                    CreateErrorLabel("Relationship is required.", "IsRelationFieldIsValid")
                }
            };

            // Name
            var nameHeaderRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(5, 10, 0, 0),
                Children = { CreateHeaderLabel("DependentName"), CreateRequiredMark() }
            };

            var nameEntry = new Entry
            {
                Placeholder = "Enter Name",
                MaxLength = 50
            };
            nameEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("isEditable"));
            nameEntry.SetBinding(Entry.TextProperty, new Binding("Name"));
            var nameSection = new StackLayout
            {
                Margin = new Thickness(5, 0, 0, 0),
                Children =
                {
                    CreateFrame(nameEntry),
                    CreateErrorLabel("Dependent Name is required.", "IsNameFieldIsValid")
                }
            };

            // Date of birth
            var dobPicker = CreateDatePicker("DobDate", BindingMode.TwoWay);
            var dobSection = new StackLayout
            {
                Margin = new Thickness(5, 0, 0, 0),
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { CreateHeaderLabel("Dob"), CreateRequiredMark(), CreateHintLabel("(DD/MM/YYYY)") }
                    },
                    CreateFrame(dobPicker),
                    CreateErrorLabel("Date of Birth is required.", "IsDobDateFieldIsValid")
                }
            };

            // Age
            var ageEntry = new Entry
            {
                Keyboard = Keyboard.Numeric,
                IsEnabled = false,
                MaxLength = 2
            };
            ageEntry.SetAppTheme(VisualElement.BackgroundColorProperty, FindResource("lightGrayColor"), FindResource("lightGrayColor"));
            ageEntry.SetBinding(Entry.TextProperty, new Binding("Ageentry"));
            var ageSection = new StackLayout
            {
                Margin = new Thickness(5, 0, 0, 0),
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { CreateHeaderLabel("Age"), CreateHintLabel("(Years)") }
                    },
                    CreateFrame(ageEntry)
                }
            };

            // Date of marriage
            var addMarriagePicker = CreateDatePicker("MarraigeDate", BindingMode.Default);
            addMarriagePicker.FontSize = 15;
            addMarriagePicker.SetAppTheme(DatePicker.TextColorProperty, FindResource("BlackColor"), FindResource("WhiteColor"));
            var addMarriageFrame = CreateFrame(addMarriagePicker);
            addMarriageFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("isAddMarriage"));

            var updateMarriagePicker = CreateDatePicker("MarraigeDate", BindingMode.Default);
            updateMarriagePicker.FontSize = 15;
            var updateMarriageFrame = CreateFrame(updateMarriagePicker);
            updateMarriageFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("isUpdateMarriage"));

            var marriageSection = new StackLayout
            {
                Margin = new Thickness(5, 0, 0, 0),
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { CreateHeaderLabel("Dateofmarriage"), CreateHintLabel("(DD/MM/YYYY)") }
                    },
                    addMarriageFrame,
                    updateMarriageFrame,
                    CreateErrorLabel("Date of Marriage is required.", "IsMarriageDateFieldIsValid")
                }
            };
            marriageSection.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsmMarriageDate"));

            // Gender
            var genderHeader = CreateHeaderLabel("Gender");
            genderHeader.Margin = new Thickness(5, 0, 0, 0);
            var genderHeaderRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { genderHeader, CreateRequiredMark() }
            };

            var genderPicker = CreatePicker("GenderModelSelectedItem", "GenderSelectedIndex", "Gender", "GenderList");
            var genderSection = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    CreateFrame(new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { genderPicker, CreateDropDownImage() }
                    }),
                    CreateErrorLabel("Gender is required.", "IsGenderFieldIsValid")
                }
            };

            // Remarks
            var remarksEditor = new Editor
            {
                Placeholder = "Enter Remarks",
                HeightRequest = 100
            };
            remarksEditor.SetBinding(Editor.TextProperty, new Binding("Remarks"));
            var remarksSection = new StackLayout
            {
                Margin = new Thickness(5, 0, 0, 0),
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { CreateHeaderLabel("Remarks") }
                    },
                    CreateFrame(remarksEditor)
                }
            };

            // Save button
            btnSave = new Button
            {
                StyleId = "btnSave",
                TextColor = Colors.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 50
            };
            btnSave.SetBinding(Button.TextProperty, new Binding("Submit"));
            btnSave.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
            btnSave.SetBinding(Button.CommandProperty, new Binding("ButtonAddCommand"));
            btnSave.SetValue(VisualElement.StyleProperty, FindResource("ButtonSend"));
            btnSave.SetAppTheme(VisualElement.BackgroundColorProperty, FindResource("ThemeColor"), FindResource("DarkThemeColor"));
            var buttonSection = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { btnSave }
            };

            var form = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(10),
                Children =
                {
                    titleLabel,
                    relationHeaderRow,
                    relationSection,
                    nameHeaderRow,
                    nameSection,
                    dobSection,
                    ageSection,
                    marriageSection,
                    genderHeaderRow,
                    genderSection,
                    remarksSection,
                    buttonSection
                }
            };

            var scrollView = new ScrollView
            {
                Margin = new Thickness(0, 0, 0, 70),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = form
            };
            AbsoluteLayout.SetLayoutFlags(scrollView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(scrollView, new Rect(0, 0, 1, 1));

            // Busy overlay
            var activityIndicator = new ActivityIndicator
            {
                WidthRequest = 100,
                HeightRequest = 70,
                IsRunning = true,
                IsVisible = true
            };
            activityIndicator.SetAppTheme(ActivityIndicator.ColorProperty, FindResource("ThemeColor"), FindResource("DarkThemeColor"));

            overlay = new ContentView
            {
                StyleId = "overlay",
                BackgroundColor = Colors.Transparent,
                Padding = new Thickness(10, 0),
                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Children = { activityIndicator }
                }
            };
            overlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
            AbsoluteLayout.SetLayoutBounds(overlay, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);

            // Connection banner
            var noInternetBanner = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Children =
                {
                    new Label
                    {
                        HorizontalTextAlignment = TextAlignment.Center,
                        TextColor = Colors.White,
                        Text = "No Internet Connection"
                    }
                }
            };
            noInternetBanner.SetValue(VisualElement.BackgroundColorProperty, FindResource("NoInternetConnectionBackGroundColor"));

            var connectionView = new ContentView
            {
                BackgroundColor = Color.FromArgb("#C0808080"),
                Content = noInternetBanner
            };
            connectionView.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotConnected"));
            AbsoluteLayout.SetLayoutBounds(connectionView, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(connectionView, AbsoluteLayoutFlags.All);

            Content = new AbsoluteLayout
            {
                Children = { scrollView, overlay, connectionView }
            };
        }

        private static object FindResource(string key)
        {
            // A missing key yields null rather than an exception, and callers pass that result
            // straight into SetValue or SetAppTheme.
            return Application.Current.Resources.TryGetValue(key, out var value) ? value : null;
        }

        private static Label CreateHeaderLabel(string textKey)
        {
            var label = new Label();
            // The header text is a resource looked up by key, such as "Dob", not literal text, so
            // an absent key leaves the label without text.
            label.SetValue(Label.TextProperty, FindResource(textKey));
            label.SetValue(VisualElement.StyleProperty, FindResource("SubHeaderStyle_forms"));
            return label;
        }

        private static Label CreateRequiredMark()
        {
            return new Label
            {
                TextColor = Colors.Red,
                FontSize = 15,
                Text = "*"
            };
        }

        private static Label CreateHintLabel(string text)
        {
            var label = new Label
            {
                Text = text,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 10
            };
            label.SetValue(VisualElement.StyleProperty, FindResource("label_text_style_small"));
            return label;
        }

        private static Label CreateErrorLabel(string text, string visiblePath)
        {
            var label = new Label
            {
                Text = text,
                Margin = new Thickness(5, 0, 0, 0)
            };
            // The message shows only while the named view-model flag, such as
            // "IsNameFieldIsValid", is true.
            label.SetBinding(VisualElement.IsVisibleProperty, new Binding(visiblePath));
            label.SetValue(Label.TextColorProperty, FindResource("ErrorColor"));
            return label;
        }

        private static Frame CreateFrame(View content)
        {
            var frame = new Frame();
            frame.SetValue(VisualElement.StyleProperty, FindResource("FrameView"));
            frame.Content = content;
            return frame;
        }

        private static Image CreateDropDownImage()
        {
            // The negative left margin pulls the arrow back over the end of the picker, so it
            // appears inside the framed field.
            return new Image
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(-20, 0, 10, 0),
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.End,
                Source = ImageSource.FromFile("baseline_arrow_drop_down_black")
            };
        }

        private static Picker CreatePicker(string selectedItemPath, string selectedIndexPath, string displayPath, string itemsSourcePath)
        {
            // The display path names a property on each list item, such as "vchRelation", whose
            // value becomes the row text.
            var picker = new Picker
            {
                Margin = new Thickness(10, 0),
                Title = "Select",
                ItemDisplayBinding = new Binding(displayPath, BindingMode.TwoWay),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40
            };
            picker.SetAppTheme(Picker.TitleColorProperty, FindResource("BlackColor"), FindResource("DarklightGray"));
            picker.SetValue(VisualElement.StyleProperty, FindResource("CustomPickerTextStyle"));
            // Pickers, date pickers and the name entry all bind "isEditable", so one flag locks
            // the editable fields together.
            picker.SetBinding(VisualElement.IsEnabledProperty, new Binding("isEditable"));
            // Both the item and the index are bound two-way, so the view model can select by
            // either.
            picker.SetBinding(Picker.SelectedItemProperty, new Binding(selectedItemPath, BindingMode.TwoWay));
            picker.SetBinding(Picker.SelectedIndexProperty, new Binding(selectedIndexPath, BindingMode.TwoWay));
            picker.SetBinding(Picker.ItemsSourceProperty, new Binding(itemsSourcePath));
            return picker;
        }

        private static DatePicker CreateDatePicker(string datePath, BindingMode mode)
        {
            var datePicker = new DatePicker
            {
                Format = "dd/MM/yyyy"
            };
            // The date of birth passes TwoWay, while both marriage pickers pass Default for the
            // shared "MarraigeDate" path.
            datePicker.SetBinding(DatePicker.DateProperty, new Binding(datePath, mode));
            datePicker.SetBinding(VisualElement.IsEnabledProperty, new Binding("isEditable"));
            // MaxDate caps every date picker built here at one view-model value.
            datePicker.SetBinding(DatePicker.MaximumDateProperty, new Binding("MaxDate"));
            return datePicker;
        }
    }
}
