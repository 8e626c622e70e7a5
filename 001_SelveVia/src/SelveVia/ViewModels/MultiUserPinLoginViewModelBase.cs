/*
 * Backs a PIN login screen shared by several users on one device. It builds a sorted list of
 * stored users, checks the selected user and the entered PIN before passing them to the login
 * manager, and can refresh that list from the company web service. A derived class supplies the
 * concrete user model through CreateAppSpecificUserInfo, which ConvertToModel fills from
 * downloaded DTOs. The bill of lading and parent ticket accessors throw until
 * HasObtainedBillOfLadingInfo is true. Services are looked up from Container at each call rather
 * than kept in fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SelveVia.DataAccess;
using SelveVia.Dto;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Enums;
using SelveVia.Managers;
using SelveVia.Popups;
using SelveVia.Models;
using SelveVia.Models.Enums;

namespace SelveVia.ViewModels
{
    public abstract class MultiUserPinLoginViewModelBase : ViewModel
    {
        /// <summary>
        /// Invoked at the end of InitializeUsers, after the list has been rebuilt and sorted, so a
        /// view can redraw it. With no subscriber the null-conditional invoke does nothing.
        /// </summary>
        public Action OnUsersDisplayChanged;

        public bool HasObtainedBillOfLadingInfo
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// Protected so derived classes can assign them. They are read through BillOfLadingTicket,
        /// ParentTicket and IsBillOfLadingAvailable, and they only count once
        /// HasObtainedBillOfLadingInfo is true.
        /// </summary>
        protected TicketBase billOfLadingTicket;
        protected TicketBase parentTicket;

        public string PinEntryText { get; set; }

        public UserListItemViewModel SelectedUser
        {
            get => Get<UserListItemViewModel>();
            set => Set(value);
        }

        [DependsOn(nameof(SelectedUser))]
        public string SelectedUserCompanyName
        {
            get
            {
                return SelectedUser?.CompanyName;
            }
        }

        /// <summary>
        /// Null until InitializeUsers runs. GetIndexOfLastLoggedInUser dereferences it, so
        /// InitializeUsers must be called first.
        /// </summary>
        public List<PinLoginUserBase> AlphabetizedUserList { get; private set; }

        public bool IsManualDownloadRetryEnabled
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// Rebuilt on every read. HandleServicesDomainPropertyChanged raises a change notification
        /// for it when the domain selection index changes.
        /// </summary>
        public string VersionNumberText
        {
            get
            {
                IDevice device = Container.Get<IDevice>();
                return device.ApplicationName + " v" + device.AppVersionNumber;
            }
        }

        /// <summary>
        /// Unlike BillOfLadingTicket this never throws. It is false both before the info is
        /// obtained and when no ticket was found.
        /// </summary>
        public bool IsBillOfLadingAvailable => HasObtainedBillOfLadingInfo && billOfLadingTicket != null;
        public int? AllUserUnsentItemCount
        {
            get => Get<int?>();
            set => Set(value);
        }

        /// <summary>
        /// A null count means it is not yet known, so the button stays enabled and can be used to
        /// look for items. For example, 0 disables it and 3 enables it.
        /// </summary>
        [DependsOn(nameof(AllUserUnsentItemCount))]
        public bool SendUnsentButtonIsEnabled
        {
            get
            {
                if (AllUserUnsentItemCount.HasValue)
                {
                    return AllUserUnsentItemCount.Value > 0;
                }
                return true;
            }
        }
        /// <summary>
        /// Has three states. Null shows the find text, a count above zero fills the send text with
        /// the count (5 inserts "5"), and 0 shows the all-sent text.
        /// </summary>
        [DependsOn(nameof(AllUserUnsentItemCount))]
        public string SendUnsentConditionalButtonText
        {
            get
            {
                if (AllUserUnsentItemCount == null)
                {
                    return Strings.Get("T_FindAllUnsent_PinPage");
                }
                else
                {
                    if (AllUserUnsentItemCount > 0)
                    {
                        return string.Format(Strings.Get("T_SendAllUnsent_PinPage"), AllUserUnsentItemCount.ToString());
                    }
                    return Strings.Get("T_AllItemsSent_PinPage");
                }
            }
        }

        /// <summary>
        /// Throws InvalidOperationException until HasObtainedBillOfLadingInfo is set, and can still
        /// return null after that.
        /// </summary>
        public TicketBase BillOfLadingTicket
        {
            get
            {
                if (!this.HasObtainedBillOfLadingInfo)
                {
                    throw new InvalidOperationException("Need to call LoadData first");
                }
                return this.billOfLadingTicket;
            }
        }

        public TicketBase ParentTicket
        {
            get
            {
                if (!this.HasObtainedBillOfLadingInfo)
                {
                    throw new InvalidOperationException("Need to call LoadData first");
                }
                return this.parentTicket;
            }
        }
        public ServicesDomainSelectorViewModel ServicesDomainSelectionViewModel { get; private set; } = new ServicesDomainSelectorViewModel();

        /// <summary>
        /// The registration flag is read once here and is not refreshed elsewhere in this class.
        /// </summary>
        public MultiUserPinLoginViewModelBase()
        {
            PinEntryText = "";
            IsManualDownloadRetryEnabled = Container.Get<IPinLoginManager>().IsRegisteredWithCompany;
            ServicesDomainSelectionViewModel.PropertyChanged += HandleServicesDomainPropertyChanged;
        }

        private void HandleServicesDomainPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ServicesDomainSelectionViewModel.DomainNamesSelectedIndex))
            {
                this.NotifyPropertyChanged(nameof(VersionNumberText));
            }
        }

        public void InitializeUsers()
        {
            // ToList creates a new list, so the Sort below does not reorder the manager's
            // collection. Sorting uses the full display string, so any Debug or Staging prefix
            // takes part in the order.
            AlphabetizedUserList = Container.Get<IPinLoginManager>().GetAllUsers().ToList();
            AlphabetizedUserList.Sort((PinLoginUserBase user1, PinLoginUserBase user2) =>
            {
                return GetUserDisplay(user1).CompareTo(GetUserDisplay(user2));
            });

            OnUsersDisplayChanged?.Invoke();
        }

        /// <summary>
        /// Only Debug and Staging users get a prefix. For example, a Debug user Ann Lee with email
        /// ann@x gives "[DEBUG]: Ann Lee ann@x", and a Production user gives "Ann Lee ann@x".
        /// </summary>
        public static string GetUserDisplay(PinLoginUserBase user)
        {
            StringBuilder builder = new StringBuilder();
            switch (user.UserType)
            {
                case UserType.Debug:
                    builder.Append("[DEBUG]: ");
                    break;
                case UserType.Staging:
                    builder.Append("[STAGING]: ");
                    break;
            }

            builder.Append(user.DriverFirstName).Append(" ").Append(user.DriverLastName).Append(" ").Append(user.Email);
            return builder.ToString();
        }

        public int GetIndexOfLastLoggedInUser()
        {
            string lastUserKey = Container.Get<IPinLoginManager>().LastLoggedInUserKey;
            // Returns -1 when no key is stored, and FindIndex also returns -1 when the stored key
            // matches no user in the list.
            if (!string.IsNullOrEmpty(lastUserKey))
            {
                return AlphabetizedUserList.FindIndex(u => u.UserKey == lastUserKey);
            }

            return -1;
        }

        

        public GeneralResponse OnLoginPressed()
        {
            // The checks run in order: a user must be selected, then the PIN must be non-empty,
            // then the manager login runs. Each failure shows exactly one message, and any failed
            // manager login is reported as an incorrect PIN.
            GeneralResponse response = GeneralResponse.SuccessfulResponse;

            if (SelectedUser == null)
            {
                response.Succeeded = false;
                Container.Get<IPopup>().ShowMessage(Strings.Get("T_SelectUser_PinLogin"));
            }
            else if (string.IsNullOrEmpty(PinEntryText))
            {
                response.Succeeded = false;
                Container.Get<IPopup>().ShowMessage(Strings.Get("T_PINRequired_PinLogin"));
            }
            else
            {
                response = Login(SelectedUser.BackingData, PinEntryText, true);
                if (!response.Succeeded)
                {
                    Container.Get<IPopup>().ShowMessage(Strings.Get("T_IncorrectPin_PinLogin"));
                }
            }

            return response;
        }

        /// <summary>
        /// Only the user's key is sent to the manager. The flag tells the manager whether to record
        /// this user as the last one logged in.
        /// </summary>
        public GeneralResponse Login(PinLoginUserBase user, string pin, bool updateLastLoggedInUser)
        {
            string userkey = user.UserKey;
            return Container.Get<IPinLoginManager>().Login(userkey, pin, updateLastLoggedInUser);
        }        

        protected abstract PinLoginUserBase CreateAppSpecificUserInfo();

        /// <summary>
        /// A device that is not registered only reloads the local list. A registered device
        /// downloads only when it is connected and the download is forced, has never synced, or
        /// last synced more than 48 hours ago. For example, a sync 50 hours ago with a connection
        /// downloads, while one 10 hours ago without force skips the download.
        /// </summary>
        public async void TryDownloadUsers(bool force = false)
        {
            bool haveCompanyId = Container.Get<IPinLoginManager>().IsRegisteredWithCompany;
            IPopup popup = Container.Get<IPopup>();
            Func<Task> reloadUsers = async () =>
            {
                SpinnerPopup updatingSpinner = await popup.ShowSpinner(Strings.Get("T_UpdatingUsers_PinLogin"));
                InitializeUsers();
                await popup.HideSpinner(updatingSpinner);
            };
            if (haveCompanyId)
            {
                SpinnerPopup spinner = await popup.ShowSpinner(Strings.Get("T_CheckingUsers_PinLogin"));

                bool hasConnectivity = Container.Get<IConnection>().IsConnected();
                GeneralResponse response = GeneralResponse.SuccessfulResponse;

                DateTime? lastSyncUtc = Container.Get<LocalDataTrucker>().LastCompanyUserListSyncUtc;
                // When lastSyncUtc is null, the earlier null check short-circuits before the
                // nullable TimeSpan comparison is reached.
                if (hasConnectivity && (force || lastSyncUtc == null || (DateTime.UtcNow - lastSyncUtc) > TimeSpan.FromHours(48)))
                {
                    response = await this.DownloadCompanyUsers();
                }
                await popup.HideSpinner(spinner);

                // A message is present after a failed download or when the company has no users.
                // In that case reloadUsers is passed as the callback, so the list reloads after
                // the message.
                if (response.Message != null)
                {
                    await popup.ShowMessageAsync(response.Message, reloadUsers);
                }
                else
                {
                    await reloadUsers();
                }
            }
            else
            {
                await reloadUsers();
            }
        }

        /// <summary>
        /// GetUsers runs on a background thread. On failure its message is copied over. An empty
        /// list sets a message while Succeeded stays true. Otherwise the users are converted, and
        /// the response from SetCompanyUsers replaces toReturn.
        /// </summary>
        protected async Task<GeneralResponse> DownloadCompanyUsers()
        {
            await Container.Get<IPopup>().ShowSpinner(Strings.Get("T_FetchingUsers_PinLogin"));

            ITruckerWebServices webservices = Container.Get<ITruckerWebServices>();

            GeneralResponse toReturn = new ErrorHandling.GeneralResponse();
            toReturn.Succeeded = true;

            if (toReturn.Succeeded)
            {
                GeneralNetworkResponse<List<TruckingUserDTO>> usersResponse = await Task.Run(() => webservices.GetUsers());

                toReturn.Succeeded = usersResponse.Succeeded;

                if (!usersResponse.Succeeded)
                {
                    toReturn.Message = usersResponse.Message;
                }
                else
                {
                    var userDtos = usersResponse.Data;
                    if (userDtos.Count > 0)
                    {
                        DeviceCompany deviceCompany = Container.Get<IPinLoginManager>().DeviceCompany;
                        // Select is lazy, so ConvertToModel runs when SetCompanyUsers enumerates
                        // the sequence. Each model gets the device's company id and name rather
                        // than values from the DTO.
                        IEnumerable<PinLoginUserBase> userModels = userDtos.Select(dto => ConvertToModel(dto, deviceCompany)).Cast<PinLoginUserBase>();

                        toReturn = await Container.Get<IPinLoginManager>().SetCompanyUsers(userModels);
                    }
                    else
                    {
                        toReturn.Message = Strings.Get("T_NoUsersForCompany_PinLogin");
                    }
                }
            }

            return toReturn;
        }


        /// <summary>
        /// Needs a selected user. The new PIN is fetched in the background, stored on the backing
        /// model and then saved to shared user data. Connectivity failures show a generic message,
        /// other failures show the server message, and exceptions are formatted by the exception
        /// handler. Spinners are hidden before any result message appears.
        /// </summary>
        public async void PerformForgotPinLogic()
        {
            IPopup popup = Container.Get<IPopup>();
            if (SelectedUser == null)
            {
                await popup.ShowMessage(Strings.Get("T_CouldNotFindUserForPin_PinLogin"));
                return;
            }

            await popup.ShowSpinner(Strings.Get("T_Retrieving_PinLogin"));

            PinLoginUserBase selectedUser = SelectedUser.BackingData;

            bool failed = true;
            string friendlyMessage = null;

            try
            {
                PinResponse pinResponse = await Task.Run(() => Container.Get<ITruckerWebServices>().RetrievePin(selectedUser.UserKey));

                if (pinResponse.Succeeded)
                {
                    failed = false;
                    // Assigned before the save so that SaveSharedUserData writes the new PIN. If
                    // the save fails, the PIN stays set in memory and the not-saved message is
                    // shown.
                    selectedUser.UserPin = pinResponse.NewPinForUser;

                    var saveResponse = await Task.Run(() => Container.Get<LocalDataTrucker>().SaveSharedUserData("PerformForgotPinLogic"));
                    if (!saveResponse.Succeeded)
                    {
                        failed = true;
                        friendlyMessage = Strings.Get("T_PinRetrievedButNotSaved_PinLogin");
                    }
                }
                else
                {
                    failed = true;

                    // This branch chooses between the server's own message and a common
                    // no-connectivity message.
                    if (!pinResponse.IsConnectivityFailure)
                    {
                        friendlyMessage = pinResponse.Message;
                    }
                    else
                    {
                        friendlyMessage = Strings.Get("T_NoConnectivity_Common");
                    }
                }
            }
            catch (Exception e)
            {
                failed = true;
                IExceptionHandler exceptionHandler = Container.Get<IExceptionHandler>();
                friendlyMessage = exceptionHandler.FormatMessage(e, true);
            }

            await popup.HideSpinnersAndToast();

            if (failed)
            {
                await popup.ShowMessage(friendlyMessage);
            }
            else
            {
                await popup.ShowMessage(Strings.Get("T_PinDownloadSucceed_PinLogin"));
            }
        }

        /// <summary>
        /// Copies the DTO fields and sets UserType from the current service domain: Test maps to
        /// Debug, Staging to Staging, and Beta or Production to Production. Any other domain value
        /// leaves whatever UserType CreateAppSpecificUserInfo set.
        /// </summary>
        private PinLoginUserBase ConvertToModel(TruckingUserDTO dto, DeviceCompany deviceCompany)
        {
            PinLoginUserBase model = CreateAppSpecificUserInfo();

            model.UserServerId = dto.UserId;
            model.UserKey = dto.AccessKey;
            model.DriverFirstName = dto.FirstName;
            model.DriverLastName = dto.LastName;
            model.UserPin = dto.Pin;
            model.CompanyId = deviceCompany.CompanyId;
            model.CompanyName = deviceCompany.CompanyName;
            model.Email = dto.Email;
            model.HasSubmittedSignature = dto.HasSignature;
            model.IsActive = dto.IsActive;

            switch (Container.Get<IWebServiceLocations>().CurrentDomain)
            {
                case DomainNames.Test:
                    model.UserType = UserType.Debug;
                    break;

                case DomainNames.Staging:
                    model.UserType = UserType.Staging;
                    break;

                case DomainNames.Beta:
                case DomainNames.Production:
                    model.UserType = UserType.Production;
                    break;
            }

            return model;
        }

    }
}
