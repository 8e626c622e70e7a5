/*
 * Backs a truck-only selection page with the same picker-or-text logic: a null AvailableOptions
 * means text entry alone, and the ManualTruck placeholder in a list switches to text entry. Its
 * single rule checks TruckNumber and is registered from the constructor through
 * AddValidationRules; SetFrom restores the ticket's truck choice.
 */
using System.Collections.Generic;
using System.Linq;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
    public class TruckSelectionViewModel : ViewModel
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
                // A null or empty list disables the picker, since null > 0 is false.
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
                // True whenever the picker is visible with a null or empty list.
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
            // An empty but non-null list still counts, so a required truck then fails until
            // something is selected.
            get { return (AvailableOptions != null); }
        }
        public bool IsTruckNumberRequired { get; set; }
        public bool IsTruckNumberAvailable { get; set; }

        public TruckSelectionViewModel()
        {
            AddValidationRules();
        }

        protected override void AddValidationRules()
        {
            // Each failing check overwrites the message, so the last failure wins; the rule reads
            // the properties rather than its value argument and returns null on success.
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

                // More than 25 characters fails only when the placeholder is selected; e.g. 26
                // typed characters with no list pass this rule.
                if (TruckNumber != null && SelectedItem is ManualTruck && TruckNumber.Length > 25)
                {
                    response.Message = Strings.Format("T_TruckNumberTooLong_TruckAndTrailerNumber", 25);
                    response.Succeeded = false;
                }

                return (response.Succeeded == true ? null : response.Message);
            });
        }

        public void SetFrom(TicketBase currentTicket)
        {
            // No truck id plus a manual number restores the placeholder and its text; otherwise
            // the ticket's id is looked up among all trucks, SelectedItem becomes null if none
            // matches, and TruckNumber is left as it was.
            if (currentTicket.TruckId == null && !string.IsNullOrEmpty(currentTicket.ManualTruckNumber))
            {
                SelectedItem = new ManualTruck();
                TruckNumber = currentTicket.ManualTruckNumber;
            }
            else
            {
                SelectedItem = Container.Get<IFinder>().GetAllTrucks().FirstOrDefault(item => item.TruckId == currentTicket.TruckId);
            }
        }
    }
}
