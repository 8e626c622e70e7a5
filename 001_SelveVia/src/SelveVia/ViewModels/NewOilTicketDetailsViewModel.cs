/*
 * Validates the fields of a new oil ticket held in BackingData and returns a message for each rule
 * that fails. AddValidationRules registers every rule through AddRule, and three private helpers
 * add the grindout, metered and seal rule groups in between. Each rule is a lambda that reads
 * BackingData, CreatorCompanyType and the derived Meter and LoadRequest only when it runs, so they
 * must be set before validation and can change between runs. The nullable IsValid status decides
 * many checks: true turns on most "required" checks and empty-entry checks, false requires a lease
 * comment, and null fails the Status rule. Numeric meter readings go through GetWhyIsntValidEntry
 * for emptiness and range, then through ValidateDecimalEntry for digit counts.
 */
using System;
using System.Linq;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Dto;

namespace SelveVia.ViewModels
{
    /// <summary>
    /// Validation rules for a new oil ixleria. Each rule returns a localized message when it
    /// fails, or null when it passes. Which rules apply depends on the measurement method, the
    /// ticket status, and the type of company that created the ticket.
    /// </summary>
    public class NewOilTicketDetailsViewModel : TicketEditDetailsViewModelBase
    {
        /// <summary>
        /// Limits on the digit count of a decimal entry. Precision minus scale gives the allowed
        /// whole-number digits: 28 - 16 = 12 digits before the point and at most 16 after it.
        /// </summary>
        const int DecimalEntryMaxPrecision = 28;
        const int DecimalEntryMaxScale = 16;

        /// <summary>
        /// The ticket being validated. Every rule dereferences it without a null check, so it must
        /// be assigned before any rule runs.
        /// </summary>
        public TicketBase BackingData { get; set; }

        /// <summary>
        /// True only when IsValid is exactly true. For false or null, the numeric helpers let empty
        /// (null) values pass and only range-check values that are present.
        /// </summary>
        bool IsCheckingEmptyEntries
        {
            get
            {
                return BackingData.IsValid == true;
            }
        }

        /// <summary>
        /// True when BackingData is a MeteredTicket or a subclass of it, whatever its measurement
        /// method is. Tank-gauge and sales-seal rules are skipped for such tickets.
        /// </summary>
        bool IsLeaseMeteredTicket
        {
            get
            {
                return BackingData as MeteredTicket != null;
            }
        }
        
        /// <summary>
        /// Resolved through the container's IFinder on every access, not cached, so each rule that
        /// reads Meter repeats the lookups.
        /// </summary>
        Meter Meter
        {
            get
            {
                var finder = Container.Get<IFinder>();
                // For LeaseMeter tickets, the meter comes from the ticket's own MeterId. Otherwise
                // it comes from the meter of the ticket's truck, and a truck that is not found
                // passes a null key on to GetMeterByKey.
                return BackingData.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter ? finder.GetMeterByKey(BackingData.MeterId) : finder.GetMeterByKey(finder.GetTruckByKey(BackingData.TruckId)?.MeterId);
            }
        }

        public CompanyType CreatorCompanyType { get; set; }

        /// <summary>
        /// Prefers the load request cached on the ticket, and looks it up by ParentLoadRequestId
        /// only when no cached request is set. Used by the meter factor and witness comment rules
        /// to detect a meter proving load.
        /// </summary>
        LoadRequestModel LoadRequest
        {
            get
            {
                return BackingData.CachedLoadRequest ?? Container.Get<IFinder>().GetLoadRequestByServerKey(BackingData.ParentLoadRequestId);
            }
        }

        /// <summary>
        /// Set by Validate and never reset here, so it stays true after the first validation run.
        /// </summary>
        public bool HasValidated { get; private set; }

        public NewOilTicketDetailsViewModel()
        {
            ShowSentStatus = false;
        }

