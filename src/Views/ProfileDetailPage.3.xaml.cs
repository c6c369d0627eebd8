using JalsaVan.ViewModels.ViewProfile;

namespace JalsaVan.Views;

public partial class ProfileDetailPage : ContentPage
{
    public DataTemplate LoadDataTemplate()
    {
        // The factory runs once per item realized by the list, so every member card gets its own
        // controls and bindings; nothing here is shared between rows.
        return new DataTemplate(() =>
        {
            var outerStack = new StackLayout
            {
                Margin = new Thickness(10, 0, 10, 0)
            };

            var frameView = new Frame
            {
                Style = (Style)Application.Current.Resources["FrameView"],
                Margin = new Thickness(0, 5, 0, 5),
                Padding = new Thickness(10)
            };

            var stack = new StackLayout
            {
                Padding = new Thickness(10)
            };
            // Each field row uses a 4:6 star split, giving the caption 40% and the value 60% of
            // the width; the four rows must match for the values to line up.
            var requiredForNameLayout = new Grid
            {
                HeightRequest = 20,
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) }
                    }
            };
            var nameValueLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Colors.Gray
            };
            // Binding paths use nameof on InformationDisplayModel, so renaming a property there
            // shows up here at compile time, but the row's context must actually be that type for
            // values to appear.
            nameValueLabel.SetBinding(Label.TextProperty, nameof(InformationDisplayModel.Name));
            requiredForNameLayout.Add(new Label
            {
                Text = $"Name :",
                Style = (Style)Application.Current.Resources["SubHeaderStyle"],
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            }, 0);
            requiredForNameLayout.Add(nameValueLabel, 1);
            stack.Children.Add(requiredForNameLayout);


            var requiredForAgeLayout = new Grid
            {
                HeightRequest = 20,
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) }
                    }
            };
            var ageValueLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Colors.Gray
            };
            ageValueLabel.SetBinding(Label.TextProperty, nameof(InformationDisplayModel.Age));
            requiredForAgeLayout.Add(new Label
            {
                Text = $"Age :",
                Style = (Style)Application.Current.Resources["SubHeaderStyle"],
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center
            }, 0);
            requiredForAgeLayout.Add(ageValueLabel, 1);
            stack.Children.Add(requiredForAgeLayout);


            var requiredForRelationLayout = new Grid
            {
                HeightRequest = 20,
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) }
                    }
            };
            var relationValueLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Colors.Gray
            };
            relationValueLabel.SetBinding(Label.TextProperty, nameof(InformationDisplayModel.vchRelation));
            requiredForRelationLayout.Add(new Label
            {
                Text = $"Relation :",
                Style = (Style)Application.Current.Resources["SubHeaderStyle"],
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center
            }, 0);
            requiredForRelationLayout.Add(relationValueLabel, 1);
            stack.Children.Add(requiredForRelationLayout);


            var requiredForSumInsuredLayout = new Grid
            {
                HeightRequest = 20,
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) }
                    }
            };
            var sumInsuredValueLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Colors.Gray
            };
            sumInsuredValueLabel.SetBinding(Label.TextProperty, nameof(InformationDisplayModel.SumInsured));
            requiredForSumInsuredLayout.Add(new Label
            {
                Text = $"Sum Insured :",
                Style = (Style)Application.Current.Resources["SubHeaderStyle"],
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center
            }, 0);
            requiredForSumInsuredLayout.Add(sumInsuredValueLabel, 1);
            stack.Children.Add(requiredForSumInsuredLayout);

            // This grid starts hidden, so the profile heading and its tap gesture cannot be used
            // until something sets IsVisible to true.
            var _memberstack = new Grid { IsVisible = false };
            var profileDetailsLabel = new Label
            {
                TextDecorations = TextDecorations.Underline,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                TextColor = ((Color)Application.Current.Resources["ThemeColor"]),
                Text = (string)Application.Current.Resources["Profile_Details"],
                Style = (Style)Application.Current.Resources["SubHeaderStyle"],
                VerticalTextAlignment = TextAlignment.Center
            };

            var tapGestureRecognizer = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            // The "." path passes the row's own binding context, the member shown on this card, as
            // the command parameter.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            // The command comes from the page's view model, not the row item: the binding source
            // is the element named "PolicyDetailModelPageID", looked up when a card is built, so
            // that name must stay in the page markup or the tap does nothing.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.MemberProfileCommand", source: FindByName("PolicyDetailModelPageID")));
            profileDetailsLabel.GestureRecognizers.Add(tapGestureRecognizer);

            // Spanning two columns keeps the heading's layout in line with the two-column field
            // rows, even though this grid defines no columns itself.
            Grid.SetColumnSpan(profileDetailsLabel, 2);
            _memberstack.Add(profileDetailsLabel, 0, 0);
            stack.Children.Add(_memberstack);

            var contentGrid = new Grid();
            contentGrid.Children.Add(stack);

            frameView.Content = contentGrid;
            outerStack.Children.Add(frameView);
            // The result is wrapped in a ViewCell, so this template only suits controls that
            // expect cells, such as a ListView.
            return new ViewCell { View = outerStack };
        });
    }
}
