using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace JalsaVan.Views
{
    public partial class ProfileDetailPage : ContentPage
    {
        #nullable disable
        private sealed partial class cp
        {
            /// <summary>
            /// Builds one policy card for the list; each call returns a fresh ViewCell with its own
            /// name scope, so names inside one card cannot clash with another card.
            /// </summary>
            internal object LoadDataTemplate()
            {
                ViewCell viewCell = new ViewCell();
                NameScope.SetNameScope(viewCell, new NameScope());

                Frame frameCard = new Frame
                {
                    Style = (Style)FindResource("FrameView"),
                    Margin = new Thickness(10, 5, 10, 0),
                    Padding = new Thickness(10)
                };

                StackLayout mainStackLayout = new StackLayout();

                Label lblIN = CreateDetailLabel("Insured Name : ", "InsuredName", Colors.Gray);
                mainStackLayout.Children.Add(lblIN);
                Label lblPN = CreateDetailLabel("Product Name : ", "Product", Colors.Gray);
                mainStackLayout.Children.Add(lblPN);
                Label lblPNO = CreateDetailLabel("Policy No : ", "PolicyNumber", Colors.Gray);
                mainStackLayout.Children.Add(lblPNO);
                Label lblPF = CreateDetailLabel("Policy From : ", "PolicyFrom", Colors.Gray);
                mainStackLayout.Children.Add(lblPF);
                Label lblPU = CreateDetailLabel("Policy Upto : ", "PolicyUpto", Colors.Gray);
                mainStackLayout.Children.Add(lblPU);
                Label lblSI = CreateDetailLabel("Sum Insured : ", "SumInsured", Colors.Gray);
                mainStackLayout.Children.Add(lblSI);
                Label lblRSI = CreateDetailLabel("Remaining SI : ", "mnyBalSI", Colors.Green);
                mainStackLayout.Children.Add(lblRSI);
                Label lblSIT = CreateDetailLabel("SI Type : ", "vchPolicyTypeCode", Colors.Gray);
                mainStackLayout.Children.Add(lblSIT);

                StackLayout stackLayoutButton = new StackLayout
                {
                    Margin = new Thickness(0, 10, 0, 0)
                };
                // The download button row shows only when the item's isGroup is true; when it is
                // false the whole row, margin included, takes no space.
                stackLayoutButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("isGroup"));

                Button btnDownload = new Button();
                btnDownload.SetValue(Button.TextProperty, FindResource("Download_policy_Copy"));
                btnDownload.SetValue(VisualElement.VisualProperty, new VisualTypeConverter().ConvertFromInvariantString("Material"));
                btnDownload.SetAppTheme(VisualElement.BackgroundColorProperty, FindResource("ThemeColor"), FindResource("DarkThemeColor"));
                btnDownload.TextColor = Colors.White;
                // Passes the whole policy item to the command, so the handler receives the card's
                // data and not just its number.
                btnDownload.SetBinding(Button.CommandParameterProperty, new Binding("."));
                // The command comes from the page's binding context, not the item, because each
                // card's context is a single policy; the binding goes through the element named
                // PolicyDetailModelPageID. If that name is absent, FindReference returns null and
                // the button has no command.
                btnDownload.SetBinding(Button.CommandProperty, new Binding("BindingContext.buttonDownloadCommand", source: FindReference("PolicyDetailModelPageID")));
                btnDownload.HorizontalOptions = LayoutOptions.FillAndExpand;
                btnDownload.HeightRequest = 50;

                stackLayoutButton.Children.Add(btnDownload);
                mainStackLayout.Children.Add(stackLayoutButton);
                frameCard.Content = mainStackLayout;
                viewCell.View = frameCard;
                return viewCell;
            }

            /// <summary>
            /// Builds a bold caption followed by a bound value span. Only the value is colored, for
            /// example green for the remaining sum insured and gray for the other fields.
            /// </summary>
            Label CreateDetailLabel(string caption, string valuePath, Color valueColor)
            {
                Span captionSpan = new Span
                {
                    Text = caption,
                    Style = (Style)FindResource("FormContentSpanBoldStyle")
                };
                Span valueSpan = new Span
                {
                    TextColor = valueColor
                };
                valueSpan.SetBinding(Span.TextProperty, new Binding(valuePath));

                FormattedString formattedString = new FormattedString();
                formattedString.Spans.Add(captionSpan);
                formattedString.Spans.Add(valueSpan);

                return new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0, 5, 0, 0),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FormattedText = formattedString
                };
            }

            /// <summary>
            /// Lookup order matters: parents are searched first, so a page-level style overrides an
            /// app-level one with the same key. A key found nowhere throws instead of returning
            /// null.
            /// </summary>
            object FindResource(string key)
            {
                // A parent that is not a VisualElement is skipped, since it has no Resources to
                // search.
                foreach (object parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out object value))
                        return value;
                }
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                    return appValue;
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }

            object FindReference(string name)
            {
                // Scopes are tried in the fixed order listed, and the first match wins; null
                // scopes are skipped by the null-conditional call.
                foreach (INameScope scope in new INameScope[] { _scope28, _scope22, _scope19, _scope12, _scope10, _scope0 })
                {
                    object element = scope?.FindByName(name);
                    if (element != null)
                        return element;
                }
                return null;
            }
        }
        #nullable restore
    }
}
