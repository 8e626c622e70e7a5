/*
 * Holds a tank depth reading as three picker indexes: feet, whole inches and a fractional inch
 * counted in steps of 1/IncrementDenominator, with -1 in all three meaning no reading.
 * TotalSelectedInches converts between those indexes and a decimal inch value, and every index
 * change invokes AnyDepthIndexChanged and refreshes IsAboveSalesLine. Setting TankId or Tank looks
 * up the tank and its tank type through IFinder, which sets the increment denominator and the
 * default maximum height. GetAvailableValues and GetAvailableValuesHalfInchResolution derive feet,
 * inch and fraction limits from that maximum height and the current selection.
 */
using SelveVia.Interfaces;
using SelveVia.Models;
using SelveVia.Models.Enums;
using SelveVia.ViewModels;
using System;
using Container = SelveVia.Container;

namespace IxleRia.ViewModels
{
    public class DepthViewModelRtm : ViewModel, IDepthViewModel
    {
        private Tank tank;
        private TankType tankType;
        private int selectedFeetIndex;
        private int selectedInchesIndex;
        private int selectedFractionalInch;
        const int defaultIncrement = 4;
        /// <summary>
        /// Once assigned through MaxHeightInQuarterInches it replaces the tank-type height; the
        /// setter takes a non-nullable decimal, so the override cannot be cleared again.
        /// </summary>
        decimal? overridingHeightInQuarterInches;

        /// <summary>
        /// -1 means no tank, and UpdateToTankId skips the lookup for it; the Tank setter stores 0
        /// for a null tank, and 0 is still looked up.
        /// </summary>
        private int tankId=-1;

        public bool ShowMinDepth { get { return Get<bool>(); } set { Set(value); } }

        /// <summary>
        /// Invoked on every index set, so assigning TotalSelectedInches fires it three times.
        /// </summary>
        public Action AnyDepthIndexChanged { get; set; }

        public int IncrementDenominator { get { return Get<int>(); } set { Set(value); } }

