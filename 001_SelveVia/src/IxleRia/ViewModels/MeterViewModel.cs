/*
 * Holds the editable meter readings for one ticket, decides which of them apply, checks them and
 * turns them into a MeterMeasure. SetFrom(Meter, ...) sets the Has flags from the meter's own
 * settings and from any meter formula that writes that value. The rules added in the constructor
 * check only values whose flags are on, and they read the flags when they run. While a
 * CalculationPlan is assigned, each property change runs Validate and, if it passes, runs each
 * meter formula, which may overwrite GrossVolume and NetVolume. GetMeterMeasure gathers the
 * enabled values, SetValuesOn copies them onto a delivery model, and SetFrom(TicketBase) reloads
 * them from a saved ticket.
 */
using SelveVia.ErrorHandling;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Models.CalculationPlans;
using SelveVia.Math;
using System;
using System.ComponentModel;
using System.Linq;
using SelveVia.ViewModels;

namespace IxleRia.ViewModels
{
	/// <summary>
	/// Keeps three groups of state: the measured values, the Has flags that say which values a
	/// meter uses, and the CalculationPlan whose formulas can compute values and lock them from
	/// editing.
	/// </summary>
	public class MeterViewModel : ViewModel
	{
		const int DecimalEntryMaxPrecision = 28;
		/// <summary>
		/// Most digits allowed after the decimal point by ValidateDecimalEntry, so a value with 17
		/// decimal places is rejected.
		/// </summary>
		const int DecimalEntryMaxScale = 16;
		/// <summary>
		/// Longest lane number accepted while IsCustomMeter is on.
		/// </summary>
		const int MeterLaneNumberMaxLength = 50;
		/// <summary>
		/// Backing field read directly by the Enabled getters, which treat null as no formulas, so
		/// the value stays editable.
		/// </summary>
		CalculationPlan calculationPlan;
		decimal? maxGrossVolume;
		/// <summary>
		/// Set by SetFrom(Meter, ...) when the load request is a meter-proving load; on its own it
		/// is enough to make MeterFactor editable.
		/// </summary>
		public bool HasProvingLoadRequest;
		/// <summary>
		/// Shown by the calculated volume displays while the matching volume is still null.
		/// </summary>
		string otherValuesNeededMessage = Strings.Get("T_EnterValueToCalculate_MeterDetails");

		/// <summary>
		/// Used to get the <see cref="MeterViewModel"></see> used when creating delivery tickets.
		/// </summary>
		/// <returns>The <see cref="MeterViewModel"></see> used to create a delivery ticket.</returns>
		public static MeterViewModel DefaultDeliveryTicketViewModel
		{ 
			// Returns a new instance on every read, so callers never share state. The gross, net
			// and barrel flags are preset, so the volume rules and the barrel getters work without
			// a call to SetFrom(Meter, ...).
			get { return new MeterViewModel() { HasNetVolume = true, HasGrossVolume = true, HasBarrels = true }; }
		}

		public static MeterViewModel CustomMeterViewModel
		{
			// Same as the default delivery-ticket instance but with IsCustomMeter on, which makes
			// the lane number rule require a value of at most 50 characters.
			get { return new MeterViewModel() { HasNetVolume = true, HasGrossVolume = true, HasBarrels = true, IsCustomMeter = true }; }
		}
		/// <summary>
		/// Assigning a plan turns on automatic calculation in HandlePropertyChanged; the Enabled
		/// getters read the same plan through its backing field.
		/// </summary>
		public CalculationPlan CalculationPlan
		{
			get 
			{ 
				return calculationPlan; 
			}

			set
			{
				SetProperty(ref calculationPlan, value);
			}
		}

		/// <summary>
		/// Declared as bool? but read through Get&lt;bool&gt;; the constructor sets it to true, so
		/// checks for empty entries are on from the start.
		/// </summary>
		public bool? IsAcceptedTicket{ get { return Get<bool>(); } set { Set(value); } }

		public bool IsCreatingValuesWithoutBackingMeter { get { return Get<bool>(); } set { Set(value); } }

		/// <summary>
		/// True only when IsAcceptedTicket is exactly true and values are not being created without
		/// a backing meter. While true, GetWhyIsntValidEntry and ValidateDecimalEntry report a null
		/// value as empty instead of letting it pass.
		/// </summary>
		[DependsOn(nameof(IsAcceptedTicket))]
		public bool IsCheckingEmptyEntries 
		{ 
			get 
			{ 
				return IsAcceptedTicket == true && !IsCreatingValuesWithoutBackingMeter; 
			} 
		}

		/// <summary>
		/// Returns GrossVolume unchanged, with no unit conversion; the flag only guards that the
		/// meter counts in gallons, and reading this on any other meter throws
		/// InvalidOperationException.
		/// </summary>
		[DependsOn(nameof(GrossVolume))]
		public decimal? GrossGallons
		{
			get
			{
				if (!HasGallons)
				{
					throw new InvalidOperationException("This meter does not support gallons");
				}

				return GrossVolume;
			}
		}

		/// <summary>
		/// Same value as GrossGallons under a barrels guard, so a meter with both unit flags on can
		/// be read either way.
		/// </summary>
		[DependsOn(nameof(GrossVolume))]
		public decimal? GrossBarrels
		{
			get
			{
				if (!HasBarrels)
				{
					throw new InvalidOperationException("This meter does not support barrels");
				}

				return GrossVolume;
			}
		}

		/// <summary>
		/// Barrels wins when both unit flags are on, and a generic title is used when neither is.
		/// The title also names the field in validation messages.
		/// </summary>
		[DependsOn(nameof(HasBarrels))]
		[DependsOn(nameof(HasGallons))]
		public string GrossVolumeTitle
		{
			get
			{
				if (HasBarrels)
				{
					return Strings.Get("T_GrossBarrels_MeterDetails");
				}
				else if (HasGallons)
				{
					return Strings.Get("T_GrossGallons_MeterDetails");
				}
				else
				{
					return Strings.Get("T_GrossVolume_MeterDetails");
				}
			}
		}

