/*
 * Appends read-only rows to the StackLayout assigned by the caller, which must be set before any
 * Add call or each one throws a NullReferenceException. Rows appear in call order, so the sequence
 * of calls decides the on-screen order. Bound methods take binding paths resolved against the
 * layout's binding context, while unbound ones take fixed text. Value text is placed in a padded
 * ContentView with the field background and text colour. Overloads with out parameters return the
 * created controls so callers can adjust them; the simpler overloads discard them.
 */
using Xamarin.Forms;
using SelveVia;
using SelveVia.Forms;
using SelveVia.Managers;
using SelveVia.Forms.Views;

namespace SelveVia.Views
{
	public class ReadonlyDisplayAdder
	{
		/// <summary>
		/// Padding applied on all four sides of each value ContentView.
		/// </summary>
		private const int margin = 5;
		/// <summary>
		/// Fixed height used only by AddSection; subsections size to their text.
		/// </summary>
		private const int sectionHeight = 50;
		private const int sectionHeadingFontSize = 22;
		private const int subsectionHeadingFontSize = 16;

		public StackLayout StackLayout { get; set; }

		public void AddUnboundLabel(string labelName, LayoutOptions horizontalLayout, LayoutOptions verticalLayout)
		{
			StyledLabel label;
			AddUnboundLabel(labelName, horizontalLayout, verticalLayout, out label);
		}

		public void AddUnboundLabel(string labelName, LayoutOptions horizontalLayout, LayoutOptions verticalLayout, out StyledLabel label)
		{
			label = new StyledLabel() { Text = labelName, HorizontalOptions = horizontalLayout, VerticalOptions = verticalLayout };
			StackLayout.Children.Add(label);
		}

		public void AddBoundTopBottomField(string labelName, string binding, string visibilityBinding = null, IValueConverter visibilityConverter = null)
		{
			StyledLabel label;
			ContentView contentView;
			AddBoundTopBottomField(labelName, binding, out label, out contentView, visibilityBinding, visibilityConverter);
		}

		/// <summary>
		/// Label and value are separate stack children, so visibility is bound on each; only a null
		/// path skips this, and the same converter is used for both.
		/// </summary>
		public void AddBoundTopBottomField(string labelName, string binding, out StyledLabel label, out ContentView contentView, string visibilityBinding = null, IValueConverter visibilityConverter = null)
		{
			AddTopBottomFieldInternal(labelName, binding, out label, out contentView);
			if (visibilityBinding != null)
			{
				label.SetBinding(VisualElement.IsVisibleProperty, visibilityBinding, converter: visibilityConverter);
				contentView.SetBinding(VisualElement.IsVisibleProperty, visibilityBinding, converter: visibilityConverter);
			}
		}

		private void AddTopBottomFieldInternal(string labelName, string binding, out StyledLabel label, out ContentView contentView)
		{
			label = new StyledLabel() { Text = labelName, HorizontalOptions = LayoutOptions.Center };
			StackLayout.Children.Add(label);
			// The ContentView gets labelName as its AutomationId and the inner label gets
			// labelName + "_Value"; for "Operator" these are "Operator" and "Operator_Value".
			contentView = CreateBoundPaddedStyledLabel(binding, labelName: labelName);
			contentView.AutomationId = labelName;
			StackLayout.Children.Add(contentView);
		}

