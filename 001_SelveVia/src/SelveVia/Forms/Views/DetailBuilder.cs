/*
 * Builds a read-only detail screen by appending views, in call order, to a host layout given
 * through SetHostLayout, which must be called first because every Add method writes to that
 * layout. Each AddLabeledFieldSafe overload runs its label and value functions inside try/catch,
 * puts placeholder text in place of either one that throws, turns the value into a string, and
 * passes both to AddLabeledField. That method places the pair in a two-column grid from CreateGrid
 * and adds a small transparent spacer under it. Sections, comment editors, multiline text and
 * buttons are appended directly as single views.
 */
using System;
using Xamarin.Forms;
using SelveVia.Interfaces;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using SelveVia.Models;

namespace SelveVia.Forms.Views
{
	public class DetailBuilder : IDetailBuilder
	{
		/// <summary>
		/// Target for every added view; it is null until SetHostLayout runs, so any Add call made
		/// before that fails with a NullReferenceException.
		/// </summary>
		Layout<View> hostLayout;

		/// <summary>
		/// Padding, in layout units, around the value label and the comment editor.
		/// </summary>
		const int margin = 5;
		const int sectionHeight = 50;
		const int fieldHeight = 25;
		const int fieldHeightMultiplier = 4;
		const int buttonHeight = 40;
		const int sectionHeadingFontSize = 22;

		public DetailBuilder()
		{

		}

		public void SetHostLayout(Layout<View> hostLayout)
		{
			this.hostLayout = hostLayout;
		}

		/// <summary>
		/// The AutomationId goes on the padded ContentView that wraps the value, not on the inner
		/// label, and it stays null when no prefix is passed. Each row is followed by a 5-unit
		/// transparent BoxView that spaces it from the next one.
		/// </summary>
		void AddLabeledField(string labelText, string fieldText, string automationIdPrefix = null)
		{
			var label = new StyledLabel
			{
				Text = labelText,
				LineBreakMode = LineBreakMode.WordWrap,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
			};

			var dataLabel = CreatePaddedStyledLabel(fieldText);
			dataLabel.AutomationId = automationIdPrefix;

			var grid = CreateGrid();

			grid.Children.Add(label, 0, 0);
			grid.Children.Add(dataLabel, 1, 0);

			hostLayout.Children.Add(grid);

			hostLayout.Children.Add(new BoxView()
			{
				HeightRequest = 5,
				Color = Color.Transparent
			});

		}

		/// <summary>
		/// Wraps the value label in a ContentView so the field background color shows around the
		/// text, with margin padding on all sides.
		/// </summary>
		static ContentView CreatePaddedStyledLabel(String fieldText)
		{

			var dataLabel = new StyledLabel
			{
				Text = fieldText,
				LineBreakMode = LineBreakMode.WordWrap,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				TextColor = Styling.FieldTextColor
			};

			var contentView = new ContentView()
			{
				Padding = new Thickness(margin),
				BackgroundColor = Styling.FieldTextBackgroundColor,
				Content = dataLabel
			};

			return contentView;
		}

		public void AddLabeledFieldSafeIfNotNullOrEmpty(Func<string> labelTextFunc, Func<string> fieldTextFunc)
		{
			// Any exception from the value function leaves this false, so the row is left out
			// entirely instead of showing an error text.
			bool addField = false;
			try
			{
				var value = fieldTextFunc();
				addField = !String.IsNullOrEmpty(value);
			}
			catch
			{
				// assume error is null reference
			}

			// The value function is called a second time inside AddLabeledFieldSafe, so a function
			// whose result changes between calls can show a different value than the one tested
			// here.
			if (addField)
				AddLabeledFieldSafe(labelTextFunc, fieldTextFunc);
		}

		public void AddLabeledFieldSafe(Func<string> labelTextFunc, Func<string> fieldTextFunc)
		{

			// Label and value are fetched separately, so a failing label still shows its value,
			// and a failing value still shows its label.
			string labelText = "";
			string fieldText = "";

			try
			{
				labelText = labelTextFunc();
			}
			catch
			{
				labelText = "Error getting label";
			}

			try
			{
				fieldText = fieldTextFunc();
			}
			catch
			{
				fieldText = "Error getting value";
			}

			AddLabeledField(labelText, fieldText);
		}