        [DependsOn(nameof(IncrementDenominator))]
        public string FractionalType
        {
            get
            {
                // Only 4 and 8 are supported; any other denominator, including one taken from a
                // tank, throws here.
                switch (IncrementDenominator)
                {
                    case 4:
                        return "Quarter";
                    case 8:
                        return "Eighth";
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        public decimal? TotalSelectedInches
        {
            get
            {
                // Null only when all three indexes are -1; if just some are -1, those count as 0.
                if (SelectedFeetIndex == -1 && SelectedInchesIndex == -1 && SelectedFractionInchesIndex == -1)
                {
                    return null;
                }
                else
                {
                    // Example with denominator 4: feet 3, inches 5, fraction 2 gives 36 + 5 + 2/4
                    // = 41.5.
                    return ((Math.Max(0, selectedFeetIndex * 12) + Math.Max(0, selectedInchesIndex)) + (decimal)Math.Max(0, selectedFractionalInch) / IncrementDenominator);
                }
            }
            set
            {
                const int inchesPerFoot = 12;

                // Captured before the indexes change so the notification below fires only on a
                // real change in value.
                var previousTotal = TotalSelectedInches;
                if (value != null)
                {
                    var feet = (int)(value / inchesPerFoot);
                    var remainder = (decimal)value - (feet * inchesPerFoot);//math, so.....we need to multiply feet by 12, to get back to inches, from which we can compare remainder

                    var inches = (int)remainder;

                    // Truncates toward the step below: with denominator 4, 41.3 gives feet 3,
                    // inches 5 and fraction (int)(0.3 * 4) = 1, which reads back as 41.25.
                    var fraction = (int)((remainder - inches) * IncrementDenominator);

                    SelectedFeetIndex = feet;
                    SelectedInchesIndex = inches;
                    SelectedFractionInchesIndex = fraction;
                }
                else
                {
                    SelectedFeetIndex = -1;
                    SelectedInchesIndex = -1;
                    SelectedFractionInchesIndex = -1;
                }

                if (previousTotal != value)
                {
                    NotifyPropertyChanged(nameof(TotalSelectedInches));
                }
            }
        }

        public int SelectedFeetIndex
        {
            get
            {
                return selectedFeetIndex;
            }
            set
            {
                SetProperty(ref selectedFeetIndex, value);

                AnyDepthIndexChanged?.Invoke();

                NotifyPropertyChanged(nameof(IsAboveSalesLine));
            }
        }

        public int SelectedInchesIndex
        {
            get
            {
                return selectedInchesIndex;
            }
            set
            {
                SetProperty(ref selectedInchesIndex, value);

                AnyDepthIndexChanged?.Invoke();

                NotifyPropertyChanged(nameof(IsAboveSalesLine));
            }
        }

        public int SelectedFractionInchesIndex
        {
            get
            {
                return selectedFractionalInch;
            }
            set
            {
                SetProperty(ref selectedFractionalInch, value);

                AnyDepthIndexChanged?.Invoke();

                NotifyPropertyChanged(nameof(IsAboveSalesLine));
            }
        }


        public int TankId
        {
            get => tankId;
            set
            {
                // UpdateToTankId runs only when the id actually changes.
                if (SetProperty(ref tankId, value))
                {
                    UpdateToTankId();
                }
            }
        }

        public Tank Tank
        {
            get => tank;
            // Only the id is kept: the tank and tank type are reloaded through IFinder by that id,
            // and no change notification is raised for TankId.
            set
            {
                if (value == null)
                {
                    tankId = 0;
                }
                else
                {
                    tankId = value.TankId;
                }
                UpdateToTankId();
            }
        }

        /// <summary>
        /// Lifted comparison: a null total gives false. 24 inches is two feet.
        /// </summary>
        public bool IsAboveSalesLine => TotalSelectedInches > 24;

        public decimal MaxHeightInQuarterInches
        {
            get
            {
                if (overridingHeightInQuarterInches != null)
                {
                    return (decimal)overridingHeightInQuarterInches;
                }
                else
                {
                    // With no tank type, the height defaults to 2 feet, i.e. 2 * 12 * 4 = 96
                    // quarter inches.
                    decimal heightInFeet=2;
                    if (tankType != null)
                    {
                        heightInFeet = tankType.HeightInFeet;
                    }

                    return heightInFeet * 12 * 4;
                }
            }
            set
            {
                overridingHeightInQuarterInches = value;
                NotifyPropertyChanged(nameof(MaxHeightInQuarterInches));
            }

        }

        [DependsOn(nameof(MaxHeightInQuarterInches))]
        public decimal MaxHeightInInches
        {
            get
            {
                // Example: 96 quarter inches reads as 24 inches; setting 30 stores an override of
                // 120.
                return MaxHeightInQuarterInches / 4;
            }
            set
            {
                MaxHeightInQuarterInches = value * 4;
            }
        }

        public bool ShowNaToggle { get { return Get<bool>(); } set { Set(value); } }
        public bool DepthIsNa { get { return Get<bool>(); } set { Set(value); } }

        public string NaLabelText { get; set; }

        public DepthViewModelRtm()
        {
            // Starts in quarter-inch steps with the minimum depth shown until a tank supplies its
            // own denominator.
            IncrementDenominator = defaultIncrement;
            ShowMinDepth = true; 
        }

        protected virtual void UpdateToTankId()
        {
            // Every lookup replaces both tank and tankType; a tank without a denominator (0) or a
            // missing tank falls back to quarter inches.
            if (tankId != -1)
            {
                var finder = Container.Get<IFinder>();
                tank = finder.GetTankByKey(tankId);
                tankType = finder.GetAssociatedTankType(tank);

                if (tank != null && tank.IncrementDenominator != 0)
                {
                    IncrementDenominator = tank.IncrementDenominator;
                }
                else
                {
                    IncrementDenominator = defaultIncrement;
                }
            }
        }

        public void GetAvailableValues(out int feet, out int inches, out int fractionOfInch)
        {
            //This will (currently) only work with quarter inches and eighth inches, it is not dynamically configurable

            decimal? actuallySelectedInches = (TotalSelectedInches ?? 0) * IncrementDenominator;
            //"actuallySelectedInches" is the actual amount selected, where as "TotalSelectedInches" is the user experience version that only displays quarter inch increments.

            //formats selected inches into feet, inches and quarter inches
            var availableInches = (int)((MaxHeightInQuarterInches) / 4 * IncrementDenominator);
            // Integer divisions throughout. The selected whole feet are held in remainingInches,
            // the selected whole inches within that foot in actuallySelectedInches_Inches, and
            // each limit is what remains of the maximum height above the selection. Example:
            // maximum 96 quarter inches, denominator 4, selection 13.5 inches: actual 54,
            // available 96, feet 2, remainingInches 1, inches 24 - 12 = 12 capped to 11, selected
            // inches 1, fraction 96 - 52 = 44 capped to 3.
            feet = availableInches / (12 * IncrementDenominator);
            var remainingInches = (int)actuallySelectedInches / 12 / IncrementDenominator;
            inches = availableInches / IncrementDenominator - (remainingInches) * 12;
            //This casts inches to "12" precisely because you're asking for inches up to the next foot reading, so you WAnT to display the 12" no matter what
            inches = Math.Min(11, inches);

            int actuallySelectedInches_Inches = ((int)actuallySelectedInches - remainingInches * 12 * IncrementDenominator) / IncrementDenominator;
            fractionOfInch = availableInches - ((remainingInches * (IncrementDenominator * 12)) + (actuallySelectedInches_Inches * (IncrementDenominator)));

            //This CAN NEVER display ".4/1/1" quarter inches, it caps at 3 quarter inches (or 7 eighth inches for... eighths)
            fractionOfInch = (Math.Min(IncrementDenominator - 1, fractionOfInch));
        }

        public void GetAvailableValuesHalfInchResolution(out int feet, out decimal inches)
        {
            const int divideBy = 2;
            // Works in half-inch units: 96 quarter inches gives 48, and 48 / 24 gives 2 feet.
            var availableInches = (int)((MaxHeightInQuarterInches)/2);

            //This will (currently) only work with half inches

            var actuallySelectedInches = (TotalSelectedInches ?? 0) * 2;
            //"actuallySelectedInches" is the actual amount selected, where as "TotalSelectedInches" is the user experience version that only displays quarter inch increments.

            feet = (int)((availableInches) / 24);
            var remainingInches = (int)actuallySelectedInches / 12 / 2;
            // availableInches / divideBy is integer division, so any odd half inch is dropped
            // before the cap. Example: maximum 96 quarter inches and a selection of 13.5 inches
            // give 24 - 12 = 12, capped to 11.5.
            inches = (availableInches / divideBy) - (remainingInches) * 12;
            //This casts inches to "12" precisely because you're asking for inches up to the next foot reading, so you WAnT to display the 12" no matter what
            inches = Math.Min((decimal)11.5, inches);
        }

        /// <summary>
        /// No validation rules apply to this view model.
        /// </summary>
        protected override void AddValidationRules()
        {
        }
    }
}
