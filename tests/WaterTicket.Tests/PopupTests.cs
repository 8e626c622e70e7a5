/*
 * Checks the app's toast popups against Rg.Plugins.Popup's shared PopupNavigation stack. A toast
 * shown with no timeout stays until HideToast removes it, while one with a 100 ms timeout leaves
 * the stack without any call. Each test awaits TestApp.Start before it uses TestApp.Popup.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using WaterTicket.Tests.Helpers;
using Xunit;

namespace WaterTicket.Tests
{
    public class PopupTests
    {
        [Fact]
        public async Task AToastShownThroughIPopupIsOnThePopupStackUntilHidden()
        {
            await TestApp.Start();

            var toast = await TestApp.Popup.ShowToast("Saving ticket", timeoutMs: null);
            // Assert.Single also fails if a popup from an earlier test is still on the shared
            // stack, so the toast must be its only entry.
            Assert.Same(toast, Assert.Single(PopupNavigation.Instance.PopupStack));
            Assert.Equal("Saving ticket", toast.Text);

            await TestApp.Popup.HideToast(toast);
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }

        [Fact]
        public async Task AToastRemovesItselfFromItsTimerWhenItsTimeIsUp()
        {
            await TestApp.Start();

            var toast = await TestApp.Popup.ShowToast("Saved", timeoutMs: 100);
            Assert.Contains(toast, PopupNavigation.Instance.PopupStack);

            await TestApp.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0);
        }
    }
}