		public void AddLabeledFieldSafe(Func<string> labelTextFunc, Func<string> fieldTextFunc, string automationIdPrefix)
		{

			string labelText = "";
			string fieldText = "";

			try
			{
				labelText = labelTextFunc();
			}
			catch
			{
				labelText = "Error getting label";
			}

			try
			{
				fieldText = fieldTextFunc();
			}
			catch
			{
				fieldText = "Error getting value";
			}

			AddLabeledField(labelText, fieldText, automationIdPrefix);
		}

		public void AddLabeledFieldSafe(Func<string> labelTextFunc, Func<bool> fieldTextFunc)
		{

			string labelText = "";
			string fieldText = "";

			try
			{
				labelText = labelTextFunc();
			}
			catch
			{
				labelText = "Error getting label";
			}

			try
			{
				// A throwing function shows the error text, never a default of No.
				fieldText = fieldTextFunc() ? "Yes" : "No";
			}
			catch
			{
				fieldText = "Error getting value";
			}

			AddLabeledField(labelText, fieldText);
		}

		public void AddLabeledFieldSafe(Func<string> labelTextFunc, Func<int> fieldTextFunc)
		{

			string labelText = "";
			string fieldText = "";

			try
			{
				labelText = labelTextFunc();
			}
			catch
			{
				labelText = "Error getting label";
			}

			try
			{
				fieldText = fieldTextFunc().ToString();
			}
			catch
			{
				fieldText = "Error getting value";
			}

			AddLabeledField(labelText, fieldText);
		}

		public void AddLabeledFieldSafe(Func<string> labelTextFunc, Func<float> fieldTextFunc, int? numberOfDecimals = null)
		{

			string labelText = "";
			string fieldText = "";

			try
			{
				labelText = labelTextFunc();
			}
			catch
			{
				labelText = "Error getting label";
			}

			try
			{
				// Without a decimal count, the default ToString for the current culture is used.
				if (numberOfDecimals == null)
				{
					fieldText = fieldTextFunc().ToString();
				}
				else
				{
					// Builds a .NET numeric format string. For example, 2 decimals gives "n2", so
					// 1234.5 shows as "1,234.50" under en-US, with group separators and rounding
					// to that many places.
					var formatString = "n" + numberOfDecimals.ToString();
					fieldText = fieldTextFunc().ToString(formatString);
				}
			}
			catch
			{
				fieldText = "Error getting value";
			}

			AddLabeledField(labelText, fieldText);
		}

		public void AddLabeledFieldSafe(Func<string> labelTextFunc, Func<decimal?> fieldTextFunc, int? numberOfDecimals = null)
		{

			// The value is read once up front so that a null result and a failure can be told
			// apart before an overload is chosen.
			decimal? fieldValue = null;
			string fieldText = "";

			try
			{
				fieldValue = fieldTextFunc();
			}
			catch
			{
				fieldText = "Error getting value";
			}

			if (fieldValue != null)
			{
				// The lambda returns a plain decimal, so this call resolves to the Func<decimal>
				// overload, which applies numberOfDecimals. The label function is evaluated there,
				// not here.
				AddLabeledFieldSafe(labelTextFunc, () => fieldValue.Value, numberOfDecimals);
			}
			else
			{
				// Here the label is shown as usual and the text goes in the value column, so a null
				// value gives an empty value and a throwing one shows "Error getting value" there.
				AddLabeledFieldSafe(labelTextFunc, () => fieldText);
			}
		}

		public void AddLabeledFieldSafe(Func<string> labelTextFunc, Func<double> fieldTextFunc, int? numberOfDecimals = null)
		{

			string labelText = "";
			string fieldText = "";

			try
			{
				labelText = labelTextFunc();
			}
			catch
			{
				labelText = "Error getting label";
			}

			try
			{
				if (numberOfDecimals == null)
				{
					fieldText = fieldTextFunc().ToString();
				}
				else
				{
					// Uses the same "n" format as the float overload; for example, 3 decimals
					// gives "n3".
					var formatString = "n" + numberOfDecimals.ToString();
					fieldText = fieldTextFunc().ToString(formatString);
				}
			}
			catch
			{
				fieldText = "Error getting value";
			}

			AddLabeledField(labelText, fieldText);
		}

