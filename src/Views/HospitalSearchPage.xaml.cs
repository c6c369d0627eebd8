/*
 * Builds the hospital search screen in code, binding each control by property name to a view model
 * that Prism's ViewModelLocator attaches automatically. The root AbsoluteLayout stacks three
 * full-size layers: a scrolling search form with results, a busy overlay shown while IsBusy is
 * true, and a no-internet banner on top. Theme-dependent colors and styles come from application
 * resources through FindResource. Taps on result rows reach TapCommands through an
 * EventToCommandBehavior.
 */
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Prism.Behaviors;
using Prism.Navigation;
using JalsaVan.Converters;
using JalsaVan.ViewModels;
using Prism.AppModel;
using Microsoft.Maui.Storage;
using System.Runtime.CompilerServices;
using System.Net.Sockets;

namespace JalsaVan.Views
{
    public partial class HospitalSearchPage : ContentPage
    {
        private Label lbl_result;
        private Label lblstate;
        private Picker pkrstate;
        private Label errorstatelabel;
        private Label lblcity;
        private Picker pkrcity;
        private Label errorcitylabel;
        private Label lblhospital;
        private Entry txthospital;
        private Label errorhospitallabel;
        private ContentView overlay;

        public HospitalSearchPage()
        {
            // Calls the hand-written builder below, which is the page's only source of content.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SetValue(Prism.Mvvm.ViewModelLocator.AutowireViewModelProperty, Prism.Mvvm.ViewModelLocatorBehavior.Automatic);
            SetThemeResource(this, VisualElement.BackgroundColorProperty, "ContentBackgroundColor", "DarkContentBackgroundColor");
            Title = "Search Hospital";

            // Clear search area
            var clearButton = new Button
            {
                Text = "Clear Search",
                Margin = new Thickness(5),
                TextColor = Colors.White,
                CornerRadius = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 50
            };
            SetThemeResource(clearButton, VisualElement.BackgroundColorProperty, "ThemeColor", "DarkThemeColor");
            clearButton.SetBinding(Button.CommandProperty, "buttonSearchClearCommand");

            lbl_result = new Label
            {
                TextColor = Colors.Green,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(5, 5, 0, 0),
                Style = (Style)FindResource("SubHeaderStyle")
            };
            lbl_result.SetBinding(Label.TextProperty, "SearchResult");

            var searchClearLayout = new StackLayout
            {
                Children = { clearButton, lbl_result }
            };
            searchClearLayout.SetBinding(VisualElement.IsVisibleProperty, "IsSearchClearIsValid");

            // State
            lblstate = new Label
            {
                Text = "State",
                Margin = new Thickness(15, 10, 0, 0),
                Style = (Style)FindResource("SubHeaderStyle")
            };

            pkrstate = new Picker
            {
                Margin = new Thickness(10, 0),
                Title = "Select",
                Style = (Style)FindResource("CustomPickerTextStyle"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                ItemDisplayBinding = new Binding("State_Name")
            };
            SetThemeResource(pkrstate, Picker.TitleColorProperty, "BlackColor", "DarklightGray");
            pkrstate.SetBinding(Picker.SelectedIndexProperty, "objStateModelSelectedIndex");
            pkrstate.SetBinding(Picker.ItemsSourceProperty, "lstStateModel");

            var stateFrame = new Frame
            {
                BorderColor = Colors.Black,
                Padding = new Thickness(0),
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { pkrstate, CreateDropDownImage() }
                }
            };

            errorstatelabel = new Label
            {
                Text = "State is required.",
                Margin = new Thickness(15, 0, 0, 0)
            };
            errorstatelabel.SetBinding(VisualElement.IsVisibleProperty, "IsStateFieldIsValid");
            errorstatelabel.SetValue(Label.TextColorProperty, FindResource("ErrorColor"));

            var stateLayout = new StackLayout
            {
                Children = { lblstate, stateFrame, errorstatelabel }
            };

            // City
            lblcity = new Label
            {
                Text = "City",
                Margin = new Thickness(15, 0, 0, 0),
                Style = (Style)FindResource("SubHeaderStyle")
            };

            pkrcity = new Picker
            {
                Margin = new Thickness(10, 0),
                Title = "Select",
                Style = (Style)FindResource("CustomPickerTextStyle"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                ItemDisplayBinding = new Binding("CityName")
            };
            SetThemeResource(pkrcity, Picker.TitleColorProperty, "BlackColor", "DarklightGray");
            pkrcity.SetBinding(Picker.SelectedIndexProperty, "objCityModelSelectedIndex");
            pkrcity.SetBinding(Picker.ItemsSourceProperty, "lstCityModel");

            var cityFrame = new Frame
            {
                BorderColor = Colors.Black,
                Padding = new Thickness(0),
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { pkrcity, CreateDropDownImage() }
                }
            };

            errorcitylabel = new Label
            {
                Text = "City is required.",
                Margin = new Thickness(15, 0, 0, 0)
            };
            errorcitylabel.SetBinding(VisualElement.IsVisibleProperty, "IsCityFieldIsValid");
            errorcitylabel.SetValue(Label.TextColorProperty, FindResource("ErrorColor"));

            var cityLayout = new StackLayout
            {
                Children = { lblcity, cityFrame, errorcitylabel }
            };

            // Hospital name
            lblhospital = new Label
            {
                Text = "Hospital Name",
                Margin = new Thickness(15, 0, 0, 0),
                Style = (Style)FindResource("SubHeaderStyle")
            };

            txthospital = new Entry
            {
                Placeholder = "Enter hospital name"
            };
            txthospital.SetBinding(Entry.TextProperty, "HospitalName");

            var hospitalFrame = new Frame
            {
                Style = (Style)FindResource("FrameView"),
                Content = txthospital
            };

            errorhospitallabel = new Label
            {
                Text = "Hospital Name is required.",
                IsVisible = false,
                Margin = new Thickness(15, 0, 0, 0)
            };
            errorhospitallabel.SetValue(Label.TextColorProperty, FindResource("ErrorColor"));

            var hospitalLayout = new StackLayout
            {
                Children = { lblhospital, hospitalFrame, errorhospitallabel }
            };

            // Search button
            var searchButton = new Button
            {
                Text = "Search",
                Margin = new Thickness(5, 10, 5, 10),
                TextColor = Colors.White,
                CornerRadius = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 50
            };
            SetThemeResource(searchButton, VisualElement.BackgroundColorProperty, "ThemeColor", "DarkThemeColor");
            searchButton.SetBinding(Button.CommandProperty, "buttonSearchCommand");

            var searchFrame = new Frame
            {
                Style = (Style)FindResource("FrameView"),
                Content = new StackLayout
                {
                    Children = { stateLayout, cityLayout, hospitalLayout, searchButton }
                }
            };
            searchFrame.SetBinding(VisualElement.IsVisibleProperty, "IsSearchByFieldIsValid");

            // Result list
            var hospitalList = new ListView
            {
                BackgroundColor = Colors.Transparent,
                HasUnevenRows = true,
                SeparatorColor = Color.FromRgb(219, 219, 219),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                SeparatorVisibility = SeparatorVisibility.None
            };
            hospitalList.SetBinding(ListView.ItemsSourceProperty, "lstHospitalModel");

            var itemTappedBehavior = new EventToCommandBehavior
            {
                EventName = "ItemTapped"
            };
            itemTappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "TapCommands");
            itemTappedBehavior.SetValue(EventToCommandBehavior.EventArgsConverterProperty, new ItemTappedEventArgsConverter());
            hospitalList.Behaviors.Add(itemTappedBehavior);

