/*
 * Builds the shared layout for pages in a step-by-step flow and offers helpers that append
 * standard controls to it. The constructor creates a two-row grid with a subtitle bar on top and a
 * vertical stack layout in the lower row, optionally wrapped in a scroll view. Subclasses then
 * call the Add helpers, which append gaps, back/next buttons, accept/reject/cancel rows or gauger
 * review controls to that stack layout. They do this in call order, so the order of calls sets the
 * on-screen order. The gauger helpers instead insert their description label at the top of the
 * layout, and AddTimer lays a bound timer frame over the content row of the grid.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Content;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.ViewModels;
using SelveVia.Views;
using SelveVia.Views.TimeRecording;
using Xamarin.Forms;
using ImageButton = SelveVia.Forms.Views.ImageButton;

namespace SelveVia.Pages
{
    /// <summary>
    /// The whole layout is built in this constructor, so MainStackLayout and the grid already exist
    /// before any subclass constructor body runs.
    /// </summary>
    public class FlowPageBase : SelveViaPageBase
    {
        /// <summary>
        /// Automation ids assigned to controls so UI tests can find them; the agree and disagree
        /// ids are the defaults when no other id is passed.
        /// </summary>
        public class Ids
        {
            public const string BackButton = "BackButton";
            public const string NextButton = "NextButton";
            public const string MainScrollView = "MainScrollView";

            public const string IAgreeButton = "IAgreeButton";
            public const string IDisagreeButton = "IDisagreeButton";
        }

        private bool shouldScroll;

        /// <summary>
        /// Created only when the page scrolls; it is null otherwise.
        /// </summary>
        protected ScrollView scrollView;
        /// <summary>
        /// Row 0 has Auto height and holds the subtitle bar; row 1 has Star height and holds the
        /// main content and any timer frame.
        /// </summary>
        private Grid MainGrid;
        protected SubtitleBarView subtitleBar;
        
        /// <summary>
        /// Target of nearly all Add helpers; it is either the grid's row 1 child itself or the
        /// content of scrollView.
        /// </summary>
        protected StackLayout MainStackLayout { get; private set; }

        /// <summary>
        /// Set by AddGaugerControlsInternal, which reads it to stop the gauger controls from being
        /// added twice.
        /// </summary>
        public bool IsGaugerReviewPage { get; private set; }
        /// <summary>
        /// Holds the frame from the latest AddTimer call; null until AddTimer runs.
        /// </summary>
        public TimeCollapsibleFrame TimeCollapsibleFrame { get; private set; }

        public FlowPageBase(bool addDefaultPadding = true, bool shouldScroll = false, bool shouldSetMainContent = true)
        {
            // The empty title leaves the back button on pages pushed after this one with no text.
            NavigationPage.SetBackButtonTitle(this, "");
            this.shouldScroll = shouldScroll;
            // Placeholder that shows until a subclass sets its own Title.
            Title = "Replace Me";

            // MainGrid must exist before SetMainContent adds the content to it.
            CreateMainGridAndSubtitle();

            CreateMainStackLayout(addDefaultPadding, shouldScroll);

            // When false, row 1 of the grid stays empty and neither the stack layout nor the
            // scroll view is attached to the page.
            if (shouldSetMainContent)
            {
                SetMainContent(shouldScroll);
            }
        }

        private void CreateMainGridAndSubtitle()
        {
            MainGrid = new Grid();
            // The Auto row sizes to the subtitle bar; the Star row takes all remaining height for
            // content.
            MainGrid.AddRow(GridLength.Auto);
            MainGrid.AddRow(GridLength.Star);
            // Zero spacing keeps the content directly beneath the subtitle bar.
            MainGrid.RowSpacing = 0.0;
            
            Content = MainGrid;

            subtitleBar = new SubtitleBarView();
            // Added without a position, so it lands in row 0, column 0.
            MainGrid.Children.Add(subtitleBar);
        }
        
        private void CreateMainStackLayout(bool addDefaultPadding, bool shouldScroll)
        {
            MainStackLayout = new StackLayout();
            MainStackLayout.Spacing = 0.0;
            // FillAndExpand stretches the layout over the whole row, which leaves spare height for
            // EndAndExpand buttons to sink to the bottom.
            MainStackLayout.VerticalOptions = LayoutOptions.FillAndExpand;

            if (addDefaultPadding)
            {
                // The padding belongs to the stack layout, so inside a scroll view it scrolls
                // along with the content.
                MainStackLayout.Padding = new Thickness(Styling.LeftRightMargin, Styling.TopMargin, Styling.LeftRightMargin, Styling.BottomMargin);
            }

            if (shouldScroll)
            {
                scrollView = new ScrollView();
                scrollView.AutomationId = Ids.MainScrollView;
                scrollView.VerticalOptions = LayoutOptions.FillAndExpand;
                // The scroll view owns the stack layout here; SetMainContent then adds the scroll
                // view, not the stack layout, to the grid.
                scrollView.Content = MainStackLayout;
            }
        }

        private void SetMainContent(bool shouldScroll)
        {
            if (shouldScroll)
            {
                // Column 0, row 1, below the subtitle bar.
                MainGrid.Children.Add(scrollView, 0, 1);
            }
            else
            {
                MainGrid.Children.Add(MainStackLayout, 0, 1);
            }
        }

        /// <summary>
        /// Keeps only the top padding and zeroes left, right and bottom. For example, default
        /// padding of (LeftRightMargin, TopMargin, LeftRightMargin, BottomMargin) becomes (0,
        /// TopMargin, 0, 0), so a list can run edge to edge and down to the bottom.
        /// </summary>
        protected void AdjustPaddingForListView()
        {
            Thickness t = this.MainStackLayout.Padding;
            MainStackLayout.Padding = new Thickness(0, t.Top, 0, 0);
        }

        /// <summary>
        /// Appends a transparent spacer of the given height to the end of stackLayout. When
        /// visibilityBinding is a non-empty path, the spacer's IsVisible is bound to it so it hides
        /// along with the content it separates. The spacer is returned so callers can change it
        /// later.
        /// </summary>
        protected BoxView AddGap(float size, StackLayout stackLayout, string visibilityBinding = null)
        {
            var gap = new BoxView
            {
                HeightRequest = size,
                Color = Color.Transparent
            };

            if (!String.IsNullOrEmpty(visibilityBinding))
            {
                gap.SetBinding(BoxView.IsVisibleProperty, visibilityBinding);
            }
            stackLayout.Children.Add(gap);
            return gap;
        }

        /// <summary>
        /// Overload that targets MainStackLayout with a default height of 10.
        /// </summary>
        protected BoxView AddGap(float size = 10, string visibilityBinding = null)
        {
            return AddGap(size, MainStackLayout, visibilityBinding);
        }

        /// <summary>
        /// Appends a back button to the end of MainStackLayout. A null backText falls back to the
        /// localized "T_Back" string, while an empty string is kept as given.
        /// </summary>
        protected StyledButton AddBackButton(Action overrideBackClicked = null, string backText = null)
        {
            if (backText == null)
            {
                backText = Strings.Get("T_Back");
            }

            var backButton = CreateBackButton(overrideBackClicked, backText);
            // EndAndExpand pushes the button to the bottom of the stack layout when there is spare
            // height, since the layout fills its row.
            backButton.VerticalOptions = LayoutOptions.EndAndExpand;
            MainStackLayout.Children.Add(backButton);
            return backButton;
        }

        /// <summary>
        /// Same as AddBackButton, but the async handler is passed to CreateAsyncBackButton.
        /// </summary>
        protected StyledButton AddAsyncBackButton(Func<Task> overrideBackClicked = null, string backText = null)
        {
            if (backText == null)
            {
                backText = Strings.Get("T_Back");
            }

            var backButton = CreateAsyncBackButton(overrideBackClicked, backText);
            backButton.VerticalOptions = LayoutOptions.EndAndExpand;
            MainStackLayout.Children.Add(backButton);
            return backButton;
        }

        /// <summary>
        /// Appends a next button without EndAndExpand, so it sits directly after the previous child
        /// rather than at the bottom.
        /// </summary>
        protected StyledButton AddNextButton(Action nextClicked = null, string nextText = null)
        {
            if (nextText == null)
            {
                nextText = Strings.Get("T_Next");
            }

            var nextButton = CreateNextButton(nextClicked, nextText);
            MainStackLayout.Children.Add(nextButton);
            return nextButton;
        }

        protected StyledButton AddAsyncNextButton(Func<Task> nextClicked = null, string nextText = null)
        {
            if (nextText == null)
            {
                nextText = Strings.Get("T_Next");
            }
            // Null is passed as the failed-validation handler, so only the success path gets a
            // callback.
            var nextButton = CreateAsyncNextButton(nextClicked, nextText, null);
            MainStackLayout.Children.Add(nextButton);
            return nextButton;
        }

        /// <summary>
        /// Overload that takes separate callbacks for passed and failed validation and hands both
        /// to CreateNextButton.
        /// </summary>
        protected StyledButton AddNextButton(Action validationSucccessful, Action failedValidation, string buttonText = null)
        {
            if (buttonText == null)
            {
                buttonText = Strings.Get("T_Next");
            }

            var nextButton = CreateNextButton(validationSucccessful, failedValidation, buttonText);
            MainStackLayout.Children.Add(nextButton);
            return nextButton;
        }

        /// <summary>
        /// Appends a 5-unit gap and then a one-row grid with two equal star columns, back on the
        /// left and next on the right. Null texts fall back to "T_Back" and "T_Next".
        /// </summary>
        protected Grid AddBackNextButtons(Action afterSuccessfulNextValidation, Action overrideBackClicked = null, string nextText = null, string backText = null)
        {
            if (nextText == null)
            {
                nextText = Strings.Get("T_Next");
            }
            if (backText == null)
            {
                backText = Strings.Get("T_Back");
            }

            // The gap goes in before the grid, so it separates the buttons from the content above
            // them.
            AddGap(5);
            var bottomButtons = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            MainStackLayout.Children.Add(bottomButtons);

            var backButton = CreateBackButton(overrideBackClicked, backText);
            bottomButtons.Children.Add(backButton, 0, 0);

            var nextButton = CreateNextButton(afterSuccessfulNextValidation, nextText);
            bottomButtons.Children.Add(nextButton, 1, 0);
            return bottomButtons;
        }

        /// <summary>
        /// Async version; afterFailedNextValidation is forwarded to CreateAsyncNextButton and may
        /// stay null.
        /// </summary>
        protected Grid AddBackNextButtons(Func<Task> afterSuccessfulNextValidation, 
            Func<Task> overrideBackClicked = null, string nextText = null, 
            string backText = null, Func<Task> afterFailedNextValidation = null)
        {
            if (nextText == null)
            {
                nextText = Strings.Get("T_Next");
            }
            if (backText == null)
            {
                backText = Strings.Get("T_Back");
            }

            AddGap(5);
            var bottomButtons = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            MainStackLayout.Children.Add(bottomButtons);

            var backButton = CreateAsyncBackButton(overrideBackClicked, backText);
            bottomButtons.Children.Add(backButton, 0, 0);

            var nextButton = CreateAsyncNextButton(afterSuccessfulNextValidation, nextText, afterFailedNextValidation);
            bottomButtons.Children.Add(nextButton, 1, 0);
            return bottomButtons;
        }

        /// <summary>
        /// Variant with fixed localized texts that also returns both buttons through out
        /// parameters, so the caller can change them after creation.
        /// </summary>
        protected Grid AddBackNextButtons(Action afterSuccessfulNextValidation, Action overrideBackClicked, 
            out StyledButton backButton, out StyledButton nextButton)
        {
            AddGap(5);
            var bottomButtons = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            MainStackLayout.Children.Add(bottomButtons);

            backButton = CreateBackButton(overrideBackClicked, backText: Strings.Get("T_Back"));
            bottomButtons.Children.Add(backButton, 0, 0);

            nextButton = CreateNextButton(afterSuccessfulNextValidation, nextText: Strings.Get("T_Next"));
            bottomButtons.Children.Add(nextButton, 1, 0);
            return bottomButtons;
        }

        /// <summary>
        /// Appends, without a leading gap, a 2x2 grid: reject and accept side by side on top, and
        /// cancel across both columns below. Null texts fall back to the "T_Accept", "T_Reject" and
        /// "T_Cancel" strings.
        /// </summary>
        protected Grid AddAcceptRejectCancelButtons(Func<Task> acceptClicked, Func<Task> rejectClicked = null, Func<Task> overrideCancelClicked = null, 
            string acceptText = null, string rejectText = null, string cancelText = null)
        {
            if (acceptText == null)
            {
                acceptText = Strings.Get("T_Accept");
            }
            if (rejectText == null)
            {
                rejectText = Strings.Get("T_Reject");
            }
            if (cancelText == null)
            {
                cancelText = Strings.Get("T_Cancel");
            }

            var bottomButtons = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                }
            };

            var rejectButton = new StyledButton
            {
                Text = rejectText,
                AutomationId = "Reject_Button",
                BackgroundColor = Styling.RejectButtonColor,
                TextColor = Styling.AcceptRejectButtonTextColor
            };

            // A null handler leaves the button with no ClickedAsync subscriber, so tapping it does
            // nothing here.
            if (rejectClicked != null)
            {
                rejectButton.ClickedAsync += rejectClicked;
            }

            var acceptButton = new StyledButton
            {
                Text = acceptText,
                AutomationId = "Accept_Button",
                BackgroundColor = Styling.AcceptButtonColor,
                TextColor = Styling.AcceptRejectButtonTextColor
            };

            if (acceptClicked != null)
            {
                acceptButton.ClickedAsync += acceptClicked;
            }

            bottomButtons.Children.Add(rejectButton, 0, 0);
            bottomButtons.Children.Add(acceptButton, 1, 0);

            var cancelButton = CreateAsyncBackButton(overrideCancelClicked, cancelText);
            // Arguments are left, right, top, bottom: columns 0 up to 2 and rows 1 up to 2, so
            // cancel spans both columns of the second row.
            bottomButtons.Children.Add(cancelButton, 0, 2, 1, 2);

            MainStackLayout.Children.Add(bottomButtons);
            return bottomButtons;
        }

        /// <summary>
        /// Builds, but does not attach, a one-row grid with disagree in column 0 and agree in
        /// column 1. It is static so the static AddGaugerControls can use it.
        /// </summary>
        protected static Grid CreateAgreeDisagreeGrid(Func<Task> agreeClicked, Func<Task> disagreeClicked, string visibilityBinding)
        {
            var agreeDisagree = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                }
            };

            var dIsagree = CreateAsyncDisagreeButton(disagreeClicked);
            agreeDisagree.Children.Add(dIsagree, 0, 0);

            var iAgree = CreateAsyncAgreeButton(agreeClicked);
            agreeDisagree.Children.Add(iAgree, 1, 0);

            if (!String.IsNullOrEmpty(visibilityBinding))
            {
                // BoxView.IsVisibleProperty is the IsVisible property inherited from
                // VisualElement, so binding it on a Grid shows or hides both buttons together.
                agreeDisagree.SetBinding(BoxView.IsVisibleProperty, visibilityBinding);
            }

            return agreeDisagree;
        }

        /// <summary>
        /// The click runs through a Command, and the null-conditional call turns a null action into
        /// a no-op.
        /// </summary>
        protected static StyledButton CreateAgreeButton(Action clicked, string automationId = null)
        {
            var iAgree = new StyledButton()
            {
                Text = " " + Strings.Get("T_IAgree_AgreeDisagree") + "  ",
                ImageSource = Container.Get<ContentManager>().LoadGlobal("icon_success.png"),
                Command = new Command(() =>
                {
                    clicked?.Invoke();
                }),
            };

            // A null automationId falls back to Ids.IAgreeButton; any other value, empty included,
            // is used as given.
            if (automationId == null)
            {
                iAgree.AutomationId = Ids.IAgreeButton;
            }
            else
            {
                iAgree.AutomationId = automationId;
            }

            return iAgree;
        }

        /// <summary>
        /// Async variant built on ImageButton with a 20x20 icon aligned to the start. Its text has
        /// one leading and two trailing spaces, and the handler is subscribed only when it is not
        /// null.
        /// </summary>
        protected static ImageButton CreateAsyncAgreeButton(Func<Task> clicked, string automationId = null)
        {
            var iAgree = new ImageButton()
            {
                Text = " " + Strings.Get("T_IAgree_AgreeDisagree") + "  ",
                ImageSource = Container.Get<ContentManager>().LoadGlobal("icon_success.png"),
                ImageHorizontalOptions = LayoutOptions.Start,
                ImageHeight = 20,
                ImageWidth = 20
            };

            if (clicked != null)
            {
                iAgree.ClickedAsync += clicked;
            }

            if (automationId == null)
            {
                iAgree.AutomationId = Ids.IAgreeButton;
            }
            else
            {
                iAgree.AutomationId = automationId;
            }

            return iAgree;
        }

        /// <summary>
        /// Mirror of CreateAgreeButton with the reject icon and Ids.IDisagreeButton as the default
        /// id; this text carries no padding spaces.
        /// </summary>
        protected static StyledButton CreateDisagreeButton(Action clicked, string automationId = null)
        {
            var iDisagree = new StyledButton()
            {
                Text = Strings.Get("T_IDisagree_AgreeDisagree"),
                ImageSource = Container.Get<ContentManager>().LoadGlobal("icon_reject.png"),
                Command = new Command(() =>
                {
                    clicked?.Invoke();
                }),
            };

            if (automationId == null)
            {
                iDisagree.AutomationId = Ids.IDisagreeButton;
            }
            else
            {
                iDisagree.AutomationId = automationId;
            }

            return iDisagree;
        }

        /// <summary>
        /// Mirror of CreateAsyncAgreeButton, but here the text has two spaces on each side.
        /// </summary>
        protected static ImageButton CreateAsyncDisagreeButton(Func<Task> clicked, string automationId = null)
        {
            var iDisagree = new ImageButton()
            {
                Text = "  " + Strings.Get("T_IDisagree_AgreeDisagree") + "  ",
                ImageSource = Container.Get<ContentManager>().LoadGlobal("icon_reject.png"),
                ImageHorizontalOptions = LayoutOptions.Start,
                ImageHeight = 20,
                ImageWidth = 20
            };

            if (clicked != null)
            {
                iDisagree.ClickedAsync += clicked;
            }

            if (automationId == null)
            {
                iDisagree.AutomationId = Ids.IDisagreeButton;
            }
            else
            {
                iDisagree.AutomationId = automationId;
            }

            return iDisagree;
        }

        protected void AddGaugerDescriptionLabel(string visibilityBinding)
        {
            AddGaugerDescriptionLabelTo(visibilityBinding, MainStackLayout);
        }

        /// <summary>
        /// Inserts the label at index 0 and a 2-unit transparent spacer at index 1, so both sit
        /// above whatever the layout already holds. Calling it again places the newer
        /// label-and-spacer pair above the earlier one.
        /// </summary>
        public static void AddGaugerDescriptionLabelTo(string visibilityBinding, StackLayout stackLayout)
        {
            var warningText = CreateGaugerDescriptionLabel(visibilityBinding);

            stackLayout.Children.Insert(0, warningText);

            stackLayout.Children.Insert(1,
                new BoxView
                {
                    HeightRequest = 2,
                    Color = Color.Transparent
                });
        }

        /// <summary>
        /// Builds a centered warning with the localized gauger review text; the visibility binding
        /// is set only for a non-empty path.
        /// </summary>
        protected static StyledWarning CreateGaugerDescriptionLabel(string visibilityBinding)
        {
            var text = Strings.Get("T_ReviewGaugerInfo_AgreeDisagree");
            var warningText = new StyledWarning()
            {
                HorizontalOptions = LayoutOptions.Center,
                Text = text
            };

            if (!String.IsNullOrEmpty(visibilityBinding))
            {
                warningText.SetBinding(BoxView.IsVisibleProperty, visibilityBinding);
            }

            return warningText;
        }

        /// <summary>
        /// Adds the gauger controls at most once per page, and a second call throws. The flag is
        /// set only after AddGaugerControls returns, so if that call throws, the page is not marked
        /// as a review page.
        /// </summary>
        protected void AddGaugerControlsInternal(Func<Task> agreeClicked, Func<Task> disagreeClicked, 
            string visibilityBinding = null, StackLayout stackLayout = null)
        {
            if (IsGaugerReviewPage)
            {
                throw new Exception("Already a gauger review page");
            }
            // A null stackLayout means MainStackLayout.
            if (stackLayout == null)
            {
                stackLayout = MainStackLayout;
            }

            FlowPageBase.AddGaugerControls(agreeClicked, disagreeClicked, visibilityBinding, stackLayout);
            IsGaugerReviewPage = true;
        }

        /// <summary>
        /// Puts the description label and a spacer at the top of stackLayout and the agree/disagree
        /// grid at its end, all sharing one visibility binding. It is static so other views can add
        /// the same controls to their own layout.
        /// </summary>
        public static void AddGaugerControls(Func<Task> agreeClicked, Func<Task> disagreeClicked, 
            string visibilityBinding, StackLayout stackLayout, string alternateWarningText = null)
        {
            var text = Strings.Get("T_ReviewGaugerInfo_AgreeDisagree");
            var warningText = CreateGaugerDescriptionLabel(visibilityBinding);
            // Only null keeps the default text; an empty string replaces it.
            if (alternateWarningText != null) warningText.Text = alternateWarningText;

            stackLayout.Children.Insert(0, warningText);

            stackLayout.Children.Insert(1, 
                new BoxView
                {
                    HeightRequest = 2,
                    Color = Color.Transparent
                });

            var agreeDisagree = CreateAgreeDisagreeGrid(agreeClicked, disagreeClicked, visibilityBinding);

            // Added last, so the grid sits after all content present at this point, and anything
            // appended later goes below it.
            stackLayout.Children.Add(agreeDisagree);
        }

        /// <summary>
        /// Appends the frame from CreateCommentView to the end of whatToAddTo, or to
        /// MainStackLayout when that is null.
        /// </summary>
        protected void AddGaugerDisagreementCommentView(string visibilityBinding, string commentBinding, 
            string editorAutomationId, StackLayout whatToAddTo = null)
        {
            var frame = CreateCommentView(visibilityBinding, commentBinding, editorAutomationId);

            if (whatToAddTo == null)
            {
                whatToAddTo = MainStackLayout;
            }
        
            whatToAddTo.Children.Add(frame);
        }

        /// <summary>
        /// Wraps a CommentView in a frame with 5-unit padding and the gauger entry colour. The text
        /// is bound two-way, so typing writes back to the commentBinding path on the binding
        /// context, and the label reads the "CommentLabel" path. Visibility of the whole frame
        /// follows visibilityBinding.
        /// </summary>
        public static Frame CreateCommentView(string visibilityBinding, string commentBinding, string automationId)
        {
            var commentFrame = new Frame()
            {
                Padding = new Thickness(5),
                BackgroundColor = Styling.GaugerEntryColor
            };

            var commentView = new CommentView(automationId);
            commentView.SetBinding(CommentView.TextProperty, commentBinding, BindingMode.TwoWay);
            commentView.SetBinding(CommentView.LabelTextProperty, "CommentLabel");

            commentFrame.Content = commentView;
        
            commentFrame.SetBinding(BoxView.IsVisibleProperty, visibilityBinding);

            return commentFrame;
        }

        /// <summary>
        /// Adds a new timer frame to row 1 of MainGrid, the same cell as the content, and as a
        /// later child it draws over that content. Its binding context is the given view model.
        /// Each call adds another frame, and TimeCollapsibleFrame points to the newest one.
        /// </summary>
        public TimeCollapsibleFrame AddTimer(TimerViewModel viewModel)
        {
            TimeCollapsibleFrame = new TimeCollapsibleFrame();

            this.MainGrid.Children.Add(TimeCollapsibleFrame, 0, 1);

            TimeCollapsibleFrame.BindingContext = viewModel;

            return TimeCollapsibleFrame;
        }
    }
}
