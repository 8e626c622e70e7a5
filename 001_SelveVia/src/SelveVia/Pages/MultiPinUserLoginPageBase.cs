/*
 * Builds a PIN login screen inside a scrolling stack: a version label, a filterable user picker
 * with a retry button and company label, a masked numeric PIN entry, and buttons for OK,
 * registering, forgotten PINs, optional reauthorizing and the last bill of lading. Most controls
 * bind to properties of the MultiUserPinLoginViewModelBase set as BindingContext. When that
 * context is assigned, the page subscribes OnUsersChanged to the view model's users-display
 * notification so the picker items are rebuilt and a user is preselected. The page performs no
 * navigation itself; it raises its public events for a subscriber to handle. The static IsShown
 * flag is set on construction and cleared after a successful login.
 */
namespace SelveVia.Pages
{
    using Interfaces;
    using Managers;
    using Models.Enums;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Views;
    using ViewModels;
    using Content;
    using Xamarin.Forms;
    using Forms.Cells;
    using Forms.Views;

    public class MultiPinUserLoginPageBase : SelveViaPageBase
    {
        /// <summary>
        /// Kept so RefreshUserList can replace its ItemsSource and so the filter predicate can read
        /// its current FilterText.
        /// </summary>
        private FullPagePicker<ThreeTextCell, UserListItemViewModel> fullPagePicker;
        private StyledButton registerButton;

        /// <summary>
        /// Assigned once by CreateMainStackLayout during the base constructor, so subclass
        /// constructors can append controls below the base layout.
        /// </summary>
        protected StackLayout MainStackLayout { get; private set; }

        /// <summary>
        /// This MUST be false the majority of the time, except for when it is initially shown.
        /// Users can get logged out for many different reasons anytime, and will be sent back here.
        /// </summary>
        public static bool IsShown { get; set; }

        /// <summary>
        /// Null whenever BindingContext is not a MultiUserPinLoginViewModelBase; the handlers below
        /// check for that before using it.
        /// </summary>
        public MultiUserPinLoginViewModelBase ViewModel => BindingContext as MultiUserPinLoginViewModelBase;

        public event Func<Task> DebugTestsClicked;
        public event EventHandler ViewLastBillOfLadingClick;
        /// <summary>
        /// Raised by HandleOkClick after a successful login, which picks one of these two by
        /// comparing the last logged-in user key before and after the login.
        /// </summary>
        public event Func<Task> HandleLoginWithNewUser;
        public event Func<Task> HandleLoginWithSameUser;
        public event Func<Task> NewUserClick;
        public event EventHandler ReauthorizeClick;

        public MultiPinUserLoginPageBase()
        {
            Container.Get<IMetricReporting>().TrackMethod(nameof(MultiPinUserLoginPageBase), "Constructor");
            // Runs on every BindingContext change; a null or differently typed context adds no
            // subscription.
            BindingContextChanged += (sender, args) =>
            {
                if (ViewModel != null)
                {
                    ViewModel.OnUsersDisplayChanged += OnUsersChanged;
                }
            };

            // The layout is built synchronously here, so every control exists before any binding
            // context arrives.
            CreateLayout();

            IsShown = true;
        }

