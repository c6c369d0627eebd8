using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace JalsaVan.Views;

public partial class ManageNaturalDependentPage : ContentPage
{
	private sealed partial class bu
	{
		internal object LoadDataTemplate()
		{
			var viewCell = new ViewCell();

			var frame = new Frame
			{
				CornerRadius = 10f,
				Margin = new Thickness(10, 5, 10, 0),
				Padding = new Thickness(10)
			};
			// White background in light theme, black in dark.
			frame.SetAppTheme<object>(VisualElement.BackgroundColorProperty, FindResource("WhiteColor"), FindResource("BlackColor"));

			var content = new StackLayout();
			content.Children.Add(CreateDetailLabel("Relationship : ", "Relationship"));
			content.Children.Add(CreateDetailLabel("Dependent Name : ", "DependentName"));
			// The binding path must match the item's property name as spelled, or the value stays
			// blank.
			content.Children.Add(CreateDetailLabel("Date of Marriage : ", "DateOfMarraige"));
			content.Children.Add(CreateDetailLabel("Date of Birth : ", "DateofBirth"));
			content.Children.Add(CreateDetailLabel("Age : ", "Age"));
			content.Children.Add(CreateDetailLabel("Gender : ", "Gender"));

			var actions = new StackLayout
			{
				Margin = new Thickness(0, 10, 0, 0),
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.End
			};
			actions.Children.Add(CreateActionLabel("Edit", "IsEdit", "BindingContext.ButtonEditCommand", new Thickness(0)));
			actions.Children.Add(CreateActionLabel("Delete", "IsDelete", "BindingContext.ButtonDeleteCommand", new Thickness(20, 0, 0, 0)));
			actions.Children.Add(CreateActionLabel("ViewFile", "IsViewFile", "BindingContext.ButtonViewFileCommand", new Thickness(20, 0, 0, 0)));
			content.Children.Add(actions);

			frame.Content = content;
			viewCell.View = frame;
			return viewCell;
		}

		private Label CreateDetailLabel(string caption, string path)
		{
			var captionSpan = new Span
			{
				Text = caption,
				Style = (Style)FindResource("FormContentSpanBoldStyle")
			};

			// The value span is bound to the item, so only the caption is fixed text.
			var valueSpan = new Span { TextColor = Colors.Gray };
			valueSpan.SetBinding(Span.TextProperty, new Binding(path));

			var formattedText = new FormattedString();
			formattedText.Spans.Add(captionSpan);
			formattedText.Spans.Add(valueSpan);

			return new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(0, 5, 0, 0),
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				FormattedText = formattedText
			};
		}

		private Label CreateActionLabel(string textKey, string visiblePath, string commandPath, Thickness margin)
		{
			var label = new Label
			{
				FontSize = 15,
				Margin = margin,
				TextDecorations = TextDecorations.Underline,
				VerticalTextAlignment = TextAlignment.Center,
				Style = (Style)FindResource("FormContentSpanBoldStyle")
			};
			// The text is a resource lookup, not literal text, so "ViewFile" must exist as a
			// resource key.
			label.SetValue(Label.TextProperty, FindResource(textKey));
			// Each action is hidden unless its flag on the dependent item is true.
			label.SetBinding(VisualElement.IsVisibleProperty, new Binding(visiblePath));
			// Link colour follows the theme: ThemeColor in light, WhiteColor in dark.
			label.SetAppTheme<object>(Label.TextColorProperty, FindResource("ThemeColor"), FindResource("WhiteColor"));

			var tapGestureRecognizer = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			// Each tap passes the dependent's DependentId, so one view-model command serves every
			// row.
			tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("DependentId"));
			// The command binds to the element named ModelPageID rather than the cell, because the
			// cell's BindingContext is the dependent item; "BindingContext." reaches the page's
			// view model. Null here leaves the tap with no command.
			tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: FindByName("ModelPageID")));
			label.GestureRecognizers.Add(tapGestureRecognizer);

			return label;
		}

		private object FindResource(string key)
		{
			// Resources on the nearest parent in parentValues win over application resources; only
			// VisualElement parents are checked.
			foreach (var parent in parentValues)
			{
				if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
					return value;
			}
			// Application resources are the last fallback; the indexer throws if the key is absent
			// there too.
			return Application.Current.Resources[key];
		}

		private object FindByName(string name)
		{
			foreach (var parent in parentValues)
			{
				if (parent is Element element && element.FindByName(name) is object found)
					return found;
			}
			return null;
		}
	}
}
