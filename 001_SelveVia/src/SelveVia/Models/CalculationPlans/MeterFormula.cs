/*
 * Defines meter formulas. Each takes a MeterMeasure of inputs and returns a new MeterMeasure
 * holding only the field it computes, and sets a flag in its constructor naming that field. The
 * gross formula multiplies the meter difference by the meter factor. The net formula repeats that,
 * iteratively corrects the observed gravity at the observed temperature, and derives a temperature
 * correction from that gravity and the average temperature. It then removes the Bsw percentage.
 */
using System;

namespace SelveVia.Models.CalculationPlans
{
	class GrossVolumeFormula : MeterFormula
	{
		public GrossVolumeFormula()
		{
			SetsGrossVolume = true;
		}
		public override MeterMeasure PerformCalculation(MeterMeasure values)
		{
			MeterMeasure calculatedValues = new MeterMeasure();
			// Example: open 100, close 250 and factor 1.002 give 150 × 1.002 = 150.3.
			calculatedValues.GrossVolume = (values.CloseMeter - values.OpenMeter) * values.MeterFactor;

			return calculatedValues;
		}
	}

	class NetVolumeFormula : MeterFormula
	{
		public NetVolumeFormula()
		{
			SetsNetVolume = true;
		}
		public override MeterMeasure PerformCalculation(MeterMeasure values)
		{
			MeterMeasure calculatedValues = new MeterMeasure();
			// All seven inputs must be present. If any is null, NetVolume stays as a new
			// MeterMeasure leaves it.
			if(values.CloseMeter != null && values.OpenMeter != null && values.MeterFactor != null && 
				values.ObsTemperature != null && values.ObsGravity != null && values.Bsw != null && values.AverageTemp != null)
			{
				calculatedValues.NetVolume = GetNetVolume(values);
			}

			return calculatedValues;
		}

		private decimal GetNetVolume(MeterMeasure values)
		{ 
			decimal grossMeter = (decimal)(values.CloseMeter - values.OpenMeter) * (decimal)values.MeterFactor;
			double netGravity = CalculateNetGravity((double)values.ObsGravity, (double)values.ObsTemperature);
			decimal decimalNetGravity;
			// Casting a double outside decimal's range throws OverflowException, so the value is
			// clamped first.
			if (netGravity > (double)decimal.MaxValue)
			{
				decimalNetGravity = decimal.MaxValue;
			}
			else if (netGravity < (double)decimal.MinValue)
			{
				decimalNetGravity = decimal.MinValue;
			}
			else
			{
				decimalNetGravity = (decimal)netGravity;
			}
			decimal meterTemperatureGravityCorrection =
				CalculateMeterTemperatureGravityCorrection((decimal)values.AverageTemp, decimalNetGravity);
			       
			// Bsw is a percentage: Bsw 2 keeps 98%, so 150.3 × 1.0000 × 0.98 = 147.294.
			return grossMeter * meterTemperatureGravityCorrection * (1 - ((decimal)values.Bsw / 100));
		}

		static private decimal CalculateMeterTemperatureGravityCorrection(decimal temperature, decimal gravity)
		{
			// The gravity is rounded to one decimal and the result to four. At 60 degrees RTX and
			// QTP are 0, so the factor is exp(0) = 1.0000.
			decimal roundedGravity = System.Math.Round(gravity, 1);
			decimal observedVolumeCorrectionFactor = (decimal)141360.198 / (roundedGravity + (decimal)131.5);
			decimal observedVolumeCorrectionFactorSquared = observedVolumeCorrectionFactor * observedVolumeCorrectionFactor;
			decimal DENOM =  (decimal)341.0957 / observedVolumeCorrectionFactorSquared - 0; 
			decimal RTX = DENOM * (temperature - 60);
			decimal QTP = RTX * (1 + 0.8M * RTX);
			decimal TCF = (decimal)System.Math.Exp(-1 * (double)QTP);
			return System.Math.Round(TCF, 4);
		}
		/// <summary>
		/// At 60 degrees RTX is 0 and both factors are 1, so one pass ends the loop. Gravity 40
		/// gives 141360.198 / 171.5, truncated to 824.25. Then 141360.198 / 824.25 − 131.5 =
		/// 40.0016, which rounds to 40.0.
		/// </summary>
		public double CalculateNetGravity(double gravity, double temperature)
		{		
			double gravityInput = gravity; 
			double temperatureInput = temperature;


			double cValue = 141360.198 / (gravityInput + 131.5);
			double DENOM = 341.0957 / (cValue * cValue);
			cValue = (int)((cValue) * 100.0) / 100.0;
			double RTX = (temperatureInput - 60.0);
			double vpTVal = (1.0 - 0.00001278 * RTX - 0.0000000062 * RTX * RTX);
			double vCorrFactor = System.Math.Exp(-DENOM * RTX * (1.0 + 0.8 * DENOM * RTX));
			vCorrFactor = (int)((vCorrFactor) * 1000000.0) / 1000000.0;
			double presteinVal = (cValue * vpTVal);
			double presteinA = 0.0;
			double presteinB = 0.0;
			double presteinStore = 0.0;
			do
			{
				presteinStore = presteinA;
				presteinB = cValue;
				cValue = presteinVal / vCorrFactor;
				cValue = cValue * 100.0;
				// Rounds half-up to two decimals: the int cast truncates, so 1 is added first when
				// the fraction is 0.5 or more.
				if ((cValue - (int)(cValue) >= 0.5))
				{
					cValue = cValue + 1.0;
				}
				cValue = (int)(cValue) / 100.0;
				DENOM = 341.0957 / (cValue * cValue);
				vCorrFactor = System.Math.Exp(-DENOM * RTX * (1.0 + 0.8 * DENOM * RTX));
				vCorrFactor = vCorrFactor * 100000.0;
				if ((vCorrFactor - (int)(vCorrFactor) >= 0.5))
				{
					vCorrFactor = vCorrFactor + 1.0;
				}
				vCorrFactor = (int)(vCorrFactor) / 100000.0;
				presteinA = System.Math.Abs(cValue - presteinB);
			} while ((presteinA > 0.01 && presteinA != presteinStore));
			double netGravityUnits = (141360.198 / cValue - 131.5);

			return System.Math.Round(netGravityUnits, 1);
		}
	}


	public abstract class MeterFormula
	{
		public abstract MeterMeasure PerformCalculation(MeterMeasure values);

		public virtual bool SetsObsTemperature { get; set; }
		public virtual bool SetsObsGravity { get; set; }
		public virtual bool SetsNetVolume { get; set; }
		public virtual bool SetsGrossVolume { get; set; }
		public virtual bool SetsActualGravity { get; set; }
		public virtual bool SetsSpecificGravity { get; set; }
		public virtual bool SetsAverageTemp { get; set; }
		public virtual bool SetsMeterFactor { get; set; }
		public virtual bool SetsOpenMeter { get; set; } 
		public virtual bool SetsCloseMeter { get; set; }
		public virtual bool SetsBsw { get; set; }
	}
}