		public decimal? GrossVolume { get { return Get<decimal?>(); } set { Set(value); } }

		/// <summary>
		/// Truncates toward zero to two places instead of rounding: 12.3456 becomes 1234.56, then
		/// 1234, then 12.34, and -12.349 becomes -12.34. If multiplying by 100 overflows decimal,
		/// the OverflowException is caught and the raw value is shown.
		/// </summary>
		[DependsOn(nameof(GrossVolume))]
		public string CalculatedGrossVolumeDisplay
		{
			get
			{
				if (GrossVolume == null)
				{
					return otherValuesNeededMessage;
				}

				try
				{
					decimal truncatedValue = (System.Math.Truncate(100m * GrossVolume.Value) / 100m);
					return truncatedValue.ToString();
				}
				catch
				{
					return GrossVolume.ToString();
				}
			}
		}

		public bool GrossVolumeEnabled
		{
			get						
			{
				// Developer's note:  Meter Formulas can be written to override values explicitly.  When there is an override happening,
				// we don't want the user to have the option to change that value.
				return calculationPlan?.MeterFormulas.Any(item => item.SetsGrossVolume) != true;
			}
		}

		/// <summary>
		/// Optional cap; while it is null, MaxGrossVolumeMessage never warns.
		/// </summary>
		public decimal? MaxGrossVolume
		{
			get
			{
				return maxGrossVolume;
			}
			set
			{
				SetProperty(ref maxGrossVolume, value);
			}
		}

		/// <summary>
		/// Warns only when both values are set and GrossVolume is strictly greater, so a volume
		/// equal to the cap gives null. None of the rules added here check this cap.
		/// </summary>
		[DependsOn(nameof(GrossVolume))]
		[DependsOn(nameof(MaxGrossVolume))]
		public string MaxGrossVolumeMessage
		{
			get
			{
				if (maxGrossVolume != null && GrossVolume != null && GrossVolume > maxGrossVolume)
				{
					return Strings.Get("T_ExceedsGrossVolume_MeterDetails");
				}

				return null;
			}
		}

		/// <summary>
		/// Like GrossGallons but for NetVolume. GetMeterMeasure reads it only after checking
		/// HasGallons, so the guard does not throw there.
		/// </summary>
		public decimal? NetGallons
		{
			get
			{
				if (!HasGallons)
				{
					throw new InvalidOperationException("This meter does not support gallons");
				}

				return NetVolume;
			}
		}

		public decimal? NetBarrels
		{
			get
			{
				if (!HasBarrels)
				{
					throw new InvalidOperationException("This meter does not support barrels");
				}

				return NetVolume;
			}
		}

		/// <summary>
		/// Same unit choice as GrossVolumeTitle, applied to net volume.
		/// </summary>
		[DependsOn(nameof(HasBarrels))]
		[DependsOn(nameof(HasGallons))]
		public string NetVolumeTitle
		{
			get
			{
				if (HasBarrels)
				{
					return Strings.Get("T_NetBarrels_MeterDetails");
				}
				else if (HasGallons)
				{
					return Strings.Get("T_NetGallons_MeterDetails");
				}
				else
				{
					return Strings.Get("T_NetVolume_MeterDetails");
				}
			}
		}

		public decimal? NetVolume { get { return Get<decimal?>(); } set { Set(value); } }

		/// <summary>
		/// Same two-place truncation and overflow fallback as CalculatedGrossVolumeDisplay; for
		/// example, 99.999 shows as 99.99.
		/// </summary>
		[DependsOn(nameof(NetVolume))]
		public string CalculatedNetVolumeDisplay
		{
			get
			{
				if (NetVolume == null)
				{
					return otherValuesNeededMessage;
				}

				try
				{
					decimal truncatedValue = (System.Math.Truncate(100m * NetVolume.Value) / 100m);
					return truncatedValue.ToString();
				}
				catch
				{
					return NetVolume.ToString();
				}
			}
		}

		public bool NetVolumeEnabled
		{
			get
			{
				// Developer's note:  Meter Formulas can be written to override values explicitly.  When there is an override happening,
				// we don't want the user to have the option to change that value.
				return calculationPlan?.MeterFormulas.Any(item => item.SetsNetVolume) != true;
			}
		}

		/// <summary>
		/// Optional cap for MaxNetVolumeMessage, compared the same way as MaxGrossVolume.
		/// </summary>
		public decimal? MaxNetVolume { get { return Get<decimal?>(); } set { Set(value); } }

		[DependsOn(nameof(NetVolume))]
		[DependsOn(nameof(MaxNetVolume))]
		public string MaxNetVolumeMessage
		{
			get
			{
				if (MaxNetVolume != null && NetVolume != null && NetVolume > MaxNetVolume)
				{
					return Strings.Get("T_ExceedsNetVolume_MeterDetails");
				}

				return null;
			}
		}

		public string OpeningMeterReadingTitle
		{
			get { return Strings.Get("T_OpeningMeterReading_MeterDetails"); }
		}

		public decimal? OpeningMeterReading { get { return Get<decimal?>(); } set { Set(value); } }

		public bool OpeningMeterReadingEnabled
		{
			get
			{
				return true;
			}
		}

		public string ClosingMeterReadingTitle
		{
			get { return Strings.Get("T_Closing Meter Reading_MeterDetails"); }
		}

		public decimal? ClosingMeterReading { get { return Get<decimal?>(); } set { Set(value); } }

