/*
 * Builds the entry form for a start and an end date and time, bound by property name to an
 * EnterStartEndTimesViewModel supplied through BindingContext. The constructor calls CreateLayout
 * once, and it stacks two blocks, one for the start and one for the end, each holding a label row
 * with time zone text, a grid of pickers and a detail message. A spacer separates the blocks and a
 * duration label closes the form. In each picker grid, a time picker and a "tap to select" button
 * share one cell, and view model flags decide which of them shows. A click on that button writes
 * the current time of day to the view model and then focuses the picker.
 */
using System;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.ViewModels;

using Xamarin.Forms;

namespace SelveVia.Views
{
    public class StartAndEndTimeView : StackLayout
    {
        /// <summary>
        /// Shared by all four date and time pickers so the start and end rows render at the same
        /// size.
        /// </summary>
        const int datePickerFontSize = 18;

        /// <summary>
        /// String constants assigned as AutomationId so UI automation can find each control. Both
        /// the time zone label and the time zone warning use TimeZoneLabel.
        /// </summary>
        public class Ids
        {
            public const string StartDatePicker = "StartDatePicker";
            public const string StartDateButton = "StartDateButton";
            public const string StartTimePicker = "StartTimePicker";
            public const string StartTimeButton = "StartTimeButton";
            public const string EndDatePicker = "EndDatePicker";
            public const string EndDateButton = "EndDateButton";
            public const string EndTimePicker = "EndTimePicker";
            public const string EndTimeButton = "EndTimeButton";
            public const string TimeZoneLabel = "TimeZoneLabel";
        }

        /// <summary>
        /// Null whenever BindingContext is not an EnterStartEndTimesViewModel. The nameof uses
        /// below only read the member name and never evaluate this property, but the click handlers
        /// write through it, so they need that BindingContext when clicked.
        /// </summary>
        EnterStartEndTimesViewModel ViewModel => BindingContext as EnterStartEndTimesViewModel;

        public StartAndEndTimeView()
        {
            CreateLayout();
        }

        /// <summary>
        /// Appends every child to this StackLayout without clearing it first, so a second call
        /// would add a duplicate set of rows.
        /// </summary>
        public void CreateLayout()
        {
            // Decides the grid shape passed to CreateStartTimeUi and CreateEndTimeUi. For example,
            // on Android this stays true and date and time share one row, while on iOS it becomes
            // false and the date sits above the time.
            bool dateAndTimeOnSameRow = true;

            var os = Container.Get<IDevice>().OperatingSystem;
            if (os == "UWP" || os == "iOS") // iOS does not do well in this split configuration
            {
                dateAndTimeOnSameRow = false;
            }

            // With zero spacing, the 10-unit BoxView added further down is the only gap between
            // the start and end blocks.
            Spacing = 0;

            ///////////
            //Start  //
            ///////////

            // Date Time Label Row
            // Start Date Time Label, TimeZone Label, TimeZone Warning
            var startDateTimeLabelRow = new Grid
            {
                RowSpacing = 0,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { },
                    new ColumnDefinition { },
                }
            };
            var startTimeLabel = CreateStartTimeLabel();
            // Grid.Children.Add takes the column first and the row second, so this places the
            // label in column 0, row 0.
            startDateTimeLabelRow.Children.Add(startTimeLabel, 0, 0);
            // Each row gets its own instance of the label and warning, because a single view can
            // sit in only one layout.
            var startTimeZoneLabel = CreateTimeZoneLabel();
            startDateTimeLabelRow.Children.Add(startTimeZoneLabel, 1, 0);
            var startTimeZoneWarning = CreateTimeZoneWarning();
            // The warning shares column 1, row 0 with the time zone label. Its IsVisible binding
            // is inverted, so the label shows when the time zone matches the device and the
            // warning shows when it does not.
            startDateTimeLabelRow.Children.Add(startTimeZoneWarning, 1, 0);

            Children.Add(startDateTimeLabelRow);

            var startTimeUi = CreateStartTimeUi(dateAndTimeOnSameRow);
            Children.Add(startTimeUi);

            var startTimeDetailMessage = CreateStartTimeDetailMessage();
            Children.Add(startTimeDetailMessage);

            var spacerView = new BoxView
            {
                BackgroundColor = Color.Transparent, HeightRequest = 10
            };

