// Stand-in for Rg.Plugins.Popup's PopupNavigation: keeps the popup pages shown above the current
// page (Application.Current.MainPage and its modal stack) in a stack that the host shows. Every
// change runs on the Forms main thread, so callers on other threads (a toast's timer) are safe.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();
    }

    internal class PopupNavigationImpl : IPopupNavigation
    {
        private readonly List<PopupPage> stack = new List<PopupPage>();
        private readonly ReadOnlyCollection<PopupPage> readOnlyStack;

        public PopupNavigationImpl()
        {
            readOnlyStack = stack.AsReadOnly();
        }

        public IReadOnlyList<PopupPage> PopupStack => readOnlyStack;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            return OnMainThread(() =>
            {
                if (stack.Contains(page))
                    throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
                page.Parent = Application.Current;
                stack.Add(page);
                page.SendAppearing();
            });
        }

        public async Task PopAsync(bool animate = true)
        {
            await Disappearing(animate);
            await OnMainThread(() =>
            {
                if (stack.Count == 0)
                    throw new IndexOutOfRangeException("No Page in PopupStack");
                Remove(stack[stack.Count - 1]);
            });
        }

        public async Task PopAllAsync(bool animate = true)
        {
            await Disappearing(animate);
            await OnMainThread(() =>
            {
                if (stack.Count == 0)
                    throw new IndexOutOfRangeException("No Page in PopupStack");
                while (stack.Count > 0)
                    Remove(stack[stack.Count - 1]);
            });
        }

        public async Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            await Disappearing(animate);
            await OnMainThread(() =>
            {
                if (!stack.Contains(page))
                    throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
                Remove(page);
            });
        }

        private void Remove(PopupPage page)
        {
            stack.Remove(page);
            page.SendDisappearing();
            page.Parent = null;
        }

        /// <summary>The disappearing animation: the page stays on the stack while the main loop runs
        /// what it already holds, as on a phone.</summary>
        private static async Task Disappearing(bool animate)
        {
            if (animate)
                await Task.Yield();
        }

        private static async Task OnMainThread(Action action)
        {
            if (Device.IsInvokeRequired)
                await Device.InvokeOnMainThreadAsync(action);
            else
                action();
        }
    }
}
