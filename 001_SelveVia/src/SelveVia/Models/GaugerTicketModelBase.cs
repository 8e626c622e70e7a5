/*
 * Holds one gauging ticket: the well or tank it is for, the material and measurement readings,
 * valve seal numbers, witness details, gauger name and timing ticks. LocalTimeZoneId gets an
 * IFinder from Container and looks up a well, either directly or through a tank, to pick a time
 * zone id. If no well or zone is found, it uses TimeZoneData.DefaultTimeZoneId. Seal numbers are
 * stored as fifteen separate string properties. Seals turns them into a new list of typed Seal
 * objects, and ClearSeals sets the same fifteen to null. The obsolete seal properties forward to
 * the Left-valve properties, so old and new names read and write the same value.
 */
using System;
using System.Collections.Generic;
using SelveVia.Interfaces;

namespace SelveVia.Models
{
    public class GaugerTicketModelBase
    {
        public bool HasBeenSent { get; set; }

        public int? ServerKey { get; set; }

        public int? ParentLoadRequest { get; set; }

        public int? PurchasingCompany { get; set; }

        public int CreatedByCompanyId { get; set; }

        /// <summary>
        /// Computed again on every read, with no caching. Each access can call the finder up to
        /// twice, once for the tank and once for its well.
        /// </summary>
        public int LocalTimeZoneId
        {
            get
            {
                var lTimeZoneId = TimeZoneData.DefaultTimeZoneId;
                var lWell = default(Well);
                // Well wins over Tank: if Well is a positive key, Tank is never looked at.
                // Example: Well null and Tank 7 looks up tank 7, then the well named by its
                // WellId.
                if (Well.HasValue && Well > 0)
                {
                    lWell = Container.Get<IFinder>().GetWellByKey(Well);
                }
                else if (Tank.HasValue && Tank > 0)
                {
                    var lTank = Container.Get<IFinder>().GetTankByKey(Tank);
                    // A tank key that finds no tank leaves lWell null, so the default zone id is
                    // returned.
                    if (lTank != null)
                    {
                        lWell = Container.Get<IFinder>().GetWellByKey(lTank.WellId);
                    }
                }

                // A well that is found but has no TimeZoneId also falls back to the default.
                if (lWell != null && lWell.TimeZoneId.HasValue)
                {
                    lTimeZoneId = lWell.TimeZoneId.Value;
                }
                return lTimeZoneId;
            }
        }

        public int? Well { get; set; }

        public int? Tank { get; set; }

        public int? MaterialId { get; set; }

        public string OtherMaterialDescription { get; set; }

        public int? NumberOfCargoTanks { get; set; }

        public decimal? ObservedGravity { get; set; }

        public decimal? ObservedTemperature { get; set; }

        public decimal? BswPercentage { get; set; }

        /// <summary>
        /// Obsolete with error set to true, so any use in code fails to compile. It converts on the
        /// fly: 2.5 inches reads as 10 quarter-inches, and setting 10 stores 2.5. A null value
        /// stays null both ways.
        /// </summary>
        [Obsolete("BswDepthInInches was added in Gauger 5.0, we should move to that", true)]
        public decimal? BswDepthInQuarterInches
        {
            get { return BswDepthInInches * 4; }
            set { BswDepthInInches = value / 4; }
        }

        public decimal? BswDepthInInches { get; set; }

        public string SalesValveOpenSeal { get; set; }

        public string ProductionValveExistingSeal { get; set; }

        public string ProductionValveCloseSeal { get; set; }

        /// <summary>
        /// Only a warning-level alias. Reads and writes go to the Left-valve property, so the
        /// Right-valve seal can't be reached through this name.
        /// </summary>
        [Obsolete("Use EqualizingOverflowValveLeftExistingSeal")]
        public string EqualizingOverflowValveExistingSeal
        {
            get => EqualizingOverflowLeftValveExistingSeal;
            set => EqualizingOverflowLeftValveExistingSeal = value;
        }

        public string EqualizingOverflowLeftValveExistingSeal { get; set; }

        public string EqualizingOverflowRightValveExistingSeal { get; set; }

        /// <summary>
        /// Same aliasing as the existing-seal alias: it maps only to the Left-valve closing seal.
        /// </summary>
        [Obsolete("Use EqualizingOverflowLeftValveClosingSeal")]
        public string EqualizingOverflowValveClosingSeal
        {
            get => EqualizingOverflowLeftValveClosingSeal;
            set => EqualizingOverflowLeftValveClosingSeal = value;
        }

        public string EqualizingOverflowLeftValveClosingSeal { get; set; }

        public string EqualizingOverflowRightValveClosingSeal { get; set; }

        public string RecycleValveExistingSeal { get; set; }

        public string RecycleValveClosingSeal { get; set; }

        public string DrainValveExistingSeal { get; set; }

        public string SalesValveCloseSeal { get; set; }

        public string ProductionValveOpenSeal { get; set; }

        /// <summary>
        /// Maps only to the Left-valve opening seal. The Right-valve opening seal has no old-style
        /// name.
        /// </summary>
        [Obsolete("Use EqualizingOverflowLeftValveOpeningSeal")]
        public string EqualizingOverflowValveOpeningSeal
        {
            get => EqualizingOverflowLeftValveOpeningSeal;
            set => EqualizingOverflowLeftValveOpeningSeal = value;
        }

