using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace JalsaVan.Views {

    public partial class HospitalSearchPage : ContentPage {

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

        private object FindResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue;
            return null;
        }
    }
}