        private void CreateLayout()
        {
            // Must run first: every later helper appends to MainStackLayout and would fail while
            // it is still null.
            CreateMainStackLayout();
            AddVersionAndServicesText();

            AddPickerAndCompanyInfo();

            AddGap(5, MainStackLayout);

            MainStackLayout.Children.Add(new StyledLabel
            {
                Text = Strings.Get("T_EnterYourPin_PinLogin"),
            });

            View pinView = CreatePinView();

            MainStackLayout.Children.Add(pinView);

            StyledButton okButton = new StyledButton();
            okButton.Text = Strings.Get("T_OK");
            okButton.AutomationId = Ids.LoginOkButton;
            // The PIN entry's Completed event calls the same handler, so pressing the keyboard's
            // completion key and tapping OK behave the same.
            okButton.ClickedAsync += HandleOkClick;
            MainStackLayout.Children.Add(okButton);

            AddGap(10, MainStackLayout);
            
            registerButton = new StyledButton();
            registerButton.AutomationId = Ids.RegisterButton;
            registerButton.Text = Strings.Get("T_RegisterNewUser_PinLogin");
            registerButton.ClickedAsync += this.HandleNewUserClick;
            MainStackLayout.Children.Add(registerButton);

            StyledButton forgotPinButton = new StyledButton();
            forgotPinButton.AutomationId = Ids.ForgotPinButton;
            forgotPinButton.Text = Strings.Get("T_ForgotPin_PinLogin");
            forgotPinButton.Clicked += HandleForgotPinClick;
            MainStackLayout.Children.Add(forgotPinButton);

            // Checked once while the page is built; later changes to company registration do not
            // add or remove this button.
            if (Container.Get<IPinLoginManager>().IsRegisteredWithCompany)
            {
                AddReauthorizeButton(MainStackLayout);
            }

            // Virtual, so a subclass can change or drop this button; it is added after all other
            // base controls.
            AddLastBillOfLadingButton(MainStackLayout);
        }

        private View CreatePinView()
        {
            ExtendedEntry pinView = new ExtendedEntry();
            pinView.AutomationId = Ids.PinEntry;
            pinView.Placeholder = Strings.Get("T_TouchToEnterPin_PinLogin");
            pinView.Keyboard = Keyboard.Numeric;
            // The event arguments are ignored; completing the entry submits the login exactly like
            // the OK button.
            pinView.Completed += async (not, used) => await this.HandleOkClick();
            pinView.IsPassword = true;
            pinView.HorizontalTextAlignment = TextAlignment.Center;
            pinView.FontSize = 24;
            pinView.HeightRequest = 48;
            // Entry.Text binds two-way by default, so each typed digit updates PinEntryText and
            // clearing that property clears the field.
            pinView.SetBinding(Entry.TextProperty, nameof(MultiUserPinLoginViewModelBase.PinEntryText));
            return pinView;
        }

        private void AddReauthorizeButton(StackLayout mainStackLayout)
        {
            StyledButton reauthorizeButton = new StyledButton();
            reauthorizeButton.AutomationId = Ids.ReauthorizeButton;
            reauthorizeButton.Text = Strings.Get("T_Reauthorize_PinLogin");
            reauthorizeButton.Clicked += this.HandleReauthorizeClick;
            MainStackLayout.Children.Add(reauthorizeButton);
        }

