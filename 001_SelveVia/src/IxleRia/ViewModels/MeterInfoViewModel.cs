/*
 * Edits the meter section of a ticket by wrapping a MeterViewModel that holds the meter fields and
 * flags, while this class keeps the meter transaction number and the split and accept state. The
 * constructor either loads the meter's configuration or switches on a fixed verbose set of fields
 * when there is no meter, then registers two rules for the transaction number. Validate merges
 * those rules with the MeterViewModel's own checks into one response. SetFrom reads a ticket into
 * the view model and WriteMeterInfo writes it back. MeterListViewModel separately turns a Meter
 * into the title, subtitle and detail texts of a list cell.
 */
using SelveVia.ErrorHandling;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Models.CalculationPlans;
using SelveVia.ViewModels;
using System;
using System.Runtime.CompilerServices;

namespace IxleRia.ViewModels
{
    public class MeterInfoViewModel : ViewModel
    {
        const int MeterTransactionNumberMaxLength = 100;

        public MeterViewModel MeterViewModel{ get; private set; }

        public string MeterTransactionNumberTitle { get { return Strings.Get("T_MeterTransaction_MeterDetails"); } }
        public string MeterTransactionNumber { get { return Get<string>(); } set { Set(value); } }

        public CalculationPlan CalculationPlan
        {
            // The getter tolerates a missing MeterViewModel but the setter does not; the
            // constructor always creates one.
            get { return MeterViewModel?.CalculationPlan; }
            set { MeterViewModel.CalculationPlan = value; }
        }

        public bool? IsAcceptedTicket
        {
            get { return MeterViewModel.IsAcceptedTicket; }
            set
            {
                MeterViewModel.IsAcceptedTicket = value;
                // The value lives in MeterViewModel, so this class must raise its own
                // notification.
                NotifyPropertyChanged(nameof(IsAcceptedTicket));
            }
        }
        public bool AreBillOfLadingFieldsEditable => !IsSplit;

        bool isSplit;
        public bool IsSplit
        {
            get => isSplit;
            set
            {
                // SetProperty reports whether the value changed, so the dependent flag is notified
                // only on a real change.
                if (SetProperty(ref isSplit, value))
                {
                    NotifyPropertyChanged(nameof(AreBillOfLadingFieldsEditable));
                }
            }
        }
        public bool CanUserReject { get; set; } = true;

        public MeterInfoViewModel(Meter meter, CalculationPlan calculationPlan, LoadRequestModel loadRequest)
        {
            MeterViewModel = new MeterViewModel();

            if (meter != null)
            {
                MeterViewModel.SetFrom(meter, calculationPlan, loadRequest);
            }
            else
            {
                // Without a meter, only the proving-load flag is taken from the request, and
                // calculationPlan is not applied.
                MeterViewModel.HasProvingLoadRequest = loadRequest?.IsMeterProvingLoad ?? false;

                //For load tickets, ensure that the default configuration is verbose
                MeterViewModel.HasGrossVolume = true;
                MeterViewModel.HasNetVolume = true;
                MeterViewModel.HasOpenMeter = true;
                MeterViewModel.HasCloseMeter = true;
                MeterViewModel.HasBSWPercent = true;
                MeterViewModel.EffectivelyHasMeterFactor = true;
                MeterViewModel.MeterHasMeterFactorSetToYes = true;
                MeterViewModel.HasObsGravity = true;
                MeterViewModel.HasActualGravity = true;
                MeterViewModel.HasSpecificGravity = true;
                MeterViewModel.HasObsTemp = true;
                MeterViewModel.HasAverageTemp = true;
                MeterViewModel.HasBarrels = true;
                // Gallons, miles and billable barrels stay off in the verbose default.
                MeterViewModel.HasGallons = false;
                MeterViewModel.HasMiles = false;
                MeterViewModel.HasTareWeight = true;
                MeterViewModel.HasGrossWeight = true;
                MeterViewModel.HasUnloadedWeight = true;
                MeterViewModel.HasNetWeight = true;
                MeterViewModel.HasBillableBarrels = false;
            }

            AssignValidationRules();
        }

        void AssignValidationRules()
        {
            // Both rules target MeterTransactionNumber: the first rejects null or empty, the
            // second rejects anything over 100 characters, e.g. 101 characters fails only the
            // second.
            AddRule<string>(nameof(MeterTransactionNumber), (value) => {
                if (string.IsNullOrEmpty(value))
                {
                    return Strings.Format("T_CannotBeEmpty_MeterDetails", MeterTransactionNumberTitle);
                }
                return null;
            });
            AddRule<string>(nameof(MeterTransactionNumber), (value) => {

                if (value?.Length > MeterTransactionNumberMaxLength)
                {
                    return Strings.Format("T_Exceedscharacters_MeterDetails", MeterTransactionNumberTitle, MeterTransactionNumberMaxLength.ToString());
                }
                return null;
            });
        }

        public override GeneralResponse Validate()
        {
            var result = base.Validate();

            // The meter's own errors are added to the same response as this class's rules.
            MeterViewModel.Validate(result);

            return result;
        }

        protected override void AddValidationRules()
        {

        }

        public void WriteMeterInfo(TicketBase ticket, bool writeIsValid = true)
        {
            ticket.MeterTransactionNumber = MeterTransactionNumber;
            ticket.MeterMeasure = MeterViewModel?.GetMeterMeasure();

            // When writeIsValid is true, a ticket left neither accepted nor rejected throws, so
            // the caller must set IsAcceptedTicket first or pass false.
            if (writeIsValid)
            {
                if (IsAcceptedTicket.HasValue)
                {
                    ticket.IsValid = IsAcceptedTicket.Value;
                }
                else
                {
                    throw new Exception("This ticket has been marked as neither valid nor invalid");
                }
            }
        }

        public void SetFrom(TicketBase currentTicket)
        {
            MeterTransactionNumber = currentTicket.MeterTransactionNumber;

            // Runs before IsAcceptedTicket is assigned, and that setter then overwrites
            // MeterViewModel.IsAcceptedTicket with the ticket's IsValid.
            MeterViewModel.SetFrom(currentTicket);

            IsAcceptedTicket = currentTicket.IsValid;
        }
    }

    public class MeterListViewModel : ViewModel, SelveVia.Forms.Cells.ITwoTextViewModel
    {
        public Meter BackingData { get; private set; }

        /// <summary>
        /// Subtitle and Detail are computed once here, so later changes to the meter are not
        /// reflected. The parameterless constructor leaves BackingData, Subtitle and Detail unset.
        /// </summary>
        public MeterListViewModel(Meter meter)
        {
            this.BackingData = meter;
            CreateMeterType();
            CreateMeterDescription();
        }
        public MeterListViewModel() : base()
        {
        }

        public string Title { get { return BackingData.MeterName; } }

        string meterType;
        public string Subtitle
        {
            get { return meterType; }
        }

        string meterDescription;
        public string Detail
        {
            get { return meterDescription; }
        }

        void CreateMeterType()
        {
            // Gross or Net, followed by Barrels, else Gallons, else nothing. Example: a net-volume
            // meter with gallons but no barrels reads "Net Gallons".
            meterType = (BackingData.HasGrossVolume ? "Gross" : "Net")
                + (BackingData.HasBarrels ? " Barrels" : BackingData.HasGallons ? " Gallons" : "");
        }

        void CreateMeterDescription()
        {
            meterDescription = string.Empty;
        }

        protected override void AddValidationRules()
        {
        }
    }
}
