using System;
using SelveVia.Models;

namespace SelveVia.Models
{
    /// <summary>
    /// Tank volume math that treats every tank as an upright cylinder.
    /// </summary>
    public static class TankTypeExtensions
    {
        /// <summary>
        /// Use this method with caution!
        /// Sum's the Volume based on the height - based on the assumption that
        /// all tanks are cylendical. Due to the shape of the tank we don't actually
        /// need to convert into cubic foot values to figure out how much of the total volume
        /// exists at a specified volume, since both height and volume are linear we can
        /// just use a fraction
        /// </summary>
        /// <param name="tankType"></param>
        /// <param name="heightInInches"></param>
        /// <returns></returns>
        public static decimal HeightToBarrelsVolume(this TankType tankType, decimal heightInInches)
        {
            // Converts the height to inches so it matches the input. For example, 20 ft becomes
            // 240 in, and 400 bbl / 240 × 60 in = 100 bbl.
            decimal heightInInchesTotal = (tankType.HeightInFeet * 12);
            if (heightInInchesTotal == 0)
                return 0m;
            return tankType.VolumeInBarrels / heightInInchesTotal * heightInInches;
        }

        public static double GetDiameterInFeet(this TankType tankType)
        {
            //Cylinder: V=πr2h OR D=2√(V/πh)
            //Where V is volume, r is radius, h is height and π is a constant equal to approx 3.142
            //Must be given V in cubic feet...so we convert from barrels
            //V => 42 gallons per 1 barrel is a standard conversion => 1 cubic feet per 7.48052 gallons
            //=> which is 5.6145834 cubic feet per 1 barrel
            double cubicFeet = (double)tankType.VolumeInBarrels * 5.6145834;
            // With D = 2√(V/πh), a 400 bbl tank has about 2245.8 cu ft. At 20 ft high this gives D
            // = 2√(2245.8/62.83), which is about 11.96 ft.
            return 2 * System.Math.Sqrt(cubicFeet / (System.Math.PI * (double)tankType.HeightInFeet));
        }
    }
}