		/// <summary>
		/// Both columns use star widths of 0.4 and 0.6, so a 300-unit row gives 120 to the title
		/// and 180 to the value. Visibility is bound on the whole grid rather than on its cells.
		/// </summary>
		public Grid AddBoundLeftRightField(string title, string property, IValueConverter textConverter = null, 
			string showBindingField = null, IValueConverter visibilityConverter = null)
		{
			var hasVisibility = showBindingField != null;
			var grid = new Grid()
			{
				ColumnDefinitions = new ColumnDefinitionCollection()
				{
					new ColumnDefinition() { Width = new GridLength(0.4, GridUnitType.Star) },
					new ColumnDefinition() { Width = new GridLength(0.6, GridUnitType.Star) }
				}
			};

			var label = new StyledLabel() { Text = title, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Center, 
				HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
			// With no position given, the title goes to column 0, row 0.
			grid.Children.Add(label);

			var contentView = CreateBoundPaddedStyledLabel(property, textConverter, title);
			grid.Children.Add(contentView, 1, 0);
			// The ContentView gets title + "_ContentView", while the inner label was already given
			// title + "_Value" when it was created.
			contentView.AutomationId = title + "_ContentView";

			if (hasVisibility)
			{
				grid.SetBinding(VisualElement.IsVisibleProperty, showBindingField, converter: visibilityConverter);
			}
			StackLayout.Children.Add(grid);
			return grid;
		}

		/// <summary>
		/// Only the inner value label gets an AutomationId: prefix "Ticket_" and labelName "Lease"
		/// give "Ticket_Lease_Value"; the title and ContentView get none.
		/// </summary>
		public Grid AddUnboundLeftRightField(string labelName, string fieldText, string automationIdPrefix)
		{
			var grid = new Grid()
			{
				ColumnDefinitions = new ColumnDefinitionCollection()
				{
					new ColumnDefinition() { Width = new GridLength(0.4, GridUnitType.Star) },
					new ColumnDefinition() { Width = new GridLength(0.6, GridUnitType.Star) }
				}
			};

			var label = new StyledLabel()
			{
				Text = labelName, HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center
			};
			grid.Children.Add(label);

			var contentView = CreateUnboundPaddedStyledLabel(fieldText);
			contentView.Content.AutomationId = automationIdPrefix + labelName + "_Value";
			grid.Children.Add(contentView, 1, 0);
			StackLayout.Children.Add(grid);
			return grid;
		}

		public void AddMultiline(string labelName, string binding, string visibilityBinding = null, IValueConverter visibilityBindingConverter = null)
		{
			StyledLabel titleLabel, valueLabel;
			AddMultiline(labelName, binding, out titleLabel, out valueLabel, visibilityBinding, visibilityBindingConverter);
		}

		/// <summary>
		/// Unlike the other field methods, the value label is not wrapped in a padded ContentView;
		/// it has a fixed height of 70. The AutomationIds are labelName + "_Title" and labelName +
		/// "_Value".
		/// </summary>
		public void AddMultiline(string labelName, string binding, out StyledLabel titleLabel, out StyledLabel valueLabel, string visibilityBinding = null, IValueConverter visibilityBindingConverter = null)
		{
			titleLabel = new StyledLabel() { Text = labelName, HorizontalOptions = LayoutOptions.Center };
			titleLabel.AutomationId = labelName + "_Title";
			StackLayout.Children.Add(titleLabel);
			valueLabel = new StyledLabel() { HeightRequest = 70 };
			valueLabel.AutomationId = labelName + "_Value";
			valueLabel.SetBinding(Label.TextProperty, binding);
			StackLayout.Children.Add(valueLabel);

			if (visibilityBinding != null)
			{
				titleLabel.SetBinding(VisualElement.IsVisibleProperty, visibilityBinding, converter: visibilityBindingConverter);
				valueLabel.SetBinding(VisualElement.IsVisibleProperty, visibilityBinding, converter: visibilityBindingConverter);
			}
		}

		public void AddUnboundMultiline(string labelName, string value, string automationIdPrefix)
		{
			StyledLabel valueLabel;
			AddUnboundMultiline(labelName, value, automationIdPrefix, out valueLabel);
		}

		/// <summary>
		/// The title gets no AutomationId, and the value label's AutomationId is prefix + labelName
		/// with no "_Value" suffix.
		/// </summary>
		public void AddUnboundMultiline(string labelName, string value, string automationIdPrefix, out StyledLabel valueLabel)
		{
			var label = new StyledLabel() { Text = labelName, HorizontalOptions = LayoutOptions.Center };
			StackLayout.Children.Add(label);
			valueLabel = AddUnboundLabelForValue(value, automationIdPrefix + labelName);
		}

		public StyledLabel AddUnboundLabelForValue(string text, string automationId)
		{
			var label = new StyledLabel() { HeightRequest = 70, Text = text, AutomationId = automationId };
			StackLayout.Children.Add(label);
			return label;
		}

		public void AddBoundEditorWithoutLabel(string binding)
		{
			ExtendedEditor editor;
			AddBoundEditorWithoutLabel(binding, out editor);
		}

		/// <summary>
		/// The editor has a fixed height of 70 and its text is bound, with no title row.
		/// </summary>
		public void AddBoundEditorWithoutLabel(string binding, out ExtendedEditor editor)
		{
			editor = new ExtendedEditor { IsEnabledFix = false, HeightRequest = 70 };
			editor.SetBinding(Editor.TextProperty, binding);
			StackLayout.Children.Add(editor);
		}

		private ContentView CreateBoundPaddedStyledLabel(string binding, IValueConverter textConverter = null, string labelName = null, string automationIdPrefix = null)
		{
			StyledLabel result = CreateFieldTextStyledLabel();
			// String concatenation treats null as empty, so with no prefix and no labelName the
			// AutomationId is just "_Value".
			result.AutomationId = automationIdPrefix + labelName + "_Value";
			result.SetBinding(Label.TextProperty, binding, converter: textConverter);
			return CreateFieldTextContentView(result);
		}

		private ContentView CreateUnboundPaddedStyledLabel(string text)
		{
			StyledLabel result = CreateFieldTextStyledLabel();
			result.Text = text;
			return CreateFieldTextContentView(result);
		}

		private StyledLabel CreateFieldTextStyledLabel()
		{
			return new StyledLabel()
			{
				LineBreakMode = LineBreakMode.WordWrap,
				HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start,
				VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				TextColor = Styling.FieldTextColor
			};
		}

		/// <summary>
		/// Static because it reads only the constant margin and Styling colours.
		/// </summary>
		private static ContentView CreateFieldTextContentView(StyledLabel fieldTextStyledLabel)
		{
			var result = new ContentView()
			{
				Padding = new Thickness(margin),
				BackgroundColor = Styling.FieldTextBackgroundColor
			};
			result.Content = fieldTextStyledLabel;
			return result;
		}

		public StyledLabel AddSection(string sectionText = null)
		{
			return AddCenteredSectionLabel(sectionText, sectionHeadingFontSize, sectionHeight);
		}

		/// <summary>
		/// The binding path is passed in as the initial Text, and SetBinding then takes over the
		/// Text property.
		/// </summary>
		public StyledLabel AddBoundSubsection(string binding)
		{
			var label = AddCenteredSectionLabel(binding, subsectionHeadingFontSize);
			label.SetBinding(Label.TextProperty, binding);
			return label;
		}

		public StyledLabel AddSubsection(string sectionText)
		{
			return AddCenteredSectionLabel(sectionText, subsectionHeadingFontSize);
		}

		/// <summary>
		/// A height is set only when one is passed, which only AddSection does, using 50.
		/// </summary>
		private StyledLabel AddCenteredSectionLabel(string sectionText, int fontSize, int? heightRequest = null)
		{
			var label = new StyledLabel()
			{
				Text = sectionText,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.WordWrap,
			};
			if (heightRequest.HasValue)
			{
				label.HeightRequest = heightRequest.Value;
			}
			label.FontSize = fontSize;
			StackLayout.Children.Add(label);
			return label;
		}

		/// <summary>
		/// Transparent spacer with a default height of 10; unlike the gap in the tank height view,
		/// it has no visibility binding.
		/// </summary>
		public void AddGap(int gapSize = 10)
		{
			var gap = new BoxView()
			{
				HeightRequest = gapSize,
				Color = Color.Transparent
			};
			StackLayout.Children.Add(gap);
		}
	}
}
