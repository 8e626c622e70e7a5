/*
 * Builds a registration choice screen in code. A scroll view holds a top grid (welcome text,
 * version button and language selector) followed by a prompt and two tappable framed buttons. On
 * tablets the two buttons sit side by side in equal columns; on every other idiom they are
 * stacked. All visible texts except the version come from bindings to the page's BindingContext.
 * Tapping a button invokes one of two Action fields set by the page's owner. Ten or more version
 * presses lead to a yes/no popup that can raise VersionLabelClicked10Times.
 */
using System;
using SelveVia.Content;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    public class RegisterChoicePageBase : SelveViaPageBase
    {
        /// <summary>
        /// AutomationId values given to the two choice frames, so they can be found by UI
        /// automation.
        /// </summary>
        public class Ids
        {
            public const string IndividualUser = "Individual User";
            public const string MultiUser = "Multi-User Device";
        }

        /// <summary>
        /// Invoked with a null-conditional call, so while unset a tap only plays the fade effect on
        /// the frame.
        /// </summary>
        public Action GoToCompanyRegistrationPage;
        public Action GoToIndividualRegistrationPage;
        /// <summary>
        /// Raised only after the user answers yes in the confirmation popup, and the popup itself
        /// is shown only while this event has a subscriber.
        /// </summary>
        public event EventHandler VersionLabelClicked10Times;

        /// <summary>
        /// Yields null when BindingContext is not a RegisterChoicePageViewModel.
        /// </summary>
        public RegisterChoicePageViewModel ViewModel { get => BindingContext as RegisterChoicePageViewModel; }

        /// <summary>
        /// Counts version presses and is reset to 0 only inside the two popup callbacks.
        /// </summary>
        int numberOfTimesVersionPressed = 0;

        public RegisterChoicePageBase()
        {
            Title = "Register";
            CreateLayout();
        }

        private void CreateLayout()
        {
            // CreateMainStackLayout also replaces the page's Content, so this call must come
            // before anything is added to the returned stack.
            var mainStackLayout = CreateMainStackLayout();

            // The star column gives the welcome text the remaining width, while the auto column
            // fits the version button (row 0) above the language selector (row 1).
            var topGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            mainStackLayout.Children.Add(topGrid);

            var welcomeMessage = CreateWelcomeMessage();
            topGrid.Children.Add(welcomeMessage, 0, 0);
            welcomeMessage.VerticalOptions = LayoutOptions.Center;
            // Spanning both rows lets the welcome text centre vertically against the two controls
            // stacked in the right column.
            Grid.SetRowSpan(welcomeMessage, 2);
            topGrid.Children.Add(CreateVersionLabel(), 1, 0);
            topGrid.Children.Add(CreateLanguageSelector(), 1, 1);

            var howWillThisDeviceBeUsed = CreateHowWillThisDeviceBeUsedMessage();
            var individualButton = CreateIndividualButton();
            var multiUserButton = CreateMultiUserButton();

            // Any idiom other than Tablet takes the default branch, where a 10-unit transparent
            // BoxView serves as the gap between the stacked buttons.
            switch (Device.Idiom)
            {
                default:
                    mainStackLayout.Children.Add(howWillThisDeviceBeUsed);
                    mainStackLayout.Children.Add(individualButton);
                    mainStackLayout.Children.Add(new BoxView { BackgroundColor = Color.Transparent, HeightRequest = 10 });
                    mainStackLayout.Children.Add(multiUserButton);
                    break;

                case TargetIdiom.Tablet:
                    mainStackLayout.Children.Add(howWillThisDeviceBeUsed);
                    // Two equal star columns split the width in half; the individual button goes
                    // to the default cell (0,0) and the multi-user button to column 1.
                    var buttonEqualSizeGrid = new Grid()
                    {
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = GridLength.Star },
                            new ColumnDefinition { Width = GridLength.Star},
                        },
                    };
                    mainStackLayout.Children.Add(buttonEqualSizeGrid);
                    buttonEqualSizeGrid.Children.Add(individualButton);
                    buttonEqualSizeGrid.Children.Add(multiUserButton, 1, 0);
                    break;
            }
        }

        private Frame CreateMultiUserButton()
        {
            // The first two arguments are binding paths, not literal text, so header and
            // description come from view model properties with those names.
            var button = CreateImageButton("MultiUserHeader", "MultiUserDetails", "company.png", HandleRegisterCompanyPressed);
            button.AutomationId = Ids.MultiUser;
            return button;
        }

        private Frame CreateIndividualButton()
        {
            var button = CreateImageButton("IndividualUserHeader", "IndividualUserDetails", "individual.png", HandleRegisterIndividualPressed);
            button.AutomationId = Ids.IndividualUser;
            return button;
        }

        private static LanguageSelector CreateLanguageSelector()
        {
            var language = new LanguageSelector();
            // Binds to "SelectedLanguage" on the BindingContext that the selector inherits from
            // the page.
            language.SetBinding(LanguageSelector.SelectedLanguageProperty, "SelectedLanguage");

            return language;
        }

        StackLayout CreateMainStackLayout()
        {
            var scrollView = new ScrollView();

            // Tablets get margins of 30 on the sides and 20 on top, other idioms 10 and 5, and
            // both have no bottom margin.
            switch (Device.Idiom)
            {
                default:
                    scrollView.Margin = new Thickness(10, 5, 10, 0);
                    break;
                case TargetIdiom.Tablet:
                    scrollView.Margin = new Thickness(30, 20, 30, 0);
                    break;
            }

            Content = scrollView;

            var mainStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 10)
            };

            scrollView.Content = mainStackLayout;

            return mainStackLayout;
        }

        private StyledButton CreateVersionLabel()
        {
            // The version comes from the IDevice service; a version number of 1.2 would show as
            // "v1.2".
            var versionNumberText = "v" + Container.Get<IDevice>().AppVersionNumber;

            // A button rather than a label is used so that presses can be counted through Clicked.
            var versionLabel = new StyledButton
            {
                Text = versionNumberText,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };

            versionLabel.Clicked += HandleVersionButtonClick;
            versionLabel.AutomationId = "VersionNumber";

            return versionLabel;
        }

        private void HandleVersionButtonClick(object sender, EventArgs e)
        {
            // Once the count reaches 10, every further press calls ShowYesNoMessage again until
            // one of the callbacks resets the count.
            numberOfTimesVersionPressed++;

            // Without a subscriber no popup appears, so nothing resets the count and it keeps
            // growing.
            if (numberOfTimesVersionPressed >= 10 && VersionLabelClicked10Times != null)
            {
                var message = Strings.Get("T_AreYouSureDebug_Common");

                Container.Get<IPopup>().ShowYesNoMessage(message, () =>
                {
                    // Passes on the sender and args of the press that opened this popup.
                    VersionLabelClicked10Times?.Invoke(sender, e);
                    numberOfTimesVersionPressed = 0;
                }, () =>
                {
                    numberOfTimesVersionPressed = 0;
                });
            }
        }

        private StyledLabel CreateHowWillThisDeviceBeUsedMessage()
        {
            var welcomeLabel = new StyledLabel
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };

            welcomeLabel.SetBinding(Label.TextProperty, "HowWillBeUsed");

            return welcomeLabel;
        }

        private StyledLabel CreateWelcomeMessage()
        {
            var welcomeLabel = new StyledLabel
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontAttributes = FontAttributes.Italic,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
            };

            welcomeLabel.SetBinding(Label.TextProperty, "WelcomeText");

            return welcomeLabel;
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the platform does not navigate back
        /// from this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// The star widths 0.5 and 1.5 give the image a quarter of the width and the header three
        /// quarters; the description fills row 1 across both columns.
        /// </summary>
        protected Frame CreateImageButton(string headerTextBinding, string descriptionTextBinding, string imagePath, Action PressedAction)
        {
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) },
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Margin = new Thickness(10)
            };

            grid.Children.Add(new Image
            {
                Source = LoadImage(imagePath),
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            }, 0, 0);

            var headerLabel = new StyledLabel
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            headerLabel.SetBinding(Label.TextProperty, headerTextBinding);
            grid.Children.Add(headerLabel, 1, 0);

            var descriptionLabel = new StyledLabel
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start
            };
            descriptionLabel.SetBinding(Label.TextProperty, descriptionTextBinding);
            grid.Children.Add(descriptionLabel, 0, 1);
            Grid.SetColumnSpan(descriptionLabel, 2);

            var frame = new Frame
            {
                Content = grid,
                BackgroundColor = SelveVia.Forms.Styling.ButtonBackground
            };

            // On tap the action runs first; the content is then dimmed to 0.6 and faded back to
            // full opacity over 250 ms without awaiting the animation.
            frame.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    PressedAction.Invoke();
                    frame.Content.Opacity = 0.6;
                    frame.Content.FadeTo(1, 250);
                })
            });

            return frame;
        }

        void HandleRegisterCompanyPressed()
        {
            GoToCompanyRegistrationPage?.Invoke();
        }

        void HandleRegisterIndividualPressed()
        {
            GoToIndividualRegistrationPage?.Invoke();
        }

        private ImageSource LoadImage(string imagePath)
        {
            // Images are resolved through the ContentManager's LoadGlobal rather than loaded from
            // the app's own resources.
            return Container.Get<ContentManager>().LoadGlobal(imagePath);
        }
    }
}
