/*
 * Extends the tank height view model for a color cut reading. It compares the drop from the
 * opening height with the color cut height to decide on a warning, and converts the height
 * difference into a volume for loading or delivering. While IsClosingColorCut is set, the volume
 * message and the estimated barrels text are suppressed.
 */
using System;
using SelveVia.Managers;

namespace SelveVia.ViewModels
{
    public class ColorCutConsideringTankHeightViewModel : TankHeightViewModel
    {
        public ColorCutConsideringTankHeightViewModel()
        { }

        public WaterOrOil WaterOrOil
        {
            get { return Get<WaterOrOil>(); }
            set { Set(value); }
        }

        public decimal? ColorCutHeight
        {
            get { return Get<decimal?>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Only loading water can warn: true when opening minus selected inches exceeds
        /// ColorCutHeight and this is not a closing cut; a null ColorCutHeight makes the comparison
        /// false.
        /// </summary>
        [DependsOn(nameof(ColorCutHeight))]
        [DependsOn(nameof(TotalSelectedInches))]
        [DependsOn(nameof(OpeningHeightTotalInches))]
        [DependsOn(nameof(IsClosingColorCut))]
        [DependsOn(nameof(LoadingOrDelivering))]
        [DependsOn(nameof(WaterOrOil))]
        public override bool IsHeightWarningMessageShown
        {
            get
            {
                if (LoadingOrDelivering == LoadingOrDelivering.Loading
                    && WaterOrOil == WaterOrOil.Water)
                {
                    return (OpeningHeightTotalInches - TotalSelectedInches) > ColorCutHeight && IsClosingColorCut == false;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The height difference is oriented to be positive when loading lowers or delivering
        /// raises the level, then multiplied by 4 and Increment. Example: loading, opening 120,
        /// selected 100, Increment 1.5 gives (20 * 4) * 1.5 = 120. Null when Increment or the
        /// selected height is missing.
        /// </summary>
        [DependsOn(nameof(OpeningHeightTotalInches))]
        [DependsOn(nameof(TotalSelectedInches))]
        public decimal? TotalVolumeRemoved
        {
            get
            {
                if (Increment != null && TotalSelectedInches != null)
                {
                    if (this.LoadingOrDelivering == LoadingOrDelivering.Loading)
                    {
                        return ((OpeningHeightTotalInches - (decimal)TotalSelectedInches) * 4) * Increment.Value;
                    }
                    else
                    {
                        return (((decimal)TotalSelectedInches - OpeningHeightTotalInches) * 4) * Increment.Value;
                    }
                }
                return null;
            }
        }

        [DependsOn(nameof(TotalVolumeRemoved))]
        public string TotalVolumeRemovedString
        {
            get
            {
                if (TotalVolumeRemoved.HasValue)
                {
                    if (LoadingOrDelivering == LoadingOrDelivering.Loading)
                    {
                        // Format "0.##" keeps at most two decimals: 133.6 prints as 133.6, 80.00
                        // as 80.
                        return Strings.Get("T_VolumeRemovedFromTank_HeightSealsFlow") + " " + TotalVolumeRemoved.Value.ToString("0.##");
                    }
                    else
                    {
                        return Strings.Get("T_VolumeDeliveredToTank_HeightSealsFlow") + " " + TotalVolumeRemoved.Value.ToString("0.##");
                    }
                }
                return null;
            }
        }

        public bool IsClosingColorCut
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        /// <summary>
        /// No barrel estimate while closing the color cut; otherwise the base text.
        /// </summary>
        [DependsOn(nameof(SelectedFeetIndex))]
        [DependsOn(nameof(SelectedInchesIndex))]
        [DependsOn(nameof(SelectedFractionInchesIndex))]
        [DependsOn(nameof(IsClosingColorCut))]
        public override string EstimatedOpenOrCloseBarrelsString => this.IsClosingColorCut ? null : base.EstimatedOpenOrCloseBarrelsString;

        /// <summary>
        /// Shown only for a non-closing cut with a volume text available.
        /// </summary>
        [DependsOn(nameof(IsClosingColorCut))]
        [DependsOn(nameof(TotalVolumeRemovedString))]
        public bool ShowTotalVolumeRemovedMessage => IsClosingColorCut == false && !TotalVolumeRemovedString.IsNullOrEmpty();

    }
}