        /// <summary>
        /// Registers the rules in the order checked below. The grindout, metered and seal groups
        /// are added between the tank-gauge rules and the HAZMAT rule. Rules that share a name,
        /// such as "Truck #", are registered as separate entries.
        /// </summary>
        protected override void AddValidationRules()
        {
            AddRule("MarketingCompany", () =>
            {
                // An id of 0 counts as no marketer selected.
                if (BackingData.MarketingCompanyId == 0)
                {
                    return Strings.Get("T_MarketerRequired_IxleRiaCreation");
                }
                return null;
            });

            AddRule("Paper Ticket #", () =>
            {
                // Only tickets created by a producer need a paper ticket number. A missing
                // PaperTicketNumber object fails the same way as a blank number.
                if (CreatorCompanyType == CompanyType.Producer)
                {
                    if (string.IsNullOrWhiteSpace(BackingData.PaperTicketNumber?.Number))
                    {
                        return "Paper Ticket Number Required";
                    }
                }
                return null;
            });

            AddRule("Lease/Pad Name", () =>
            {
                // Non-lease-meter tickets need a tank and lease-meter tickets need a meter, with 0
                // meaning none chosen. At most one of the two messages can come back, because the
                // conditions exclude each other.
                if (BackingData.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.LeaseMeter && BackingData.TankId == 0)
                {
                    return Strings.Get("T_WellTankRequired_IxleRiaCreation");
                }
                if (BackingData.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter && BackingData.MeterId == 0)
                {
                    return Strings.Get("T_WellMeterRequired_IxleRiaCreation");
                }
                return null;
            });

            AddRule("Status", () =>
            {
                // A null IsValid means no status was chosen. Both true and false pass this rule.
                if(!BackingData.IsValid.HasValue)
                {
                    return Strings.Get("T_TicketStatusRequired_IxleRiaCreation");
                }
                return null;
            });

            AddRule("OpenFeet", () =>
            {
                // Opening tank height is required only for valid tickets that are not
                // MeteredTicket objects and are not measured by truck meter. A missing
                // OpenTankMeasure counts as no value. The three rules after this one use the same
                // conditions for the other gauge fields.
                if (BackingData.OpenTankMeasure?.TotalInches == null && !IsLeaseMeteredTicket && 
                    BackingData.IsValid == true && BackingData.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.TruckMeter
                    )
                {
                    
                    return Strings.Get("T_OpenTankHeightRequired_IxleRiaCreation");
                }
                return null;
            });

            AddRule("OpenTemperature", () =>
            {
                if (BackingData.OpenTankMeasure?.Temperature == null && !IsLeaseMeteredTicket && 
                    BackingData.IsValid == true && BackingData.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.TruckMeter
                )
                {
                    return Strings.Get("T_OpenTankTempRequired_IxleRiaCreation");
                }
                return null;

            });

            AddRule("CloseFeet", () =>
            {
                if (BackingData.CloseTankMeasure?.TotalInches == null && !IsLeaseMeteredTicket && 
                    BackingData.IsValid == true && BackingData.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.TruckMeter
                )
                {
                    return Strings.Get("T_ClosingTankHeightRequired_IxleRiaCreation");
                }
                return null;
            });

            AddRule("CloseTemperature", () =>
            {
                if (BackingData.CloseTankMeasure?.Temperature == null && !IsLeaseMeteredTicket && 
                    BackingData.IsValid == true && BackingData.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.TruckMeter
                )
                {
                    return Strings.Get("T_ClosingTankTempRequired_IxleRiaCreation");
                }
                return null;
            });

            // Registered here so the grindout rules sit between the tank-gauge rules and the crude
            // type rule.
            AddGrindoutValidationRules();
            
            AddRule("Crude Type", () =>
            {
                // Crude type is required for every measurement method except LeaseMeter, whatever
                // the ticket status.
                int? crudeTypeId = BackingData.EffectiveCrudeTypeId;
                if (crudeTypeId == null && BackingData.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.LeaseMeter)
                {
                    return Strings.Get("T_CrudeTypeRequired_IxleRiaCreation");
                }
                return null;
            });

            AddMeteredTicketValidationRules();

            AddSealValidationRules();

            AddRule("HAZMAT Class", () =>
            {
                // Only trucking-company creators of valid tickets must give a material, either as
                // a MaterialId or as a non-blank other-material description.
                if (CreatorCompanyType == CompanyType.Trucking)
                {
                    if(BackingData.MaterialId == null && BackingData.OtherMaterialDescription.IsNullOrWhiteSpace() && BackingData.IsValid == true)
                    {
                        return Strings.Get("T_HazmatClassRequired_IxleRiaCreation");
                    }
                }
                
                return null;
            });

            AddRule("Trucking Company", () =>
            {
                if (BackingData.PrimaryTruckingCompanyId == null)
                {
                    return "Primary Trucking Company required";
                }

                return null;
            });

            AddRule("Driver", () =>
            {
                // Applies to every creator type except Trucking. The first name is checked first,
                // so when both names are empty, only the first-name message comes back.
                if (CreatorCompanyType != CompanyType.Trucking)
                {
                    if (string.IsNullOrEmpty(BackingData.DriverFirstName))
                    {
                        return "Driver First Name required";
                    }
                    if (string.IsNullOrEmpty(BackingData.DriverLastName))
                    {
                        return "Driver Last Name required";
                    }
                }
                return null;
            });

            AddRule("Cargo", () =>
            {
                // A trucking creator must pick cargo tanks. Other creator types skip this rule.
                if (CreatorCompanyType == CompanyType.Trucking)
                {
                    if (BackingData.CargoTanksId == null)
                    {
                        return Strings.Get("T_CargoRequired_IxleRiaCreation");
                    }
                }
                return null;
            });

            AddRule("Truck #", () =>
            {
                // Fails when a trucking creator's truck-metered ticket has no meter, resolved
                // through the ticket's truck.
                if (BackingData.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter && CreatorCompanyType == CompanyType.Trucking && Meter == null)
                {
                    return Strings.Get("T_TruckMeterRequired_IxleRiaCreation");
                }
                return null;
            });

            AddRule("Truck #", () =>
            {
                // A truck can be given either as a selected TruckId or as a manually typed number.
                // Only one of the two is needed.
                if (CreatorCompanyType == CompanyType.Trucking)
                {
                    if (BackingData.TruckId == null && string.IsNullOrWhiteSpace(BackingData.ManualTruckNumber))
                    {
                        return Strings.Get("T_TruckNumberRequired_TruckAndTrailerNumber");
                    }
                }
                return null;
            });

            AddRule("Destination", () =>
            {
                // Producers never need a destination, and other creators need one only on valid
                // tickets.
                if (BackingData.IsValid == true && CreatorCompanyType != CompanyType.Producer)
                {
                    // A Destination object fails if it has neither a description nor a
                    // delivery-location account id. One of the two is enough.
                    if (BackingData.Destination == null || (BackingData.Destination.DestinationDesc.IsNullOrWhiteSpace() && 
                                                            BackingData.Destination.DeliveryLocationAccountOfId == null)
                    )
                    {
                        return Strings.Get("T_DestinationRequired_IxleRiaCreation");
                    }

                }
                return null;
            });

            AddRule("Lease Comment", () =>
            {
                var text = BackingData.Comment?.Comments;
                // Only an explicitly invalid ticket (IsValid == false) needs a lease comment. A
                // null status does not trigger this rule.
                if (BackingData.IsValid == false && text.IsNullOrWhiteSpace())
                {
                    return Strings.Get("T_LeaseCommentsRequired_IxleRiaCreation");
                }
                return null;
            });
        }