        private void AddPickerAndCompanyInfo()
        {
            MainStackLayout.Children.Add(new StyledLabel
            {
                Text = Strings.Get("T_SelectUsername_PinLogin"),
            });

            // Column 0 (star) gives the picker all remaining width and column 1 (auto) sizes to
            // the retry button, both in row 0.
            Grid pickerStack = new Grid
            {
                ColumnDefinitions =
                new ColumnDefinitionCollection()
                        {
                            new ColumnDefinition{Width = GridLength.Star},
                            new ColumnDefinition{Width = GridLength.Auto},
                        },
            };

            MainStackLayout.Children.Add(pickerStack);

            this.fullPagePicker = new FullPagePicker<ThreeTextCell, UserListItemViewModel>();
            this.fullPagePicker.Text = Strings.Get("T_GettingUsers_PinLogin");
            this.fullPagePicker.AutomationId = Ids.UserNamePicker;
            // Because the selected item is bound to SelectedUser, RefreshUserList sets the
            // picker's selection by assigning the view model property.
            this.fullPagePicker.SetBinding(FullPagePicker<ThreeTextCell, UserListItemViewModel>.SelectedItemProperty, nameof(MultiUserPinLoginViewModelBase.SelectedUser));
            // Case-insensitive substring match on full name or email; a blank filter shows every
            // item, and a null name or email never matches because the null-conditional result
            // fails the == true test. Example: filter "DEBUG" matches a full name of "[DEBUG]: A
            // B" once both are lowered.
            this.fullPagePicker.FilterPredicate = item =>
            {
                if (this.fullPagePicker.FilterText.IsNullOrWhiteSpace())
                {
                    return true;
                }

                if (item.FullName?.ToLowerInvariant().Contains(this.fullPagePicker.FilterText.ToLowerInvariant()) == true)
                {
                    return true;
                }

                if (item.Email?.ToLowerInvariant().Contains(this.fullPagePicker.FilterText.ToLowerInvariant()) == true)
                {
                    return true;
                }

                return false;
            };

            pickerStack.Children.Add(this.fullPagePicker, 0, 0);

            var fetchAgainButton = new Forms.Views.ImageButton();
            fetchAgainButton.AutomationId = Ids.RetryButton;
            fetchAgainButton.ImageSource = Container.Get<ContentManager>().LoadGlobal("Refresh.png");
            // The retry button is only visible while the view model enables manual retry.
            fetchAgainButton.SetBinding(IsVisibleProperty, nameof(MultiUserPinLoginViewModelBase.IsManualDownloadRetryEnabled));

            fetchAgainButton.Clicked += OnRetryDownloadClicked;
            pickerStack.Children.Add(fetchAgainButton, 1, 0);

            StyledLabel companyNameLabel = new StyledLabel();
            companyNameLabel.SetBinding(Label.TextProperty, nameof(MultiUserPinLoginViewModelBase.SelectedUserCompanyName));
            companyNameLabel.FontSize = 10;
            MainStackLayout.Children.Add(companyNameLabel);
        }


        private void CreateMainStackLayout()
        {
            ScrollView scrollView = new ScrollView();
            scrollView.BackgroundColor = Forms.Styling.PageBackgroundColor;
            // Keeps 40 units of space on each side and 10 at the top; the bottom margin is zero.
            scrollView.Margin = new Thickness(40, 10, 40, 0);

            this.MainStackLayout = new StackLayout();
            scrollView.Content = this.MainStackLayout;

            // Replacing Content makes the whole stack scroll, so the keyboard or a long layout
            // cannot hide buttons permanently.
            Content = scrollView;
        }

        private void AddVersionAndServicesText()
        {
            var versionLabel = new StyledLabel();
            versionLabel.FontSize = 12;
            versionLabel.SetBinding(Label.TextProperty, nameof(MultiUserPinLoginViewModelBase.VersionNumberText));
            this.MainStackLayout.Children.Add(versionLabel);
        }

        /// <summary>
        /// Adds its own 10-unit gap first, so an override that skips the button also skips the gap.
        /// </summary>
        protected virtual void AddLastBillOfLadingButton(StackLayout stackLayout)
        {
            AddGap(10, stackLayout);

            StyledButton lastBillOfLadingButton = new StyledButton();
            lastBillOfLadingButton.Text = Strings.Get("T_LastBillOfLading_PinPage");
            lastBillOfLadingButton.AutomationId = Ids.LastBolButton;
            lastBillOfLadingButton.Clicked += (not, used) => ViewLastBillOfLadingClick?.Invoke(this, EventArgs.Empty);
            lastBillOfLadingButton.SetBinding(IsVisibleProperty, nameof(MultiUserPinLoginViewModelBase.IsBillOfLadingAvailable));
            // Visible when a bill of lading is available but only clickable once its info has been
            // obtained.
            lastBillOfLadingButton.SetBinding(IsEnabledProperty, nameof(MultiUserPinLoginViewModelBase.HasObtainedBillOfLadingInfo));
            stackLayout.Children.Add(lastBillOfLadingButton);
        }

