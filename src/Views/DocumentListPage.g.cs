using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace JalsaVan.Views;

public partial class DocumentListPage
{
	private sealed partial class ca
	{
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
			deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ButtonDeleteCheckListCommand", source: FindReference("ModelPageID")));
			deleteTap.SetValue(TapGestureRecognizer.NumberOfTapsRequiredProperty, 1);
			deleteLabel.GestureRecognizers.Add(deleteTap);

			actionLayout.Children.Add(deleteLabel);
			contentLayout.Children.Add(actionLayout);
			frame.SetValue(ContentView.ContentProperty, contentLayout);
			cell.View = frame;
			return cell;
		}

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