        /// <summary>
        /// Add the rules that deal with what are optional when the tank is considered empty.
        /// </summary>
        private void AddGrindoutValidationRules()
        {
            // Each rule in this group applies only to valid tickets measured by ManualGauging.
            // Metered tickets read grindout values from ValidTank inside the metered rules
            // instead.
            AddRule("Obs Grav.", () =>
            {
                bool isNewTicket = BackingData.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging && BackingData.IsValid == true;

                // A missing ValidTank counts as a missing observed gravity.
                if (isNewTicket && BackingData.ValidTank?.ObsGravity == null)
                {
                    return Strings.Get("T_ObsGravityRequired_IxleRiaCreation");
                }
                return null;
            });

            AddRule("Obs Temp.", () =>
            {
                bool isNewTicket = BackingData.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging && BackingData.IsValid == true;

                if (isNewTicket && BackingData.ValidTank?.ObsTemp == null)
                {
                    return Strings.Get("T_ObsTempRequired_IxleRiaCreation");
                }
                return null;
            });

            // Checks that BS&W is present first, then that it is at most 100. For example, 100
            // passes, while 120 returns the formatted "less than" message with 100.
            AddRule("BS&W %", () =>
            {
                const int BSWMax = 100;
                if (BackingData.IsValid == true && BackingData.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging)
                {
                    if (BackingData.ValidTank?.BswPercentage == null)
                    {
                        return Strings.Get("T_BSWRequired_IxleRiaCreation");
                    }
                }

                // Only runs when the null check above passed, because a failed null check has
                // already returned.
                if (BackingData.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging)
                {
                    if (BackingData.IsValid == true && BackingData.ValidTank?.BswPercentage > BSWMax)
                    {
                        return Strings.Format("T_BswLessThan_ObsBswView", BSWMax);
                    }
                }
                return null;
            });

            // The depth is required on valid manual-gauging tickets, with no range check.
            AddRule("BS&W Depth", () =>
            {
                if (BackingData.IsValid == true && BackingData.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.ManualGauging)
                {
                    if (BackingData.ValidTank?.BswDepthInInches == null)
                    {
                        return Strings.Get("T_BSWDepthRequired_IxleRiaCreation");
                    }
                }
                return null;
            });
        }

