using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Prism.Navigation;
using System;

namespace JalsaVan.Views
{
    public partial class ManageDependentPage : ContentPage
    {
        private DataTemplate CreateDependentTemplate()
        {
            // The template is rebuilt for every row, so each cell gets its own labels and
            // bindings.
            return new DataTemplate(() =>
            {
                var details = new StackLayout();
                details.Children.Add(CreateDetailLabel("Relationship : ", "Relationship"));
                details.Children.Add(CreateDetailLabel("Dependent Name : ", "DependentName"));
                details.Children.Add(CreateDetailLabel("Date of Marriage : ", "DateOfMarraige"));
                details.Children.Add(CreateDetailLabel("Date of Birth : ", "DateofBirth"));
                details.Children.Add(CreateDetailLabel("Age : ", "Age"));
                details.Children.Add(CreateDetailLabel("Gender : ", "Gender"));
                details.Children.Add(CreateDetailLabel("Top-Up Sum Insured : ", "TopUp_SumInsured"));
                details.Children.Add(CreateDetailLabel("Top-Up Premium(With GST) : ", "TotalTopUp_Premium"));

                var actions = new StackLayout
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End
                };
                actions.Children.Add(CreateActionLabel("Edit", "isVisible", "BindingContext.ButtonEditCommand"));
                var deleteLabel = CreateActionLabel("Delete", "isDelete", "BindingContext.ButtonDeleteCommand");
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
                // The first colour is used in the light theme and the second in the dark theme.
                frame.SetAppTheme(VisualElement.BackgroundColorProperty, FindResource("WhiteColor"), FindResource("BlackColor"));

                return new ViewCell { View = frame };
            });
        }

        private Label CreateDetailLabel(string caption, string path)
        {
            var captionSpan = new Span { Text = caption, Style = FindResource("FormContentSpanBoldStyle") as Style };
            var valueSpan = new Span { TextColor = Colors.Gray };
            valueSpan.SetBinding(Span.TextProperty, path);

            return new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 5, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FormattedText = new FormattedString { Spans = { captionSpan, valueSpan } }
            };
        }

        private Label CreateActionLabel(string textKey, string visibilityPath, string commandPath)
        {
            var label = new Label
            {
                FontSize = 15,
                TextDecorations = TextDecorations.Underline,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The text comes from the resource keyed by textKey, not from the literal, so "Edit"
            // and "Delete" must exist as resource keys or the label shows nothing.
            label.SetValue(Label.TextProperty, FindResource(textKey));
            // The link is shown only when the row's isVisible or isDelete value is "true".
            label.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
            label.SetAppTheme(Label.TextColorProperty, FindResource("ThemeColor"), FindResource("WhiteColor"));
            label.Style = FindResource("FormContentSpanBoldStyle") as Style;

            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "DependentId");
            // The command binds to the element named ModelPageID rather than the cell, so each
            // row's tap reaches the page-level ButtonEditCommand or ButtonDeleteCommand while the
            // parameter still comes from the row's DependentId.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: FindByName("ModelPageID")));
            label.GestureRecognizers.Add(tap);

            return label;
        }

        /// <summary>
        /// Page resources are checked before application resources, so a page entry overrides an
        /// app-wide one with the same key. Returns null when neither holds the key, and callers
        /// pass that on unchanged.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
