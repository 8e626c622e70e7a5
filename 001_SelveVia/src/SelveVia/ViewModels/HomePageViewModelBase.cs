/*
 * Supplies the shared text, images, colours and visibility flags for a home screen, leaving the
 * title and unsent-ticket count to subclasses. Each value is computed when read, from services
 * fetched through Container such as the local database, device, theme options and content manager,
 * so nothing is cached here. DependsOn attributes tie derived properties to the ones they read, so
 * a change to UnsentTicketCount, StartupActionState, ShouldShowCreateDataButtons or
 * IsThemeSwitchOn also refreshes the properties built from them. Sync text is read from the
 * database, which raises no change of its own, so RefreshValues pushes those values to the screen
 * again.
 */
using SelveVia.Content;
using SelveVia.Enums;
using SelveVia.Forms;
using SelveVia.Interfaces;
using SelveVia.Managers;
using System;
using Xamarin.Forms;

namespace SelveVia.ViewModels
{
    public abstract class HomePageViewModelBase : ScreenViewModelBase
    {
        public abstract string HomePageTitleText { get; }

        public string VersionText => Container.Get<IDevice>().AppVersionNumber;

        public abstract int UnsentTicketCount { get; }

        public virtual string UserCompanyText => string.Empty;

        public virtual bool ShowQuickSyncButton => false;

        /// <summary>
        /// A stored sync date earlier than the year 2000 counts as no sync, the same threshold
        /// GetDisplayForSyncDate uses to show the never-synced text.
        /// </summary>
        public virtual bool HasSynced => Container.Get<ILocalDataBase>().LastFullSyncDateUtc.HasValue && Container.Get<ILocalDataBase>().LastFullSyncDateUtc.Value.Year >= 2000;

        [DependsOn(nameof(HasSynced))]
        protected virtual long? LastAutoSyncInUtcTicks => Container.Get<ILocalDataBase>().LastQuickSyncDateUtc.Ticks;

        [DependsOn(nameof(HasSynced))]
        public virtual string LastSyncCompanyText => string.Empty;

        [DependsOn(nameof(HasSynced))]
        public virtual string LastSyncText
        {
            get
            {
                // The ticks are wrapped in a DateTime of unspecified kind, which ToLocalTime
                // treats as UTC before converting to the device's time zone.
                if (HasSynced && LastAutoSyncInUtcTicks.HasValue)
                {
                    return Strings.Format("T_LastSync_HomePage",
                        new DateTime(LastAutoSyncInUtcTicks.Value).ToLocalTime().ToString());
                }
                else
                {
                    return Strings.Get("T_DeviceNotSynced_HomePage");
                }
            }
        }

        [DependsOn(nameof(UnsentTicketCount))]
        public string ViewTicketsText
        {
            get
            {
                // Singular and plural use separate strings: a count of 3 fills the plural string
                // with 3, while zero or a negative count shows the plain view-tickets label.
                if (UnsentTicketCount == 1)
                    return Strings.Get("T_1UnsentTicket_HomePage");
                else if (UnsentTicketCount > 1)
                    return string.Format(Strings.Get("T_MultipleUnsentTickets_HomePage"), UnsentTicketCount);
                else
                    return Strings.Get("T_ViewTickets_HomePage");
            }
        }

        [DependsOn(nameof(UnsentTicketCount))]
        public ImageSource ViewTicketsImage
        {
            get
            {
                // No icon is returned when nothing is waiting to be sent.
                if (UnsentTicketCount <= 0)
                    return null;
                return Container.Get<ContentManager>().LoadGlobal("icon_unsent.png");
            }
        }

        public StartupActionState StartupActionState { get => Get<StartupActionState>(); set => Set<StartupActionState>(value); }

        public bool ShouldShowCreateDataButtons { get => Get<bool>(); set => Set<bool>(value); }

        /// <summary>
        /// The refresh button is hidden while permissions are being checked and whenever the
        /// create-data buttons are shown.
        /// </summary>
        [DependsOn(nameof(StartupActionState)), DependsOn(nameof(ShouldShowCreateDataButtons))]
        public bool ShowRefreshStartupButton => !ShouldShowCreateDataButtons && StartupActionState != StartupActionState.Checking;