        /// <summary>
        /// Add the rules that are based on seal entries.
        /// </summary>
        private void AddSealValidationRules()
        {
            // The rules below call Any on Seals, so Seals must be non-null or Any throws. A valid,
            // non-metered ticket needs a sales-valve seal of type Open.
            AddRule("Tank Sales ValveOpen", () =>
            {
                if(BackingData.IsValid == true)
                {
                    if (!IsLeaseMeteredTicket && !BackingData.Seals.Any(item => item.SealType == SealTypes.Open && item.ValveType == ValveTypes.Sales))
                    {
                        return Strings.Get("T_SalesSealOffNumRequired_IxleRiaCreation");
                    }
                }

                return null;
            });

            AddRule("Tank Sales ValveClose", () =>
            {
                if(BackingData.IsValid == true)
                {
                    // A sales-valve seal of type Close is required under the same conditions as
                    // the Open seal above.
                    if (!IsLeaseMeteredTicket && !BackingData.Seals.Any(item => item.SealType == SealTypes.Close && item.ValveType == ValveTypes.Sales))
                    {
                        return Strings.Get("T_SalesSealOnNumRequired_IxleRiaCreation");
                    }

                }
                return null;
            });

            // The left, right and production valve rules below apply whatever the ticket status
            // is. A valve needs a Close seal only once an Open seal exists for that same valve
            // type, and a valve with no Open seal passes.
            AddRule("Left Eq./ Overflow ValveClose", () =>
            {
                if (BackingData.Seals.Any(item => item.SealType == SealTypes.Open && item.ValveType == ValveTypes.EqualizationOverflowLeft))
                {
                    if (!BackingData.Seals.Any(item => item.SealType == SealTypes.Close && item.ValveType == ValveTypes.EqualizationOverflowLeft))
                    {
                        return Strings.Get("T_LeftOverflowValveRequired_IxleRiaCreation");
                    }
                }
                return null;
            });

            AddRule("Right Eq./ Overflow ValveClose", () =>
            {
                if (BackingData.Seals.Any(item => item.SealType == SealTypes.Open && item.ValveType == ValveTypes.EqualizationOverflowRight))
                {
                    if (!BackingData.Seals.Any(item => item.SealType == SealTypes.Close && item.ValveType == ValveTypes.EqualizationOverflowRight))
                    {
                        return Strings.Get("T_RightOverflowValveRequired_IxleRiaCreation");
                    }
                }
                return null;
            });

            AddRule("Production Inlet ValveClose", () =>
            {
                if (BackingData.Seals.Any(item => item.SealType == SealTypes.Open && item.ValveType == ValveTypes.Production))
                {
                    if (!BackingData.Seals.Any(item => item.SealType == SealTypes.Close && item.ValveType == ValveTypes.Production))
                    {
                        return Strings.Get("T_ProductionValveOnSealRequried_IxleRiaCreation");
                    }
                }
                return null;
            });
        }

