/*
 * Shows a time entry page where the user types hours and minutes into two numeric fields bound
 * two-way to the binding context's Hours and Minutes properties. A label sits on the left half of
 * the page and the fields sit on the right half, each with a small caption underneath. When the
 * base page's next-step validation passes, the page raises NextClicked.
 */
using System;
using SelveVia.Views;
using SelveVia.Shared;
using SelveVia.Forms.Views;
using Xamarin.Forms;
using SelveVia.Managers;
using SelveVia.ValueConverters;

namespace SelveVia.Pages
{
	public class TimeEntryPage : FlowPageBase
	{
		public event EventHandler NextClicked;

		public TimeEntryPage()
			: base(true, false,true)
		{
			CreateLayout();
		}

		void CreateLayout()
		{
			// Two equal columns: the explanation label is right-aligned in the left half, so it
			// sits next to the entry grid in the right half.
			var labelRow = new Grid
			{
				ColumnDefinitions = new ColumnDefinitionCollection
				{
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star },
				},
			};
			MainStackLayout.Children.Add(labelRow);

			var partOneTimeExplanationLabel = new StyledLabel
			{
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center,
				Text = Strings.Get("T_EnterText_TimeEntry"),
				FontSize = 18,
				HorizontalOptions=LayoutOptions.End,
				HorizontalTextAlignment=TextAlignment.End,
			};
			labelRow.Children.Add(partOneTimeExplanationLabel, 0, 0);

			// Three columns: hours, a ":" separator sized to fit its text, then minutes. Row 0
			// holds the inputs, and row 1 holds the captions under the hour and minute columns.
			var layout = new Grid
			{
				Padding = 0,
				RowSpacing = 0,
				ColumnDefinitions = new ColumnDefinitionCollection
				{
					new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
				},
				RowDefinitions = new RowDefinitionCollection
				{
					new RowDefinition{ Height = GridLength.Auto},
                    new RowDefinition{ Height = GridLength.Auto},
				},
			};
			labelRow.Children.Add(layout, 1, 0);
			var hourEntry = new ExtendedEntry
			{
				HorizontalTextAlignment = TextAlignment.Center,
				Keyboard = Keyboard.Numeric,
				AutomationId = Ids.HourEntry
			};
			// The converter maps between the entry text and the nullable int Hours property, so a
			// typed "7" is stored as 7.
			hourEntry.SetTextAndErrorBinding("Hours", BindingMode.TwoWay,new NullableIntToStringConverter());
			layout.Children.Add(hourEntry, 0, 0);

			var hourMinuteSeparator = new StyledLabel
			{
				VerticalOptions = LayoutOptions.Center,
				VerticalTextAlignment = TextAlignment.Center,
				Text=":"
			};
			layout.Children.Add(hourMinuteSeparator, 1, 0);

			var minuteEntry = new ExtendedEntry
			{
				HorizontalTextAlignment = TextAlignment.Center,
				Keyboard = Keyboard.Numeric,
				AutomationId = Ids.MinuteEntry
			};

			// Uses the same converter and two-way binding as the hour field, but targets Minutes.
			minuteEntry.SetTextAndErrorBinding("Minutes", BindingMode.TwoWay, new NullableIntToStringConverter());
			layout.Children.Add(minuteEntry, 2, 0);

			var hourLabel = new StyledLabel
			{
				Text = Strings.Get("T_HoursLabel_TimeEntry"),
				FontSize = 10,
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start,
				VerticalOptions = LayoutOptions.Start
			};
			layout.Children.Add(hourLabel, 0, 1);

			var minuteLabel = new StyledLabel
			{
				Text = Strings.Get("T_MinutesLabel_TimeEntry"),
				FontSize = 10,
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start,
				VerticalOptions = LayoutOptions.Start,
			};
			layout.Children.Add(minuteLabel, 2, 1);

			// NextClicked is raised with this page as sender only after next validation succeeds.
			// Without a subscriber, the invocation throws.
			AddBackNextButtons(afterSuccessfulNextValidation: () => NextClicked(this, EventArgs.Empty));
		}

		/// <summary>
		/// Adds the automation IDs of the two entries to the IDs inherited from FlowPageBase.Ids,
		/// and hides that base class under the same name.
		/// </summary>
		public new class Ids : FlowPageBase.Ids
		{
			public const string HourEntry = "HourEntry";
			public const string MinuteEntry = "MinuteEntry";
		}
	}
}
