/*
 * Shared base for popups shown through Rg.Plugins.Popup. CreateFrame wraps the content in two
 * rounded frames, and CreateLayoutWithStack places MainStackLayout inside them, optionally in a
 * ScrollView. The Add and Create helpers append gaps and back/next buttons to MainStackLayout, so
 * a layout must be created first. Back buttons fall back to DefaultBackClickedAsync, whose result
 * depends on ActAsNonPopupPage and IsModal. Next buttons pass their callback to the shared
 * validation helpers in SelveViaPageBaseExtensions as the success action.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Pages;
using SelveVia.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SelveVia.Managers;
using Xamarin.Forms;

namespace SelveVia.Popups
{
    /// <summary>
    ///     Base type for popups that are shown over the current page by the Rg.Plugins.Popup library.
    /// </summary>
    public class SelveViaPopupPageBase : PopupPage
    {
        #region Public Consts and Events

        /// <summary>
        /// Height of the buttons built by the async back/next factories; the synchronous factories
        /// use 70 instead.
        /// </summary>
        public const int BackNextButtonHeight = 54;

        #endregion Public Consts and Events

        #region Fields

        private Action     BackButtonClicked;
        /// <summary>
        /// Holds the last non-null override given to CreateAsyncBackButton, so it outlives that
        /// call.
        /// </summary>
        private Func<Task> BackButtonClickedAsync;
        protected Frame    outerFrame;
        protected Frame    innerFrame;
        /// <summary>
        /// Set only by ActAsNonPopupPage; it makes default back use page navigation instead of the
        /// popup stack.
        /// </summary>
        private bool       actsAsNonPopupPage;

        #endregion Fields

        #region Public Properties

        /// <summary>
        /// Consulted only when acting as a non-popup page, where it chooses PopModalAsync over
        /// PopAsync.
        /// </summary>
        public bool IsModal { get; set; }

        /// <summary>
        /// Assigned by CreateLayoutWithStack; the Add helpers write into it and fail if no layout
        /// was created.
        /// </summary>
        protected StackLayout MainStackLayout { get; set; }

        #endregion Public Properties

        #region Constructors

        /// <inheritdoc />
        public SelveViaPopupPageBase()
        {
        }

        #endregion Constructors

        protected void ActAsNonPopupPage()
        {
            actsAsNonPopupPage = true;
            // When the page stands in for a normal page, it gets the regular page background
            // instead of the popup look.
            BackgroundColor    = Styling.PageBackgroundColor;
        }

        /// <summary>
        /// Async void, so callers such as DefaultBackClickedAsync continue without waiting for the
        /// removal to finish.
        /// </summary>
        protected async void PopThis()
        {
            var popupNavigation = PopupNavigation.Instance;
            await popupNavigation.RemovePageAsync(this);
        }

        public StackLayout CreateLayoutWithStack(bool canScroll = false)
        {
            return CreateLayoutWithStack(LayoutOptions.CenterAndExpand, canScroll);
        }

        public StackLayout CreateLayoutWithStack(
            LayoutOptions verticalLayout,
            bool          canScroll = false)
        {
            // Each call replaces MainStackLayout and, through CreateFrame, the page content, so
            // children added to an earlier stack no longer show.
            MainStackLayout = new StackLayout();

            var frame = CreateFrame(verticalLayout);

            if (canScroll)
            {
                var scrollView = new ScrollView();
                scrollView.Content = MainStackLayout;
                frame.Content      = scrollView;
            }
            else
            { frame.Content = MainStackLayout; }

            return MainStackLayout;
        }

        /// <summary>
        /// The outer frame carries the inverted colour and the inner frame has a 1-unit margin, so
        /// the outer colour shows as a thin border. Its corner radius of 18 against the inner 17
        /// keeps that border even at the corners. The inner frame is returned so callers put
        /// content inside the border.
        /// </summary>
        protected virtual Frame CreateFrame(LayoutOptions verticalLayout)
        {
            outerFrame = new Frame();
            outerFrame.CornerRadius = 18;
            outerFrame.Margin = new Thickness(30);

            outerFrame.Padding = new Thickness(0);
            outerFrame.BackgroundColor = Styling.PageBackgroundColorInverted;
            outerFrame.VerticalOptions = verticalLayout;
            outerFrame.HorizontalOptions = LayoutOptions.CenterAndExpand;
            Content = outerFrame;

            innerFrame = new Frame();
            innerFrame.BackgroundColor = Styling.PageBackgroundColor;
            innerFrame.VerticalOptions = LayoutOptions.CenterAndExpand;
            innerFrame.HorizontalOptions = LayoutOptions.CenterAndExpand;
            innerFrame.Margin = new Thickness(1);
            innerFrame.CornerRadius = 17;
            outerFrame.Content = innerFrame;

            return innerFrame;
        }

        /// <summary>
        /// Needs CreateFrame to have run first, because both frame fields are set only there.
        /// </summary>
        public virtual void SetColors()
        {
            outerFrame.BackgroundColor = Styling.PageBackgroundColorInverted;
            innerFrame.BackgroundColor = Styling.PageBackgroundColor;
        }

        protected Xamarin.Forms.Grid AddBackNextButtons(
            Action afterSuccessfulNextValidation,
            Action overrideBackClicked = null,
            string nextText = null,
            string backText = null)
        {
            // Null texts fall back to localized strings.
            nextText = nextText ?? Strings.Get("T_Next");
            backText = backText ?? Strings.Get("T_Back");

            AddGap(5);

            // Two equal star columns give back and next half the width each. Back goes in column 0
            // and next in column 1.
            var grid = new Xamarin.Forms.Grid()
                       {
                           ColumnDefinitions = new ColumnDefinitionCollection()
                                               {
                                                  new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) },
                                                  new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }
                                               }
                       };

            MainStackLayout.Children.Add(grid);
            var backButton = CreateBackButton(
                                              overrideBackClicked,
                                              backText);
            grid.Children.Add(backButton, 0, 0);

            var nextButton = CreateNextButton(
                                              afterSuccessfulNextValidation,
                                              nextText);
            grid.Children.Add(nextButton, 1, 0);

            return grid;
        }

        /// <summary>
        /// A transparent BoxView acts as vertical spacing. An optional binding path on IsVisible
        /// lets the gap hide together with the controls it separates.
        /// </summary>
        protected BoxView AddGap(float size, StackLayout stackLayout, string visibilityBinding = null)
        {
            var boxView = new BoxView() { HeightRequest = size, Color = Color.Transparent };
            if (!string.IsNullOrEmpty(visibilityBinding))
            {
                boxView.SetBinding(IsVisibleProperty, visibilityBinding);
            }

            stackLayout.Children.Add(boxView);
            return boxView;
        }

        protected BoxView AddGap(float size, string visibilityBinding = null)
        {
            return AddGap(size, MainStackLayout, visibilityBinding);
        }

        protected StyledButton AddBackButton(
            Action overrideBackClicked = null,
            string backText            = null)
        {
            backText = backText ?? Strings.Get("T_Back");

            var backButton = CreateBackButton(
                                              overrideBackClicked,
                                              backText);

            // EndAndExpand pushes a lone back button to the bottom of the stack.
            backButton.VerticalOptions = LayoutOptions.EndAndExpand;
            MainStackLayout.Children.Add(backButton);
            return backButton;
        }

        protected StyledButton CreateBackButton(
            Action overrideBackClicked = null,
            string backText            = null)
        {
            backText = backText ?? Strings.Get("T_Back");

            var backButton = new StyledButton()
                             {
                                 Text              = backText, VerticalOptions = LayoutOptions.EndAndExpand,
                                 HeightRequest     = 70
                             };
            // The automation id follows the shown text. For example, a text of "Back" gives
            // "Back_Button", so localized texts give different ids.
            backButton.AutomationId = backText + "_Button";
            backButton.Clicked += async (notUsed, used) =>
                                  {
                                      // An override fully replaces the default behaviour;
                                      // DefaultBackClickedAsync does not run after it.
                                      if (overrideBackClicked != null)
                                      {
                                          overrideBackClicked?.Invoke();
                                          return;
                                      }

                                      await DefaultBackClickedAsync();
                                  };
            return backButton;
        }

        protected StyledButton CreateAsyncBackButton(
            Func<Task> overrideBackClicked = null,
            string backText = null)
        {
            backText = backText ?? Strings.Get("T_Back");

            // The override is stored in a field, so a later call without one subscribes the
            // previously stored handler; with none stored, the default back behaviour applies.
            if (overrideBackClicked != null)
            {
                BackButtonClickedAsync = overrideBackClicked;
            }

            var backButton = new StyledButton()
                             {
                                 Text              = backText,
                                 VerticalOptions   = LayoutOptions.EndAndExpand,
                                 HeightRequest     = BackNextButtonHeight
                             };
            backButton.AutomationId = backText + "_Button";
            // Either the stored override or the default back behaviour is subscribed, never both.
            backButton.ClickedAsync += BackButtonClickedAsync ?? (Func<Task>)DefaultBackClickedAsync;

            return backButton;
        }

        /// <summary>
        /// Three cases: a real popup removes itself from the popup stack, a non-popup modal page
        /// pops the modal stack, and any other non-popup page pops the navigation stack.
        /// </summary>
        private async Task DefaultBackClickedAsync()
        {
            if (!actsAsNonPopupPage)
            {
                PopThis();
            }
            else if (IsModal)
            {
                await Container.Get<INavigation>().PopModalAsync();
            }
            else
            {
                await Container.Get<INavigation>().PopAsync();
            }
        }

        protected StyledButton CreateNextButton(
            Action afterSuccessfulValidation = null,
            string nextText = "Next")
        {
            var nextButton = new StyledButton()
                             {
                                 Text              = nextText,
                                 Command           = new Command(() =>
                                                                 PerformValidationAndAction(afterSuccessfulValidation)),
                                 VerticalOptions   = LayoutOptions.EndAndExpand,
                                 HeightRequest     = 70
                             };
            nextButton.AutomationId = nextText + "_Button";
            return nextButton;
        }

        protected StyledButton CreateAsyncNextButton(
            Func<Task> afterSuccessfulValidation = null,
            string nextText = "Next")
        {
            var nextButton = new StyledButton()
                             {
                                 Text              = nextText,
                                 VerticalOptions   = LayoutOptions.EndAndExpand,
                                 HeightRequest     = BackNextButtonHeight
                             };
            // Without a callback the button gets no click handler, so tapping it does nothing.
            if (afterSuccessfulValidation != null)
            {
                nextButton.ClickedAsync += async () =>
                                           await PerformValidationAndFunc(afterSuccessfulValidation);
            }
            nextButton.AutomationId = nextText + "_Button";

            return nextButton;
        }

        /// <summary>
        /// Async void because it runs from a Command, which cannot await it.
        /// </summary>
        private async void PerformValidationAndAction(
            Action afterSuccessfulValidation = null,
            Action afterFailedValidation     = null)
        {
            await SelveViaPageBaseExtensions.PerformValidationAndAction(this, afterSuccessfulValidation, afterFailedValidation);
        }

        private Task PerformValidationAndFunc(
            Func<Task> afterSuccessfulValidation = null,
            Func<Task> afterFailedValidation     = null)
        {
            return SelveViaPageBaseExtensions.PerformValidationAndFunc(this, afterSuccessfulValidation, afterFailedValidation);
        }

        /// <summary>
        /// Returns the shared helper's task so callers can await until syncing finishes.
        /// </summary>
        protected Task ShowSpinnerIfSyncing()
        {
            return SelveViaPageBaseExtensions.ShowSpinnerUntilFinishedSyncing();
        }
    }
}
