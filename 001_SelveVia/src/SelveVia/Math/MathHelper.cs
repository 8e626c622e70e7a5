using System;
using SelveVia.Interfaces;
using SelveVia.Models;

namespace SelveVia.Math
{
    public static class MathHelper
    {
        private const double PIx = 3.141592653589793;
        private const double RadiusInKm = 6378.16;

        /// <summary>
        /// This should be used for things that display to the user, not used internally for calculations
        /// </summary>
        public static int RoundToInt(float floatToRound)
        {
            // Math.Round uses banker's rounding, and adding ±0.5 before truncation then rounds up
            // half a step more. For example, 2.4 → 2 + 0.5 = 2.5 → 2. 2.6 → 3.5 → 3. 2.5 → 2 + 0.5
            // → 2. 3.5 → 4.5 → 4. -2.6 → -3.5 → -3.
            return (int)(System.Math.Round(floatToRound) + System.Math.Sign(floatToRound) * 0.5f);
        }

        /// <summary>
        /// This should be used for things that display to the user, not used internally for calculations
        /// </summary>
        public static int RoundToInt(double valueToRound)
        {
            return (int)(System.Math.Round(valueToRound) + System.Math.Sign(valueToRound) * 0.5);
        }

        /// <summary>
        /// This should be used for things that display to the user, not used internally for calculations
        /// </summary>
        public static int RoundToInt(decimal valueToRound)
        {
            // Math.Sign returns an int here, which is widened to decimal; zero gives 0.
            return (int) (System.Math.Round(valueToRound) + System.Math.Sign(valueToRound) * 0.5m);
        }

        public static decimal InchesToBarrels(decimal inches, TankType tankType)
        {
            // Example: a 20 ft tank holding 400 bbl gives 240 inches and 400/240 ≈ 1.667 bbl per
            // inch. A zero height gives 0.
            return tankType.HeightToBarrelsVolume(inches);
        }
        
        [Obsolete("Use the extension method for decimals")]
        public static decimal? RemoveTrailingZeroesFrom(decimal? value)
        {
            decimal? result;
            
            // A null value gives an empty string, which has no ".", so null is returned.
            string stringValue = value.ToString();

            if (stringValue.Contains("."))
            {
                // removes all "0" characters starting from the end
                stringValue = stringValue.TrimEnd("0".ToCharArray()); 
                result = decimal.Parse(stringValue);
            }
            else
            {
                result = value;
            }
            
            return result;
        }

        public static double ToRadians(double degrees)
        {
            return (degrees * PIx) / 180.0;
        }

        public static double ToMiles(this double kilometers)
        {
            // Multiplying by 0.62137119 turns kilometres into miles, so 10 km → 6.2137 mi.
            return kilometers * 0.62137119;
        }

        /// <summary>
        /// Haversine great-circle distance. The arguments put longitude before latitude.
        /// </summary>
        public static double GetKilomoetersBetweenPlaces(double lon1, double lat1, double lon2, double lat2)
        {
            double dLon = ToRadians(lon2 - lon1);
            double dLat = ToRadians(lat2 - lat1);
            
            double a = System.Math.Sin(dLat / 2) * System.Math.Sin(dLat / 2) + System.Math.Cos(ToRadians(lat1)) * System.Math.Cos(ToRadians(lat2)) * (System.Math.Sin(dLon / 2) * System.Math.Sin(dLon / 2));
            return 2 * System.Math.Atan2(System.Math.Sqrt(a), System.Math.Sqrt(1 - a)) * RadiusInKm;
        }
        public static double GetKilomoetersBetweenPlaces(decimal lon1, decimal lat1, decimal lon2, decimal lat2)
        {
            return GetKilomoetersBetweenPlaces(
                (double) lon1, 
                (double) lat1, 
                (double) lon2, 
                (double) lat2);
        }

