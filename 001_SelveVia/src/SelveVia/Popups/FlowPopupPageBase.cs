/*
 * Builds stepped pages whose constructor picks one of two layouts by page style. The full-page
 * path stacks a subtitle bar over a main stack, optionally wrapped in a scroll view. It attaches
 * that stack unless told not to, then makes the popup act as a normal page. Other styles hand the
 * work to CreateLayoutWithStack. The AddBackNextButtons overloads append a two-column Back and
 * Next row to MainStackLayout, so they must be called after that stack exists, and the row lands
 * below everything already in it.
 */
using System;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using Xamarin.Forms;
using SelveVia.Views;

namespace SelveVia.Popups
{
    /// <summary>
    /// Base for stepped pages. With PageStyle.FullPage it builds a subtitle bar above a main
    /// stack and behaves as a regular page; any other style uses CreateLayoutWithStack.
    /// </summary>
    public class FlowPopupPageBase : SelveViaPopupPageBase
    {
        /// <summary>
        /// AutomationId values for this page family; the agree and disagree values match those in
        /// AcceptRejectCancelView.Ids.
        /// </summary>
        public class Ids
        {
            public const string BackButton = "Back_Button";
            public const string MainScrollView = "MainScrollView";
            public const string IAgreeButton = "IAgreeButton";
            public const string IDisagreeButton = "IDisagreeButton";
        }

        /// <summary>
        /// Created only when shouldScroll is true on the full-page path; null otherwise.
        /// </summary>
        protected ScrollView scrollView;

        /// <summary>
        /// Holds the subtitle bar and then the main content, and becomes the page Content on the
        /// full-page path.
        /// </summary>
        StackLayout OuterStackLayout;
        protected SubtitleBarView subtitleBar;

        public FlowPopupPageBase(PageStyle pageStyle, bool addDefaultPadding = true, bool shouldScroll = false, bool shouldSetMainContent = true)
        {
            this.Title = "Replace Me";

            // addDefaultPadding is used only on this path; the else branch passes shouldScroll
            // alone.
            if (pageStyle == PageStyle.FullPage)
            {
                this.CreateOuterStackLayoutAndSubtitleBar();

                // Must run before SetMainContent, which adds the scroll view or stack created
                // here.
                this.CreateMainStackLayout(addDefaultPadding, shouldScroll);

                // When false, the main stack and scroll view are built but left unattached, so the
                // subclass must place them itself.
                if (shouldSetMainContent)
                {
                    this.SetMainContent(shouldScroll);
                }

                // Called only after the layout is in place.
                this.ActAsNonPopupPage();
            }
            else
            {
                this.CreateLayoutWithStack(shouldScroll);
            }
        }

        private void CreateOuterStackLayoutAndSubtitleBar()
        {
            OuterStackLayout = new StackLayout();
            // Zero spacing keeps the subtitle bar flush against the content below it.
            OuterStackLayout.Spacing = 0;
            this.Content = OuterStackLayout;

            this.subtitleBar = new SubtitleBarView();
            this.OuterStackLayout.Children.Add(this.subtitleBar);
        }

        private void CreateMainStackLayout(bool addDefaultPadding, bool shouldScroll)
        {
            MainStackLayout = new StackLayout();
            MainStackLayout.Spacing = 0;
            MainStackLayout.VerticalOptions = LayoutOptions.FillAndExpand;

            // Padding comes from the shared Styling margins: left and right use one value, top and
            // bottom each their own.
            if (addDefaultPadding)
            {
                MainStackLayout.Padding = new Thickness(Forms.Styling.LeftRightMargin, Forms.Styling.TopMargin,
                    Forms.Styling.LeftRightMargin, Forms.Styling.BottomMargin);
            }

            // With scrolling on, the stack becomes the scroll view's content, so SetMainContent
            // adds the scroll view rather than the stack.
            if (shouldScroll)
            {
                this.scrollView = new ScrollView();
                scrollView.AutomationId = Ids.MainScrollView;
                this.scrollView.VerticalOptions = LayoutOptions.FillAndExpand;
                this.scrollView.Content = MainStackLayout;
            }
        }

        private void SetMainContent(bool shouldScroll)
        {
            if (shouldScroll)
            {
                OuterStackLayout.Children.Add(scrollView);
            }
            else
            {
                OuterStackLayout.Children.Add(MainStackLayout);
            }
        }

        /// <summary>
        /// Null texts fall back to the translated Next and Back strings. The back override is
        /// passed to CreateBackButton unchanged, null included.
        /// </summary>
        protected Grid AddBackNextButtons(
            Action afterSuccessfulNextValidation,
            Action overrideBackClicked = null,
            string nextText = null,
            string backText = null)
        {
            if (nextText == null)
            {
                nextText = Strings.Get(StringIds.T_Next);
            }

            if (backText == null)
            {
                backText = Strings.Get(StringIds.T_Back);
            }

            // Called before the grid is appended to MainStackLayout, so anything it adds comes
            // ahead of the button row.
            AddGap(5);
            var backNextGrid = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            MainStackLayout.Children.Add(backNextGrid);

            var backButton = CreateBackButton(overrideBackClicked, backText);
            backNextGrid.Children.Add(backButton, 0, 0);

            var nextButton = CreateNextButton(afterSuccessfulNextValidation, nextText);
            backNextGrid.Children.Add(nextButton, 1, 0);

            return backNextGrid;
        }

        /// <summary>
        /// Same layout as the Action overload, but the handlers return tasks and go to the async
        /// button factories.
        /// </summary>
        protected Grid AddBackNextButtons(
            Func<System.Threading.Tasks.Task> afterSuccessfulNextValidation,
            Func<System.Threading.Tasks.Task> overrideBackClicked = null, string nextText = null, string backText = null)
        {
            if (nextText == null)
            {
                nextText = Strings.Get(StringIds.T_Next);
            }

            if (backText == null)
            {
                backText = Strings.Get(StringIds.T_Back);
            }

            AddGap(5);
            var backNextGrid = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            MainStackLayout.Children.Add(backNextGrid);

            var backButton = CreateAsyncBackButton(overrideBackClicked, backText);
            backNextGrid.Children.Add(backButton, 0, 0);

            var nextButton = CreateAsyncNextButton(afterSuccessfulNextValidation, nextText);
            backNextGrid.Children.Add(nextButton, 1, 0);

            return backNextGrid;
        }

        /// <summary>
        /// Hands both buttons back through out parameters so the caller can change them later; this
        /// overload always uses the default Back and Next texts.
        /// </summary>
        protected Grid AddBackNextButtons(
            Action afterSuccessfulNextValidation,
            Action overrideBackClicked,
            out StyledButton backButton,
            out StyledButton nextButton)
        {
            AddGap(5);
            var backNextGrid = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            MainStackLayout.Children.Add(backNextGrid);

            backButton = CreateBackButton(overrideBackClicked, Strings.Get(StringIds.T_Back));
            backNextGrid.Children.Add(backButton, 0, 0);

            nextButton = CreateNextButton(afterSuccessfulNextValidation, Strings.Get(StringIds.T_Next));
            backNextGrid.Children.Add(nextButton, 1, 0);

            return backNextGrid;
        }
    }
}