		public bool ClosingMeterReadingEnabled
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Shows the difference with grouping and at most two decimals: closing 12,500.75 minus
		/// opening 100 gives 12,400.75, and 300.456 shows as 300.46. It stays null until both
		/// readings are entered, which also hides it through CloseMinusOpenDisplayVisible.
		/// </summary>
		[DependsOn(nameof(ClosingMeterReading))]
		[DependsOn(nameof(OpeningMeterReading))]
		public string CloseMinusOpenDisplay
		{
			get
			{
				if (ClosingMeterReading != null && OpeningMeterReading != null)
				{
					return Strings.Get("T_CloseMinusOpen_MeterDetails") + " " + (ClosingMeterReading - OpeningMeterReading).Value.ToString("#,##0.##");
				}

				return null;
			}
		}

		[DependsOn(nameof(CloseMinusOpenDisplay))]
		public bool CloseMinusOpenDisplayVisible
		{
			get
			{
				return !string.IsNullOrWhiteSpace(CloseMinusOpenDisplay);
			}
		}

		public string ObsGravityTitle
		{
			get { return Strings.Get("T_ObsGravity_MeterDetails"); }
		}
		
		public decimal? ObsGravity { get { return Get<decimal?>(); } set { Set(value); } }

		public bool ObsGravityEnabled
		{
			get
			{
				return true;
			}
		}
        
		public string CorrectedGravityTitle
		{
			get { return Strings.Get("T_CorrectedGravity_MeterDetails"); }
		}

		public decimal? CorrectedGravity { get { return Get<decimal?>(); } set { Set(value); } }

		public bool CorrectedGravityEnabled
		{
			get
			{
				return true;
			}
		}
        
		public string SpecificGravityTitle
		{
			get { return Strings.Get("T_SpecificGravity_MeterDetails"); }
		}

		public decimal? SpecificGravity { get { return Get<decimal?>(); } set { Set(value); } }

		public bool SpecificGravityEnabled
		{
			get
			{
				return true;
			}
		}

		public string ObsTemperatureTitle
		{
			get { return Strings.Get("T_ObsTemp_MeterDetails"); }
		}

		public decimal? ObsTemperature { get { return Get<decimal?>(); } set { Set(value); } }

		public bool ObsTemperatureEnabled
		{
			get
			{
				return true;
			}
		}

		public string AverageTemperatureTitle
		{
			get { return Strings.Get("T_AverageTemp_MeterDetails"); }
		}
        

		public decimal? AverageTemperature { get { return Get<decimal?>(); } set { Set(value); } }

		public bool AverageTemperatureEnabled
		{
			get
			{
				return true;
			}
		}

		public string BSWTitle
		{
			get { return Strings.Get("T_BSW_MeterDetails"); }
		}

		public decimal? BSW { get { return Get<decimal?>(); } set { Set(value); } }

		public bool BSWEnabled
		{
			get
			{
				return true;
			}
		}

		public string MeterFactorTitle
		{
			get { return Strings.Get("T_MeterFactor_MeterDetails"); }
		}

		public decimal? MeterFactor 
		{ 
			get
			{
				return Get<decimal?>();
			}
			set
			{
				Set(value);
			}
		}

		/// <summary>
		/// Editable on a proving load or when the meter itself has a meter factor. A factor
		/// supplied only by a formula or a proved value is still sent by GetMeterMeasure, but the
		/// MeterFactor rule, which also needs this flag, does not check it.
		/// </summary>
		public bool MeterFactorEnabled
		{
			get
			{
				return HasProvingLoadRequest || MeterHasMeterFactorSetToYes;
			}
		}

		/// <summary>
		/// Copied from the meter in SetFrom(Meter, ...); a non-null value also makes
		/// EffectivelyHasMeterFactor true.
		/// </summary>
		public decimal? ProvedMeterFactor { get; set; }

		public string MilesTitle
		{
			get { return Strings.Get("T_Miles_MeterDetails"); }
		}

		public decimal? Miles { get { return Get<decimal?>(); } set { Set(value); } }

		public string TareWeightTitle
		{
			get { return Strings.Get("T_TareWeight_MeterDetails"); }
		}

		public decimal? TareWeight { get { return Get<decimal?>(); } set { Set(value); } }

		public string GrossWeightTitle
		{
			get { return Strings.Get("T_GrossWeight_MeterDetails"); }
		}

		public decimal? GrossWeight { get { return Get<decimal?>(); } set { Set(value); } }

		public string UnloadedWeightTitle
		{
			get { return Strings.Get("T_UnloadedWeight_MeterDetails"); }
		}

		public decimal? UnloadedWeight { get { return Get<decimal?>(); } set { Set(value); } }

		public string NetWeightTitle
		{
			get { return Strings.Get("T_NetWeight_MeterDetails"); }
		}

		public decimal? NetWeight { get { return Get<decimal?>(); } set { Set(value); } }

		public string BillableBarrelsTitle
		{
			get { return Strings.Get("T_BillableBarrels_MeterDetails"); }
		}

		public decimal? BillableBarrels { get { return Get<decimal?>(); } set { Set(value); } }