            Children.Add(spacerView);
            ///////////
            // End   //
            ///////////
            var endDateTimeLabelRow = new Grid
            {
                RowSpacing = 0,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { },
                    new ColumnDefinition { },
                }
            };
            var endTimeLabel = CreateEndTimeLabel();
            endDateTimeLabelRow.Children.Add(endTimeLabel, 0, 0);
            var endTimeZoneLabel = CreateTimeZoneLabel();
            endDateTimeLabelRow.Children.Add(endTimeZoneLabel, 1, 0);
            var endTimeZoneWarning = CreateTimeZoneWarning();
            endDateTimeLabelRow.Children.Add(endTimeZoneWarning, 1, 0);
            Children.Add(endDateTimeLabelRow);

            var endTimeUi = CreateEndTimeUi(dateAndTimeOnSameRow);
            Children.Add(endTimeUi);

            var endTimeDetailMessage = CreateEndTimeDetailMessage();
            Children.Add(endTimeDetailMessage);

            // This binds by string literal rather than nameof, so a renamed view model property
            // would not be caught when compiling.
            var durationLabel = new StyledLabel { FontSize = 28 };
            durationLabel.SetBinding(Label.TextProperty, "DurationDisplay");
            Children.Add(durationLabel);
        }

        /// <summary>
        /// Mirrors CreateStartTimeUi but binds to the End* view model properties and uses the End*
        /// automation ids.
        /// </summary>
        Grid CreateEndTimeUi(bool dateAndTimeOnSameRow)
        {
            var endTimeUi = new Grid { RowSpacing = 0 };

            var endDatePicker = new ExtendedDatePicker();
            // nameof turns this into the binding path "EndDateLocal", which resolves against
            // whatever BindingContext the view later receives.
            endDatePicker.SetBinding(DatePicker.DateProperty, nameof(ViewModel.EndDateLocal));
            endDatePicker.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowSelectEndDatePicker));
            endDatePicker.FontSize = datePickerFontSize;
            endDatePicker.AutomationId = Ids.EndDatePicker;

            var endTimePicker = new ExtendedTimePicker();
            endTimePicker.SetBinding(TimePicker.TimeProperty, nameof(ViewModel.EndTimeLocal));
            endTimePicker.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowSelectEndTimePicker));
            endTimePicker.AutomationId = Ids.EndTimePicker;
            endTimePicker.FontSize = datePickerFontSize;

            var selectEndTime = new StyledButton();
            selectEndTime.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowSelectEndTimeButton));
            selectEndTime.Text = Strings.Get("T_TapToSelectTime_TimeEntry");
            selectEndTime.AutomationId = Ids.EndTimeButton;
            // Gives the picker a starting value of the current local time before it takes focus.
            // The handler is synchronous, so it returns an already completed task.
            selectEndTime.ClickedAsync += () =>
            {
                ViewModel.EndTimeLocal = DateTime.Now.TimeOfDay;
                endTimePicker.Focus();
                return System.Threading.Tasks.Task.CompletedTask;
            };


            if (dateAndTimeOnSameRow)
            {
                // Some platforms can fit the Date and Time rows next to each other
                endTimeUi.ColumnDefinitions = new ColumnDefinitionCollection {
                    new ColumnDefinition(),
                    new ColumnDefinition()
                };
                // Date goes in column 0 and time in column 1. The button is added after the time
                // picker in the same cell, so it is drawn on top when both are visible.
                endTimeUi.Children.Add(endDatePicker, 0, 0);
                endTimeUi.Children.Add(endTimePicker, 1, 0);
                endTimeUi.Children.Add(selectEndTime, 1, 0);
            }
            else
            {
                // Some platforms need it on separate rows so that the UI doesn't look odd
                endTimeUi.RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition(),
                    new RowDefinition()
                };
                // With a single column, the date takes row 0 and the time picker and button share
                // row 1.
                endTimeUi.Children.Add(endDatePicker, 0, 0);
                endTimeUi.Children.Add(endTimePicker, 0, 1);
                endTimeUi.Children.Add(selectEndTime, 0, 1);
            }

            return endTimeUi;
        }

        /// <summary>
        /// Builds the start row's date picker, time picker and select-time button, then lays them
        /// out as two columns or two rows according to dateAndTimeOnSameRow.
        /// </summary>
        Grid CreateStartTimeUi(bool dateAndTimeOnSameRow)
        {
            var startTimeUi = new Grid { RowSpacing = 0 };

            var startDatePicker = new ExtendedDatePicker();
            startDatePicker.SetBinding(DatePicker.DateProperty, nameof(ViewModel.StartDateLocal));
            startDatePicker.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowSelectStartDatePicker));
            startDatePicker.AutomationId = Ids.StartDatePicker;
            startDatePicker.FontSize = datePickerFontSize;

            var startTimePicker = new ExtendedTimePicker();
            startTimePicker.SetBinding(TimePicker.TimeProperty, nameof(ViewModel.StartTimeLocal));
            startTimePicker.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowSelectStartTimePicker));
            startTimePicker.AutomationId = Ids.StartTimePicker;
            startTimePicker.FontSize = datePickerFontSize;

            var selectStartTime = new StyledButton();
            selectStartTime.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowSelectStartTimeButton));
            selectStartTime.Text = Strings.Get("T_TapToSelectTime_TimeEntry");
            selectStartTime.AutomationId = Ids.StartTimeButton;

            // Sets StartTimeLocal to the current time of day so the picker opens on "now", then
            // moves focus to the picker.
            selectStartTime.ClickedAsync += () =>
            {
                ViewModel.StartTimeLocal = DateTime.Now.TimeOfDay;
                startTimePicker.Focus();
                return System.Threading.Tasks.Task.CompletedTask;
            };

            // Two equal columns are used here, with the time picker and button stacked in column
            // 1.
            if(dateAndTimeOnSameRow)
            {
                // Some platforms can fit the Date and Time rows next to each other
                startTimeUi.ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition(),
                    new ColumnDefinition()
                };
                startTimeUi.Children.Add(startDatePicker, 0, 0);
                startTimeUi.Children.Add(startTimePicker, 1, 0);
                startTimeUi.Children.Add(selectStartTime, 1, 0);
            }
            else
            {
                // Some platforms need it on separate rows so that the UI doesn't look odd
                startTimeUi.RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition(),
                    new RowDefinition()
                };
                startTimeUi.Children.Add(startDatePicker, 0, 0);
                startTimeUi.Children.Add(startTimePicker, 0, 1);
                startTimeUi.Children.Add(selectStartTime, 0, 1);
            }

            return startTimeUi;
        }

        /// <summary>
        /// Shows StartTimeDetailsText from the view model directly beneath the start pickers.
        /// </summary>
        View CreateStartTimeDetailMessage()
        {
            var startTimesDetail = new StyledLabel();
            startTimesDetail.SetBinding(Label.TextProperty, nameof(ViewModel.StartTimeDetailsText));
            return startTimesDetail;
        }

        /// <summary>
        /// Static because it reads only localized text and needs no binding.
        /// </summary>
        static StyledLabel CreateEndTimeLabel()
        {
            return new StyledLabel
            {
                Margin = new Thickness(0),
                Text = Strings.Get("T_EndTimeLabel_TimeEntry")
            };
        }

        /// <summary>
        /// Shows EndTimeDetailsText from the view model beneath the end pickers.
        /// </summary>
        View CreateEndTimeDetailMessage()
        {
            var endTimesDetail = new StyledLabel();
            endTimesDetail.SetBinding(Label.TextProperty, nameof(ViewModel.EndTimeDetailsText));
            return endTimesDetail;
        }

        static StyledLabel CreateStartTimeLabel()
        {
            return new StyledLabel
            {
                Margin = new Thickness(0),
                Text = Strings.Get("T_StartTimeLabel_TimeEntry"),
            };
        }

        /// <summary>
        /// Static, so the nameof calls name the view model type directly instead of going through
        /// the instance ViewModel property. The label is visible only while TimeZoneMatchesDevice
        /// is true.
        /// </summary>
        static StyledLabel CreateTimeZoneLabel()
        {
            var timeZoneLabel = new StyledLabel();
            timeZoneLabel.SetBinding(Label.TextProperty, nameof(EnterStartEndTimesViewModel.TimeZoneText));
            timeZoneLabel.SetBinding(IsVisibleProperty, nameof(EnterStartEndTimesViewModel.TimeZoneMatchesDevice));
            timeZoneLabel.AutomationId = Ids.TimeZoneLabel;
            timeZoneLabel.FontSize = 12;
            return timeZoneLabel;
        }

        /// <summary>
        /// Binds to the same TimeZoneText as the label, with InverterConverter flipping
        /// TimeZoneMatchesDevice so the warning appears exactly when the label is hidden.
        /// </summary>
        static StyledWarning CreateTimeZoneWarning()
        {
            var timeZoneWarning = new StyledWarning();
            timeZoneWarning.SetBinding(StyledWarning.TextProperty, nameof(EnterStartEndTimesViewModel.TimeZoneText));
            timeZoneWarning.SetBinding(IsVisibleProperty, nameof(EnterStartEndTimesViewModel.TimeZoneMatchesDevice), BindingMode.OneWay, new SelveVia.Forms.ValueConverters.InverterConverter());
            timeZoneWarning.AutomationId = Ids.TimeZoneLabel;
            timeZoneWarning.FontSize = 12;
            return timeZoneWarning;
        }
    }
}