        /// <summary>
        /// Using the data on a ticket will estimate the amount of barrels retrieved
        /// from the well.  This would remove any data used outside of the well like
        /// ancillary measures and deliveries
        /// </summary>
        public static decimal? GetEstimatedBarrelsByTicket(TicketBase ticket)
        {
            if (ticket is IxleRiaModel)
            {
                var ixleRia = ticket as IxleRiaModel;

                // A ixleria marked invalid counts as zero barrels. A null IsValid does not
                // count as invalid.
                if (ticket.IsValid?.Equals(false) == true)
                {
                    return 0;
                }

                // A meter measure takes priority over tank gauges.
                if (ixleRia.MeterMeasure != null)
                {
                    return GetEstimatedBarrelsFromMeterMeasure(ixleRia.MeterMeasure);
                }
                else
                {
                    return GetEstimatedBarrelsFromTankMeasures(
                        ixleRia,
                        ixleRia.OpenTankMeasure,
                        ixleRia.CloseTankMeasure);
                }
            }
            else
            {
                // Any ticket that is not a ixleria is taken to be a MeteredTicket; any other
                // type makes meteredTicket null and throws.
                var meteredTicket = ticket as MeteredTicket;
                return GetEstimatedBarrelsFromMeterMeasure(meteredTicket.MeterMeasure);
            }
        }

        private static decimal? GetEstimatedBarrelsFromTankMeasures(
            IxleRiaModel ixleRia,
            TankMeasure openTankMeasure,
            TankMeasure closeTankMeasure)
        {
            //estimate some number of barrels based only on the delta between tank levels

            var finder = Container.Get<IFinder>();
            var tank = finder.GetTankByKey(ixleRia.TankId);

            // With no tank or tank type found, increment stays 0, so the estimate comes out as 0,
            // not null.
            decimal increment = 0;
            TankType tankType = null;
            if (tank != null)
            {
                tankType = finder.GetTankTypeByKey(tank.TankTypeId);
            }

            if (tankType != null)
            {
                increment = tankType.Increment;
            }

            if (openTankMeasure?.TotalInches != null && closeTankMeasure?.TotalInches != null)
            {
                // Inches are multiplied by 4 and then by the increment. For example, 10 in drawn ×
                // 4 × 0.4 gives 16 bbl. Null is returned only when either total is missing.
                decimal estimatedBarrels = (openTankMeasure.TotalInches.Value -
                                                closeTankMeasure.TotalInches.Value) *
                                                4 *
                                                increment;

                return estimatedBarrels;
            }

            return null;
        }

        private static decimal? GetEstimatedBarrelsFromMeterMeasure(MeterMeasure meterMeasure)
        {
            decimal? netBarrels = meterMeasure.GrossVolume;

            // The net volume is the fallback when gross is missing or zero.
            if (netBarrels == null || netBarrels == 0)
            {
                if (meterMeasure.NetVolume != null)
                    netBarrels = meterMeasure.NetVolume;
            }

            if (netBarrels == null)
                return 0;

            decimal estimatedBarrels;

            // Type 1 is taken as already in barrels. Any other type is divided by 42, so 420 → 10.
            if (meterMeasure.MeterMeasureTypeId == MeterMeasureType.BARRELS)
                estimatedBarrels = netBarrels.Value;
            else
            {
                estimatedBarrels = netBarrels.Value / Meter.GallonsPerBarrel;
            }

            return estimatedBarrels;
        }
    }

    /// <summary>
    /// A gauge reading in feet, inches and a fraction of an inch.
    /// </summary>
    public class Measurement
    {
        public int Feet { get; set; }
        public int Inches { get; set; }
        public int FractionNumerator { get; set; }
        public int FractionDenominator { get; set; }

        public decimal TotalInches
        {
            get
            {
                // A zero denominator falls back to quarters.
                var denominator = new decimal(4);

                if (FractionDenominator != 0)
                    denominator = FractionDenominator;
                return (Feet * 12) + Inches + ((decimal)FractionNumerator / denominator);
            }
        }

        public Measurement(decimal fullInches, int denominator)
        {
            // The fraction is truncated. For example, 30.6 in at denominator 4 gives 2 ft, 6 in,
            // 2/4, not 2.4/4.
            var decimalPart = (fullInches - (int)fullInches) * denominator;
            Feet = (int)(fullInches / 12);
            Inches = (int)(fullInches % 12);
            FractionNumerator = (int)decimalPart;
            FractionDenominator = denominator;
        }

        public string ToShortDisplay()
        {
            return Feet + "' " + Inches + "\" " + FractionNumerator + "/" + FractionDenominator + "\"";
        }

        public string ToFtInDisplay()
        {
            return Feet + "ft, " + Inches + "in, " + FractionNumerator + "/" + FractionDenominator + "in";
        }
    }
}
