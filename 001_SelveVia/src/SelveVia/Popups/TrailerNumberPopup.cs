/*
 * Asks for a trailer number in a popup with OK/Cancel buttons. The entry binds two-way to the view
 * model's TrailerNumber. OK validates the view model first and shows the failure message, keeping
 * the popup open, when validation fails. On success the popup removes itself before raising
 * OkClicked.
 */
using System;
using System.Threading.Tasks;
using SelveVia.ErrorHandling;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using SelveVia.Managers;

namespace SelveVia.Popups
{
    public class TrailerNumberPopup : ContentAndButtonPopupBase
    {
        #region Public Events

        public event Func<Task> OkClicked;

        #endregion Public Events

        /// <summary>
        /// Null when BindingContext is not a TrailerNumberViewModel; HandleOkClicked needs it set.
        /// </summary>
        private TrailerNumberViewModel ViewModel
        {
            get { return BindingContext as TrailerNumberViewModel; }
        }

        protected override View CreateContentRow()
        {
            var stack = new StackLayout();

            var label = new StyledLabel() { Text = Strings.Get("T_TrailerNumber_TruckAndTrailerNumber"), HorizontalOptions = LayoutOptions.Center };
            stack.Children.Add(label);

            var entry = new ExtendedEntry();
            entry.DefaultShowNumberKeyboardMode = true;
            // The two-way binding keeps TrailerNumber current, so Validate sees the typed text.
            entry.SetTextAndErrorBinding(
                                         nameof(ViewModel.TrailerNumber),
                                         BindingMode.TwoWay);
             entry.AutomationId = Ids.TrailerNumberEntry;
             entry.Placeholder = Strings.Get("T_TapToEnterTrailerNumber_TruckAndTrailerNumber");
            stack.Children.Add(entry);

            return stack;
        }

        protected override View CreateButtonRow()
        {
            return AddOkCancelButtons(HandleOkClicked);
        }

        private async Task HandleOkClicked()
        {
            var response = ViewModel.Validate();

            if (response.Succeeded == false)
            {
                await Container.Get<IPopup>().ShowMessage(response.Message);
                return;
            }

            // Removal is awaited before the handlers run, so they see the popup already closed.
            await RemoveSelf();
            await OkClicked();
        }

        public class Ids
        {
            /// <summary>
            /// Automation id used by UI tests to find the entry.
            /// </summary>
            public const string TrailerNumberEntry = "Trailer # TextBox";
        }
    }
}