            hospitalList.ItemTemplate = new DataTemplate(LoadDataTemplate);

            var contentLayout = new StackLayout
            {
                Padding = new Thickness(5),
                Margin = new Thickness(0, 5, 0, 5),
                Children = { searchClearLayout, searchFrame, hospitalList }
            };

            var scrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = contentLayout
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
            SetThemeResource(activityIndicator, ActivityIndicator.ColorProperty, "ThemeColor", "DarkThemeColor");

            overlay = new ContentView
            {
                BackgroundColor = Colors.Transparent,
                Padding = new Thickness(10, 0),
                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Children = { activityIndicator }
                }
            };
            overlay.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            AbsoluteLayout.SetLayoutBounds(overlay, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);

            // No internet banner
            var noInternetLayout = new StackLayout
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
            noInternetLayout.SetValue(VisualElement.BackgroundColorProperty, FindResource("NoInternetConnectionBackGroundColor"));

            var noInternetView = new ContentView
            {
                BackgroundColor = Color.FromRgba(128, 128, 128, 192),
                Content = noInternetLayout
            };
            noInternetView.SetBinding(VisualElement.IsVisibleProperty, "IsNotConnected");
            AbsoluteLayout.SetLayoutBounds(noInternetView, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(noInternetView, AbsoluteLayoutFlags.All);

            Content = new AbsoluteLayout
            {
                Children = { scrollView, overlay, noInternetView }
            };
        }