        /// <summary>
        /// Add the rules that deal with anything that is needed when the measurement method is metered.
        /// </summary>
        private void AddMeteredTicketValidationRules()
        {
            // Lease-meter and truck-meter tickets need a transaction number. ManualGauging tickets
            // skip this rule.
            AddRule("Transaction Number", () =>
            {
                if (BackingData.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter || BackingData.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter)
                {
                    if (BackingData.MeterTransactionNumber.IsNullOrWhiteSpace())
                    {
                        return Strings.Get("T_MeterTransNumberRequired_IxleRiaCreation");
                    }
                }
                return null;
            });

            AddRule("Meter Observed Temp", () =>
            {
                // The range is inclusive: -30 and 200 pass, and -31 or 201 fail with the matching
                // bound in the message.
                int lowerRange = -30;
                int upperRange = 200;
                // When the meter records observed temperature, the reading is taken from
                // MeterMeasure. Otherwise, a truck-metered ticket whose meter requires grindout is
                // checked against the tank's observed temperature in ValidTank. The else-if means
                // only one source is ever checked.
                if(Meter?.HasObsTemp == true && BackingData.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.ManualGauging)
                {
                    var response = GetWhyIsntValidEntry(BackingData.MeterMeasure?.ObsTemperature, Strings.Get("T_ObsTemp_IxleRiaCreation"), lowerRange, upperRange);
                    if(!response.Succeeded)
                    {
                        return response.Message;
                    }
                }
                else if (Meter?.GrindoutRequired == true && BackingData.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter)
                {
                    var response = GetWhyIsntValidEntry(BackingData.ValidTank?.ObsTemp, Strings.Get("T_ObsTemp_IxleRiaCreation"), lowerRange, upperRange);
                    if(!response.Succeeded)
                    {
                        return response.Message;
                    }
                }

                return null;
            });

            AddRule("Specific Grav", () =>
            {
                if(Meter?.HasSpecificGravity == true && BackingData.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.ManualGauging)
                {
                    // Specific gravity must lie between 0.5 and 1.0 inclusive. It may be empty
                    // unless the ticket is valid.
                    var response = GetWhyIsntValidEntry(BackingData.MeterMeasure?.SpecificGravity, Strings.Get("T_SpecificGrav_IxleRiaCreation"), 0.5m, 1.0m);
                    if(!response.Succeeded)
                    {
                        return response.Message;
                    }
                }

                return null;
            });

            AddRule("Observed Grav", () =>
            {
                int lowerRange = 9;
                int upperRange = 99;
                // Observed gravity is checked in the range 9 to 99, using the same source choice
                // as observed temperature: a MeterMeasure reading first, and otherwise ValidTank
                // for truck-meter grindout.
                if(Meter?.HasObsGravity == true && BackingData.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.ManualGauging)
                {
                    var response = GetWhyIsntValidEntry(BackingData.MeterMeasure?.ObsGravity, Strings.Get("T_ObsGrav_IxleRiaCreation"), lowerRange, upperRange);
                    if(!response.Succeeded)
                    {
                        return response.Message;
                    }
                }
                else if (Meter?.GrindoutRequired == true && BackingData.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter)
                {
                    var response = GetWhyIsntValidEntry(BackingData.ValidTank?.ObsGravity, Strings.Get("T_ObsGrav_IxleRiaCreation"), lowerRange, upperRange);
                    if(!response.Succeeded)
                    {
                        return response.Message;
                    }
                }
                return null;
            });

            AddRule("Corrected Grav", () =>
            {
                int lowerRange = 9;
                int upperRange = 99;
                // Corrected gravity uses the same range of 9 to 99, but it is only read from
                // MeterMeasure and has no grindout fallback.
                if(Meter?.HasActualGravity == true && BackingData.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.ManualGauging)
                {
                    var response = GetWhyIsntValidEntry(BackingData.MeterMeasure?.ActualGravity, Strings.Get("T_CorrectedGrav_IxleRiaCreation"), lowerRange, upperRange);
                    if(!response.Succeeded)
                    {
                        return response.Message;
                    }
                }

                return null;
            });

            AddRule("Average Temp", () =>
            {
                int lowerRange = -30;
                int upperRange = 200;
                // The average temperature range of -30 to 200 matches the observed temperature
                // rule.
                if(Meter?.HasAverageTemp == true && BackingData.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.ManualGauging)
                {
                    var response = GetWhyIsntValidEntry(BackingData.MeterMeasure?.AverageTemp, Strings.Get("T_AverageTemp_IxleRiaCreation"), lowerRange, upperRange);
                    if(!response.Succeeded)
                    {
                        return response.Message;
                    }
                }

                return null;
            });

            AddRule("Open Meter", () =>
            {
                if(Meter?.HasOpenMeter == true && BackingData.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.ManualGauging)
                {
                    // A lower bound of 0 and no upper bound rule out negative readings.
                    var response = GetWhyIsntValidEntry(BackingData.MeterMeasure?.OpenMeter, Strings.Get("T_OpenMeter_IxleRiaCreation"), 0);
                    // The digit-count check runs only on a reading that passed the empty and range
                    // checks. This keeps the first failure's message.
                    if(response.Succeeded)
                    {
                        response = ValidateDecimalEntry(BackingData.MeterMeasure?.OpenMeter, Strings.Get("T_OpeningMeterReading_MeterDetails"));
                    }
                    if(!response.Succeeded)
                    {
                        return response.Message;
                    }
                }
                return null;
            });

            AddRule("Close Meter", () =>
            {
                if (Meter?.HasCloseMeter == true && BackingData.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.ManualGauging)
                {
                    // Same two-step check as the open meter reading, applied to the close reading.
                    var response = GetWhyIsntValidEntry(BackingData.MeterMeasure?.CloseMeter, Strings.Get("T_CloseMeter_IxleRiaCreation"), 0);
                    if (response.Succeeded)
                    {
                        response = ValidateDecimalEntry(BackingData.MeterMeasure?.CloseMeter, Strings.Get("T_Closing Meter Reading_MeterDetails"));
                    }
                    if (!response.Succeeded)
                    {
                        return response.Message;
                    }
                }
                return null;
            });

            // A second rule named "Close Meter" compares the two readings. It runs only when the
            // meter has both open and close readings and the method is not ManualGauging.
            AddRule("Close Meter", () =>
            {
                if (Meter?.HasOpenMeter == true)
                {
                    if (Meter?.HasCloseMeter == true && BackingData.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.ManualGauging)
                    {
                        // The response is built by setting Succeeded and Message below. When both
                        // checks fail, the second message overwrites the first.
                        var response = GeneralResponse.SuccessfulResponse;
                        // The lifted comparison is false if either reading is null, so missing
                        // readings are left to the emptiness rules. For example, open 500 and
                        // close 500 fails because the close reading must be greater.
                        if (BackingData.MeterMeasure?.CloseMeter <= BackingData.MeterMeasure?.OpenMeter)
                        {
                            response.Succeeded = false;
                            response.Message = Strings.Format("T_MustBeGreater_MeterDetails", Strings.Get("T_CloseMeter_IxleRiaCreation"), Strings.Get("T_OpenMeter_IxleRiaCreation"));
                        }

                        // The allowed difference is 100,000, or 100,000 × 42 = 4,200,000 when the
                        // meter has gallons. For example, open 0 and close 150,000 fails unless
                        // HasGallons is true.
                        decimal max = 100000;
                        if (Meter?.HasGallons == true)
                        {
                            max *= 42;
                        }

                        // A null on either side makes the difference null, and the comparison
                        // false. A negative difference, as with close below open, never trips this
                        // check.
                        if (BackingData.MeterMeasure?.CloseMeter - BackingData.MeterMeasure?.OpenMeter > max)
                        {
                            response.Succeeded = false;
                            response.Message = Strings.Format("T_MinusCannotBeGreater_MeterDetails", Strings.Get("T_CloseMeter_IxleRiaCreation"), Strings.Get("T_OpenMeter_IxleRiaCreation"), max.ToString("0,000"));
                        }

                        if (!response.Succeeded)
                        {
                            return response.Message;
                        }
                    }
                }
                return null;
            });


            AddRule("Gross Volume", () =>
            {
                if (Meter?.HasGrossVolume == true && BackingData.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.ManualGauging)
                {
                    decimal maxParam;
                    // A meter tied to a well allows up to 1,000,000, and any other meter allows up
                    // to 15,000. For example, 20,000 fails only for a meter without a WellId.
                    maxParam = Meter.WellId != null ? 1000000 : 15000;
                    var response = GetWhyIsntValidEntry(BackingData.MeterMeasure?.GrossVolume, Strings.Get("T_GrossVol_IxleRiaCreation"), 0, maxParam);
                    if(response.Succeeded)
                    {
                        response = ValidateDecimalEntry(BackingData.MeterMeasure?.GrossVolume, Strings.Get("T_GrossVolume_MeterDetails"));
                    }
                    if(!response.Succeeded)
                    {
                        return response.Message;
                    }
                }
                return null;
            });
            // A producer's truck-metered valid ticket needs at least one of gross or net volume.
            // This is independent of the meter's HasGrossVolume flag above.
            AddRule("Gross Volume", () =>
            {
                if (BackingData.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter && CreatorCompanyType == CompanyType.Producer)
                {
                    if (BackingData.MeterMeasure?.GrossVolume == null && BackingData.MeterMeasure?.NetVolume == null && BackingData.IsValid == true)
                    {
                        return "Either Gross or Net Volume must be entered";
                    }
                }
                return null;
            });

            AddRule("Meter BS&W %", () =>
            {
                // Both status branches set the same maximum of 100.
                int maxParam;
                if (BackingData.IsValid == true)
                {
                    maxParam = 100;
                }
                else
                {
                    maxParam = 100;
                }
                // The source choice matches the other grindout fallbacks: Bsw from MeterMeasure
                // when the meter records it, and otherwise BswPercentage from ValidTank for
                // truck-meter grindout. Both are checked from 0 to 100.
                if(Meter?.HasBSW == true && BackingData.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.ManualGauging)
                {
                    var response = GetWhyIsntValidEntry(BackingData.MeterMeasure?.Bsw, "BS&W %", 0, maxParam);
                    if(!response.Succeeded)
                    {
                        return response.Message;
                    }
                }
                else if (Meter?.GrindoutRequired == true && BackingData.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter)
                {
                    var response = GetWhyIsntValidEntry(BackingData.ValidTank?.BswPercentage, "BS&W %", 0, maxParam);
                    if(!response.Succeeded)
                    {
                        return response.Message;
                    }
                }

                return null;
            });

            AddRule("Meter BS&W Depth", () =>
            {
                // A valid, non-manual ticket whose meter requires grindout needs a tank BS&W
                // depth. A missing meter counts as not requiring grindout.
                if (BackingData.IsValid == true && BackingData.ValidTank?.BswDepthInInches == null && (Meter?.GrindoutRequired ?? false) && BackingData.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.ManualGauging)
                {
                    return Strings.Get("T_BSWDepthRequired_IxleRiaCreation");
                }
                return null;
            });

            AddRule("Meter Meter Factor", () =>
            {
                // The meter factor is checked when either the load request is a meter proving load
                // or the meter records a factor. It must lie between 0.5 and 1.5 inclusive.
                if (LoadRequest?.IsMeterProvingLoad == true || Meter?.HasMeterFactor == true)
                {
                    if (BackingData.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.ManualGauging)
                    {
                        var response = GetWhyIsntValidEntry(BackingData.MeterMeasure?.MeterFactor, Strings.Get("T_MeterFactor_IxleRiaCreation"), 0.5m, 1.5m);
                        if(!response.Succeeded)
                        {
                            return response.Message;
                        }
                    }
                }

                return null;
            });

            AddRule("Net Volume", () =>
            {
                if(Meter?.HasNetVolume == true && BackingData.IxleRiaMeasurementMethod != IxleRiaMeasurementMethod.ManualGauging)
                {
                    decimal maxParam;
                    // The net volume limit rule is the same as for gross volume: 1,000,000 for a
                    // meter with a WellId and 15,000 otherwise.
                    maxParam = Meter != null && Meter.WellId != null ? 1000000 : 15000;
                    var response = GetWhyIsntValidEntry(BackingData.MeterMeasure?.NetVolume, Strings.Get("T_NetVol_IxleRiaCreation"), 0, maxParam);
                    if(response.Succeeded)
                    {
                        response = ValidateDecimalEntry(BackingData.MeterMeasure?.NetVolume, Strings.Get("T_NetBarrels_MeterDetails"));
                    }
                    if(!response.Succeeded)
                    {
                        return response.Message;
                    }
                }
                return null;
            });

            AddRule("Witness Comment", () =>
            {
                // A witness comment is required only for a MeteredTicket on a meter proving load.
                // A missing Witness object fails the same way as a blank comment.
                if (LoadRequest?.IsMeterProvingLoad == true && BackingData is MeteredTicket)
                {
                    if (string.IsNullOrWhiteSpace(BackingData.Witness?.Comments))
                    {
                        return Strings.Get("T_WitnessCommentRequired_IxleRiaCreation");
                    }
                }
                return null;
            });

        }

