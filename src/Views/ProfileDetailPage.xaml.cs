/*
 * Builds a profile page entirely in code that shows either a list of policies or a list of
 * members, switched by the IspolicyDetail and IsmemberDetail flags on the view model that Prism
 * wires up automatically. The page registers itself by name in its own name scope. This lets row
 * templates, whose cells are built outside the page's visual tree, bind their buttons and taps to
 * commands on the page's BindingContext. Policy rows come from PolicyItemTemplate, which looks
 * resources up on the page before the application. Member rows come from MemberItemTemplate, which
 * calls the page's LoadDataTemplate for each row. A busy spinner and a no-connection layer sit
 * above both lists in one AbsoluteLayout.
 */
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Layouts;
using Prism.Mvvm;
using JalsaVan.Models;
namespace JalsaVan.Views;

public partial class ProfileDetailPage : ContentPage
{
	/// <summary>
	/// Holds the page itself. InitializeComponent sets it and registers it under the same name, so
	/// templates can find the page through FindByName or FindReference.
	/// </summary>
	private ProfileDetailPage PolicyDetailModelPageID;
	private ListView listview;
	private ContentView overlay;

	public ProfileDetailPage()
	{
		 
		// Must run in the constructor: it builds the whole Content and registers
		// PolicyDetailModelPageID, and without that the page is empty and template command
		// bindings find no source.
		InitializeComponent();
         
	}

    /// <summary>
    /// Reads Application.Current.Resources by indexer, so a missing key such as value_80 or
    /// ThemeColor throws KeyNotFoundException during construction, and value_80 must hold a double
    /// for the cast. Rect(0, 0, 1, 1) with AbsoluteLayoutFlags.All is proportional, so each layer
    /// fills the whole layout. Children are added as lists, busy overlay, then connection layer,
    /// and later children draw above earlier ones. When IsNotConnected is true, the connection
    /// layer therefore covers the spinner as well, and its background alpha below one lets the page
    /// show through.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = Microsoft.Maui.Controls.Application.Current.Resources;

        PolicyDetailModelPageID = this;
        var nameScope = new NameScope();
        NameScope.SetNameScope(this, nameScope);
        ((INameScope)nameScope).RegisterName("PolicyDetailModelPageID", PolicyDetailModelPageID);
        SetValue(ViewModelLocator.AutowireViewModelProperty, ViewModelLocatorBehavior.Automatic);
        this.SetAppTheme<object>(BackgroundColorProperty, resources["ContentBackgroundColor"], resources["DarkContentBackgroundColor"]);
        this.SetBinding(TitleProperty, "Title");

        var rootLayout = new AbsoluteLayout
        {
            Margin = new Thickness(2)
        };