        /// <summary>
        /// Spaces controls with an invisible BoxView whose requested height is gapSize.
        /// </summary>
        protected void AddGap(int gapSize, StackLayout stackLayout)
        {
            var children = stackLayout.Children;
            children.Add(new BoxView { Color = Color.Transparent, HeightRequest = gapSize });
        }

        /// <summary>
        /// Appends after every existing control, including those added by a subclass constructor.
        /// </summary>
        public void Add(View view)
        {
            MainStackLayout.Children.Add(view);
        }

        /// <summary>
        /// This also gets called when the user changes language.
        /// </summary>
        public void OnUsersChanged()
        {
            // Without a view model this is silently ignored, while a view model with a null user
            // list throws.
            if (this.ViewModel == null)
            {
                return;
            }

            var userDisplayList = this.ViewModel.AlphabetizedUserList;
            if(userDisplayList == null)
            {
                throw new NullReferenceException(nameof(userDisplayList));
            }

            if (userDisplayList.Count >= 0)
            {
                // An empty list still reaches RefreshUserList, which then shows no items and
                // leaves the selection unchanged.
                RefreshUserList(userDisplayList);
            }
        }

        /// <summary>
        /// Items are built in the same order as userDisplayList, so an index from
        /// GetIndexOfLastLoggedInUser addresses the matching picker item.
        /// </summary>
        private void RefreshUserList(List<Models.PinLoginUserBase> userDisplayList)
        {
            if (userDisplayList == null)
            {
                throw new ArgumentNullException(nameof(userDisplayList));
            }

            if (fullPagePicker == null)
            {
                throw new NullReferenceException(nameof(this.fullPagePicker));
            }

            // With no view model nothing is changed, not even ItemsSource.
            if (this.ViewModel != null)
            {
                var items = userDisplayList
                        .Select(item => CreatUserListItemViewModel(item))
                        .ToList();

                this.fullPagePicker.ItemsSource = items;

                int indexOfLast = this.ViewModel.GetIndexOfLastLoggedInUser();

                // Example with 3 users: an index of 1 selects items[1]; an index of -1 or 3 falls
                // back to items[0]; with 0 users no selection is made.
                if (indexOfLast >= 0 && indexOfLast < userDisplayList.Count)
                {
                    // Show the last one as the default
                    this.ViewModel.SelectedUser = items[indexOfLast];
                }
                else if (userDisplayList.Count > 0)
                {
                    this.ViewModel.SelectedUser = items[0];
                }
            }
        }

        /// <summary>
        /// Only Debug and Staging users get a prefix; every other user type keeps an empty marker.
        /// Example: a Debug user with first name A and last name B is shown as "[DEBUG]: A B".
        /// </summary>
        private static UserListItemViewModel CreatUserListItemViewModel(Models.PinLoginUserBase item)
        {
            var debugMarker = "";

            switch (item.UserType)
            {
                case UserType.Debug:
                    debugMarker = "[DEBUG]: ";
                    break;
                case UserType.Staging:
                    debugMarker = "[STAGING]: ";
                    break;
            }

            // BackingData keeps the original user model so the picked item can be traced back to
            // it.
            var vm = new UserListItemViewModel
            {
                FullName = debugMarker + item.DriverFirstName + " " + item.DriverLastName,
                Email = item.Email,
                CompanyName = item.CompanyName,
                BackingData = item
            };

            return vm;
        }

        /// <summary>
        /// Each time the page appears it first shows the spinner if a sync is running, then hides
        /// any open message box.
        /// </summary>
        protected override async void OnAppearing()
        {
            Container.Get<IMetricReporting>().TrackMethod(nameof(MultiPinUserLoginPageBase), nameof(OnAppearing));
            base.OnAppearing();
            await this.ShowSpinnerIfSyncing(); //In case the app is switched by another service while the user is already logged out.
            await Container.Get<IPopup>().HideMessageBox(); //Message box shows up after the user changed names for some reason.
        }