		/// <summary>
		/// These flags are plain properties, set by SetFrom(Meter, ...) or the static factories,
		/// and are not stored through Get/Set like the flags from HasBarrels on.
		/// </summary>
		public bool HasGrossVolume { get; set; }
		public bool HasNetVolume { get; set; }
		public bool HasOpenMeter { get; set; }
		public bool HasCloseMeter { get; set; }
		public bool HasBSWPercent { get; set; }
		public bool MeterHasMeterFactorSetToYes { get; set; }
		/// <summary>
		/// True when the meter, any formula or a proved factor supplies a meter factor. It decides
		/// whether GetMeterMeasure sends MeterFactor, while MeterHasMeterFactorSetToYes only feeds
		/// MeterFactorEnabled.
		/// </summary>
		public bool EffectivelyHasMeterFactor { get; set; }
		public bool HasObsGravity { get; set; }
		public bool HasActualGravity { get; set; }
		public bool HasSpecificGravity { get; set; }
		public bool HasObsTemp { get; set; }
		public bool HasAverageTemp { get; set; }
		public bool HasBarrels { get { return Get<bool>(); } set { Set(value); } }
		public bool HasGallons { get { return Get<bool>(); } set { Set(value); } }
		public bool HasMiles { get { return Get<bool>(); } set { Set(value); } }
		public bool HasTareWeight { get { return Get<bool>(); } set { Set(value); } }
		public bool HasGrossWeight { get { return Get<bool>(); } set { Set(value); } }
		public bool HasUnloadedWeight { get { return Get<bool>(); } set { Set(value); } }
		public bool HasNetWeight { get { return Get<bool>(); } set { Set(value); } }
		public bool HasBillableBarrels { get { return Get<bool>(); } set { Set(value); } }
		public bool IsCustomMeter { get { return Get<bool>(); } set { Set(value); } }
		/// <summary>
		/// Private and set from the meter in SetFrom(Meter, ...); having a value raises the upper
		/// bound for gross and net volume from 15,000 to 1,000,000.
		/// </summary>
		int? WellId { get; set; }
		public string CustomMeterLaneNumber { get { return Get<string>(); } set { Set(value); } }
		public string SerialNumber { get; set; }

		/// <summary>
		/// IsAcceptedTicket is set before the handler is subscribed, so that first assignment does
		/// not run formulas. The rules are added last.
		/// </summary>
		public MeterViewModel()
		{
			IsAcceptedTicket = true;

			this.PropertyChanged += HandlePropertyChanged;

			AddValidationRules();
		}

		/// <summary>
		/// Adds the rules that apply to all meters first, then the delivery-location rules.
		/// </summary>
		protected override void AddValidationRules()
		{
			AddRulesForAllMeters();
			AddRulesForDeliveryLocations();
		}