        public string EqualizingOverflowLeftValveOpeningSeal { get; set; }

        public string EqualizingOverflowRightValveOpeningSeal { get; set; }

        public string RecycleValveOpeningSeal { get; set; }

        /// <summary>
        /// Built fresh on every read, so changing a returned Seal does not change these properties.
        /// Entries are added even when their value is null, so the list always has fifteen items,
        /// each marked hand-written.
        /// </summary>
        public IEnumerable<Seal> Seals
        {
            get
            {
                return new List<Seal>
                    {
                        new Seal { SealValue = SalesValveOpenSeal, SealType = Dto.SealTypes.Open, ValveType = Dto.ValveTypes.Sales, IsHandWritten = true },
                        new Seal { SealValue = ProductionValveExistingSeal, SealType = Dto.SealTypes.Existing, ValveType = Dto.ValveTypes.Production, IsHandWritten = true },
                        new Seal { SealValue = ProductionValveCloseSeal, SealType = Dto.SealTypes.Close, ValveType = Dto.ValveTypes.Production, IsHandWritten = true },
                        new Seal { SealValue = EqualizingOverflowLeftValveExistingSeal, SealType = Dto.SealTypes.Existing, ValveType = Dto.ValveTypes.EqualizationOverflowLeft, IsHandWritten = true },
                        new Seal { SealValue = EqualizingOverflowLeftValveClosingSeal, SealType = Dto.SealTypes.Close, ValveType = Dto.ValveTypes.EqualizationOverflowLeft, IsHandWritten = true },
                        new Seal { SealValue = EqualizingOverflowRightValveExistingSeal, SealType = Dto.SealTypes.Existing, ValveType = Dto.ValveTypes.EqualizationOverflowRight, IsHandWritten = true },
                        new Seal { SealValue = EqualizingOverflowRightValveClosingSeal, SealType = Dto.SealTypes.Close, ValveType = Dto.ValveTypes.EqualizationOverflowRight, IsHandWritten = true },
                        new Seal { SealValue = RecycleValveExistingSeal, SealType = Dto.SealTypes.Existing, ValveType = Dto.ValveTypes.Recycle, IsHandWritten = true },
                        new Seal { SealValue = RecycleValveClosingSeal, SealType = Dto.SealTypes.Close, ValveType = Dto.ValveTypes.Recycle, IsHandWritten = true },
                        new Seal { SealValue = DrainValveExistingSeal, SealType = Dto.SealTypes.Existing, ValveType = Dto.ValveTypes.Drain, IsHandWritten = true },
                        
                        new Seal { SealValue = SalesValveCloseSeal, SealType = Dto.SealTypes.Close, ValveType = Dto.ValveTypes.Sales, IsHandWritten = true },
                        new Seal { SealValue = ProductionValveOpenSeal, SealType = Dto.SealTypes.Open, ValveType = Dto.ValveTypes.Production, IsHandWritten = true },

                        new Seal { SealValue = EqualizingOverflowLeftValveOpeningSeal, SealType = Dto.SealTypes.Open, ValveType = Dto.ValveTypes.EqualizationOverflowLeft, IsHandWritten = true },
                        new Seal { SealValue = EqualizingOverflowRightValveOpeningSeal, SealType = Dto.SealTypes.Open, ValveType = Dto.ValveTypes.EqualizationOverflowRight, IsHandWritten = true },
                        new Seal { SealValue = RecycleValveOpeningSeal, SealType = Dto.SealTypes.Open, ValveType = Dto.ValveTypes.Recycle, IsHandWritten = true },
                    };
            }
        }

        public decimal? OpeningTankInches { get; set; }

        public decimal? OpeningTankTemperature { get; set; }

        public string Comments { get; set; }

        public string Witness { get; set; }

        public string SendToWitnessEmail { get; set; }

        /// <summary>
        /// Kept as a long tick count rather than a DateTime, like TicketSaveTimeUtcTicks. It is
        /// zero when never set.
        /// </summary>
        public long TicketStartTimeUtcTicks { get; set; }

        public long TicketSaveTimeUtcTicks { get; set; }

        public int? CrudeType { get; set; }

        /// <summary>
        /// A plain settable flag. Nothing in this class computes or checks it.
        /// </summary>
        public bool IsValid { get; set; }

        public string GaugerFirstName { get; set; }

        public string GaugerLastName { get; set; }

        /// <summary>
        /// Clears exactly the fifteen properties that Seals reads. Afterwards Seals still returns
        /// fifteen entries, each with a null SealValue. The obsolete aliases need no separate
        /// clearing because they share the Left-valve storage.
        /// </summary>
        public void ClearSeals()
        {
            SalesValveOpenSeal = null;
            ProductionValveExistingSeal = null;
            ProductionValveCloseSeal = null;
            EqualizingOverflowLeftValveExistingSeal = null;
            EqualizingOverflowLeftValveClosingSeal = null;
            EqualizingOverflowRightValveExistingSeal = null;
            EqualizingOverflowRightValveClosingSeal = null;
            DrainValveExistingSeal = null;
            RecycleValveExistingSeal = null;
            RecycleValveClosingSeal = null;
            SalesValveCloseSeal = null;
            ProductionValveOpenSeal = null;
            EqualizingOverflowLeftValveOpeningSeal = null;
            EqualizingOverflowRightValveOpeningSeal = null;
            RecycleValveOpeningSeal = null;
        }
    }
}
