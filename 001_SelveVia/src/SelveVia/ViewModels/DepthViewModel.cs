/*
 * Holds a depth picked as feet, inches and a fractional-inch index, and converts it to and from a
 * total in inches. TotalSelectedInches is computed from the three indexes using
 * MeasurementResolution and IncrementDenominator. Its setter splits a total back into those
 * indexes, and each changed index fires AnyDepthIndexChanged and refreshes IsAboveSalesLine. A
 * null total is stored as -1 in all three indexes. Separate methods derive the largest selectable
 * picker values from MaxHeightInQuarterInches, and a static helper formats inches for display.
 */
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Math;
using System;

namespace SelveVia.ViewModels
{
	public class DepthViewModel : ViewModel, IDepthViewModel
	{
		private string messageText = "Replace Me";

		public MeasurementResolution MeasurementResolution { get; set; } = MeasurementResolution.QuarterOrEighthInch;

		public Action AnyDepthIndexChanged { get; set; }

		public string MessageText
		{
			get { return messageText; }
			set { SetProperty(ref messageText, value); }
		}

		public int IncrementDenominator
		{
			get => Get<int>();
			set
			{
				// Zero falls back to 4, so this setter never stores a zero denominator, which is
				// used as a divisor elsewhere.
				var newValue = defaultIncrement;
				if (value != 0)
					newValue = value;
				Set(newValue);
			}
		}

		[DependsOn(nameof(IncrementDenominator))]
		public string FractionalType
		{
			get
			{
				// Only 4 and 8 are mapped. Any other denominator makes this getter throw
				// NotImplementedException.
				switch (IncrementDenominator)
				{
					case 4:
						return Strings.Get("T_Quarter_HeightDepthUi");
					case 8:
						return Strings.Get("T_Eighth_HeightDepthUi");
					default:
						throw new NotImplementedException();
				}
			}
		}

		private const int defaultIncrement = 4;

		int selectedFeetIndex = 0;
		int selectedInchesIndex = 0;
		int selectedFractionalInch = 0;

		[DependsOn(nameof(SelectedFeetIndex))]
		[DependsOn(nameof(SelectedInchesIndex))]
		[DependsOn(nameof(SelectedFractionInchesIndex))]
		[DependsOn(nameof(MeasurementResolution))]
		[DependsOn(nameof(IncrementDenominator))]
		public Decimal? TotalSelectedInches
		{
			get
			{
				// sentinel value
				if (selectedFeetIndex == -1 && selectedInchesIndex == -1 && selectedFractionalInch == -1)
					return null;

				// Negative indexes count as 0. Quarter example with denominator 4: feet 2, inches
				// 3 and fraction 1 give 24 + 3 + 1/4 = 27.25. In half-inch mode the inches index
				// counts half inches and the fraction index is ignored, so feet 1 and index 7 give
				// 12 + 3.5 = 15.5.
				if (MeasurementResolution == MeasurementResolution.QuarterOrEighthInch)
				{
					return (System.Math.Max(0, selectedFeetIndex) * 12) +
					(System.Math.Max(0, selectedInchesIndex)) +
					((decimal)System.Math.Max(0, selectedFractionalInch) / IncrementDenominator);
				}
				else
				{
					return (System.Math.Max(0, selectedFeetIndex) * 12) +
						((decimal)(System.Math.Max(0, selectedInchesIndex)) / 2);
				}
			}
			set
			{
				var newValue = value;
				var oldValue = TotalSelectedInches;
				if (newValue != oldValue)
				{
					if (value != null)
					{
						// 27.25 splits into feet 2 and a remainder of 3.25, which in quarter mode
						// gives inches 3 and fraction (0.25 * 4) = 1. In half-inch mode a
						// remainder of 3.5 gives index 7, and the fraction index is left as it
						// was. Finer fractions are truncated. Each index setter may fire
						// AnyDepthIndexChanged, so one assignment can trigger it up to three
						// times.
						var feet = (int)(value / 12);
						SelectedFeetIndex = feet;
						var remainingInches = value.Value - (feet * 12);
						if (MeasurementResolution == MeasurementResolution.HalfInch)
						{
							SelectedInchesIndex = (int)(remainingInches * 2);
						}
						else
						{
							var inches = (int)remainingInches;
							int fractionOfInches = (int)((remainingInches - inches) * IncrementDenominator);

							SelectedInchesIndex = inches;
							SelectedFractionInchesIndex = fractionOfInches;
						}

					}
					else
					{
						SelectedFeetIndex = -1;
						SelectedInchesIndex = -1;
						SelectedFractionInchesIndex = -1;
					}

					NotifyPropertyChanged(nameof(TotalSelectedInches));
				}
			}
		}

		[DependsOn(nameof(TotalSelectedInches))]
		[DependsOn(nameof(IncrementDenominator))]
		public string BswDepthDisplay
		{
			get
			{
				if (TotalSelectedInches == null) return "--";
				var measure = new Measurement(TotalSelectedInches.Value, IncrementDenominator);
				return measure.ToShortDisplay();
			}
		}