		void AddRulesForAllMeters()
		{
			// Applies only to custom meters: an empty lane number fails first, then one longer
			// than 50 characters fails.
			this.AddRule<string>(nameof(CustomMeterLaneNumber), value =>
			{
				if (IsCustomMeter)
				{
					if (string.IsNullOrEmpty(value))
					{
						return Strings.Format("T_CannotBeEmpty_MeterDetails", Strings.Get("T_MeterLaneNumber_MeterDetails"));
					}
					else if (CustomMeterLaneNumber.Length > MeterLaneNumberMaxLength)
					{
						return Strings.Format("T_Exceedscharacters_MeterDetails", Strings.Get("T_MeterLaneNumber_MeterDetails"), MeterLaneNumberMaxLength);
					}
				}

				return null;
			});
			// Runs only when the meter has gross volume and no formula locks it. The range is 0 to
			// 1,000,000 for a well meter and 0 to 15,000 otherwise, both inclusive, so 15,000
			// passes and 15,000.01 fails. Digit counts are checked only after the range passes.
			this.AddRule<decimal?>(nameof(this.GrossVolume), (value) =>
			{
				if (HasGrossVolume && GrossVolumeEnabled)
				{
					decimal headerMaximum = (WellId.HasValue ? 1000000 : 15000);

					GeneralResponse response = GetWhyIsntValidEntry(value, GrossVolumeTitle, 0m, headerMaximum);

					if (response.Succeeded)
					{
						response = ValidateDecimalEntry(value, Strings.Get("T_GrossVolume_MeterDetails"));
					}
					if (!response.Succeeded)
					{
						return response.Message;
					}
				}
				return null;
			});

			// Same bounds and order as the gross volume rule, applied to NetVolume when no formula
			// sets it.
			this.AddRule<decimal?>(nameof(this.NetVolume), (value) =>
			{
				var hasWell = WellId != null;

				if (HasNetVolume && NetVolumeEnabled)
				{
					decimal headerMaximum = (hasWell ? 1000000 : 15000);
					GeneralResponse response = GetWhyIsntValidEntry(NetVolume, NetVolumeTitle, 0m, headerMaximum);

					if (response.Succeeded)
					{
						response = ValidateDecimalEntry(NetVolume, Strings.Get("T_NetBarrels_MeterDetails"));
					}
					if (!response.Succeeded)
					{
						return response.Message;
					}
				}

				return null;
			});

			// Only a lower bound of 0 applies; a reading that passes it is then limited to 12
			// whole digits and 16 decimal places.
			this.AddRule<decimal?>(nameof(this.OpeningMeterReading), (value) =>
			{
				if (HasOpenMeter)
				{
					var response = GetWhyIsntValidEntry(value, OpeningMeterReadingTitle, 0);
					if (response.Succeeded)
					{
						response = ValidateDecimalEntry(value, Strings.Get("T_OpeningMeterReading_MeterDetails"));
					}
					if (!response.Succeeded)
					{
						return response.Message;
					}
				}

				return null;
			});

			// Same checks as for the opening reading, applied to the closing reading.
			this.AddRule<decimal?>(nameof(this.ClosingMeterReading), (value) =>
			{
				if (HasCloseMeter)
				{
					var response = GetWhyIsntValidEntry(value, ClosingMeterReadingTitle, 0);
					if (response.Succeeded)
					{
						response = ValidateDecimalEntry(value, Strings.Get("T_Closing Meter Reading_MeterDetails"));
					}
					if (!response.Succeeded)
					{
						return response.Message;
					}
				}

				return null;
			});

			// A second rule for ClosingMeterReading compares it with the opening reading. A null
			// on either side makes both comparisons false, so the rule passes until both readings
			// are entered. Closing 900 against opening 1,000 fails as not greater, and the limit
			// check cannot also fail then, because a difference above the limit needs the closing
			// reading to be larger.
			this.AddRule<decimal?>(nameof(this.ClosingMeterReading), (value) =>
			{
				if (HasOpenMeter && HasCloseMeter)
				{
					GeneralResponse response = GeneralResponse.SuccessfulResponse;
					if (ClosingMeterReading <= OpeningMeterReading)
					{
						response.Succeeded = false;
						response.Message = Strings.Format("T_MustBeGreater_MeterDetails", ClosingMeterReadingTitle, OpeningMeterReadingTitle);
					}

					// The limit is 100,000, multiplied by 42 to 4,200,000 for a gallons meter; the
					// "0,000" format shows it as 100,000 or 4,200,000.
					decimal maxDiff = 100000;
					if (HasGallons)
					{
						maxDiff *= 42;
					}

					if ((ClosingMeterReading - OpeningMeterReading) > maxDiff)
					{
						response.Succeeded = false;
						response.Message = Strings.Format("T_MinusCannotBeGreater_MeterDetails", ClosingMeterReadingTitle, OpeningMeterReadingTitle, maxDiff.ToString("0,000"));
					}
					if (!response.Succeeded)
					{
						return response.Message;
					}
				}

				return null; 
			});

			// Observed gravity must lie from 9 to 99 inclusive when the meter uses it; a null
			// passes unless empty entries are being checked.
			this.AddRule<decimal?>(nameof(this.ObsGravity), (value) =>
			{
				var minAPIGravity = 9;
				var maxAPIGravity = 99;
				if (HasObsGravity)
				{
					var response = GetWhyIsntValidEntry(value, ObsGravityTitle, minAPIGravity, maxAPIGravity);
					if (!response.Succeeded)
					{
						return response.Message;
					}
				}

				return null;
			});

			// Same 9 to 99 range for the corrected gravity, gated by HasActualGravity.
			this.AddRule<decimal?>(nameof(this.CorrectedGravity), (value) =>
			{
				var minAPIGravity = 9;
				var maxAPIGravity = 99;
				if (HasActualGravity)
				{
					var response = GetWhyIsntValidEntry(CorrectedGravity, CorrectedGravityTitle, minAPIGravity, maxAPIGravity);
					if (!response.Succeeded)
					{
						return response.Message;
					}
				}

				return null;
			});

			// Specific gravity is allowed from 0.5 to 1.0 inclusive.
			this.AddRule<decimal?>(nameof(this.SpecificGravity), (value) =>
			{
				var minSpecificGravity = 0.5M;
				var maxSpecificGravity = 1.0M;
				if (HasSpecificGravity)
				{
					var response = GetWhyIsntValidEntry(value, SpecificGravityTitle, minSpecificGravity, maxSpecificGravity);
					if (!response.Succeeded)
					{
						return response.Message;
					}

				}

				return null;
			});

			// Observed temperature here and average temperature below are each allowed from -30 to
			// 200 inclusive.
			this.AddRule<decimal?>(nameof(this.ObsTemperature), (value) =>
			{
				var minTemperature = -30;
				var maxTemperature = 200;
				if (HasObsTemp)
				{
					var response = GetWhyIsntValidEntry(value, ObsTemperatureTitle, minTemperature, maxTemperature);
					if (!response.Succeeded)
					{
						return response.Message;
					}
				}

				return null;
			});
			this.AddRule<decimal?>(nameof(this.AverageTemperature), (value) =>
			{
				var minTemperature = -30;
				var maxTemperature = 200;
				if (HasAverageTemp)
				{
					var response = GetWhyIsntValidEntry(value, AverageTemperatureTitle, minTemperature, maxTemperature);
					if (!response.Succeeded)
					{
						return response.Message;
					}
				}

				return null;
			});

			// The limit is 100 whichever way IsAcceptedTicket is set, with 0 as the floor.
			this.AddRule<decimal?>(nameof(this.BSW), (value) =>
			{
				var maxBsw = (IsAcceptedTicket == true ? 100 : 100);
				if (HasBSWPercent)
				{
					var response = GetWhyIsntValidEntry(value, BSWTitle, (decimal)0, maxBsw);
					if (!response.Succeeded)
					{
						return response.Message;
					}
				}

				return null;
			});

			// Checked only when a factor is both supplied and editable; the range is 0.5 to 1.5
			// inclusive, so a proved factor loaded as 1.0024 passes.
			this.AddRule<decimal?>(nameof(this.MeterFactor), (value) =>
			{
				if (EffectivelyHasMeterFactor && MeterFactorEnabled)
				{
					var response = GetWhyIsntValidEntry(value, MeterFactorTitle, 0.5m, 1.5m);
					if (!response.Succeeded)
					{
						return response.Message;
					}
				}

				return null;
			});
		}
		/// <summary>
		/// Rules for values used by delivery locations, each active only while its Has flag is on.
		/// </summary>
		void AddRulesForDeliveryLocations()
		{
			// Miles are allowed from 0 to 6,000.
			this.AddRule<decimal?>(nameof(this.Miles), (value) =>
			{
				var maxMiles = 6000;
				if (HasMiles)
				{
					var response = GetWhyIsntValidEntry(value, MilesTitle, (decimal)0, maxMiles);
					if (!response.Succeeded)
					{
						return response.Message;
					}
				}

				return null;
			});

			// Tare weight must be from 10,000 to 55,000. The rules below allow 0 to 200,000 for
			// gross and net weight and 10,000 to 200,000 for unloaded weight.
			this.AddRule<decimal?>(nameof(this.TareWeight), (value) =>
			{
				var minWeight = 10000;
				var maxWeight = 55000;
				if (HasTareWeight)
				{
					var response = GetWhyIsntValidEntry(TareWeight, TareWeightTitle, minWeight, maxWeight);
					if (!response.Succeeded)
					{
						return response.Message;
					}
				}

				return null;
			});

			this.AddRule<decimal?>(nameof(this.GrossWeight), (value) =>
			{
				var maxWeight = 200000;
				if (HasGrossWeight)
				{
					var response = GetWhyIsntValidEntry(GrossWeight, GrossWeightTitle, (decimal)0, maxWeight);
					if (!response.Succeeded)
					{
						return response.Message;
					}
				}

				return null;
			});

			this.AddRule<decimal?>(nameof(this.UnloadedWeight), (value) =>
			{
				var minWeight = 10000;
				var maxWeight = 200000;
				if (HasUnloadedWeight)
				{
					var response = GetWhyIsntValidEntry(UnloadedWeight, UnloadedWeightTitle, minWeight, maxWeight);
					if (!response.Succeeded)
					{
						return response.Message;
					}
				}

				return null;
			});

			this.AddRule<decimal?>(nameof(this.NetWeight), (value) =>
			{
				var maxWeight = 200000;
				if (HasNetWeight)
				{
					var response = GetWhyIsntValidEntry(NetWeight, NetWeightTitle, (decimal)0, maxWeight);
					if (!response.Succeeded)
					{
						return response.Message;
					}
				}

				return null;
			});

			// Billable barrels are allowed from 0 to 350.
			this.AddRule<decimal?>(nameof(this.BillableBarrels), (value) =>
			{
				var maxBarrels = 350;
				if (HasBillableBarrels)
				{
					var response = GetWhyIsntValidEntry(BillableBarrels, BillableBarrelsTitle, 0, maxBarrels);
					if (!response.Succeeded)
					{
						return response.Message;
					}
				}

				return null;
			});
		}
		/// <summary>
		/// Runs on any property change once a plan is assigned, and only while all rules pass. Each
		/// formula gets a MeterMeasure built from the current values, so a volume written by one
		/// formula is seen by the next. Only NetVolume and GrossVolume results are applied; a
		/// result for any other value throws NotSupportedException.
		/// </summary>
		void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (this.CalculationPlan != null 
				&& Validate().Succeeded)
			{
				foreach(MeterFormula meterFormula in CalculationPlan.MeterFormulas)
				{
					var meterMeasure = this.GetMeterMeasure();
					var result = meterFormula.PerformCalculation(meterMeasure);
					if (result.ObsTemperature != null)
					{
						throw new NotSupportedException();
					}
					if (result.ObsGravity != null)
					{
						throw new NotSupportedException();
					}
					if (result.NetVolume != null)
					{
						this.NetVolume = result.NetVolume;
					}
					if (result.GrossVolume != null)
					{
						this.GrossVolume = result.GrossVolume;
					}
					if (result.ActualGravity != null)
					{
						throw new NotSupportedException();
					}
					if (result.SpecificGravity != null)
					{
						throw new NotSupportedException();
					}
					if (result.AverageTemp != null)
					{
						throw new NotSupportedException();
					}
					if (result.MeterFactor != null)
					{
						throw new NotSupportedException();
					}
					if (result.OpenMeter != null)
					{
						throw new NotSupportedException();
					}
					if (result.CloseMeter != null)
					{
						throw new NotSupportedException();
					}
					if (result.Bsw != null)
					{
						throw new NotSupportedException();
					}
				}
			}
		}

