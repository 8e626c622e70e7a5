/*
 * Holds a time span entered as separate hours and minutes, carrying minute entries of 60 or more
 * into hours and exposing the combined value as TotalMinutes. Validation rules registered in the
 * constructor check the total against IsRequired, hours against zero and MaxHours, and minutes
 * against zero.
 */
using SelveVia.Managers;

namespace SelveVia.ViewModels
{
    public class HourMinuteEntryViewModel : ViewModel
    {
        private int? minutes;

        public int? Hours { get => Get<int?>(); set => Set<int?>(value); }

        public int? Minutes
        {
            get => minutes;
            set
            {
                // Overflow carries into hours: entering 135 minutes adds 2 hours and keeps 15
                // minutes, so with Hours at 1 the result is 3 hours 15 minutes, and with Hours
                // null it is 2 hours 15 minutes. Values below 60, including negatives, are stored
                // unchanged.
                if (value.HasValue && value >= 60)
                {
                    var newHours = value / 60;
                    if (Hours == null)
                    {
                        Hours = newHours;
                    }
                    else
                    {
                        Hours += newHours;
                    }

                    SetProperty(ref minutes, value - (60 * newHours));
                    NotifyPropertyChanged(nameof(Minutes));//Needed to update the visual.
                }
                else
                {
                    SetProperty(ref minutes, value);
                }
            }
        }

        public int? TotalMinutes
        {
            get
            {
                // A null part counts as absent rather than zero: 2 hours with null minutes gives
                // 120, and both null gives null.
                if (Hours == null)
                    return Minutes;
                if (Minutes == null)
                    return (Hours == null ? null : Hours * 60);

                return ((Hours == null ? null : Hours * 60) + Minutes);
            }
            set
            {
                // Setting 135 yields Hours 2 and Minutes 15; null clears both.
                Hours = (value == null ? null : value / 60);
                Minutes = (value == null ? null : value % 60);
            }
        }

        public int? MaxHours { get => Get<int?>(); set => Set<int?>(value); }

        public bool IsRequired { get; set; }

        public HourMinuteEntryViewModel()
        {
            AddRule(nameof(TotalMinutes), () =>
            {
                // A total of zero counts as missing, so a required entry must be at least one
                // minute.
                if (TotalMinutes == null || TotalMinutes == 0)
                {
                    if (IsRequired)
                    {
                        return Strings.Get("T_TimeRequired_TimeEntry");
                    }
                }
                return null;
            });

            AddRule(nameof(Hours), () =>
            {
                if (Hours < 0)
                {
                    return Strings.Get("T_HoursAtLeast0_TimeEntry");
                }
                // A null Hours or null MaxHours skips this check, since lifted comparisons with
                // null are false.
                if (MaxHours != null && Hours > MaxHours)
                {
                    return Strings.Format("T_HoursTooLarge_TimeEntry", MaxHours);
                }
                return "";
            });

            AddRule(nameof(Minutes), () =>
            {
                if (Minutes < 0)
                {
                    return Strings.Get("T_MinutesAtLeast0_TimeEntry");
                }
                return null;
            });
        }

        protected override void AddValidationRules()
        {
            //All validation rules added in the constructor.
        }
    }
}
