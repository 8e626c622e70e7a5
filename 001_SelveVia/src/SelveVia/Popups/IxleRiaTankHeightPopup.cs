/*
 * Builds a scrolling popup around the tank height view whose navigation controls swap on the view
 * model's ShouldShowAgreeDisagreeUi flag. While the flag is true, the agree/disagree gauger
 * controls and a lone back button show. While it is false, a back/next pair shows instead.
 * Agreeing raises NextClicked, and disagreeing clears the flag so the back/next pair appears. The
 * host listens to NextClicked and ManualGaugerButtonClicked to move on.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms.ValueConverters;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.Pages;
using SelveVia.ViewModels;
using SelveVia.Views;
using Rg.Plugins.Popup.Services;
using IxleRia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Popups
{
    public class IxleRiaTankHeightPopup : ScrollingPopupBase
    {
        /// <summary>
        /// Automation identifiers; DisagreementComments has the same text that CreateLayout passes
        /// as the comment editor id.
        /// </summary>
        public class Ids
        {
            public const string ManualGaugingDropdown  = "GaugedByDropDown";
            public const string TankTemperatureEntry   = "TankTemperature_Entry";
            public const string DisagreementComments = "DisagreementComments";
        }

        #region Events

        public event EventHandler ManualGaugerButtonClicked;
        public event EventHandler NextClicked;

        #endregion Events

        #region Public Properties

        /// <summary>
        /// Null when BindingContext is not a TankHeightViewModelRtm, and the handlers below
        /// dereference it, so the context must be set before any button is used.
        /// </summary>
        public TankHeightViewModelRtm ViewModel
        {
            get { return BindingContext as TankHeightViewModelRtm; }
        }

        #endregion Public Properties

        #region Constructors

        public IxleRiaTankHeightPopup()
        {
            // The ScrollingPopupBase constructor has already run and created MainStackLayout,
            // which CreateLayout fills in order.
            CreateLayout();
        }

        #endregion Constructors

        #region Private and Internal and Protected Methods

        protected void CreateLayout()
        {
            var view = new IxleRiaTankHeightView();
            view.ManualGaugerButtonClicked += (notUsed, used) => ManualGaugerButtonClicked.Invoke(this, null);
            MainStackLayout.Children.Add(view);

            AddGaugerDisagreementCommentView("IsGaugerCommentsVisibile", "CommentText", "DisagreementComments");

            var backNextStack = AddBackNextButtons(() => NextClicked.Invoke(this, null), HandleBackClicked);
            // The InverterConverter shows the back/next pair only while the flag is false, and the
            // standalone back button below binds the same flag without inverting, so only one
            // navigation set is visible at a time.
            backNextStack.SetBinding(
                IsVisibleProperty,
                nameof(ViewModel.ShouldShowAgreeDisagreeUi),
                BindingMode.OneWay,
                new InverterConverter());

            FlowPageBase.AddGaugerControls(
                HandleAgreeWithGauger,
                HandleDisagreeWithGauger,
                nameof(ViewModel.ShouldShowAgreeDisagreeUi),
                MainStackLayout);

            AddGap(5);
            // With no override, this button uses the base default back, which removes the popup
            // from the popup stack because this class never calls ActAsNonPopupPage.
            var tankStuffBackButton = AddBackButton();
            tankStuffBackButton.SetBinding(
                IsVisibleProperty,
                nameof(ViewModel.ShouldShowAgreeDisagreeUi));
        }

        #endregion Private and Internal and Protected Methods

        private Task HandleAgreeWithGauger()
        {
            NextClicked.Invoke(this, null);
            return Task.CompletedTask;
        }

        private Task HandleDisagreeWithGauger()
        {
            ViewModel.ShouldShowAgreeDisagreeUi = false;

            return Task.CompletedTask;
        }

        private async void HandleBackClicked()
        {
            // With the flag false and gauger backing info present, back returns to the
            // agree/disagree choice and keeps the popup open. Without backing info, it closes the
            // popup.
            if (ViewModel.ShouldShowAgreeDisagreeUi == false
                && ViewModel.HasGaugerBackingInfo)
            {
                ViewModel.ShouldShowAgreeDisagreeUi = true;
                return;
            }

            var popupNavigation = PopupNavigation.Instance;
            await popupNavigation.RemovePageAsync(this);
        }
    }
}