		/// <summary>
		/// Turns each flag on when either the meter has the value or any formula in the given plan
		/// writes it. The plan is read only from the parameter, and CalculationPlan keeps its
		/// value. Units, miles and weights come from the meter alone.
		/// </summary>
		public void SetFrom(Meter meter, CalculationPlan calculationPlan, LoadRequestModel loadRequest)
		{
			if (meter == null)
			{
				throw new ArgumentNullException(nameof(meter));
			}

			WellId = meter.WellId;
			SerialNumber = meter.SerialNumber;

			ProvedMeterFactor = meter.ProvedMeterFactor;
			if (meter.ProvedMeterFactor != null)
			{
				// The proved factor is rounded to four places through a string, so 1.00236 becomes
				// 1.0024, while ProvedMeterFactor keeps the unrounded value.
				string stringValue = meter.ProvedMeterFactor.Value.ToString("0.0000");
				this.MeterFactor = decimal.Parse(stringValue);
			}

			// A null load request counts as not a proving load.
			HasProvingLoadRequest = loadRequest?.IsMeterProvingLoad == true;

			HasGrossVolume = meter.HasGrossVolume || calculationPlan?.MeterFormulas.Any(item => item.SetsGrossVolume) == true;
			HasNetVolume = meter.HasNetVolume || calculationPlan?.MeterFormulas.Any(item => item.SetsNetVolume) == true;
			HasOpenMeter = meter.HasOpenMeter || calculationPlan?.MeterFormulas.Any(item => item.SetsOpenMeter) == true;
			HasCloseMeter = meter.HasCloseMeter || calculationPlan?.MeterFormulas.Any(item => item.SetsCloseMeter) == true;


			HasBSWPercent = meter.HasBSW || calculationPlan?.MeterFormulas.Any(item => item.SetsBsw) == true;
			MeterHasMeterFactorSetToYes = meter.HasMeterFactor;
			EffectivelyHasMeterFactor = meter.HasMeterFactor || calculationPlan?.MeterFormulas.Any(item => item.SetsMeterFactor) == true || ProvedMeterFactor != null;

			HasObsGravity = meter.HasObsGravity || calculationPlan?.MeterFormulas.Any(item => item.SetsObsGravity) == true;
			HasActualGravity = meter.HasActualGravity || calculationPlan?.MeterFormulas.Any(item => item.SetsActualGravity) == true;
			HasSpecificGravity = meter.HasSpecificGravity || calculationPlan?.MeterFormulas.Any(item => item.SetsSpecificGravity) == true;
			HasObsTemp = meter.HasObsTemp || calculationPlan?.MeterFormulas.Any(item => item.SetsObsTemperature) == true;
			HasAverageTemp = meter.HasAverageTemp || calculationPlan?.MeterFormulas.Any(item => item.SetsAverageTemp) == true;

			// The following are not supported by meter formulas 
			HasBarrels = meter.HasBarrels;
			HasGallons = meter.HasGallons;
			HasMiles = meter.HasMiles;
			HasTareWeight = meter.HasTareWeight;
			HasGrossWeight = meter.HasGrossWeight;
			HasUnloadedWeight = meter.HasUnloadedWeight;
			HasNetWeight = meter.HasNetWeight;
			HasBillableBarrels = meter.HasBillableBarrels;
		}

