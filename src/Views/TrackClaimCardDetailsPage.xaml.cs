/*
 * Builds in code the row for a list of claims. Each row is a ViewCell holding a horizontal stack,
 * which wraps a vertical stack of seven caption-and-value labels. Each value is bound to a
 * property of the row's binding context. The page constructor only loads its XAML, and
 * LoadDataTemplate builds each label through CreateDetailLabel.
 */
namespace JalsaVan.Views
{
    public partial class TrackClaimCardDetailsPage : ContentPage
    {
        public TrackClaimCardDetailsPage()
        {
            InitializeComponent();
        }

        private partial class ClaimCellTemplate
        {
            internal object LoadDataTemplate()
            {
                var details = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Paths are matched exactly, casing included. A path that matches no property on
                // the row item leaves that value blank rather than failing.
                details.Children.Add(CreateDetailLabel("Claim Number : ", "ClaimNo", null));
                details.Children.Add(CreateDetailLabel("Hospital Name : ", "hospitalName", null));
                details.Children.Add(CreateDetailLabel("Status : ", "Status", null));
                details.Children.Add(CreateDetailLabel("Intimated Date : ", "RequestDate", null));
                details.Children.Add(CreateDetailLabel("Claimed Amount : ", "Amount", null));
                // Only the settled and deducted values get a colour key. The other five fall back
                // to fixed gray.
                details.Children.Add(CreateDetailLabel("Settled Amount : ", "SetteledAmount", "green"));
                details.Children.Add(CreateDetailLabel("Deducted  Amount : ", "DeductedAmount", "ThemeColor"));

                var root = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                root.Children.Add(details);

                var cell = new ViewCell();
                cell.View = root;
                return cell;
            }

            private static Label CreateDetailLabel(string caption, string path, string valueColorKey)
            {
                var captionSpan = new Span { Text = caption };
                // The style is resolved by key at runtime and follows later changes to that
                // resource.
                captionSpan.SetDynamicResource(Span.StyleProperty, "FormContentSpanBoldStyle");

                var valueSpan = new Span();
                // The path is resolved against the cell's binding context, so each row shows its
                // own item's values.
                valueSpan.SetBinding(Span.TextProperty, new Binding(path));
                // A null key selects plain gray. Any other key is tracked as a dynamic resource,
                // so theme changes recolour the value.
                if (valueColorKey == null)
                {
                    valueSpan.TextColor = Colors.Gray;
                }
                else
                {
                    valueSpan.SetDynamicResource(Span.TextColorProperty, valueColorKey);
                }

                var formatted = new FormattedString();
                formatted.Spans.Add(captionSpan);
                formatted.Spans.Add(valueSpan);

                return new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0.0, 5.0, 0.0, 0.0),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FormattedText = formatted
                };
            }
        }
    }
}