        /// <summary>
        /// Runs up to three checks in turn: empty, then below the lower bound, then above the upper
        /// bound. Each later check is skipped once one has failed, so the first failure's message
        /// is returned. Null bounds turn their check off.
        /// </summary>
        private GeneralResponse GetWhyIsntValidEntry(decimal? item, string propertyName, decimal? inclusiveLowerRange = null, decimal? inclusiveUpperRange = null)
        {
            GeneralResponse response = new GeneralResponse { Succeeded = true };

            // A null value fails only when the ticket is valid. Otherwise, null passes, and the
            // range checks below skip it because they need a value.
            if(IsCheckingEmptyEntries && item == null)
            {
                response.Succeeded = false;
                response.Message = Strings.Format("T_CannotBeEmpty_MeterDetails", propertyName);
            }
            string format = "#,###.####";
            if (inclusiveLowerRange != null && response.Succeeded && inclusiveLowerRange != null && item != null && item < inclusiveLowerRange)
            {
                response.Succeeded = false;
                response.Message = Strings.Format("T_MustBeAtLeast_MoreDetails", propertyName, inclusiveLowerRange.Value.ToString(format));
            }
            // For example, a value of 250 with an upper bound of 200 fails, and the bound is
            // formatted with "#,###.####" as 200.
            if (response.Succeeded && inclusiveUpperRange != null && item != null && item > inclusiveUpperRange)
            {
                response.Succeeded = false;
                response.Message = Strings.Format("T_CannotBeGreaterThan_MoreDetails", propertyName, inclusiveUpperRange.Value.ToString(format));
            }

            return response;
        }