		/// <summary>
		/// A null value passes unless empty entries are being checked; otherwise the value's text
		/// form goes through the string overload.
		/// </summary>
		GeneralResponse ValidateDecimalEntry(decimal? value, string entryName)
		{
			var response = new GeneralResponse() { Succeeded = true };

			if (value != null)
			{
				var stringValue = value.Value.ToString();
				response = ValidateDecimalEntry(stringValue, entryName);
			}
			else if (IsCheckingEmptyEntries && value == null)
			{
				response.Succeeded = false;
				response.Message = Strings.Format("T_CannotBeEmpty_MeterDetails", entryName);
			}

			return response;
		}

		/// <summary>
		/// Splits the text at '.' and counts the characters on each side: "1234567890123.5" fails
		/// with 13 whole digits, while "123.45" passes. A leading minus sign counts toward the
		/// whole part. The decimal part is checked only if the whole part passed, so at most one
		/// message comes back.
		/// </summary>
		GeneralResponse ValidateDecimalEntry(string value, string entryName)
		{
			var response = new GeneralResponse() { Succeeded = true };

			var parts = value.Split('.');
			if (parts[0].Length > 12)
			{
				response.Succeeded = false;
				response.Message = Strings.Format("T_WholeNumberExceeds_MoreDetails", entryName, 12);
			}
			if (response.Succeeded && parts.Length > 1 && parts[1].Length > DecimalEntryMaxScale)
			{
				response.Succeeded = false;
				response.Message = Strings.Format("T_DecimalNumberExceeds_MoreDetails", entryName, DecimalEntryMaxScale);
			}
			

			return response;
		}

		/// <summary>
		/// Checks for an empty entry, then the inclusive lower bound, then the upper bound, and
		/// stops at the first failure. A null item passes both bounds. For 15,000.5 against a range
		/// of 0 to 15,000, the upper check fails, and the "#,###.####" format shows the bound as
		/// 15,000.
		/// </summary>
		GeneralResponse GetWhyIsntValidEntry(decimal? item, string propertyName, decimal? inclusiveLowerRange = null, decimal? inclusiveUpperRange = null)
		{
			var response = new GeneralResponse() { Succeeded = true };
							
			if (IsCheckingEmptyEntries && item == null)
			{
				response.Succeeded = false;
				response.Message = Strings.Format("T_CannotBeEmpty_MeterDetails", propertyName);
			}

			string format = "#,###.####";
			if (inclusiveLowerRange != null && response.Succeeded && inclusiveLowerRange != null && item != null && item < inclusiveLowerRange.Value)
			{
				response.Succeeded = false;
				response.Message = Strings.Format("T_MustBeAtLeast_MoreDetails", propertyName, inclusiveLowerRange.Value.ToString(format));
			}

			if (response.Succeeded && inclusiveUpperRange != null && item != null && item > inclusiveUpperRange.Value)
			{

				response.Succeeded = false;
				response.Message = Strings.Format("T_CannotBeGreaterThan_MoreDetails", propertyName, inclusiveUpperRange.Value.ToString(format));
			}

			return response;
		}

		/// <summary>
		/// Null or empty text becomes a null number and goes through the empty check. Text that
		/// decimal.TryParse rejects fails as not a number, and its bounds are not checked.
		/// </summary>
		GeneralResponse GetWhyIsntValidEntry(string item, string propertyName, decimal? inclusiveLowerRange = null, decimal? inclusiveUpperRange = null)
		{
			var response = new GeneralResponse() { Succeeded = true };

			decimal? number = null;

			if (!String.IsNullOrEmpty(item))
			{
				var success = Decimal.TryParse(item, out decimal parsedNumber);

				if (!success)
				{
					response.Succeeded = false;
					response.Message = Strings.Format("T_MustBeANumber_MoreDetails", propertyName);
				}
				else
				{
					number = parsedNumber;
				}
			}

			if (response.Succeeded)
			{
				// call decimal version
				response = this.GetWhyIsntValidEntry(number, propertyName, inclusiveLowerRange, inclusiveUpperRange);
			}

			return response;
		}

