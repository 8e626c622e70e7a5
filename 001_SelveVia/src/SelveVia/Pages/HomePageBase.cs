/*
 * Builds the shared home screen as a three-row grid: a version button and logout/settings buttons
 * on top, a middle stack that subclasses fill, and sync, theme and last-sync controls at the
 * bottom. Most controls bind by property name to a HomePageViewModelBase held in BindingContext.
 * Subclasses must call CreateSyncLogic before CreateLayout, because the bottom row subscribes to a
 * SyncLogic handler at once, while the top buttons read SyncLogic only when tapped. Each
 * appearance either runs the subclass's navigate-away action or, for a logged-in user, starts an
 * automatic send-and-sync through SyncLogic, unless another appearance happened within the
 * previous two seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SelveVia.Content;
using SelveVia.Flows;
using SelveVia.Forms;
using SelveVia.Forms.ValueConverters;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.MetricReporting;
using SelveVia.Managers;
using SelveVia.Popups;
using SelveVia.Shared.Syncing;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Forms;
using static SelveVia.Shared.Syncing.HomePageSyncLogicBase;
using ImageButton = SelveVia.Forms.Views.ImageButton;

namespace SelveVia.Pages
{
	public abstract class HomePageBase : FlowPageBase
	{
		Grid MainGrid;
		StackLayout MiddleStackLayout;
		bool HasAddedEnteringBackground;

		/// <summary>
		/// AutomationId values given to the controls below, added to the base page's set.
		/// </summary>
		public class Ids : FlowPageBase.Ids
		{
			public const string LogoutButton = "LogoutButton";
			public const string VersionLabelButton = "VersionLabelButton";
			public const string SettingsButton = "SettingsButton";
			public const string QuickSyncButton = "QuickSyncButton";
			public const string FullSyncButton = "FullSyncButton";
			public const string ThemeSwitch = "ThemeSwitch";
			public const string LastSyncLabel = "LastSyncLabel";
			public const string RefreshPermissionsButton = "RefreshPermissionsButton";
		}

		#region Events

		/// <summary>
		/// Not invoked here: the logout button's handler passes it to
		/// SyncLogic.TryProceedFromHomePage.
		/// </summary>
		public event Func<Task> LogOutClicked;
		public event Func<Task> SettingsClicked;

		#endregion

		/// <summary>
		/// Null when BindingContext is unset or holds another type; RefreshViewModel and
		/// HandleRefreshStartupClicked both check for this.
		/// </summary>
		private HomePageViewModelBase ViewModel => BindingContext as HomePageViewModelBase;

		/// <summary>
		/// The name of the view model property the expression reads, for bindings to the page's
		/// BindingContext.
		/// </summary>
		static string GetPropertyNameFromContext(Expression<Func<HomePageViewModelBase, object>> property)
		{
			// A value-type property is boxed to fit the object return, so its body arrives as a
			// Convert node wrapping the member access; unwrapping gives the same MemberExpression
			// a reference-type property yields. A lambda that is not a plain property or field
			// read fails the cast below with InvalidCastException.
			var body = property.Body is UnaryExpression boxed ? boxed.Operand : property.Body;
			return ((MemberExpression)body).Member.Name;
		}

		protected HomePageSyncLogicBase SyncLogic; 
		/// <summary>
		/// Static, so the two-second check in OnAppearing spans every home page instance in the
		/// process, not just this one.
		/// </summary>
		static DateTime? lastSyncThisExecution;

		protected abstract Action GetNavigateAwayAction();
		protected abstract void AddMiddleUi();
		protected abstract void CreatePageObjectsIfNecessary();
		protected abstract HomePageViewModelBase CreateViewModel();

		protected virtual int SpaceBetweenButtons => 10;

		/// <summary>
		/// The containers must exist before the Add*Ui steps place views in MainGrid, and the
		/// bottom step needs SyncLogic already set.
		/// </summary>
		protected void CreateLayout()
		{
			CreateLayoutContainers();

			SetUpTitle();

			AddTopUi();
			AddMiddleUi();
			AddBottomUi();
		}

		private void SetUpTitle()
		{
			this.SetBinding(
				TitleProperty, 
				GetPropertyNameFromContext(screenViewModel => screenViewModel.HomePageTitleText));
		}

		private void CreateLayoutContainers()
		{
			StackLayout scrollViewInnerStackLayout = new StackLayout();

			Content = scrollViewInnerStackLayout;

			scrollViewInnerStackLayout.SetBinding<ScreenViewModelBase>(
				VisualElement.BackgroundColorProperty, 
				screenViewModel => screenViewModel.PageBackgroundColor);

			// Rows: an auto-sized top bar, a star row that takes all remaining height for the
			// middle content, and an auto-sized bottom bar.
			MainGrid = new Grid
			{
				RowDefinitions = new RowDefinitionCollection
				{
					new RowDefinition {Height = GridLength.Auto},
					new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
					new RowDefinition {Height = GridLength.Auto}
				},
				Padding = new Thickness(
					left: Styling.LeftRightMargin,
					top: Styling.TopMargin,
					right: Styling.LeftRightMargin,
					bottom: Styling.BottomMargin),
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			scrollViewInnerStackLayout.Children.Add(MainGrid);
		}

		private void AddTopUi()
		{
			StackLayout versionRow = new StackLayout
			{
				HorizontalOptions = LayoutOptions.Start	
			};

			StyledButton versionButton = new StyledButton
			{
				BackgroundColor = Color.Transparent,
				FontSize = 12,
				Text = "<Version Label>",
				AutomationId = Ids.VersionLabelButton
			};

			versionButton.SetBinding<HomePageViewModelBase>(
				Button.TextColorProperty, 
				screenViewModel => screenViewModel.ButtonAndLabelTextColor);

			versionButton.SetBinding<HomePageViewModelBase>(
				Button.TextProperty, 
				screenViewModel => screenViewModel.VersionText);

			versionButton.Clicked += HandleTapVersionButtonTap;

			versionRow.Children.Add(versionButton);

			MainGrid.Children.Add(versionRow, 0, 0);

			StackLayout buttonsRow = new StackLayout
			{
				HorizontalOptions = LayoutOptions.End,
				Orientation = StackOrientation.Horizontal
			};

			StyledButton logOutButton = new StyledButton
			{
				WidthRequest = 100,
				HeightRequest = 50,
				AutomationId = Ids.LogoutButton
			};

			logOutButton.SetBinding<HomePageViewModelBase>(
				VisualElement.BackgroundColorProperty, 
				screenViewModel => screenViewModel.ButtonBackgroundColor);

			logOutButton.SetBinding<HomePageViewModelBase>(
				Button.TextColorProperty, 
				screenViewModel => screenViewModel.ButtonAndLabelTextColor);

			logOutButton.SetBinding<HomePageViewModelBase>(
				Button.TextProperty, 
				screenViewModel => screenViewModel.LogoutText);

			// SyncLogic and LogOutClicked are both read at tap time, not when the handler is
			// attached.
			logOutButton.ClickedAsync += async () => await SyncLogic.TryProceedFromHomePage(LogOutClicked, false, false, true);

			buttonsRow.Children.Add(logOutButton);

			ImageButton settingsButton = new ImageButton
			{
				AutomationId = Ids.SettingsButton,
				WidthRequest = 50,
				HeightRequest = 50,
				ImageSource = Container.Get<ContentManager>().Load("SelveVia.Resources.embedded.icon_settings.png", typeof (HomePageBase))
			};

			settingsButton.SetBinding(
				ImageButton.BackgroundColorProperty, 
				GetPropertyNameFromContext(screenViewModel => screenViewModel.ButtonBackgroundColor));

			settingsButton.ClickedAsync += async () => await SyncLogic.TryProceedFromHomePage(SettingsClicked, false, false, false);

			buttonsRow.Children.Add(settingsButton);

			// This row and versionRow share cell (0,0); they sit at the right and left edges
			// through their End/Start options, not through separate columns.
			MainGrid.Children.Add(buttonsRow, 0, 0);
		}

		/// <summary>
		/// Creates the middle stack on first use, so subclasses can call this from AddMiddleUi
		/// without setup. Each view is appended below the earlier ones and centred vertically in
		/// its slot.
		/// </summary>
		protected void AddAndPositionViewInMiddle(View viewToAdd)
		{
			if (MiddleStackLayout == null)
			{
				CreateMiddleStackLayout();
			}

			viewToAdd.VerticalOptions = LayoutOptions.Center;

			MiddleStackLayout.Children.Add(viewToAdd);
		}

		private void CreateMiddleStackLayout()
		{
			MiddleStackLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.StartAndExpand,
				Spacing = SpaceBetweenButtons
			};

			// A 5-unit spacer always takes the first slot, ahead of any view added through
			// AddAndPositionViewInMiddle.
			MiddleStackLayout.Children.Add(new BoxView
			{
				HeightRequest = 5
			});

			MainGrid.Children.Add(MiddleStackLayout, 0, 1);
		}

		private void AddBottomUi()
		{
			StackLayout bottomStackLayout = new StackLayout();

			// Star widths 0.5/0.25/0.25 split the width into a half and two quarters. At 400 units
			// that gives 200 for the sync button and 100 each for the bulb icon and theme switch.
			Grid grid = new Grid
			{
				ColumnDefinitions = new ColumnDefinitionCollection
				{
					new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(0.25, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(0.25, GridUnitType.Star) }
				},
				HorizontalOptions = LayoutOptions.Fill
			};

			StyledButton syncButton = new StyledButton
			{
				WidthRequest = 100,
				HorizontalOptions = LayoutOptions.Start
			};

			syncButton.SetBinding(
				VisualElement.BackgroundColorProperty, 
				GetPropertyNameFromContext(screenViewModel => screenViewModel.ButtonBackgroundColor));

			syncButton.SetBinding(
				Button.TextColorProperty, 
				GetPropertyNameFromContext(screenViewModel => screenViewModel.ButtonAndLabelTextColor));

			syncButton.SetBinding(
				Button.TextProperty,
				GetPropertyNameFromContext(screenViewModel => screenViewModel.SyncButtonText));

			// The method group binds to the current SyncLogic instance here, so SyncLogic must be
			// non-null before CreateLayout runs or this line throws NullReferenceException. If
			// SyncLogic is replaced later, this button still uses the old instance.
			syncButton.Clicked += SyncLogic.HandleFullSyncButtonClicked;

			syncButton.AutomationId = Ids.FullSyncButton;

			grid.Children.Add(syncButton, 0, 0);

			Image lightBulbIcon = new Image
			{
				HeightRequest = 50,
				Aspect =  Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.End
			};

			lightBulbIcon.SetBinding(Image.SourceProperty, GetPropertyNameFromContext(screenViewModel => screenViewModel.LightBulbImage));

			grid.Children.Add(lightBulbIcon, 1, 0);

			ExtendedToggleSwitch themeSwitch = new ExtendedToggleSwitch
			{
				HorizontalOptions = LayoutOptions.Start,
				AutomationId = Ids.ThemeSwitch,
				OnText = "Light",
				OffText = "Dark"
			};

			themeSwitch.SetBinding(ExtendedToggleSwitch.IsToggledProperty, GetPropertyNameFromContext(screenViewModel => screenViewModel.IsThemeSwitchOn));
			grid.Children.Add(themeSwitch, 2, 0);

			bottomStackLayout.Children.Add(grid);

			StyledLabel syncInfo = new StyledLabel
			{
				FontSize = 12,
				AutomationId = Ids.LastSyncLabel
			};

			syncInfo.SetBinding(Label.TextProperty, GetPropertyNameFromContext(screenViewModel => screenViewModel.LastSyncText));
			syncInfo.SetBinding(
				Label.TextColorProperty, 
				GetPropertyNameFromContext(screenViewModel => screenViewModel.ButtonAndLabelTextColor));

			bottomStackLayout.Children.Add(syncInfo);
			MainGrid.Children.Add(bottomStackLayout, 0, 2);
		}

		/// <summary>
		/// Each size change records the page's current Height and Width on the IDevice service.
		/// </summary>
		public HomePageBase() : base (true, false, true)
		{
			SizeChanged += (not, used) =>
			{
				Container.Get<IDevice>().DeviceHeight = Height;
				Container.Get<IDevice>().DeviceWidth = Width;
			};
		}

		/// <summary>
		/// Lets code outside the page run the protected OnAppearing sequence, including the sync
		/// check.
		/// </summary>
		public void CallOnAppearing()
		{
			OnAppearing();
		}

		/// <summary>
		/// Because this is async void, the appearing call returns to the framework before
		/// AutoSendAndSync completes, and an exception thrown after the await reaches no caller.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();

			CreatePageObjectsIfNecessary();

			// Each home page instance attaches this handler once, for its own SyncLogic.
			if (!HasAddedEnteringBackground)
			{
				HasAddedEnteringBackground = true;

				((XamarinFormsAppBase) Application.Current).EnteringBackground += () =>
				{
					// SyncLogic is read when the app enters the background, so this acts on
					// whatever instance the field holds at that moment.
					SyncLogic.showDebugCancelPopup = false;
					SyncLogic.CancelSendSyncTasks();
				};
			}

			Action navigateAwayAction = GetNavigateAwayAction();

			// A non-null action runs in place of the sync, never alongside it.
			bool shouldNavigateAway = navigateAwayAction != null;

			Container.Get<IMetricReporting>().Track(
				nameof(HomePageBase),
				new Dictionary<string, string>
				{
					{"method", nameof(OnAppearing)},
					{"shouldNavigateAway", shouldNavigateAway.ToString()}
				});

			if (shouldNavigateAway)
			{
				navigateAwayAction();
			}
			else
			{
				// If neither login manager is registered, the user counts as logged in. The
				// password manager is checked first, and when it is present the PIN manager is
				// ignored. A password login flow still in progress counts as logged out.
				bool isUserLoggedIn = true;

				if (Container.Has<IPasswordLoginManager>())
				{
					isUserLoggedIn = !PasswordLoginFlowBase.IsActive && Container.Get<IPasswordLoginManager>().IsAnyUserLoggedIn;
				}
				else if(Container.Has<IPinLoginManager>())
				{
					// PIN login needs both a user and a non-empty API key.
					isUserLoggedIn = Container.Get<IPinLoginManager>().User != null && !string.IsNullOrEmpty(Container.Get<IPinLoginManager>().UserApiKey);
				}

				if (isUserLoggedIn)
				{
					string debugString = "";
					bool wasLastSyncToRecent = false;

					// The read and update of the timestamp happen in one locked block, so other
					// calls that lock this page cannot interleave the check-and-set.
					lock (this)
					{
						debugString += $"A: {lastSyncThisExecution}";

						TimeSpan? fromLast = null;

						if (lastSyncThisExecution.HasValue)
						{
							fromLast = DateTime.Now - lastSyncThisExecution.Value;
						}

						debugString += $" B: {fromLast}";

						// A null fromLast, as on the first appearance of this run, compares false,
						// so that appearance always syncs. An appearance 1.5 seconds after the
						// previous one skips the sync, and one 3 seconds after runs it. The
						// timestamp below updates even when skipped, so appearances every 1.5
						// seconds keep skipping.
						if (fromLast < TimeSpan.FromSeconds(2))
						{
							wasLastSyncToRecent = true;
						}

						lastSyncThisExecution = DateTime.Now;

						debugString += $" C: {lastSyncThisExecution}";
					}

					if (!wasLastSyncToRecent)
					{
						await SyncLogic.AutoSendAndSync(ViewModel);
					}
				}
			}
		}

		/// <summary>
		/// Returning true marks the hardware back press as handled, so back never pops the home
		/// page.
		/// </summary>
		protected override bool OnBackButtonPressed ()
		{
			return true;
		}

		/// <summary>
		/// Each tap is counted inside TryProceedFromHomePage. Taps 1–9 do nothing. From the tenth
		/// on, if VersionLabelClicked10Times has a handler, a yes/no popup offers the debug screen.
		/// Yes raises the event and No does not, but both reset the count to zero. With no handler,
		/// the count keeps climbing and no popup shows.
		/// </summary>
		private async void HandleTapVersionButtonTap(object sender, EventArgs e)
		{
			await SyncLogic.TryProceedFromHomePage(async () =>
			{
				numberOfTimesVersionPressed++;

				if (numberOfTimesVersionPressed >= 10 && VersionLabelClicked10Times != null)
				{
					IPopup popup = Container.Get<IPopup>();

					string message = "Are you sure you'd like to move to the debug screen?  " 
						+ "Do not continue unless directed to do so by customer service.";

					Action proceed = () =>
					{
						VersionLabelClicked10Times(sender, e);
						numberOfTimesVersionPressed = 0;
					};

					Action dontProceed = () => numberOfTimesVersionPressed = 0;

					await popup.ShowYesNoMessage(message, proceed, dontProceed);
				}
			}, false, true, false);
		}

		/// <summary>
		/// Must run before CreateLayout, because of the sync button subscription. The new instance
		/// calls back into this page's RefreshViewModel, and its AfterShowStartupAction is set to
		/// do nothing.
		/// </summary>
		protected void CreateSyncLogic<T>() where T : HomePageSyncLogicBase, new()
		{
			SyncLogic = new T
			{
				RefreshViewModel = RefreshViewModel,
				AfterShowStartupAction = () => { }
			};
		}

		protected void RefreshViewModel()
		{
			// With a view model present, this copies the startup manager's current state and
			// refreshes. Otherwise it reports a warning and installs a fresh view model from
			// CreateViewModel, which this call does not refresh.
			if (ViewModel != null)
			{
				ViewModel.StartupActionState = Container.Get<VersionRelatedStartupManagerBase>().ActionState;
				ViewModel.RefreshValues();
			}
			else
			{
				NullReferenceException CreateBindingNullExpception() => new NullReferenceException(nameof(BindingContext));
				Container.Get<IMetricReporting>().Report(CreateBindingNullExpception(), GetType().Name, nameof(RefreshViewModel), SelveViaSeverity.Warning);
				BindingContext = CreateViewModel();
			}
		}

		/// <summary>
		/// Both views go through AddAndPositionViewInMiddle, so they follow the spacer and anything
		/// the subclass added earlier: the refresh button, then the label.
		/// </summary>
		protected void CreateStartupActionUi()
		{
			StyledButton refreshStartupButton = new StyledButton();

			refreshStartupButton.SetBinding(
				IsVisibleProperty, 
				GetPropertyNameFromContext(homePageViewModel => 
					homePageViewModel.ShowRefreshStartupButton));

			refreshStartupButton.Text = Strings.Get("T_RefreshPermissions_HomePage"); 

			refreshStartupButton.Clicked += HandleRefreshStartupClicked;
			refreshStartupButton.AutomationId = Ids.RefreshPermissionsButton;

			AddAndPositionViewInMiddle(refreshStartupButton);

			StyledLabel startupActionText = new StyledLabel();

			startupActionText.SetBinding(
				IsVisibleProperty, 
				GetPropertyNameFromContext(homePageViewModel => 
					homePageViewModel.StartupLabelText),
				converter: new StringToVisibleNullConverter());

			startupActionText.SetBinding(
				Label.TextProperty, 
				GetPropertyNameFromContext(homePageViewModel => homePageViewModel.StartupLabelText));
			
			AddAndPositionViewInMiddle(startupActionText);
		}

		protected async void HandleRefreshStartupClicked(object sender, EventArgs e)
		{
			VersionRelatedStartupManagerBase startupManager = Container.Get<VersionRelatedStartupManagerBase>();

			// Taps while a check is already running do nothing, so overlapping server requests are
			// not started.
			bool canRefresh = startupManager.ActionState != StartupActionState.Checking;

			if(ViewModel == null)
			{
				await Container.Get<IPopup>().ShowMessage(
					"An internal error has occurred. Please restart the app and try again."
					+ "Additional information: ViewModel on HomePageRTM is null", null);
			}
			else if(canRefresh)
			{
				SpinnerPopup spinner = await Container.Get<IPopup>().ShowSpinner(
					Strings.Get("T_ContactingServer_Common"));

				// The check starts without being awaited, and the view model switches to Checking
				// at once so bound controls show it while WaitUntilFinished waits for the result.
				startupManager.ObtainStartupActionFromServer();
				ViewModel.StartupActionState = StartupActionState.Checking;
				ViewModel.RefreshValues();

				await startupManager.WaitUntilFinished();

				// Once the check ends, SyncLogic copies its results into the view model before the
				// final state is applied and the spinner is hidden.
				await SyncLogic.RefreshValuesFromStartupManager(ViewModel);

				ViewModel.StartupActionState = startupManager.ActionState;
				ViewModel.RefreshValues();

				await Container.Get<IPopup>().HideSpinner(spinner);
			}
		}

		/// <summary>
		/// Raised only from the version-button confirmation; while it is null, tapping the version
		/// label never shows the debug prompt.
		/// </summary>
		public EventHandler VersionLabelClicked10Times;
		int numberOfTimesVersionPressed;
	}
}
