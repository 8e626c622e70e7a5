using System.Collections.Generic;
using System.Linq;
using SelveVia.Managers;

namespace SelveVia.ViewModels
{
    /// <summary>
    /// The BS&amp;W percentage of a sample, picked from the preset readings of a centrifuge tube or
    /// entered by hand (the last picker entry). Bsw is the effective value either way.
    /// </summary>
    public class BswPercentageViewModel : ViewModel
    {
        /// <summary>
        /// The readings the picker offers, in percent, before the manual entry.
        /// </summary>
        private static readonly List<decimal> PresetPercentages = new List<decimal>
        {
            0m, 0.01m, 0.025m, 0.05m, 0.075m, 0.1m, 0.15m, 0.2m, 0.25m, 0.3m, 0.4m, 0.5m,
            0.6m, 0.75m, 1.0m, 1.25m, 1.5m, 1.75m, 2.0m,
        };

        private static readonly int ManualEntryIndex = PresetPercentages.Count;

        /// <summary>
        /// The percentage that fills the drawn tube, and the tube's height in the diagram.
        /// </summary>
        private const double FullTubePercentage = 2.1;
        private const double FullTubeHeight = 250;

        public BswPercentageViewModel()
        {
            SelectedBswIndex = -1;
            AddValidationRules();
        }

        public IEnumerable<string> BswStrings => PresetPercentages.Select(item => item + "%").Concat(new[] { "Other" });

        public BswPercentageValidationStyle BswPercentageValidationStyle
        {
            get => Get<BswPercentageValidationStyle>();
            set => Set(value);
        }

        /// <summary>
        /// Setting a preset value selects it in the picker; any other value switches to manual
        /// entry with that value.
        /// </summary>
        public decimal? Bsw
        {
            get => Get<decimal?>();
            set
            {
                if (!Set(value))
                {
                    return;
                }

                // A hand-entered value that happens to equal a preset stays a manual entry.
                if (IsBswManualEntry && value == ManualBsw)
                {
                    return;
                }

                int index = value == null ? -1 : PresetPercentages.IndexOf(value.Value);
                if (value != null && index < 0)
                {
                    ManualBsw = value;
                    index = ManualEntryIndex;
                }

                SelectedBswIndex = index;
            }
        }

        public int SelectedBswIndex
        {
            get => Get<int>();
            set
            {
                if (!Set(value))
                {
                    return;
                }

                if (IsBswManualEntry)
                {
                    Bsw = ManualBsw;
                }
                else if (value >= 0 && value < PresetPercentages.Count)
                {
                    Bsw = PresetPercentages[value];
                }
                else
                {
                    Bsw = null;
                }
            }
        }

        public decimal? ManualBsw
        {
            get => Get<decimal?>();
            set
            {
                if (Set(value) && IsBswManualEntry)
                {
                    Bsw = value;
                }
            }
        }

        [DependsOn(nameof(ManualBsw))]
        public string ManualBswString => ManualBsw?.ToString();

        [DependsOn(nameof(SelectedBswIndex))]
        public bool IsBswManualEntry => SelectedBswIndex == ManualEntryIndex;

        /// <summary>
        /// Height of the fill in the tube diagram for the current value; no value shows an empty
        /// tube.
        /// </summary>
        [DependsOn(nameof(Bsw))]
        public double BswHeightBox => BswPercentageToHeight(Bsw ?? 0);

        /// <summary>
        /// The tip of a centrifuge tube is a cone, whose volume grows with the cube of its height,
        /// so the level of a reading grows with the cube root of the percentage. 2.1% fills the
        /// drawn tube; values outside 0 to 2.1% are shown at the nearer end.
        /// </summary>
        public static double BswPercentageToHeight(decimal bswPercentage)
        {
            double fraction = System.Math.Min(System.Math.Max((double)bswPercentage, 0) / FullTubePercentage, 1);
            return System.Math.Pow(fraction, 1.0 / 3.0) * FullTubeHeight;
        }

        protected override void AddValidationRules()
        {
            AddRule<decimal?>(nameof(ManualBsw), value =>
            {
                if (!IsBswManualEntry)
                {
                    return null;
                }

                if (value == null)
                {
                    return Strings.Get("T_BswNeedsValid_ObsBswView");
                }

                return value < 0 || value > 100 ? Strings.Get("T_BswOutsideRange_ObsBswView") : null;
            });

            // Only an accepted load must have a BS&W value.
            AddRule<decimal?>(nameof(Bsw), value =>
                BswPercentageValidationStyle == BswPercentageValidationStyle.ForceAccepted && value == null ? Strings.Get("T_BswNeedsValid_ObsBswView") : null);
        }
    }
}