		/// <summary>
		/// Copies each optional value only when its flag is on, so a value typed into an unused
		/// field stays out of the measure. The type id is 2 for a gallons meter and 1 otherwise.
		/// </summary>
		public MeterMeasure GetMeterMeasure()
		{
			var meterMeasure = new MeterMeasure();

			if (HasGallons)
			{
				meterMeasure.MeterMeasureTypeId = 2;
			}
			else
			{
				meterMeasure.MeterMeasureTypeId = 1;
			}

			// Gross volume is copied without any flag check.
			meterMeasure.GrossVolume = GrossVolume;
			// The gallons and barrels views both return the same NetVolume, so every branch stores
			// the same number; only the unit guard differs.
			if (HasNetVolume)
			{
				if (HasGallons)
				{
					meterMeasure.NetVolume = NetGallons;
				}
				else if (HasBarrels)
				{
					meterMeasure.NetVolume = NetBarrels;
				}
				else
				{
					meterMeasure.NetVolume = NetVolume;
				}
			}
			if (HasOpenMeter)
			{
				meterMeasure.OpenMeter = OpeningMeterReading;
			}
			if (HasCloseMeter)
			{
				meterMeasure.CloseMeter = ClosingMeterReading;
			}
			if (HasObsGravity)
			{
				meterMeasure.ObsGravity = ObsGravity;
			}
			if (HasActualGravity)
			{
				meterMeasure.ActualGravity = CorrectedGravity;
			}
			if (HasSpecificGravity)
			{
				meterMeasure.SpecificGravity = SpecificGravity;
			}
			if (HasObsTemp)
			{
				meterMeasure.ObsTemperature = ObsTemperature;
			}
			if (HasAverageTemp)
			{
				meterMeasure.AverageTemp = AverageTemperature;
			}
			if (HasBSWPercent)
			{
				meterMeasure.Bsw = BSW;
			}
			if (EffectivelyHasMeterFactor)
			{
				meterMeasure.MeterFactor = MeterFactor;
			}
			if (HasMiles)
			{
				meterMeasure.Miles = Miles;
			}
			if (HasTareWeight)
			{
				meterMeasure.TareWeight = TareWeight;
			}
			if (HasGrossWeight)
			{
				meterMeasure.GrossWeight = GrossWeight;
			}
			if (HasUnloadedWeight)
			{
				meterMeasure.UnloadedWeight = UnloadedWeight;
			}
			if (HasNetWeight)
			{
				meterMeasure.NetWeight = NetWeight;
			}
			if (HasBillableBarrels)
			{
				meterMeasure.BillableBarrels = BillableBarrels;
			}
			meterMeasure.SerialNumber = SerialNumber;

			return meterMeasure;
		}

		/// <summary>
		/// Copies every field from a fresh GetMeterMeasure, so fields that GetMeterMeasure skipped
		/// overwrite the model with the measure's unset values. The delivery meter number comes
		/// from CustomMeterLaneNumber, which the measure does not carry.
		/// </summary>
		public void SetValuesOn(TicketDeliveryDataModel model)
		{
			var meterMeasure = this.GetMeterMeasure();

			model.MeterMeasureTypeId = meterMeasure.MeterMeasureTypeId;
			model.GrossVolume = meterMeasure.GrossVolume;
			model.NetVolume = meterMeasure.NetVolume;
			model.OpenMeter = meterMeasure.OpenMeter;
			model.CloseMeter = meterMeasure.CloseMeter;
			model.ObsGravity = meterMeasure.ObsGravity;
			model.ActualGravity = meterMeasure.ActualGravity;
			model.SpecificGravity = meterMeasure.SpecificGravity;
			model.ObsTemperature = meterMeasure.ObsTemperature;
			model.AverageTemp = meterMeasure.AverageTemp;
			model.Bsw = meterMeasure.Bsw;
			model.MeterFactor = meterMeasure.MeterFactor;
			model.Miles = meterMeasure.Miles;
			model.TareWeight = meterMeasure.TareWeight;
			model.GrossWeight = meterMeasure.GrossWeight;
			model.UnloadedWeight = meterMeasure.UnloadedWeight;
			model.NetWeight = meterMeasure.NetWeight;
			model.BillableBarrels = meterMeasure.BillableBarrels;
			model.DeliveryMeterNumber = CustomMeterLaneNumber;
		}

		/// <summary>
		/// Does nothing when the ticket has no measure. Each value is passed through
		/// MathHelper.RemoveTrailingZeroesFrom before it is assigned. Miles, BillableBarrels and
		/// the flags are not touched here, so SetFrom(Meter, ...) still decides which values are
		/// used.
		/// </summary>
		internal void SetFrom(TicketBase currentTicket)
		{
			if (currentTicket.MeterMeasure != null)
			{
				var meterMeasure = currentTicket.MeterMeasure;

				GrossVolume = MathHelper.RemoveTrailingZeroesFrom(meterMeasure.GrossVolume);
				NetVolume = MathHelper.RemoveTrailingZeroesFrom(meterMeasure.NetVolume);
				OpeningMeterReading = MathHelper.RemoveTrailingZeroesFrom(meterMeasure.OpenMeter);
				ClosingMeterReading = MathHelper.RemoveTrailingZeroesFrom(meterMeasure.CloseMeter);
				ObsGravity = MathHelper.RemoveTrailingZeroesFrom(meterMeasure.ObsGravity);
				CorrectedGravity = MathHelper.RemoveTrailingZeroesFrom(meterMeasure.ActualGravity);
				SpecificGravity = MathHelper.RemoveTrailingZeroesFrom(meterMeasure.SpecificGravity);
				ObsTemperature = MathHelper.RemoveTrailingZeroesFrom(meterMeasure.ObsTemperature);
				AverageTemperature = MathHelper.RemoveTrailingZeroesFrom(meterMeasure.AverageTemp);
				BSW = MathHelper.RemoveTrailingZeroesFrom(meterMeasure.Bsw);
				MeterFactor = MathHelper.RemoveTrailingZeroesFrom(meterMeasure.MeterFactor);
				TareWeight = MathHelper.RemoveTrailingZeroesFrom(meterMeasure.TareWeight);
				GrossWeight = MathHelper.RemoveTrailingZeroesFrom(meterMeasure.GrossWeight);
				UnloadedWeight = MathHelper.RemoveTrailingZeroesFrom(meterMeasure.UnloadedWeight);
				NetWeight = MathHelper.RemoveTrailingZeroesFrom(meterMeasure.NetWeight);
				SerialNumber = currentTicket?.MeterMeasure?.SerialNumber;
			}
		}

	}
}
