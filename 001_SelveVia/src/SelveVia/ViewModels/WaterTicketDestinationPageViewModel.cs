using System;
using System.Collections.Generic;
using System.Linq;
using SelveVia.Enums;
using SelveVia.Managers;
using SelveVia.Models;
using WaterTicket.ViewModels;

namespace SelveVia.ViewModels
{
    public class WaterTicketDestinationPageViewModel : DestinationViewModel
    {
        /// <summary>
        /// Title to use on this page in the flow.
        /// Example "Destination" or "Alternate Delivery Location"
        /// </summary>
        public string FlowPageTitle
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public ExpenseTicketLocationType SelectedOption
        {
            get { return Get<ExpenseTicketLocationType>(); }
            set { Set(value); }
        }

        [DependsOn(nameof(SelectedOption))]
        public bool ShowPredefinedPicker => SelectedOption == ExpenseTicketLocationType.PredefinedFacility;

        /// <summary>
        /// Controls whether the manually entered destination UI should be displayed. This includes
        /// the Destination text element, as well as the Facility Name and MCA Location UI are displayed
        /// </summary>
        [DependsOn(nameof(SelectedOption))]
        public bool ShowManualDestinationUi => SelectedOption == ExpenseTicketLocationType.ManuallyEnteredFacility;

        [DependsOn(nameof(SelectedOption))]
        public bool ShowSelectTankButton => SelectedOption == ExpenseTicketLocationType.Tank;

        public bool ShowNoDestinationOption
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        /// <summary>
        /// All predefined deliver locations that can be selected from the drop down
        /// </summary>
        public List<WaterTicketDeliveryLocationListViewModel> PredefinedDeliveryLocationOptions
        {
            get { return Get<List<WaterTicketDeliveryLocationListViewModel>>(); }
            set { Set(value); }
        }

        /// <summary>
        /// User selected value for predefined deliver locations
        /// </summary>
        public WaterTicketDeliveryLocationListViewModel SelectedPredefinedDeliveryLocation
        {
            get { return Get<WaterTicketDeliveryLocationListViewModel>(); }
            set { Set(value); }
        }

        // Value is copied in and out. Not a view model
        public int? SelectedTankId
        {
            get { return Get<int?>(); }
            set { Set(value); }
        }

        protected override void AddValidationRules()
        {
            // Each rule returns null unless its destination kind is selected, so fields belonging
            // to the hidden options never block validation.
            AddRule(nameof(SelectedPredefinedDeliveryLocation), () =>
            {
                if (SelectedOption == ExpenseTicketLocationType.PredefinedFacility &&
                    SelectedPredefinedDeliveryLocation == null)
                {
                    return Strings.Get("T_PredefinedDeliveryLocationRequired_DestinationUi");
                }

                return null;
            });

            AddRule(nameof(DestinationText), () =>
            {
                if (SelectedOption == ExpenseTicketLocationType.ManuallyEnteredFacility)
                {
                    return ValidateDestinationText();
                }

                return null;
            });
            AddRule(nameof(FacilityOperatorText), () =>
            {
                if (SelectedOption == ExpenseTicketLocationType.ManuallyEnteredFacility)
                {
                    return ValidateFacilityOperatorText();
                }

                return null;
            });
        }

        /// <summary>
        /// PredefinedDeliveryLocationOptions must be assigned before calling this, or it throws
        /// InvalidOperationException.
        /// </summary>
        public void SetFrom(WaterTicketModelBase waterTicket, int? forcedProductTypeId = null)
        {
            // Handle unset OR ManuallyEntered as the same thing since we no longer allow leaving it unset
            if (waterTicket.DestinationLocationType == default(ExpenseTicketLocationType) ||
                waterTicket.DestinationLocationType == ExpenseTicketLocationType.ManuallyEnteredFacility)
            {
                SelectedOption = ExpenseTicketLocationType.ManuallyEnteredFacility;
            }
            else
            {
                SelectedOption = waterTicket.DestinationLocationType;
            }

            // A forced product type id overrides the ticket's own. A ticket that isn't a
            // WaterTicketModel, with no forced id, never shows the option.
            ShowNoDestinationOption =
                (forcedProductTypeId ?? (waterTicket as WaterTicketModel)?.ProductTypeId) == 12;

            // Copied even when the destination type isn't Tank.
            SelectedTankId = waterTicket.DestinationTankId;

            // The check runs after SelectedOption, ShowNoDestinationOption and SelectedTankId are
            // already assigned, so a throw here leaves those three updated from the ticket.
            if (PredefinedDeliveryLocationOptions == null)
            {
                throw new InvalidOperationException("Must first set PredefinedDeliveryLocationOptions before calling SetFrom");
            }

            // Matches on ResourceNumber. With no match the selection stays null, which the
            // validation rule rejects only while PredefinedFacility is chosen. If several options
            // share a number, the first one wins.
            SelectedPredefinedDeliveryLocation =
                PredefinedDeliveryLocationOptions.FirstOrDefault(item => item.BackingData.ResourceNumber == waterTicket.DeliveryLocationNumber);

            base.SetFrom(waterTicket);
        }
    }
}
