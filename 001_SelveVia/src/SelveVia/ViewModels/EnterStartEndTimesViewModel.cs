/*
 * Holds a start and an end moment, each entered as a nullable date plus a nullable time, and
 * derives from them show/hide flags, a formatted duration line and a time-zone label. Validation
 * rules added in the constructor check that required parts are present and that the end is not
 * before the start. When CanBeInFuture is false, they also check that neither moment is later than
 * DateTime.Now. Derived properties carry DependsOn attributes naming the inputs they are computed
 * from.
 */
using System;
using SelveVia.Managers;

namespace SelveVia.ViewModels
{
	public class EnterStartEndTimesViewModel : ViewModel
	{
		public DateTime? StartDateLocal
		{
			get => Get<DateTime?>();
			set => Set(value);
		}

		/// <summary>
		/// Each button/picker pair is complementary: the button shows only while its part is null
		/// and the picker only once it has a value.
		/// </summary>
		[DependsOn(nameof(StartDateLocal))]
		public bool ShowSelectStartDateButton => !StartDateLocal.HasValue;

		[DependsOn(nameof(StartDateLocal))]
		public bool ShowSelectStartDatePicker => StartDateLocal.HasValue;

		public TimeSpan? StartTimeLocal
		{
			get => Get<TimeSpan?>();
			set => Set(value);
		}

		[DependsOn(nameof(StartTimeLocal))]
		public bool ShowSelectStartTimeButton => !StartTimeLocal.HasValue;

		[DependsOn(nameof(StartTimeLocal))]
		public bool ShowSelectStartTimePicker => StartTimeLocal.HasValue;

		public bool DisplaySeconds
		{
			get => Get<bool>();
			set => Set(value);
		}

		public DateTime? EndDateLocal
		{
			get => Get<DateTime?>();
			set => Set(value);
		}

		[DependsOn(nameof(EndDateLocal))]
		public bool ShowSelectEndDateButton => !EndDateLocal.HasValue;

		[DependsOn(nameof(EndDateLocal))]
		public bool ShowSelectEndDatePicker => EndDateLocal.HasValue;

		public TimeSpan? EndTimeLocal
		{
			get => Get<TimeSpan?>();
			set => Set(value);
		}

		[DependsOn(nameof(EndTimeLocal))]
		public bool ShowSelectEndTimeButton => !EndTimeLocal.HasValue;

		[DependsOn(nameof(EndTimeLocal))]
		public bool ShowSelectEndTimePicker => EndTimeLocal.HasValue;

		public string DurationDisplayPrefix
		{
			get => Get<string>();
			set => Set(value);
		}

		[DependsOn(nameof(StartDateLocal))]
		[DependsOn(nameof(StartTimeLocal))]
		[DependsOn(nameof(EndDateLocal))]
		[DependsOn(nameof(EndTimeLocal))]
		[DependsOn(nameof(DisplaySeconds))]
		public string DurationDisplay
		{
			// Returns null until all four parts are set. Date and time are added into one DateTime
			// per side. The difference is shown as whole days plus an hh:mm (or hh:mm:ss)
			// remainder, because the custom TimeSpan format covers only the hours below a day.
			// Example: start day D 22:30 and end day D+1 01:15 give 02:45 with Days 0. A span of 1
			// day 03:00 uses the one-day text, and 2 days pass 2 to the multi-day text.
			get
			{
				if (StartDateLocal == null
					|| StartTimeLocal == null
					|| EndDateLocal == null
					|| EndTimeLocal == null)
				{
					return null;
				}

				DateTime startTime = (StartDateLocal + StartTimeLocal).Value;
				DateTime endTime = (EndDateLocal + EndTimeLocal).Value;

				TimeSpan duration = endTime - startTime;

				var timeFormat = @"hh\:mm";
				if (DisplaySeconds)
				{
					timeFormat = @"hh\:mm\:ss";
				}

				// A negative span shows the same message the end-date rule uses, instead of a
				// duration.
				if (duration.Ticks < 0)
				{
					return Strings.Get("T_EndTimeMustBeAfterStart_TimeEntry");
				}

				if (duration.Days == 0)
					return $"{DurationDisplayPrefix}: {Strings.Format("T_TimeWithNoDayDisplay_TimeEntry", duration.ToString(timeFormat))}";
				else if (duration.Days == 1)
					return $"{DurationDisplayPrefix}: {Strings.Format("T_OneDayAndTimeDisplay_TimeEntry", duration.ToString(timeFormat))}";
				else
					return $"{DurationDisplayPrefix}: {Strings.Format("T_MultipleDaysAndTimeDisplay_TimeEntry", duration.Days, duration.ToString(timeFormat))}";
			}
		}

		public virtual bool IsStartTimeRequired => true;
		public virtual bool IsEndTimeRequired => true;

