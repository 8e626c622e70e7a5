/*
 * Specialises LocalDataTrucker for water tickets. It holds the current user's
 * WaterTicketUserCreatedData, keeps the shared user list in WaterTicketUserAgnosticData, and
 * passes concrete model types to the base class's generic load and save helpers. Every server-data
 * change goes through the overridden SetServerData, which also hands the cache to FinderWater so
 * that its static lookups stay in step. As an IWebRequestLogger it stores request logs inside the
 * user's data and keeps only the latest 20. Members that add tickets or read the sync date
 * dereference userCreatedData directly, so that data must be loaded or created first.
 */
using SelveVia;
using SelveVia.DataAccess;
using SelveVia.Dto;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Models;
using SelveVia.Remote;
using SelveVia.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WaterTicket.DataAccess
{
    public class LocalDataWater : LocalDataTrucker, IWebRequestLogger
    {
        /// <summary>
        /// Exposes the water-specific field through the base type, so base-class code works on the
        /// same instance.
        /// </summary>
        public override TruckerUserCreatedDataBase UserCreatedData { get => userCreatedData; }
        /// <summary>
        /// Because the field starts as an empty instance, this is true from construction onward and
        /// becomes false only if a load assigns null.
        /// </summary>
        public override bool IsUserInfoLoaded { get => userCreatedData != null; }
        WaterTicket.Models.WaterTicketUserCreatedData userCreatedData = new WaterTicket.Models.WaterTicketUserCreatedData();

        /// <summary>
        /// Calling the overridden SetServerData here replaces FinderWater's static cache with this
        /// new empty cache on every construction. That includes the temporary instance created in
        /// TryLoadAndAssignLocalData.
        /// </summary>
        public LocalDataWater()
        {
            SetServerData(new WaterTicket.Models.WaterTicketServerDataCache());
            UserAgnosticData = new Models.WaterTicketUserAgnosticData();
        }

        public override async Task<GeneralResponse> LoadSharedUserData()
        {
            return await LoadSharedUserDataInternal<Models.WaterTicketUserAgnosticData>();
        }

        protected override async Task<GeneralResponse> CreateUserAgnosticData()
        {
            return await CreateUserAgnosticDataInternal<Models.WaterTicketUserAgnosticData>();
        }

        public override async Task<GeneralResponse> RemoveUserFromSharedData(PinLoginUserBase user)
        {
            GeneralResponse response = new GeneralResponse();
            // Membership is checked against PinLoginUsers. On a miss, nothing is removed or saved,
            // and a failed response with a message is returned.
            if (UserAgnosticData.PinLoginUsers.Contains(user))
            {
                ((Models.WaterTicketUserAgnosticData)UserAgnosticData).Users.Remove(user as Models.UserInfo);
                // The removal only lasts beyond this session once the shared data has been saved.
                response = await SaveSharedUserData("RemoveUserFromSharedData");
            }
            else
            {
                response.Succeeded = false;
                response.Message = "The user is not contained in the list of users";
            }
            return response;
        }

        public override async Task<GeneralResponse> ReplaceAllUsersWithInSharedData(IEnumerable<PinLoginUserBase> users)
        {
            // Unloads the current user first, then rebuilds the list from users. Every element
            // must be a WaterTicket UserInfo, because Cast throws on any other type while the list
            // is being filled.
            UnloadLocalUserAndUserCreatedData();
            ((Models.WaterTicketUserAgnosticData)UserAgnosticData).Users.Clear();
            ((Models.WaterTicketUserAgnosticData)UserAgnosticData).Users.AddRange(users.Cast<WaterTicket.Models.UserInfo>());
            // Records when the company user list was last replaced. The shared data is then saved
            // with that timestamp.
            UserAgnosticData.LastCompanyUserListSyncUtc = DateTime.UtcNow;
            return await SaveSharedUserData("ReplaceAllUsersWithInSharedData");
        }

        public override GeneralResponse LoadUserCreatedData(string userKey)
        {
            // The loaded data is assigned even when the load fails.
            var response = TryLoadTempUserCreatedData<Models.WaterTicketUserCreatedData>(userKey);
            userCreatedData = response.Data;
            if (response.Succeeded)
            {
                // CurrentUser changes only on success. It becomes null if no shared user has this
                // UserKey.
                CurrentUser = UserAgnosticData.PinLoginUsers.FirstOrDefault(item => item.UserKey == userKey);
            }
            return response;
        }

        public GeneralResponse AddWaterTicket(WaterTicketModel waterTicket)
        {
            // Changes the in-memory data only; nothing is saved here, and the response always
            // reports success.
            userCreatedData.WaterTickets.Add(waterTicket);
            return new GeneralResponse { Succeeded = true };
        }

        public override GeneralResponse CreateUserCreatedData(PinLoginUserBase userInfo)
        {
            var response = new GeneralResponse();
            // Fresh data is created only when nothing is stored on the device for this ApiKey.
            // Otherwise the call fails, naming the user if the shared list contains them.
            if (!GetIfUserExistsOnDeviceByUserKey(userInfo.ApiKey))
            {
                userCreatedData = new Models.WaterTicketUserCreatedData();
                response.Succeeded = true;
            }
            else
            {
                response.Succeeded = false;
                var fullyLoadedUserInfo = UserAgnosticData.PinLoginUsers.FirstOrDefault(user => user.ApiKey == userInfo.ApiKey);
                if (fullyLoadedUserInfo != null)
                {
                    string userName = $"{fullyLoadedUserInfo.DriverFirstName} {fullyLoadedUserInfo.DriverLastName} ({fullyLoadedUserInfo.Email})";

                    response.Message = $"This user, {userName}, is already active on your phone, so you cannot re-register it. To log in as this user, select the user name/ email and enter the PIN. If you have forgotten your PIN, click the \"Forgot PIN\" button";
                }
                else
                {
                    // Reached when data for the key exists on disk but the shared user list has no
                    // matching ApiKey.
                    response.Message = "An internal error has occurred. Please restart the app and try again. Additional info:\nThe user with this API Key has data saved on disk, but is not present in the UserAgnosticData list.";
                }
            }
            return response;
        }

        public override void CreateNewUserAndUserCreatedData(string serverUserKey)
        {
            // Unlike CreateUserCreatedData, this resets the data without checking for existing
            // data. CurrentUser is null if the key is not in the shared list.
            userCreatedData = new Models.WaterTicketUserCreatedData();
            CurrentUser = UserAgnosticData.PinLoginUsers.FirstOrDefault(item => item.UserKey == serverUserKey);
        }

        /// <summary>
        /// A full replacement delegates to ReplaceData. A partial replacement mutates
        /// newServerData: wells and tanks held in the current ServerData but missing from it are
        /// appended, with company data reattached from the dictionaries. For example, with current
        /// wells {1,2,3} and new wells {2,3}, well 1 is appended and gets companyWellData[1] if
        /// present. The current ServerData's sync record is then stamped.
        /// </summary>
        public void ReplaceDataPreserveNecessaryDocuments(TruckerServerDataCache newServerData, Dictionary<int, List<CompanyWellData>> companyWellData, Dictionary<int, List<CompanyTankData>> companyTankData, List<string> ReservedTicketNumbers, bool isFullReplacement)
        {
            // The date is taken before any merging. It falls back to the current UTC time when the
            // new data has no sync record.
            var dateTime = newServerData?.LastSyncRecord?.FullSyncDate ?? DateTime.UtcNow;

            if (isFullReplacement)
            {
                ReplaceData(newServerData, isFullReplacement);
            }
            else if (ServerData != null)
            {
                //If we don't preserve these documents and they're available offline, then later when the device comes online it will cause a conflict
                if (ServerData.Wells != null)
                {
                    // A hash set gives constant-time ID lookups. On this path newServerData and
                    // its Wells must be non-null, even though the line above tolerates a null
                    // newServerData.
                    var items = newServerData.Wells.Select(item => item.WellId).ToHashSet();
                    foreach (var item in ServerData.Wells)
                    {
                        if (!items.Contains(item.WellId))
                        {
                            if (companyWellData.ContainsKey(item.WellId))
                            {
                                item.CompanyWellData = companyWellData[item.WellId];
                            }
                            newServerData.Wells.Add(item);
                        }
                    }
                }
                if (ServerData.Tanks != null)
                {
                    var items = newServerData.Tanks.Select(item => item.TankId).ToHashSet();
                    foreach (var item in ServerData.Tanks)
                    {
                        if (!items.Contains(item.TankId))
                        {
                            if (companyTankData.ContainsKey(item.TankId))
                            {
                                item.CompanyTankData = companyTankData[item.TankId];
                            }
                            newServerData.Tanks.Add(item);
                        }
                    }
                }
                if (ServerData.LastSyncRecord == null)
                {
                    ServerData.LastSyncRecord = new SyncRecord();
                }
                // Full and quick sync dates are both set to the same moment.
                ServerData.LastSyncRecord.FullSyncDate = dateTime;
                ServerData.LastSyncRecord.QuickSyncDate = dateTime;
                // The company ID is read from the LocalDataTrucker registered in the Container. It
                // is null when there is no current user.
                ServerData.LastSyncRecord.LastFullSyncCompanyId = Container.Get<LocalDataTrucker>().CurrentUser?.CompanyId;
            }
        }

        /// <summary>
        /// localData stays null unless the load succeeds and returns data, but the response is
        /// returned either way.
        /// </summary>
        public override GeneralResponse TryLoadAndAssignLocalData(string username, out ILocalDataBase localData)
        {
            localData = null;
            var newLocalData = new LocalDataWater();
            // Creating newLocalData above pointed FinderWater at an empty cache, so this points it
            // back at this instance's server data.
            FinderWater.SetServerData(ServerData as WaterTicket.Models.WaterTicketServerDataCache);
            var response = TryLoadTempUserCreatedData<WaterTicket.Models.WaterTicketUserCreatedData>(username);
            var newUserCreatedData = response.Data;
            if (response.Succeeded && newUserCreatedData != null)
            {
                newLocalData.userCreatedData = newUserCreatedData;
                localData = newLocalData;
            }
            return response;
        }

        public ICollection<WebServiceRequestLog> GetAllRequestLogs()
        {
            // An empty array stands in when no user data is loaded.
            if (userCreatedData == null)
            {
                return new WebServiceRequestLog[] { };
            }
            return userCreatedData.RequestLogs;
        }

        public GeneralResponse InsertRequestLog(SelveVia.Remote.WebServiceRequestLog requestLog)
        {
            var response = new GeneralResponse { Succeeded = true };
            // Any exception while adding, such as missing user data, turns into a failed response
            // instead of propagating.
            try
            {
                userCreatedData.RequestLogs.Add(requestLog);
            }
            catch (Exception)
            {
                response.Succeeded = false;
                response.Message = "Unable to add request log to the local user data";
            }
            // Trims from the front so that only the newest 20 logs remain; with 23 logs, the first
            // 3 are removed. The null-conditionals end the loop when no data is loaded.
            while (userCreatedData?.RequestLogs?.Count > 20)
            {
                userCreatedData.RequestLogs.RemoveAt(0);
            }
            return response;
        }

        /// <summary>
        /// Reads and writes through userCreatedData and its LastDocumentUpdateSyncRecord without
        /// null checks.
        /// </summary>
        public DateTime? LastDocumentUpdateSyncDateTimeUtc { get => userCreatedData.LastDocumentUpdateSyncRecord.LastDocumentUpdateSyncDateTimeUtc; set => userCreatedData.LastDocumentUpdateSyncRecord.LastDocumentUpdateSyncDateTimeUtc = value; }

        public override GeneralResponse LoadServerData()
        {
            return LoadServerDataType<WaterTicket.Models.WaterTicketServerDataCache>();
        }

        /// <summary>
        /// The base class and FinderWater receive the same object. FinderWater gets null if the
        /// cache is not the water type.
        /// </summary>
        protected override void SetServerData(TruckerServerDataCache serverData)
        {
            base.SetServerData(serverData);
            FinderWater.SetServerData(serverData as WaterTicket.Models.WaterTicketServerDataCache);
        }

        public override GeneralResponse LoadUserSpecificSettings(string username)
        {
            return LoadUserSpecificSettings<WaterTicket.Models.UserSpecificSettingsModel>(username);
        }

        public override void CreateNewUserSpecificSettings()
        {
            SetUserSpecificSettings(new WaterTicket.Models.UserSpecificSettingsModel());
        }

        public override void SetUserSpecificSettings(UserSpecificSettingsModelBase userSpecificSettings)
        {
            base.SetUserSpecificSettings(userSpecificSettings);
            // Registers the settings in the Container under the water model type. The explicit
            // cast requires a WaterTicket UserSpecificSettingsModel.
            Container.Set((WaterTicket.Models.UserSpecificSettingsModel)userSpecificSettings);
        }

        public override async Task<GeneralResponse> SaveUserSpecificSettings(string username)
        {
            return await SaveUserSpecificSettings<WaterTicket.Models.UserSpecificSettingsModel>(username);
        }

        public override GeneralResponse MarkLoadRequestAsAttachedToTicket(int loadRequestServerId, string selveViaTicketNumber)
        {
            // Always throws, so this app's callers must not attach load requests to tickets.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Lets the base class create users as the water-ticket UserInfo type.
        /// </summary>
        protected override PinLoginUserBase CreateNewUserInstance()
        {
            return new Models.UserInfo();
        }
    }
}