        [DependsOn(nameof(StartupActionState)), DependsOn(nameof(ShouldShowCreateDataButtons))]
        public string StartupLabelText
        {
            get
            {
                // Returns null, so no label text, when the check succeeded or failed but the
                // create-data buttons are shown, and for any state not listed here. Succeeded
                // without those buttons means the user lacks permission, and that message includes
                // the app version.
                switch (StartupActionState)
                {
                    case StartupActionState.NotChecked:
                        return Strings.Get("T_CheckingNotStarted_HomePage");
                    case StartupActionState.Succeeded:
                        if (!ShouldShowCreateDataButtons)
                            return Strings.Format("T_NoPermission_HomePage", Container.Get<IDevice>().AppVersionNumber);
                        break;

                    case StartupActionState.Failed:
                        if (!ShouldShowCreateDataButtons)
                            return Strings.Get("T_FailedContact_HomePage");
                        break;

                    case StartupActionState.Checking:
                        return Strings.Get("T_ObtainingPermissions_HomePage");
                }
                return null;
            }
        }

        public string LogoutText => Strings.Get("T_LogOut_HomePage");
        public string SyncButtonText => Strings.Get("T_Sync_HomePage");

        public bool IsThemeSwitchOn
        {
            get
            {
                return Container.Get<IAppOptionsManager>().CurrentAppTheme == AppTheme.Light;
            }
            set
            {
                // The switch maps on to Light and off to Dark; raising the change afterwards lets
                // the properties marked as depending on IsThemeSwitchOn, such as the bulb image
                // and colours, be read again.
                if (value)
                    Container.Get<IAppOptionsManager>().CurrentAppTheme = AppTheme.Light;
                else
                    Container.Get<IAppOptionsManager>().CurrentAppTheme = AppTheme.Dark;

                NotifyPropertyChanged(nameof(IsThemeSwitchOn));
            }
        }

        [DependsOn(nameof(IsThemeSwitchOn))]
        public ImageSource LightBulbImage
        {
            get
            {
                string lightBulbFileName = Container.Get<IAppOptionsManager>().CurrentAppTheme == AppTheme.Light ? "lightbulb_on.png" : "lightbulb_off.png";
                return Container.Get<ContentManager>().LoadGlobal(lightBulbFileName);
            }
        }

        [DependsOn(nameof(IsThemeSwitchOn))]
        public Color ButtonBackgroundColor
            => Styling.ButtonBackground;

        [DependsOn(nameof(IsThemeSwitchOn))]
        public Color ButtonAndLabelTextColor
            => Styling.ButtonTextColor;

        [DependsOn(nameof(IsThemeSwitchOn))]
        public override Color PageBackgroundColor
            => Styling.PageBackgroundColor;

        /// <summary>
        /// A missing date shows the never-synced text; otherwise the non-nullable overload decides.
        /// </summary>
        protected string GetDisplayForSyncDate(DateTime? utcDate)
        {
            if (!utcDate.HasValue)
                return Strings.Get("T_NeverSync_HomePage");
            else
                return GetDisplayForSyncDate(utcDate.Value);
        }

        /// <summary>
        /// Dates before 2000 count as never synced. A date whose local calendar day is today shows
        /// only the short time inside the today string; any other date, such as one from yesterday,
        /// shows the general short date and time.
        /// </summary>
        protected string GetDisplayForSyncDate(DateTime utcDate)
        {
            if (utcDate.Year < 2000)
            {
                return Strings.Get("T_NeverSync_HomePage");
            }
            else if (utcDate.ToLocalTime().Date == DateTime.Now.Date)
            {
                var localTime = utcDate.ToLocalTime();

                return Strings.Format("T_SyncToday_HomePage", localTime.ToString("t"));
            }
            else
                return utcDate.ToLocalTime().ToString("g");
        }

        /// <summary>
        /// These five properties read from the database or string resources rather than from
        /// tracked properties, so nothing else raises their change; call this after the data they
        /// read has changed. An override should call the base to keep these notifications.
        /// </summary>
        public virtual void RefreshValues()
        {
            NotifyPropertyChanged(nameof(LastSyncText));
            NotifyPropertyChanged(nameof(StartupLabelText));
            NotifyPropertyChanged(nameof(ShowRefreshStartupButton));
            NotifyPropertyChanged(nameof(SyncButtonText));
            NotifyPropertyChanged(nameof(LogoutText));
        }

        protected override void AddValidationRules()
        {
            //There are none in this view model, it is display only.
        }
    }
}
