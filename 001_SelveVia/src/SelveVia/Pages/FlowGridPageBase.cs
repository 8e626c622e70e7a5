/*
 * Builds a three-row page layout for derived pages: a top row holding a subtitle bar, a middle row
 * for the page's own content (optionally inside a scroll view), and a bottom row for action
 * buttons. Derived pages fill MainStackLayout and call the Add* helpers, which get buttons from
 * the inherited Create*Button methods and append them to BottomStackLayout. The layout must exist
 * before any helper runs, so a page constructed with createLayout false has to call CreateLayout
 * first. AddTimer lays a collapsible frame over the middle and bottom rows.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.Views;
using SelveVia.Views.TimeRecording;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    public class FlowGridPageBase : SelveViaPageBase
    {
        /// <summary>
        /// Private root grid with rows Auto, Star, Auto; it stays null until CreateLayout runs.
        /// </summary>
        Grid MainGrid { get; set; }
        protected StackLayout TopStackLayout { get; private set; }
        protected StackLayout MainStackLayout { get; private set; }
        protected StackLayout BottomStackLayout { get; private set; }

        protected StyledButton BackButton { get; set; }
        protected StyledButton NextButton { get; set; }

        /// <summary>
        /// Null until AddTimer is called; each AddTimer call replaces it with a new frame.
        /// </summary>
        public TimeCollapsibleFrame TimeCollapsibleFrame { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FlowGridPageBase"/> class.
        /// </summary>
        /// <param name="shouldScroll">If set to <c>true</c> should scroll, which is only set for view pages with action buttons.</param>
        /// <param name="createLayout">If set to <c>true</c> create layout.  This  is used by the settings page for debugging so it can
        /// initialize first, and then set stuff up.</param>
        public FlowGridPageBase(bool shouldScroll, bool createLayout = true)
        {
            // SetBackButtonTitle sets the text of the back button shown on pages pushed above this
            // one, not on this page itself.
            NavigationPage.SetBackButtonTitle(this, "");//to keep from overflowing the title
            // When false, every layout property stays null until the subclass calls CreateLayout
            // itself, and the Add* helpers would throw before that.
            if (createLayout)
            {
                CreateLayout(shouldScroll);
            }
        }

        /// <summary>
        /// Overrides that skip the base call must assign MainGrid, TopStackLayout, MainStackLayout
        /// and BottomStackLayout themselves, since every helper below uses them.
        /// </summary>
        protected virtual void CreateLayout(bool shouldScroll)
        {
            CreateMainGrid();
            // The grid becomes the page content before it has children; the rows are filled in
            // below.
            this.Content = MainGrid;

            TopStackLayout = new StackLayout() { Spacing = 0 };
            // Added with no row or column, so it lands in row 0, the Auto-height top row.
            MainGrid.Children.Add(TopStackLayout);

            var subtitleView = new SubtitleBarView();
            TopStackLayout.Children.Add(subtitleView);

            // Either way, MainStackLayout is the target derived pages add to, so they don't need
            // to know whether it scrolls. With scrolling, content taller than the Star row can
            // scroll instead of being clipped.
            if (shouldScroll)
            {
                var scroller = new ScrollView();
                MainStackLayout = new StackLayout();
                scroller.Content = MainStackLayout;
                MainGrid.Children.Add(scroller, 0, 1);
            }
            else
            {
                MainStackLayout = new StackLayout();
                MainGrid.Children.Add(MainStackLayout, 0, 1);
            }

            // Spacing 0 keeps stacked button rows flush with each other.
            BottomStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            MainGrid.Children.Add(BottomStackLayout, 0, 2);
        }

        void CreateMainGrid()
        {
            // The Auto rows size to their content, and the Star middle row takes whatever height
            // is left, so the buttons stay pinned at the bottom.
            MainGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection() {
                    new RowDefinition { Height = GridLength.Auto},
                    new RowDefinition { Height = GridLength.Star},
                    new RowDefinition { Height = GridLength.Auto},
                }
            };
            MainGrid.RowSpacing = 0;
            MainGrid.Padding = new Thickness(Styling.LeftRightMargin, Styling.TopMargin, Styling.LeftRightMargin, Styling.BottomMargin);
        }

        /// <summary>
        /// Adds the back next buttons at the end.
        /// </summary>
        /// <param name="afterSuccessfulNextValidation">After successful next validation runs the function if the validation passes successfully</param>
        /// <param name="overrideBackClicked">If not set, then it does a PopAsync for the back (in the base class).  If you set this, then you can do your own
        /// thing</param>
        protected Grid AddBackNextButtons(Action afterSuccessfulNextValidation, Action overrideBackClicked = null, string nextText = null, string backText = null)
        {
            // Only null is replaced by the localized default, so an empty string gives a button
            // with no text.
            if (nextText == null)
                nextText = Strings.Get("T_Next");
            if(backText == null)
                backText = Strings.Get("T_Back");

            // Two equal Star columns give the back and next buttons half the width each.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection() {
                    new ColumnDefinition {Width = GridLength.Star},
                    new ColumnDefinition {Width = GridLength.Star}
                }
            };

            // Each call appends another grid to BottomStackLayout and repoints BackButton and
            // NextButton at the newest buttons.
            BackButton = CreateBackButton(overrideBackClicked, backText);
            grid.Children.Add(BackButton, 0, 0);

            NextButton = CreateNextButton(afterSuccessfulNextValidation, nextText);
            grid.Children.Add(NextButton, 1, 0);

            BottomStackLayout.Children.Add(grid);

            return grid;
        }

        /// <summary>
        /// Adds the back next buttons at the end.
        /// </summary>
        /// <param name="afterSuccessfulNextValidation">After successful next validation runs the function if the validation passes successfully</param>
        /// <param name="overrideBackClicked">If not set, then it does a PopAsync for the back (in the base class).  If you set this, then you can do your own
        /// thing</param>
        protected Grid AddBackNextButtons(Func<Task> afterSuccessfulNextValidation, Func<Task> overrideBackClicked = null, string nextText = null, string backText = null)
        {
            // Same layout as the Action overload, but the handlers are awaited Func<Task>
            // callbacks wired through the async button factories.
            if (nextText == null)
                nextText = Strings.Get("T_Next");
            if (backText == null)
                backText = Strings.Get("T_Back");

            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection() {
                    new ColumnDefinition {Width = GridLength.Star},
                    new ColumnDefinition {Width = GridLength.Star}
                }
            };

            BackButton = CreateAsyncBackButton(overrideBackClicked, backText);
            grid.Children.Add(BackButton, 0, 0);

            NextButton = CreateAsyncNextButton(afterSuccessfulNextValidation, nextText);
            grid.Children.Add(NextButton, 1, 0);

            BottomStackLayout.Children.Add(grid);

            return grid;
        }

        /// <summary>
        /// Adds a single full-width back button and also stores it in BackButton.
        /// </summary>
        protected View AddBackButton(Action overrideBackClicked = null, string backText = null)
        {
            if (backText == null)
                backText = Strings.Get("T_Back");
            BackButton = CreateBackButton(overrideBackClicked, backText);
            this.BottomStackLayout.Children.Add(BackButton);
            return BackButton;
        }

        /// <summary>
        /// The created button is only returned; the NextButton property is left as it was.
        /// </summary>
        protected StyledButton AddNextButton(Action nextClicked = null, string nextText = null)
        {
            if (nextText == null)
                nextText = Strings.Get("T_Next");
            var button = CreateNextButton(nextClicked, nextText);
            this.BottomStackLayout.Children.Add(button);
            return button;
        }

        protected StyledButton AddAsyncNextButton(Func<Task> nextClicked = null, string nextText = null)
        {
            if (nextText == null)
                nextText = Strings.Get("T_Next");
            var button = CreateAsyncNextButton(nextClicked, nextText);
            this.BottomStackLayout.Children.Add(button);
            return button;
        }

        /// <summary>
        /// Adds the gap to MainStackLayout; the overload below takes any stack. For example,
        /// AddGap(10, "IsBusy") adds a 10-unit transparent box shown only while IsBusy is true.
        /// </summary>
        protected BoxView AddGap(float size, string visibilityBinding = null)
        {
            return AddGap(size, MainStackLayout, visibilityBinding);
        }
        protected BoxView AddGap(float size, StackLayout stackLayout, string visibilityBinding = null)
        {
            var gap = new BoxView
            {
                HeightRequest = size,
                Color = Color.Transparent
            };
            // The binding path is applied only when one is given; the gap resolves it against the
            // BindingContext it inherits.
            if (!string.IsNullOrEmpty(visibilityBinding))
            {
                gap.SetBinding(VisualElement.IsVisibleProperty, visibilityBinding);
            }
            stackLayout.Children.Add(gap);
            return gap;
        }

        /// <summary>
        /// Keeps the main stack's top padding but clears its sides and bottom, and removes all grid
        /// padding, so a list can span the full width. This also removes the padding around the top
        /// and bottom rows.
        /// </summary>
        protected void AdjustPaddingForListView()
        {
            var p = MainStackLayout.Padding;
            MainStackLayout.Padding = new Thickness(0, p.Top, 0, 0);
            MainGrid.Padding = new Thickness(0);
        }

        /// <summary>
        /// Adds the timer to the view, which is shared across various pages.  Be sure to call ```BindingContext```
        /// with the view model.  It is a collapsable time results window at bottom
        /// </summary>
        /// <param name="viewModel">View model.</param>
        public TimeCollapsibleFrame AddTimer(ViewModels.TimerViewModel viewModel)
        {
            // Starts in row 1 and spans two rows, so it covers both the content and the button
            // area. Because it is added last, it is drawn above them.
            TimeCollapsibleFrame = new TimeCollapsibleFrame();
            MainGrid.Children.Add(TimeCollapsibleFrame, 0, 1);
            Grid.SetRowSpan(TimeCollapsibleFrame, 2);
            // The frame gets the given view model directly, independent of the page's own
            // BindingContext.
            TimeCollapsibleFrame.BindingContext = viewModel;
            return TimeCollapsibleFrame;
        }

        protected Grid AddAcceptRejectCancelButtons(Func<Task> acceptClicked, Func<Task> rejectClicked = null,
            Func<Task> overrideCancelClicked = null, string acceptText = null, string rejectText = null,
            string cancelText = null)
        {
            // Each null text is replaced by its localized default; empty strings are kept.
            if (acceptText == null)
                acceptText = Strings.Get("T_Accept");
            if (rejectText == null)
                rejectText = Strings.Get("T_Reject");
            if (cancelText == null)
                cancelText = Strings.Get("T_Cancel");

            // Two equal rows and columns: reject and accept share the top row, and cancel fills
            // the bottom row.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection() {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                },
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star)}
                },
            };

            var rejectButton = new StyledButton()
            {
                Text = rejectText,
                BackgroundColor = Styling.RejectButtonColor,
                TextColor = Styling.AcceptRejectButtonTextColor,
                AutomationId = "Reject_Button",
            };

            // Handlers are attached only when supplied, so a null leaves that button with no
            // action of its own.
            if (rejectClicked != null)
                rejectButton.ClickedAsync += rejectClicked;

            var acceptButton = new StyledButton()
            {
                Text = acceptText,
                BackgroundColor = Styling.AcceptButtonColor,
                TextColor = Styling.AcceptRejectButtonTextColor,
                AutomationId = "Accept_Button",
            };

            if (acceptClicked != null)
                acceptButton.ClickedAsync += acceptClicked;

            grid.Children.Add(rejectButton, 0, 0);
            grid.Children.Add(acceptButton, 1, 0);

            // overrideCancelClicked is passed straight through as the back override, so cancel
            // gets the same default back handling as the back button.
            var cancelButton = CreateAsyncBackButton(overrideCancelClicked, cancelText);
            // The four-index Add takes left, right, top and bottom, so 0, 2, 1, 2 spans columns
            // 0–1 in row 1.
            grid.Children.Add(cancelButton, 0, 2, 1, 2);

            BottomStackLayout.Children.Add(grid);

            return grid;
        }
    }
}
