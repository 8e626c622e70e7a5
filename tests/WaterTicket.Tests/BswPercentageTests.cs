/*
 * Checks BswPercentageViewModel.BswPercentageToHeight. 0 gives 0 and 2.1 gives the full 250.
 * Values in between follow the cube root, so 2.1 / 8 gives half the height. Higher values are held
 * at the full height and negative values at 0.
 */
using SelveVia.ViewModels;
using Xunit;

namespace WaterTicket.Tests
{
    public class BswPercentageTests
    {
        [Fact]
        public void HeightGrowsWithTheCubeRootOfThePercentageUpToAFullTubeAt2Point1()
        {
            double full = BswPercentageViewModel.BswPercentageToHeight(2.1m);

            Assert.Equal(250, full, 6);
            Assert.Equal(0, BswPercentageViewModel.BswPercentageToHeight(0m));
            // An eighth of the cone's volume fills half its height.
            Assert.Equal(full / 2, BswPercentageViewModel.BswPercentageToHeight(2.1m / 8), 6);
            Assert.True(BswPercentageViewModel.BswPercentageToHeight(0.01m) < BswPercentageViewModel.BswPercentageToHeight(0.025m));
            // 5 must give exactly the full height, with no rounding tolerance.
            Assert.Equal(full, BswPercentageViewModel.BswPercentageToHeight(5m));
            Assert.Equal(0, BswPercentageViewModel.BswPercentageToHeight(-1m));
        }
    }
}
