/*
 * Exercises the driver seal validation of the seal flow view model and the display names given to
 * the recycle-valve seal locations. The validation test builds a seal list in stages and calls
 * Validate(false) on it before and after the last seal is added. The name test calls
 * GetFriendlyDisagreementName with index 0 for each of three location constants. Each test starts
 * the test app first.
 */
using System.Threading.Tasks;
using SelveVia.Dto;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;
using WaterTicket.Tests.Helpers;
using Xunit;

namespace WaterTicket.Tests
{
    /// <summary>The valve seal rules and the names that seal locations show under.</summary>
    public class SealRulesTests
    {
        [Fact]
        public async Task AnOverflowValveClosedAtTheStartMustBeReopenedWhenProductionHasNoSeals()
        {
            await TestApp.Start();
            var seals = new SealsFlowViewModel { UserRole = UserRole.Driver };
            seals.AddSeal(new Seal { ValveType = ValveTypes.Sales, SealType = SealTypes.Open, SealValue = "100" });
            seals.AddSeal(new Seal { ValveType = ValveTypes.Sales, SealType = SealTypes.Close, SealValue = "101" });
            seals.AddSeal(new Seal { ValveType = ValveTypes.EqualizationOverflowLeft, SealType = SealTypes.Close, SealValue = "102" });

            // At this point the left overflow valve has a close seal and no open seal, and
            // validation must fail with the reopen message.
            var response = seals.Validate(false);

            Assert.False(response.Succeeded);
            Assert.Equal(Strings.Get("T_LeftCloseRequiresReopen_SealValidation"), response.Message);

            // One open seal on the same valve is enough for the same list to pass.
            seals.AddSeal(new Seal { ValveType = ValveTypes.EqualizationOverflowLeft, SealType = SealTypes.Open, SealValue = "103" });
            Assert.True(seals.Validate(false).Succeeded);
        }

        [Fact]
        public async Task TheRecycleValveSealLocationsHaveTheirDisplayNames()
        {
            await TestApp.Start();
            Assert.Equal("Existing Recycle Valve Seal", DisagreementLocationsShared.GetFriendlyDisagreementName(DisagreementLocationsShared.RecycleValveExistingSeal, 0));
            Assert.Equal("Closing Recycle Valve Seal", DisagreementLocationsShared.GetFriendlyDisagreementName(DisagreementLocationsShared.RecycleValveClosingSeal, 0));
            Assert.Equal("Opening Recycle Valve Seal", DisagreementLocationsShared.GetFriendlyDisagreementName(DisagreementLocationsShared.RecycleValveOpeningSeal, 0));
        }
    }
}
