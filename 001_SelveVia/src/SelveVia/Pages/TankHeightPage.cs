/*
 * Builds a scrolling page with a tank height and temperature view, a label bound to
 * StrapOnCallDisplayText, an initially empty stack that derived pages or callers fill through
 * StackLayoutForAddingItems, and back and next buttons. Next is forwarded to the async NextClicked
 * event and awaited. ViewModel is null unless BindingContext is a TankHeightViewModel.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms.Views;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    public class TankHeightPage : FlowScrollingPageBase
    {
        public TankHeightViewModel ViewModel => BindingContext as TankHeightViewModel;

        public event Func<Task> NextClicked;

        protected StackLayout StackLayoutForAddingItems { get; set; }

        public TankHeightPage() : base(true)
        {

            var tankHeightAndTemperature = new TankHeightAndTemperatureView();
            MainStackLayout.Children.Add(tankHeightAndTemperature);

            var strapingOnCallLabel = CreateStrapOnCallDisplay();
            MainStackLayout.Children.Add(strapingOnCallLabel);

            StackLayoutForAddingItems = CreateStackLayoutToAddTo();
            MainStackLayout.Children.Add(StackLayoutForAddingItems);
            AddGap(10);

            AddBackNextButtons(HandleNextClicked);
        }

        View CreateStrapOnCallDisplay()
        {
            var onCallDisplay = new StyledLabel();

            // The path comes from nameof and resolves against whatever BindingContext is set
            // later.
            onCallDisplay.SetBinding(Label.TextProperty, nameof(ViewModel.StrapOnCallDisplayText));

            return onCallDisplay;
        }

        async Task HandleNextClicked()
        {
            // With no subscriber, pressing Next does nothing.
            if (NextClicked != null)
            {
                // Invoking a multicast Func<Task> returns only the last subscriber's task, so only
                // that one is awaited.
                await NextClicked();
            }
        }

        StackLayout CreateStackLayoutToAddTo()
        {
            var layout = new StackLayout
            {
                Spacing = 0,
                Padding = 0,
                VerticalOptions = LayoutOptions.Start
            };

            return layout;
        }

        public class Ids : FlowPageBase.Ids
        {
            /// <summary>
            /// Each constant's value equals its own name, adding to the base Ids.
            /// </summary>
            public const string HeightSelector = nameof(HeightSelector);
            public const string EstimatedBarrelsLabel = nameof(EstimatedBarrelsLabel);
        }
    }
}