        /// <summary>
        /// Repeats the spinner check when the app resumes, since OnAppearing may not run again
        /// then.
        /// </summary>
        public override async void OnResume()
        {
            await this.ShowSpinnerIfSyncing();
        }

        private async Task HandleOkClick()
        {
            Container.Get<IMetricReporting>().TrackMethod(nameof(MultiPinUserLoginPageBase), nameof(HandleOkClick));

            // Read before the login attempt so it can be compared with the key afterwards.
            var prevUserKey = Container.Get<IPinLoginManager>().LastLoggedInUserKey;
            // With no view model the result is null, success is false, and nothing further
            // happens.
            var result = this.ViewModel?.OnLoginPressed();

            var success = result?.Succeeded == true;

            if (success)
            {
                MultiPinUserLoginPageBase.IsShown = false;

                var user = Container.Get<IPinLoginManager>().User;

                // Sends the logged-in user's id, names and company name to metrics.
                Container.Get<IMetricReporting>().Track(nameof(MultiPinUserLoginPageBase), new Dictionary<string, string>()
                {
                    {"UserId:", user.UserServerId.ToString()},
                    {"First Name:",  user.DriverFirstName.ToString()},
                    {"Last Name:",  user.DriverLastName.ToString()},
                    {"Company Name:",  user.CompanyName.ToString()},
                });

                string lastUserKey = Container.Get<IPinLoginManager>().LastLoggedInUserKey;
                // The new-user path needs both keys non-null, different, and a subscriber;
                // everything else, including a first login where prevUserKey is null, goes to the
                // same-user handler. Example: keys "x" then "y" give a new user, while null then
                // "y" gives the same-user path.
                if (lastUserKey != null &&
                    prevUserKey != null &&
                    lastUserKey != prevUserKey &&
                    this.HandleLoginWithNewUser != null)
                {
                    await this.HandleLoginWithNewUser();
                }
                else
                {
                    if (this.HandleLoginWithSameUser != null)
                    {
                        await this.HandleLoginWithSameUser();
                    }
                }
            }
        }

        /// <summary>
        /// The forgot-PIN handling lives entirely in the view model.
        /// </summary>
        private void HandleForgotPinClick(object sender, EventArgs args)
        {
            (this.BindingContext as MultiUserPinLoginViewModelBase)?.PerformForgotPinLogic();
        }

        private async Task HandleNewUserClick()
        {
            // Asks for confirmation first, passing HandleRegisterNewUserYes as the callback that
            // raises NewUserClick.
            await Container.Get<IPopup>().ShowYesNoMessage(Strings.Get("T_RegisterNewUserQuestion_PinLogin"), this.HandleRegisterNewUserYes);
        }

        private async Task HandleRegisterNewUserYes()
        {
            if (this.NewUserClick != null)
            {
                await this.NewUserClick();
            }
        }

        private void HandleReauthorizeClick(object sender, EventArgs args)
        {
            this.ReauthorizeClick?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// force: true asks the view model to download users again even if it otherwise would not.
        /// </summary>
        private void OnRetryDownloadClicked(object sender, EventArgs args)
        {
            if (this.BindingContext != null)
            {
                (this.BindingContext as MultiUserPinLoginViewModelBase).TryDownloadUsers(force: true);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            return true; //Explicitly don't let user escape from this page without logging in or switching services.
        }

        /// <summary>
        /// AutomationId values that UI tests use to find controls; the nested class can be extended
        /// by subclasses, as the trucker page does.
        /// </summary>
        public class Ids
        {
            public const string RetryButton = "Retry_Button";
            public const string UserNamePicker = "UserNamePicker";
            public const string LoginOkButton = "LoginOkButton";
            public const string RegisterButton = "Register_Button";
            public const string ForgotPinButton = "ForgotPin_Button";
            public const string PinEntry = "Pin_Entry";
            public const string ReauthorizeButton = "Reauthorize_Button";
            public const string LastBolButton = "LastBolButton";
        }
    }
}