		public int SelectedFeetIndex
		{
			get => selectedFeetIndex;
			set
			{
				if (SetProperty(ref selectedFeetIndex, value))
				{
					if (AnyDepthIndexChanged != null)
						AnyDepthIndexChanged();

					NotifyPropertyChanged(nameof(IsAboveSalesLine));
				}
			}
		}
		public int SelectedInchesIndex
		{
			get => selectedInchesIndex;
			set
			{
				if (SetProperty(ref selectedInchesIndex, value))
				{
					if (AnyDepthIndexChanged != null)
						AnyDepthIndexChanged();

					NotifyPropertyChanged(nameof(IsAboveSalesLine));
				}
			}
		}
		public int SelectedFractionInchesIndex
		{
			get => selectedFractionalInch;
			set
			{
				if (SetProperty(ref selectedFractionalInch, value))
				{
					if (AnyDepthIndexChanged != null)
						AnyDepthIndexChanged();

					NotifyPropertyChanged(nameof(IsAboveSalesLine));
				}
			}
		}

		public bool IsAboveSalesLine
		{
			get
			{
				// A null total compares as false, and exactly 24 inches does not count as above
				// the line.
				var MAX_HEIGHT = 24M;
				return TotalSelectedInches > MAX_HEIGHT;
			}
		}

		public decimal MaxHeightInQuarterInches
		{
			get { return Get<decimal>(); }
			set { Set(value); }
		}

		public decimal MaxHeightInInches
		{
			get
			{
				return MaxHeightInQuarterInches / 4;
			}
		}

		public void GetAvailableValues(
			out int feet,
			out int inches,
			out int fractionOfInch)
		{
			if (TotalSelectedInches == null)
				throw new InvalidOperationException("Must first set TotalSelectedInches");

			// Example with MaxHeightInQuarterInches 120 and denominator 4: the limit is 120
			// quarters, so feet = 120 / 48 = 2. With 24.5 inches selected (98 quarters), the
			// selected feet are 2, so inches = 30 - 24 = 6. With 0 whole inches selected, fraction
			// = 120 - 96 = 24, which is capped to 3.
			var TotalSelectedFractionalInches = TotalSelectedInches * IncrementDenominator;

			var MAX_HEIGHT_IN_FRACTIONAL_INCHES = (int)(MaxHeightInQuarterInches / 4 * IncrementDenominator);

			feet = MAX_HEIGHT_IN_FRACTIONAL_INCHES / (12 * IncrementDenominator);

			var selectedFeet = (int)TotalSelectedFractionalInches / 12 / IncrementDenominator;
			inches = MAX_HEIGHT_IN_FRACTIONAL_INCHES / IncrementDenominator - (selectedFeet * 12);
			inches = System.Math.Min(11, inches);

			var selectedInches = ((int)TotalSelectedFractionalInches - (selectedFeet * 12 * IncrementDenominator)) / IncrementDenominator;
			fractionOfInch = MAX_HEIGHT_IN_FRACTIONAL_INCHES - ((selectedFeet * (12 * IncrementDenominator)) + (selectedInches * IncrementDenominator));
			fractionOfInch = System.Math.Min(IncrementDenominator - 1, fractionOfInch);
		}

		public void GetAvailableValuesHalfInchResolution(
			out int feet,
			out decimal inches)
		{
			// Unlike GetAvailableValues, a null total is treated as 0 instead of throwing. With
			// MaxHeightInQuarterInches 120, the limit is 60 half inches and feet = 2. With nothing
			// selected, inches = 30, which is capped to 11.5.
			var TotalSelectedFractionalInches = (TotalSelectedInches ?? 0) * 2;

			var MAX_HEIGHT_IN_FRACTIONAL_INCHES = (int)(MaxHeightInQuarterInches / 2);

			feet = MAX_HEIGHT_IN_FRACTIONAL_INCHES / 24;

			var selectedFeet = (int)TotalSelectedFractionalInches / 12 / 2;
			inches = (decimal)MAX_HEIGHT_IN_FRACTIONAL_INCHES / 2 - (selectedFeet * 12);
			inches = System.Math.Min(11.5M, inches);
		}

		public bool ShowNaToggle
		{
			get { return Get<bool>(); }
			set { Set(value); }
		}
		public bool DepthIsNa
		{
			get { return Get<bool>(); }
			set { Set(value); }
		}
		public string NaLabelText { get; set; }

		public static string FullInchesToDisplayString(int fullInches)
		{
			return FullInchesToDisplayString(fullInches, 4);
		}
		public static string FullInchesToDisplayString(decimal fullInches, int denominator)
		{
			// For 27.25 with denominator 4: fraction is 0.25 * 4 = 1, feet 2 and inches 3. The int
			// overload always passes a whole number, so its fraction is 0.
			decimal fractionalInches = fullInches - (int)fullInches;
			fractionalInches *= denominator;
			int feet = (int)(fullInches / 12);
			int inches = (int)(fullInches % 12);
			var fraction = (int)(fractionalInches);

			return Strings.Format(
				"T_FeetInchesFractionInchDisplay_HeightDepthUi",
				feet.ToString(),
				inches.ToString(),
				fraction,
				denominator);
		}

		public System.Action OnNextClicked;

		public DepthViewModel()
		{
			IncrementDenominator = defaultIncrement;
			AddValidationRules();
		}

		protected override void AddValidationRules()
		{ }
	}
}