		public string StartTimeDetailsText
		{
			get => Get<string>();
			set => Set(value);
		}

		public string EndTimeDetailsText
		{
			get => Get<string>();
			set => Set(value);
		}

		public bool IsRequired
		{
			get => Get<bool>();
			set => Set(value);
		}

		public bool CanBeInFuture
		{
			get => Get<bool>();
			set => Set(value);
		}

		public int TimeZoneId
		{
			get => Get<int>();
			set => Set(value);
		}

		[DependsOn(nameof(TimeZoneId))]
		public bool TimeZoneMatchesDevice
		{
			get
			{
				// Compares whole-hour UTC offsets, so two different zone IDs with equal offsets
				// count as matching.
				int startTimeZoneUtcOffset = SelveVia.Date.TimeAndPlaceLogic.GetUtcOffsetInHoursFromTimeZoneId(TimeZoneId);
				int deviceTimeZoneUtcOffset = SelveVia.Date.TimeAndPlaceLogic.GetUtcOffsetInHoursFromTimeZoneId(DeviceReportedSelveViaTimeZoneId);

				return startTimeZoneUtcOffset == deviceTimeZoneUtcOffset;
			}
		}

		[DependsOn(nameof(TimeZoneMatchesDevice))]
		public string TimeZoneText => $"{Strings.Get("T_TimeZoneLabel_TimeEntry")} {Container.Get<SelveVia.Interfaces.IDateAndTime>().LocalTimeZone.GeographicName}";

		private int DeviceReportedSelveViaTimeZoneId => Container.Get<SelveVia.Interfaces.IDevice>().DeviceSelveViaTimeZoneId;

		public EnterStartEndTimesViewModel()
		{
			// Set before the rules are added; the rule lambdas read CanBeInFuture each time they
			// run, so later changes still apply.
			CanBeInFuture = true;
			AddValidationRules();

			var device = Container.Get<SelveVia.Interfaces.IDevice>();
			// Starting from the device's zone makes TimeZoneMatchesDevice true until TimeZoneId
			// changes.
			TimeZoneId = device.DeviceSelveViaTimeZoneId;

			DurationDisplayPrefix = Strings.Get("T_TimeLabelDefault_TimeEntry");
		}

		protected override void AddValidationRules()
		{
			AddRule(nameof(StartDateLocal), () =>
			{
				// A missing time counts as midnight, so only the date is compared with now; a null
				// date makes the comparison false and skips the future check.
				DateTime? startTime = StartDateLocal + (StartTimeLocal ?? new TimeSpan());

				if (StartDateLocal == null && IsStartTimeRequired)
					return Strings.Get("T_StartDateRequired_TimeEntry");
				else if (!CanBeInFuture && startTime > DateTime.Now)
					return Strings.Get("T_StartDateCannotBeInFuture_TimeEntry");

				return null;
			});

			AddRule(nameof(StartTimeLocal), () =>
			{
				if (StartTimeLocal == null && IsStartTimeRequired)
					return Strings.Get("T_StartTimeRequired_TimeEntry");

				return null;
			});

			AddRule(nameof(EndDateLocal), () =>
			{
				if (EndDateLocal == null && IsEndTimeRequired)
					return Strings.Get("T_EndDateRequired_TimeEntry");

				// Lifted comparisons with a null side are false, so these ordering checks pass
				// until both values exist. Example: both dates day D, start 09:00 and end 08:30
				// give the end-after-start message.
				if (EndDateLocal < StartDateLocal)
					return Strings.Get("T_EndDateCantBeBeforeStartDate_TimeEntry");

				// Check that End Time is not earlier than Start if End and Start are on same day.
				if (EndDateLocal != null
					&& EndDateLocal == StartDateLocal
					&& EndTimeLocal < StartTimeLocal)
				{
					return Strings.Get("T_EndTimeMustBeAfterStart_TimeEntry");
				}

				// Check that End and Start are not the same date and time.
				if (EndDateLocal != null
					&& EndTimeLocal != null
					&& EndDateLocal == StartDateLocal
					&& EndTimeLocal == StartTimeLocal
					&& IsRequired)
				{
					// Reached only when IsRequired is true; otherwise an equal start and end are
					// accepted.
					return Strings.Get("T_EndAndStartCannotBeSame_TimeEntry");
				}

				return null;
			});

			AddRule(nameof(EndTimeLocal), () =>
			{
				if (EndTimeLocal == null && IsEndTimeRequired)
					return Strings.Get("T_EndTimeRequired_TimeEntry");

				// As with the start, a missing end time counts as midnight for the future check.
				DateTime? endTime = EndDateLocal + (EndTimeLocal ?? new TimeSpan());
				if (!CanBeInFuture && endTime > DateTime.Now)
					return Strings.Get("T_EndDateCannotBeInFuture_TimeEntry");

				return null;
			});
		}
	}
}