		public void AddLabeledFieldSafe(Func<string> labelTextFunc, Func<decimal> fieldTextFunc, int? numberOfDecimals = null)
		{

			string labelText = "";
			string fieldText = "";

			try
			{
				labelText = labelTextFunc();
			}
			catch
			{
				labelText = "Error getting label";
			}

			try
			{
				if (numberOfDecimals == null)
				{
					fieldText = fieldTextFunc().ToString();
				}
				else
				{
					string formatString = "n" + numberOfDecimals.ToString();
					fieldText = fieldTextFunc().ToString(formatString);
				}
			}
			catch
			{
				fieldText = "Error getting value";
			}

			AddLabeledField(labelText, fieldText);
		}

		/// <summary>
		/// A section heading is a single centered label with a fixed height of 50 and font size 22,
		/// not a grid row.
		/// </summary>
		public void AddSection(string sectionText)
		{

			var label = new StyledLabel()
			{
				Text = sectionText,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.WordWrap,
				HeightRequest = sectionHeight,
				FontSize = sectionHeadingFontSize
			};

			hostLayout.Children.Add(label);
		}

		/// <summary>
		/// isEnabled is passed to IsEnabledFix, which ExtendedEditor uses to choose between the
		/// enabled and disabled colors.
		/// </summary>
		static ContentView CreatePaddedEditor(string fieldText, bool isEnabled)
		{

			var editor = new ExtendedEditor
			{
				Text = fieldText,
				IsEnabledFix = isEnabled,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
			};

			var contentView = new ContentView()
			{
				Padding = new Thickness(margin),
				Content = editor
			};

			return contentView;
		}

		public void AddComment(string comment)
		{

			// Passing false gives the comment the disabled colors. The height of 100 is set on the
			// padded wrapper, not on the editor.
			var contentView = CreatePaddedEditor(comment, false);
			contentView.HeightRequest = 100;

			hostLayout.Children.Add(contentView);
		}

		public void AddCommentWithHeader(string headerText, string comment)
		{

			var header = new StyledLabel
			{
				Text = headerText,
				LineBreakMode = LineBreakMode.WordWrap,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				HeightRequest = fieldHeight,
				TextColor = Styling.LabelTextColor
			};

			// The header is added before the comment so it appears directly above it.
			hostLayout.Children.Add(header);

			AddComment(comment);
		}

		public void AddMultilineWithHeader(string headerText, string bodyText)
		{

			var header = new StyledLabel
			{
				Text = headerText,
				LineBreakMode = LineBreakMode.WordWrap,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				HeightRequest = fieldHeight,
				TextColor = Styling.LabelTextColor
			};

			hostLayout.Children.Add(header);

			// The body is a plain label with a fixed height of 70, unlike AddCommentWithHeader,
			// which uses an editor.
			var lbl = new StyledLabel { HeightRequest = 70 };
			lbl.Text = bodyText;
			hostLayout.Children.Add(lbl);
		}

		public void AddMultilineWithHeader(string headerText, string bodyText, string automationIdPrefix)
		{

			var header = new StyledLabel
			{
				Text = headerText,
				LineBreakMode = LineBreakMode.WordWrap,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				HeightRequest = fieldHeight,
				TextColor = Styling.LabelTextColor
			};

			hostLayout.Children.Add(header);

			var lbl = new StyledLabel { HeightRequest = 70 };
			lbl.Text = bodyText;
			// In this overload the AutomationId is set on the body label itself.
			lbl.AutomationId = automationIdPrefix;
			hostLayout.Children.Add(lbl);
		}


		public void AddButton(string buttonText, Action handleClick)
		{

			var button = new StyledButton
			{
				AutomationId = buttonText + "_Button",
				Text = buttonText,
				HeightRequest = buttonHeight
			};

			button.Clicked += (sender, e) =>
			{
				handleClick();
			};

			hostLayout.Children.Add(button);
		}

		Grid CreateGrid()
		{
			var grid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
			};

			// Star widths of .4 and .6 split the row 40/60 between label and value. The single
			// Auto row takes the height of the taller cell.
			grid.ColumnDefinitions.Add(new ColumnDefinition()
			{
				Width = new GridLength(.4, GridUnitType.Star)
			});

			grid.ColumnDefinitions.Add(new ColumnDefinition()
			{
				Width = new GridLength(.6, GridUnitType.Star)
			});

			grid.RowDefinitions.Add(new RowDefinition()
			{
				Height = GridLength.Auto
			});

			return grid;
		}
	}
}
