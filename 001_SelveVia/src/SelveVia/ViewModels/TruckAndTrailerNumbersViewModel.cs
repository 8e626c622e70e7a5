/*
 * Backs a truck-and-trailer entry page where the truck comes either from a picker list or from
 * free text, and the trailer is always free text. A null AvailableOptions means there is no list,
 * so only the text entry shows; a non-null list shows the picker, and choosing the ManualTruck
 * placeholder in it reveals the text entry. Validation rules for both numbers are registered in
 * the constructor, and SetFrom selects the ticket's truck or restores its manual number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
    /// <summary>
    /// Placeholder picker option meaning the truck number is typed in; the code recognizes it by
    /// type alone, and its ToString supplies the localized prompt shown for it.
    /// </summary>
    public class ManualTruck
    {
        public override string ToString()
        {
            return Strings.Get("T_EnterManualTruckNumber_TruckAndTrailerNumber");
        }
    }

    [Obsolete("This exists for the combined truck/trailer number pages, but we are separating the page (and the view model) in RTM 20")]
    public class TruckAndTrailerNumbersViewModel : ViewModel
    {
        public string TruckNumber
        {
            get
            {
                return Get<string>();
            }

            set
            {
                Set(value);
            }
        }

        public string TrailerNumber
        {
            get
            {
                return Get<string>();
            }

            set
            {
                Set(value);
            }
        }

        public List<object> AvailableOptions
        {
            get
            {
                return Get<List<object>>();
            }

            set
            {
                Set(value);
            }
        }

        public object SelectedItem
        {
            get
            {
                return Get<object>();
            }

            set
            {
                Set(value);
            }
        }

        [DependsOn(nameof(AvailableOptions))]
        public bool IsTruckSelectorEnabled
        {
            get
            {
                // A null list yields null from the null-conditional, and null > 0 is false, so
                // both a null and an empty list disable the picker.
                return (AvailableOptions?.Count > 0);
            }
        }

        [DependsOn(nameof(SelectedItem))]
        public bool IsSelectedTruckClearButtonEnabled
        {
            get
            {
                return (SelectedItem != null);
            }
        }

        public bool ShowTruckUi
        {
            get
            {
                return Get<bool>();
            }

            set
            {
                Set(value);
            }
        }

        public bool ShowTrailerUi
        {
            get
            {
                return Get<bool>();
            }

            set
            {
                Set(value);
            }
        }

        [DependsOn(nameof(SelectedItem))]
        [DependsOn(nameof(ShowTruckUi))]
        [DependsOn(nameof(HasPreselectedTruckNumbers))]
        public bool ShowTruckEntryUi
        {
            get
            {
                // E.g. with the truck UI on, a list present and a real truck selected, this is
                // false; selecting the placeholder or having no list makes it true.
                return (ShowTruckUi && (!HasPreselectedTruckNumbers || SelectedItem is ManualTruck));
            }
        }

        [DependsOn(nameof(ShowTruckUi))]
        public bool ShowTruckPickerUi
        {
            get
            {
                return (ShowTruckUi);
            }
        }

        [DependsOn(nameof(IsTruckSelectorEnabled))]
        [DependsOn(nameof(ShowTruckPickerUi))]
        public bool ShowNoTrucksLabel
        {
            get
            {
                // A null list also counts as empty here, so the label can show alongside the text
                // entry.
                return (!IsTruckSelectorEnabled && ShowTruckPickerUi);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has preselected truck numbers.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has preselected truck numbers; otherwise, <c>false</c>.
        /// </value>
        public bool HasPreselectedTruckNumbers
        {
            // Non-null is enough, so an empty list still counts as preselected and makes a
            // required truck fail until something is selected.
            get { return (AvailableOptions != null); }
        }
        public bool IsTruckNumberRequired { get; set; }
        public bool IsTruckNumberAvailable { get; set; }
        public bool IsTrailerNumberRequired { get; set; }

        public TruckAndTrailerNumbersViewModel()
        {
            // The checks run in turn and each failure overwrites the message. With a list, a
            // required truck means something must be selected and, for the placeholder, text must
            // be entered; without a list, text is required.
            AddRule<string>(nameof(TruckNumber), (value) =>
            {
                var response = GeneralResponse.SuccessfulResponse;

                if (IsTruckNumberRequired)
                {
                    if (HasPreselectedTruckNumbers && SelectedItem == null)
                    {
                        response.Message = Strings.Get("T_TruckNumberRequired_TruckAndTrailerNumber");
                        response.Succeeded = false;
                    }

                    if (HasPreselectedTruckNumbers && SelectedItem is ManualTruck && string.IsNullOrEmpty(TruckNumber))
                    {
                        response.Message = Strings.Get("T_TruckNumberRequired_TruckAndTrailerNumber");
                        response.Succeeded = false;
                    }

                    if (!HasPreselectedTruckNumbers && string.IsNullOrEmpty(TruckNumber))
                    {
                        response.Message = Strings.Get("T_TruckNumberRequired_TruckAndTrailerNumber");
                        response.Succeeded = false;
                    }
                }

                // The 25-character limit applies only when the placeholder is selected, so typed
                // text with no list is not length-checked by this rule.
                if (TruckNumber != null && SelectedItem is ManualTruck && TruckNumber.Length > 25)
                {
                    response.Message = Strings.Format("T_TruckNumberTooLong_TruckAndTrailerNumber", 25);
                    response.Succeeded = false;
                }

                return (response.Succeeded == true ? null : response.Message);
            });

            AddRule<string>(nameof(TrailerNumber), (value) =>
            {
                var response = GeneralResponse.SuccessfulResponse;

                // Required-and-empty fails first, and the length check runs only if that check
                // passed.
                if (IsTrailerNumberRequired && string.IsNullOrEmpty(TrailerNumber))
                {
                    response.Message = Strings.Get("T_TrailerNumberRequired_TruckAndTrailerNumber");
                    response.Succeeded = false;
                }

                if (response.Succeeded)
                {
                    if (TrailerNumber != null && TrailerNumber.Length > 25)
                    {
                        response.Message = Strings.Format("T_TrailerNumberTooLong_TruckAndTrailerNumber", 25);
                        response.Succeeded = false;
                    }
                }

                return (response.Succeeded == true ? null : response.Message);
            });
        }

        public void SetFrom(TicketBase currentTicket)
        {
            TrailerNumber = currentTicket.TrailerNumber;

            // A ticket with no truck id but a manual number restores the placeholder and its text;
            // any other ticket's truck id is looked up among all trucks, and SelectedItem becomes
            // null when none matches.
            if (currentTicket.TruckId == null && !string.IsNullOrEmpty(currentTicket.ManualTruckNumber))
            {
                // A fresh placeholder instance is enough because the class tests for it with is
                // rather than by reference.
                SelectedItem = new ManualTruck();
                TruckNumber = currentTicket.ManualTruckNumber;
            }
            else
            {
                SelectedItem = Container.Get<IFinder>().GetAllTrucks().FirstOrDefault(item => item.TruckId == currentTicket.TruckId);
            }
        }

        protected override void AddValidationRules()
        {
        }
    }
}