        var mainStack = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Spacing = 0
        };
        AbsoluteLayout.SetLayoutFlags(mainStack, AbsoluteLayoutFlags.All);
        AbsoluteLayout.SetLayoutBounds(mainStack, new Rect(0, 0, 1, 1));

        // Policy list
        var policyStack = new StackLayout();
        policyStack.SetBinding(IsVisibleProperty, "IspolicyDetail");

        var policyList = new ListView
        {
            HasUnevenRows = true,
            BackgroundColor = Colors.Transparent,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            SeparatorVisibility = SeparatorVisibility.None
        };
        policyList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "PolicyDetailModel.Policy");
        policyList.ItemTemplate = new DataTemplate(new PolicyItemTemplate { root = this }.LoadDataTemplate);
        policyList.Footer = new StackLayout
        {
            HeightRequest = (double)resources["value_80"]
        };
        policyStack.Children.Add(policyList);
        mainStack.Children.Add(policyStack);

        // Member list
        var memberStack = new StackLayout
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        memberStack.SetBinding(IsVisibleProperty, "IsmemberDetail");

        listview = new ListView
        {
            BackgroundColor = Colors.Transparent,
            HasUnevenRows = true,
            SeparatorVisibility = SeparatorVisibility.None
        };
        listview.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "MemberDetailModel.Member");
        listview.ItemTemplate = new DataTemplate(new MemberItemTemplate { root = this }.LoadDataTemplate);
        listview.Footer = new StackLayout
        {
            HeightRequest = (double)resources["value_80"]
        };
        memberStack.Children.Add(listview);
        mainStack.Children.Add(memberStack);

        rootLayout.Children.Add(mainStack);

        // Busy overlay
        overlay = new ContentView
        {
            BackgroundColor = Colors.Transparent,
            Padding = new Thickness(10, 0)
        };
        overlay.SetBinding(IsVisibleProperty, "IsBusy");
        AbsoluteLayout.SetLayoutBounds(overlay, new Rect(0, 0, 1, 1));
        AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);

        var busyStack = new StackLayout
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        var busyIndicator = new ActivityIndicator
        {
            WidthRequest = 100,
            HeightRequest = 70,
            IsRunning = true,
            IsVisible = true
        };
        busyIndicator.SetAppTheme<object>(ActivityIndicator.ColorProperty, resources["ThemeColor"], resources["DarkThemeColor"]);
        busyStack.Children.Add(busyIndicator);
        overlay.Content = busyStack;
        rootLayout.Children.Add(overlay);

        // Connection banner
        var connectionView = new ContentView
        {
            BackgroundColor = new Color(0.5019608f, 0.5019608f, 0.5019608f, 0.7529412f)
        };
        connectionView.SetBinding(IsVisibleProperty, "IsNotConnected");
        AbsoluteLayout.SetLayoutBounds(connectionView, new Rect(0, 0, 1, 1));
        AbsoluteLayout.SetLayoutFlags(connectionView, AbsoluteLayoutFlags.All);

        var connectionStack = new StackLayout
        {
            VerticalOptions = LayoutOptions.Start
        };
        connectionStack.SetValue(BackgroundColorProperty, resources["NoInternetConnectionBackGroundColor"]);
        connectionStack.Children.Add(new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            TextColor = Colors.White,
            Text = "No Internet Connection"
        });
        connectionView.Content = connectionStack;
        rootLayout.Children.Add(connectionView);

        Content = rootLayout;
    }

    /// <summary>
    /// Returns a factory for one member row, and MemberItemTemplate calls it once per row, so each
    /// call builds a fresh DataTemplate. The row's BindingContext is an item of
    /// MemberDetailModel.Member. The labels bind to that item's properties, while the profile link
    /// binds back to the page's view model.
    /// </summary>
    public DataTemplate LoadDataTemplate()
    {
        return new DataTemplate(() =>
        {
            var outerStack = new StackLayout
            {
                Margin = new Thickness(10, 0, 10, 0)
            };

            // FrameView is read from application resources and cast to Style. A missing key
            // throws, and a value that is not a Style fails the cast.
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
            // The 4* and 6* columns split the width 40/60: in a 300-unit row the caption gets 120
            // and the value 180. The same layout and fixed height of 20 repeat for each of the
            // four field rows.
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
            // Binding paths use nameof on Member, so renaming a property there
            // shows up here at compile time, but the row's context must actually be that type for
            // values to appear.
            nameValueLabel.SetBinding(Label.TextProperty, nameof(Member.Name));
            // Grid.Add(view, column) places the bold caption in column 0 and the bound value in
            // column 1, both in row 0.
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
            ageValueLabel.SetBinding(Label.TextProperty, nameof(Member.Age));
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
            relationValueLabel.SetBinding(Label.TextProperty, nameof(Member.vchRelation));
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
            sumInsuredValueLabel.SetBinding(Label.TextProperty, nameof(Member.SumInsured));
            requiredForSumInsuredLayout.Add(new Label
            {
                Text = $"Sum Insured :",
                Style = (Style)Application.Current.Resources["SubHeaderStyle"],
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center
            }, 0);
            requiredForSumInsuredLayout.Add(sumInsuredValueLabel, 1);
            stack.Children.Add(requiredForSumInsuredLayout);

            // The profile link sits in a grid created with IsVisible false, so it is not shown
            // unless that grid's visibility is changed.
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
            // "." passes the row's own Member item as the command parameter.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            // The source is the page, found by name in its scope, so the path reads
            // MemberProfileCommand from the page's BindingContext rather than from the Member
            // item.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.MemberProfileCommand", source: FindByName("PolicyDetailModelPageID")));
            profileDetailsLabel.GestureRecognizers.Add(tapGestureRecognizer);

            Grid.SetColumnSpan(profileDetailsLabel, 2);
            _memberstack.Add(profileDetailsLabel, 0, 0);
            stack.Children.Add(_memberstack);

            var contentGrid = new Grid();
            contentGrid.Children.Add(stack);

            frameView.Content = contentGrid;
            outerStack.Children.Add(frameView);
            // Each invocation returns a new ViewCell, which is the content type ListView expects
            // from its item template.
            return new ViewCell { View = outerStack };
        });
    }

    #nullable disable
    private sealed partial class PolicyItemTemplate
    {
        // The row is built in code: its resources and names come from the page it is shown on.
        internal ProfileDetailPage root;
        /// <summary>
        /// Built anew on every read. FindResource searches only the page before falling back to the
        /// application.
        /// </summary>
        object[] parentValues => new object[] { root };
        INameScope _scope0 => NameScope.GetNameScope(root);
        /// <summary>
        /// Only _scope0 gets a value. These stay null, and FindReference skips them through the
        /// null-conditional call.
        /// </summary>
        INameScope _scope10, _scope12, _scope19, _scope22, _scope28;

        /// <summary>
        /// Serves as the DataTemplate factory in InitializeComponent, so ListView calls it once per
        /// policy row. The row's BindingContext is an item of PolicyDetailModel.Policy.
        /// </summary>
        internal object LoadDataTemplate()
        {
            ViewCell viewCell = new ViewCell();
            // The cell gets its own empty name scope. FindReference does not consult it, so page
            // names are still resolved through _scope0.
            NameScope.SetNameScope(viewCell, new NameScope());

            Frame frameCard = new Frame
            {
                Style = (Style)FindResource("FrameView"),
                Margin = new Thickness(10, 5, 10, 0),
                Padding = new Thickness(10)
            };

            StackLayout mainStackLayout = new StackLayout();

            // Eight caption/value lines in a fixed order. Only the remaining sum insured, bound to
            // mnyBalSI, is colored green.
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
            // The download area shows only while the policy item's isGroup is true.
            stackLayoutButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("isGroup"));

            Button btnDownload = new Button();
            btnDownload.SetValue(Button.TextProperty, FindResource("Download_policy_Copy"));
            // The Material visual is set through its type converter, the same conversion a XAML
            // attribute string goes through.
            btnDownload.SetValue(VisualElement.VisualProperty, new VisualTypeConverter().ConvertFromInvariantString("Material"));
            btnDownload.SetAppTheme(VisualElement.BackgroundColorProperty, FindResource("ThemeColor"), FindResource("DarkThemeColor"));
            btnDownload.TextColor = Colors.White;
            btnDownload.SetBinding(Button.CommandParameterProperty, new Binding("."));
            // The command comes from the page's BindingContext, found by name, with the policy
            // item as its parameter.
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
        /// Builds one Label from two spans: the bold caption text and a value bound to valuePath on
        /// the row's item. For example, ("Policy No : ", "PolicyNumber") shows "Policy No : "
        /// followed by the item's PolicyNumber.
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
        /// Looks in page Resources first, then application Resources, so a page entry wins over an
        /// application entry with the same key. When neither has the key, it throws
        /// KeyNotFoundException naming it, and the row is not built.
        /// </summary>
        object FindResource(string key)
        {
            foreach (object parent in parentValues)
            {
                // If root is null, the pattern match fails and the search falls through to the
                // application resources.
                if (parent is VisualElement element && element.Resources.TryGetValue(key, out object value))
                    return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                return appValue;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }

        /// <summary>
        /// Checks the scopes in the listed order and returns the first element registered under the
        /// name, or null when no scope has it.
        /// </summary>
        object FindReference(string name)
        {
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

    /// <summary>
    /// Adapter whose LoadDataTemplate serves as the member ListView's DataTemplate factory, handing
    /// row creation to the page.
    /// </summary>
    private sealed class MemberItemTemplate
    {
        internal ProfileDetailPage root;

        /// <summary>
        /// Creates a new DataTemplate and instantiates it at once, so every member row gets its own
        /// ViewCell. root is set in the object initializer, before the list asks for any rows.
        /// </summary>
        internal object LoadDataTemplate() => root.LoadDataTemplate().CreateContent();
    }
}