        /// <summary>
        /// The DataTemplate calls this once per row, so each row gets its own controls. The Name
        /// binding resolves against that row's item rather than the page's view model.
        /// </summary>
        private object LoadDataTemplate() {
            var titleSpan = new Span {
                Text = "Name: ",
                Style = (Style)FindResource("FormContentSpanBoldStyle")
            };

            var nameSpan = new Span {
                TextColor = Colors.Gray
            };
            nameSpan.SetBinding(Span.TextProperty, new Binding("Name"));

            var formattedString = new FormattedString();
            formattedString.Spans.Add(titleSpan);
            formattedString.Spans.Add(nameSpan);

            var nameLabel = new Label {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FormattedText = formattedString
            };

            var textStack = new StackLayout {
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            textStack.Children.Add(nameLabel);

            var rowStack = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            rowStack.Children.Add(textStack);

            var arrowFrame = new Frame {
                Style = (Style)FindResource("FrameView"),
                CornerRadius = 50f,
                Padding = new Thickness(10),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            // In the light theme this uses ArrowColor, and in the dark theme DarkArrowColor.
            arrowFrame.SetAppTheme(VisualElement.BackgroundColorProperty, FindResource("ArrowColor"), FindResource("DarkArrowColor"));

            var arrowImage = new Image {
                Source = ImageSource.FromFile("NextArrow.png"),
                WidthRequest = 20,
                HeightRequest = 20,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            arrowFrame.Content = arrowImage;
            rowStack.Children.Add(arrowFrame);

            var cardFrame = new Frame {
                Style = (Style)FindResource("FrameView"),
                Margin = new Thickness(5, 7, 5, 0),
                Padding = new Thickness(10, 15, 10, 15),
                Content = rowStack
            };

            return new ViewCell {
                View = cardFrame
            };
        }

        /// <summary>
        /// Returns a new Image on each call because a view can have only one parent, and the state
        /// and city frames each need their own.
        /// </summary>
        private static Image CreateDropDownImage()
        {
            return new Image
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(-20, 0, 10, 0),
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.End,
                Source = ImageSource.FromFile("baseline_arrow_drop_down_black")
            };
        }

        /// <summary>
        /// Registers both theme values at once so the property switches when the app theme changes.
        /// </summary>
        private static void SetThemeResource(BindableObject target, BindableProperty property, string lightKey, string darkKey)
        {
            target.SetAppTheme(property, FindResource(lightKey), FindResource(darkKey));
        }

        private static object FindResource(string key)
        {
            object value = null;
            // Leaves value null when there is no current Application or the key is missing, so
            // callers can receive null.
            Application.Current?.Resources.TryGetValue(key, out value);
            return value;
        }
    }
}