        /// <summary>
        /// HasValidated is set before the base validation runs, so it reads true even if that
        /// validation fails.
        /// </summary>
        public override GeneralResponse Validate()
        {
            HasValidated = true;
            return base.Validate();
        }

        /// <summary>
        /// A non-null value is turned into text and handed to the string overload for digit
        /// counting. A null value fails only when empty entries are being checked, and passes
        /// otherwise.
        /// </summary>
        private GeneralResponse ValidateDecimalEntry(decimal? value, string entryName)
        {
            GeneralResponse result = new GeneralResponse { Succeeded = true };
            if (value != null)
            {
                var stringValue = value.ToString();
                result = ValidateDecimalEntry(stringValue, entryName);
            }
            else if (IsCheckingEmptyEntries)
            {
                if(value == null)
                {
                    result.Succeeded = false;
                    result.Message = Strings.Format("T_CannotBeEmpty_MeterDetails", entryName);
                }
            }
            return result;
        }

        private GeneralResponse ValidateDecimalEntry(string value, string entryName)
        {
            GeneralResponse result = new GeneralResponse { Succeeded = true};
            // Splits the text form of the number at the point: the first part holds the whole
            // digits and the second part, if present, holds the fractional digits.
            var split = value.Split('.');
            // More than 12 whole digits fails. For example, "1234567890123.5" has 13 characters
            // before the point and is rejected.
            if (split[0].Length > DecimalEntryMaxPrecision - DecimalEntryMaxScale)
            {
                result.Succeeded = false;
                result.Message = Strings.Format("T_WholeNumberExceeds_MoreDetails", entryName, (DecimalEntryMaxPrecision - DecimalEntryMaxScale));
            }
            if (result.Succeeded)
            {
                // The fractional part is checked only when the whole part passed. More than 16
                // characters after the point fails, and a value with no point has no second part
                // to check.
                if (split.Length > 1 && split[1].Length > DecimalEntryMaxScale)
                {
                    result.Succeeded = false;
                    result.Message = Strings.Format("T_DecimalNumberExceeds_MoreDetails", entryName, DecimalEntryMaxScale);
                }
            }
            return result;
        }
    }
}
