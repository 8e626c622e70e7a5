/*
 * Keeps a trucker device's local data: shared user-agnostic data (PIN login users, device company,
 * reserved ticket numbers), each user's created data and settings, and a cache of server data, all
 * stored as encrypted text files at paths from IPathManager, with services fetched from Container.
 * Loaders decrypt the text and use the XML deserializer when either of the first two characters is
 * '<', otherwise JSON, while every writer here saves JSON. Derived classes choose the concrete
 * types through the abstract members and pass them into the generic protected helpers. Server data
 * is saved as separate asset and document files, and loading falls back to one combined file when
 * either of those is missing. Most properties just pass through to CurrentUser, UserAgnosticData
 * or ServerData, so they depend on the matching load (or login) having happened first.
 */
using Newtonsoft.Json;
using SelveVia.DTOs;
using SelveVia.ErrorHandling;
using SelveVia.Dto;
using SelveVia.Enums;
using SelveVia.Interfaces;
using SelveVia.MetricReporting;
using SelveVia.Models;
using SelveVia.Models.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace SelveVia.DataAccess
{
    public abstract class LocalDataTrucker : ILocalDataBase
    {
        /// <summary>
        /// Initial and maximum count are both one, so at most one holder at a time; it works as an
        /// async-capable mutex for any callers that wait on it around shared user data.
        /// </summary>
        public readonly SemaphoreSlim SharedUserDataSemaphore = new SemaphoreSlim(1, 1);

        //  ------------------------------------------------
        //  NOT IN INTERFACE
        //  ------------------------------------------------
        //  "serverDataCacheButUsePropertyOrSetMethod" is not intended to be used directly; use its "ServerData" accessor
        private TruckerServerDataCache serverDataCacheButUsePropertyOrSetMethod = null;

        public abstract TruckerUserCreatedDataBase UserCreatedData { get; }

        public abstract bool IsUserInfoLoaded { get; }

        /// <summary>
        /// Null until LoadSharedUserDataInternal or CreateUserAgnosticDataInternal assigns it.
        /// AllPinLoginUsers, LastLoggedInUser, DeviceCompany, ReservedTicketNumbers,
        /// RemoveReservedTicketNumber and SetFirstUserAsCurrentUser dereference it without a check,
        /// so they throw NullReferenceException before shared data is loaded.
        /// </summary>
        protected TruckerUserAgnosticData UserAgnosticData { get; set; } = null;

        /// <summary>
        /// Called by LoadSharedUserDataInternal when the shared file does not exist;
        /// CreateUserAgnosticDataInternal&lt;T&gt; provides a body that derived classes can call
        /// with their concrete type.
        /// </summary>
        protected abstract Task<GeneralResponse> CreateUserAgnosticData();

        public abstract Task<GeneralResponse> RemoveUserFromSharedData(PinLoginUserBase user);

        public abstract Task<GeneralResponse> LoadSharedUserData();

        public abstract Task<GeneralResponse> ReplaceAllUsersWithInSharedData(IEnumerable<PinLoginUserBase> users);

        public abstract GeneralResponse CreateUserCreatedData(PinLoginUserBase user);

        public abstract GeneralResponse LoadUserCreatedData(string serverUserKey);

        public abstract void CreateNewUserAndUserCreatedData(string serverUserKey);

        public abstract GeneralResponse TryLoadAndAssignLocalData(string userKey, out ILocalDataBase localData);

        public abstract GeneralResponse LoadServerData();

        public abstract GeneralResponse MarkLoadRequestAsAttachedToTicket(int loadRequestServerId, string selveViaTicketNumber);

        public abstract GeneralResponse LoadUserSpecificSettings(string serverUserKey);

        public abstract void CreateNewUserSpecificSettings();

        public abstract Task<GeneralResponse> SaveUserSpecificSettings(string serverUserKey);

        /// <summary>
        /// Used by UpdateUserData to make a fresh entry when a user with the given ApiKey is not
        /// yet in shared data.
        /// </summary>
        protected abstract PinLoginUserBase CreateNewUserInstance();

        /// <summary>
        /// Read-only on purpose: replacing the cache goes through the virtual SetServerData so a
        /// derived class can react to the change.
        /// </summary>
        protected TruckerServerDataCache ServerData => this.serverDataCacheButUsePropertyOrSetMethod;

        //  ------------------------------------------------
        //  From LocalDevice
        //  ------------------------------------------------

        #region Server Class

        public int? LastFullSyncCompanyId => ServerData?.LastSyncRecord?.LastFullSyncCompanyId;

        public DateTime? LastFullReplacementSyncDateUtc => ServerData?.LastSyncRecord?.FullReplacementSyncDate;

        /// <summary>
        /// The setter silently ignores the value when there is no server data or no sync record;
        /// ReplaceData is the member that creates a missing SyncRecord.
        /// </summary>
        public DateTime? LastFullSyncDateUtc
        {
            get => ServerData?.LastSyncRecord?.FullSyncDate;
            set
            {
                if (ServerData?.LastSyncRecord != null)
                { ServerData.LastSyncRecord.FullSyncDate = value; }
            }
        }

        public DateTime? LastCompanyUserListSyncUtc => UserAgnosticData?.LastCompanyUserListSyncUtc;

        public IEnumerable<PinLoginUserBase> AllPinLoginUsers => UserAgnosticData.PinLoginUsers;

        public string LastLoggedInUser
        {
            get => UserAgnosticData.LastLoggedInUserKey;
            set => UserAgnosticData.LastLoggedInUserKey = value;
        }

        //  Current User Class

        public string ApiKey
        {
            // ApiKey, FirstName, LastName, PhoneNumber, CompanyId, LastPinEntryTimeUtc, PIN and
            // ServerUserKey dereference CurrentUser without a check and so require a current user;
            // only RequestedStartupAction tolerates null, returning null and ignoring sets.
            get => CurrentUser.ApiKey;
            set => CurrentUser.ApiKey = value;
        }

        public string FirstName
        {
            get => CurrentUser.DriverFirstName;
            set => CurrentUser.DriverFirstName = value;
        }

        public string LastName
        {
            get => CurrentUser.DriverLastName;
            set => CurrentUser.DriverLastName = value;
        }

        public string PhoneNumber
        {
            get => CurrentUser.PhoneNumber;
            set => CurrentUser.PhoneNumber = value;
        }

        public int CompanyId
        {
            get => CurrentUser.CompanyId;
            set => CurrentUser.CompanyId = value;
        }

        public DateTime? LastPinEntryTimeUtc
        {
            get => CurrentUser.LastPinEntryTimeUtc;
            set => CurrentUser.LastPinEntryTimeUtc = value;
        }

        public ServerRequestedStartupAction RequestedStartupAction
        {
            get => CurrentUser?.RequestedStartupAction;
            set { if (CurrentUser != null) { CurrentUser.RequestedStartupAction = value; } }
        }

        /// <summary>
        /// Assigned by SetFirstUserAsCurrentUser or by callers, and cleared by
        /// UnloadLocalUserAndUserCreatedData; the parameterless SaveUserCreatedData throws while it
        /// is null.
        /// </summary>
        public PinLoginUserBase CurrentUser { get; set; }

        public bool SupportsExpenseTicketActivities
        {
            // Reports false whenever no server data has been loaded, and the setter does nothing
            // in that case.
            get => ServerData?.SupportsExpenseTicketActivities ?? false;
            set { if (ServerData != null) { ServerData.SupportsExpenseTicketActivities = value; } }
        }

        //  Shared data

        public DeviceCompany DeviceCompany
        {
            get => UserAgnosticData.DeviceCompany;
            set => UserAgnosticData.DeviceCompany = value;
        }
        #endregion Server Class

        #region Device Class
        public DateTime LastQuickSyncDateUtc
        {
            get
            {
                // Without a sync record this returns default(DateTime), which is
                // DateTime.MinValue, and the setter drops the value.
                if (ServerData?.LastSyncRecord != null) { return ServerData.LastSyncRecord.QuickSyncDate; }
                return default(DateTime);
            }
            set
            {
                if (ServerData?.LastSyncRecord != null) { ServerData.LastSyncRecord.QuickSyncDate = value; }
            }
        }

        public string LastFullSyncFilters
        {
            get
            {
                // Returns an empty string rather than null when there is no sync record.
                if (ServerData?.LastSyncRecord != null) { return ServerData.LastSyncRecord.FullSyncFilters; }
                return string.Empty;
            }
            set
            {
                if (ServerData?.LastSyncRecord != null) { ServerData.LastSyncRecord.FullSyncFilters = value; }
            }
        }

        public int? ServerDataVersion => ServerData?.Version;

        /// <summary>
        /// The lockout and bad-login members are plain in-memory properties; nothing in this class
        /// saves or restores them.
        /// </summary>
        public bool IsLocallyLockedOut { get; set; } = false;

        public int BadLoginAttemptCounter { get; set; }

        public LoginAttempt LocalLockoutTimeStamp { get; set; }

        public LoginAttempt LastBadLoginAttempt { get; set; }

        #endregion Device Class

        #region LocalUser Class

        public string Password
        {
            // Any read or write of Password, RememberMe or Username throws
            // InvalidOperationException, so callers must not use these members with this store.
            get { throw new InvalidOperationException(); }
            set { throw new InvalidOperationException(); }
        }

        public string PIN
        {
            get => CurrentUser.UserPin;
            set => CurrentUser.UserPin = value;
        }

        public bool RememberMe
        {
            get { throw new InvalidOperationException(); }
            set { throw new InvalidOperationException(); }
        }

        public int ServerUserKey
        {
            get => CurrentUser.UserServerId;
            set => CurrentUser.UserServerId = value;
        }

        public string Username
        {
            get { throw new InvalidOperationException(); }
            set { throw new InvalidOperationException(); }
        }

        public ServerUserRole UserRole
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }
        #endregion LocalUser Class

        //  ------------------------------------------------
        //  END NOT IN INTERFACE
        //  ------------------------------------------------

        protected async Task<GeneralResponse> LoadSharedUserDataInternal<T>()
            where T : TruckerUserAgnosticData
        {
            // Starts as success so that an existing file whose decrypted text is two characters or
            // fewer returns success without assigning UserAgnosticData.
            GeneralResponse toReturn = new GeneralResponse();
            toReturn.Succeeded = true;

            try
            {
                string path = Container.Get<IPathManager>().LocalSharedUserPath;

                if (Container.Get<IFileOperations>().FileExists(path))
                {
                    string encryptedText;
                    // A failed read is returned as is, leaving UserAgnosticData unchanged.
                    toReturn = Container.Get<IFileOperations>().ReadText(path, out encryptedText);
                    if (!toReturn.Succeeded)
                        return toReturn;

                    string rawText = Container.Get<IEncrypter>().DecryptString(encryptedText);

                    // The length check keeps the index 1 access in range. Example: decrypted text
                    // starting "<Trucker" goes to the XML deserializer, while text starting "{"
                    // goes to JSON.
                    if (rawText.Length > 2)
                        if (rawText[0] == '<' || rawText[1] == '<')
                            UserAgnosticData = Container.Get<IXmlManager>().XmlDeserializeFromString<T>(rawText);
                        else
                            UserAgnosticData = JsonConvert.DeserializeObject<T>(rawText);
                }
                else
                {
                    // With no file on disk, a default instance is created and written immediately,
                    // and the result of that write becomes this method's result.
                    toReturn = await CreateUserAgnosticData();
                }
            }
            catch (Exception ex)
            {
                // Any exception from decryption, deserialization or a service lookup ends up here;
                // the assignment comes after deserialization, so UserAgnosticData keeps its
                // previous value.
                toReturn.Succeeded = false;
                toReturn.Message = ex.Message;
            }

            return toReturn;
        }

        protected internal async Task<GeneralResponse> CreateUserAgnosticDataInternal<T>()
            where T : TruckerUserAgnosticData, new()
        {
            // Memory is replaced before the write, so if the save fails UserAgnosticData still
            // holds the new empty instance.
            UserAgnosticData = new T();

            string rawJson = JsonConvert.SerializeObject(UserAgnosticData);
            string encryptedJson = Container.Get<IEncrypter>().EncryptString(rawJson);
            return await Container.Get<IFileOperations>().SaveTextAsync(Container.Get<IPathManager>().LocalSharedUserPath, encryptedJson);
        }

        //  --------------------------------------
        public async Task<GeneralResponse> SaveSharedUserData([CallerMemberName] string caller = null)
        {
            // The caller name comes from CallerMemberName and is passed on to the data object's
            // save. This throws NullReferenceException if shared data was never loaded.
            return await UserAgnosticData.SaveSharedUserDataImplementation(caller);
        }

        public void ClearLastCompanyUserListSyncUtc()
        {
            // Only changes memory; a SaveSharedUserData call is needed for the cleared value to
            // reach disk.
            if (UserAgnosticData != null)
            { UserAgnosticData.LastCompanyUserListSyncUtc = null; }
        }

        //  ------------------------------------------------
        //  Below this area is mostly from LocalDevice (old class)
        //  Mostly User-created data stuff
        //  ------------------------------------------------

        public IReadOnlyCollection<string> ReservedTicketNumbers
        {
            get
            {
                // Reserved numbers are returned only when this device's identifier equals the
                // device id stored with them; otherwise a new empty list is returned, so numbers
                // reserved under another device id are not offered here.
                if (Container.Get<IDevice>().GetIdentifier() == UserAgnosticData.LastReservedTicketNumberDeviceId)
                { return UserAgnosticData.ReservedTicketNumbers; }

                return new List<string>();
            }
        }

        public GeneralResponse<T> TryLoadTempUserCreatedData<T>(string rawUserKey)
            where T : ISerializableModel
        {
            // Starts as failure, so when no file exists under either path the result is Succeeded
            // false with no message and default Data.
            GeneralResponse<T> toReturn = new GeneralResponse<T> { Succeeded = false };

            // The lower-cased key is tried first, then the key exactly as passed. Example: "AbC12"
            // checks the path for "abc12", then the path for "AbC12".
            string userKey = rawUserKey.ToLowerInvariant();

            string filePath = Container.Get<IPathManager>().GetLocalUserDataDbPathFor(userKey);

            bool fileExists = Container.Get<IFileOperations>().FileExists(filePath);

            if (!fileExists)
            {
                string legacyFilePath = Container.Get<IPathManager>().GetLocalUserDataDbPathFor(rawUserKey);
                fileExists = Container.Get<IFileOperations>().FileExists(legacyFilePath);
                if (fileExists)
                {
                    filePath = legacyFilePath;
                }
            }

            if (fileExists)
            {
                var response = Container.Get<IFileOperations>().ReadText(filePath, out string encryptedText);
                // Copies the read outcome, so a failed read leaves Succeeded false and skips
                // decryption.
                toReturn.SetFrom(response);

                if (toReturn.Succeeded)
                {
                    string raw = null;

                    try
                    {
                        raw = Container.Get<IEncrypter>().DecryptString(encryptedText);
                        // Only decryption errors are caught and turned into a generic message;
                        // exceptions from XML or JSON deserialization propagate to the caller.
                        toReturn.Succeeded = true;
                    }
                    catch (Exception)
                    {
                        toReturn.Succeeded = false;
                        toReturn.Message = "Error loading user data";
                    }

                    // Decrypted text of two characters or fewer leaves Succeeded true with Data at
                    // its default.
                    if (toReturn.Succeeded && raw.Length > 2)
                    {
                        bool isXml = raw[0] == '<' || raw[1] == '<';
                        toReturn.Data = isXml ? Container.Get<IXmlManager>().XmlDeserializeFromString<T>(raw)
                                              : JsonConvert.DeserializeObject<T>(raw);

                        // The model's post-load hook runs after every successful deserialize,
                        // before the data reaches the caller.
                        toReturn.Data.PerformPostLoadLogic();
                    }
                }
            }

            return toReturn;
        }

        public GeneralResponse<T> GetUserData<T>(string userKey)
            where T : ISerializableModel
        {
            // Same lookup as TryLoadTempUserCreatedData, including the
            // lower-case-then-original-case file probing.
            return this.TryLoadTempUserCreatedData<T>(userKey);
        }

        /// <summary>
        /// Existence is judged only by whether a data file is present under the lower-cased key or
        /// the original key; the file is not read, so an unreadable file still counts as an
        /// existing user.
        /// </summary>
        public bool GetIfUserExistsOnDeviceByUserKey(string userKey)
        {
            GeneralResponse toReturn = new GeneralResponse();

            string userKeyLower = userKey.ToLowerInvariant();

            string filePath = Container.Get<IPathManager>().GetLocalUserDataDbPathFor(userKeyLower);

            bool fileExists = Container.Get<IFileOperations>().FileExists(filePath);

            if (!fileExists)
            {
                string legacyFilePath = Container.Get<IPathManager>().GetLocalUserDataDbPathFor(userKey);
                fileExists = Container.Get<IFileOperations>().FileExists(legacyFilePath);
            }

            return fileExists;
        }

        public async Task<GeneralResponse> SaveUserCreatedData()
        {
            if (CurrentUser == null)
            { throw new InvalidOperationException("Could not save user data because no user is logged in. If saving data before the user is logged in, use the overload which takes the user key (api key)"); }

            // The key is lower-cased here and again in the overload; files written this way are
            // found by the first probe in TryLoadTempUserCreatedData.
            string key = CurrentUser.ApiKey.ToLowerInvariant();
            return await SaveUserCreatedData(key);
        }

        public async Task<GeneralResponse> SaveUserCreatedData(string userApiKey)
        {
            // Always writes the abstract UserCreatedData currently held, whatever key is passed,
            // so the key must belong to the user whose data is loaded.
            return await SaveUserCreatedData(userApiKey, UserCreatedData);
        }

        public async Task<GeneralResponse> SaveUserCreatedData(string userApiKey, object userData)
        {
            // An empty key throws ArgumentNullException as well as null, since the key is needed
            // to build the save path.
            if (string.IsNullOrEmpty(userApiKey))
            { throw new ArgumentNullException(nameof(userApiKey), "userApiKey cannot be null when saving user created data. This parameter is needed to obtain the file path to save."); }

            // Any object is accepted and written as JSON, encrypted, to the path for the
            // lower-cased key, overwriting what was there.
            string rawJson = JsonConvert.SerializeObject(userData);
            string encryptedJson = Container.Get<IEncrypter>().EncryptString(rawJson);

            string key = userApiKey.ToLowerInvariant();
            string savePath = Container.Get<IPathManager>().GetLocalUserDataDbPathFor(key);

            return await Container.Get<IFileOperations>().SaveTextAsync(savePath, encryptedJson);
        }

        public GeneralResponse AddUserCreatedIxleRia(IxleRiaModel ixleRia)
        {
            // Only appends in memory; the item reaches disk when SaveUserCreatedData is next
            // called.
            UserCreatedData.IxleRias.Add(ixleRia);

            return GeneralResponse.SuccessfulResponse;
        }

        public GeneralResponse AddUserCreatedMeteredTicket(MeteredTicket meteredTicket)
        {
            // Same as above: appended in memory only, persisted by a later SaveUserCreatedData.
            this.UserCreatedData.MeteredTickets.Add(meteredTicket);

            return GeneralResponse.SuccessfulResponse;
        }

        //  ------------------------------------------------
        //  END from LocalDevice (old class)
        //  ------------------------------------------------

        // Server data access
        // Note!  Only server stuff knows the generic types, so we put these public method wrappers
        // here so we keep the generic stuff to the derived class
        public async Task<GeneralResponse> LoadServerDataAsync()
        {
            // Runs the synchronous LoadServerData on the thread pool so file reads, decryption and
            // deserialization happen off the calling thread.
            return await Task.Run(() => this.LoadServerData());
        }

        protected virtual void SetServerData(TruckerServerDataCache serverData)
        {
            // The only writer of the server cache field. Loaders call it only when they produced
            // non-null data, so a failed load keeps the previous cache.
            serverDataCacheButUsePropertyOrSetMethod = serverData;
        }

        protected GeneralResponse LoadServerDataType<T>() where T : TruckerServerDataCache, new()
        {
            GeneralResponse toReturn = GeneralResponse.SuccessfulResponse;
            // Example: if the assets file exists but the documents file does not, the combined
            // file is tried; if that is also missing, LoadFromDisk reports failure with a "Could
            // not find the file" message and ServerData stays as it was.
            string assetsDbPath = Container.Get<IPathManager>().GetLocalServerDataDbPath(ServerDataType.Assets);
            string documentsDbPath = Container.Get<IPathManager>().GetLocalServerDataDbPath(ServerDataType.Documents);

            // In 6.0, assets and documents are saved separately.  Normally both should exist or neither should exist
            if (Container.Get<IFileOperations>().FileExists(assetsDbPath) &&
                Container.Get<IFileOperations>().FileExists(documentsDbPath))
            {
                toReturn = this.LoadAssetsAndDocumentsSeparately<T>();
            }
            else
            {
                // One or both don't exist.  In either case, try to load the legacy file.
                toReturn = LoadAllServerDataTogether<T>();
            }

            return toReturn;
        }

        private GeneralResponse LoadAssetsAndDocumentsSeparately<T>() where T : TruckerServerDataCache, new()
        {
            // Stays null on any failure, so SetServerData is skipped and the existing cache is
            // kept.
            T loadedData = null;

            string assetsDbPath = Container.Get<IPathManager>().GetLocalServerDataDbPath(ServerDataType.Assets);
            string documentsDbPath = Container.Get<IPathManager>().GetLocalServerDataDbPath(ServerDataType.Documents);

            GeneralResponse toReturn = GeneralResponse.SuccessfulResponse;

            try
            {
                // Documents are read only after assets succeed, and the two are merged into a new
                // T only when both reads succeed.
                toReturn = LoadFromDisk<TruckerServerAssetCache>(out TruckerServerAssetCache assetsCache, assetsDbPath);

                TruckerServerDocumentCache documentsCache = null;

                if (toReturn.Succeeded)
                {
                    toReturn = LoadFromDisk<TruckerServerDocumentCache>(out documentsCache, documentsDbPath);
                }

                if (toReturn.Succeeded)
                {
                    loadedData = new T();
                    loadedData.SetFrom(assetsCache, documentsCache);
                }
            }
            catch (Exception ex)
            {
                Dictionary<string, string> info = new Dictionary<string, string>();

                // On any exception both split files are deleted if present, so the next
                // LoadServerDataType call falls through to the combined-file path.
                bool assetsExist = Container.Get<IFileOperations>().FileExists(assetsDbPath);
                bool documentsExist = Container.Get<IFileOperations>().FileExists(documentsDbPath);

                if (assetsExist)
                {
                    toReturn = Container.Get<IFileOperations>().DeleteFile(assetsDbPath);
                    info["assetDeleteSucceeded"] = toReturn.Succeeded.ToString();
                }

                if (documentsExist)
                {
                    toReturn = Container.Get<IFileOperations>().DeleteFile(documentsDbPath);
                    info["documentDeleteSucceeded"] = toReturn.Succeeded.ToString();
                }

                // toReturn now holds the last delete's result; if that delete succeeded it is
                // turned into a failure carrying the user-facing message, and if it failed the
                // delete's own failure is returned.
                if (toReturn.Succeeded)
                {
                    toReturn.Succeeded = false;
                    toReturn.Message = "Synced data has failed to load. This data will be downloaded again once logged in.";
                }

                // The original exception is reported as a warning; the caller only sees the
                // response.
                Container.Get<IMetricReporting>().Report(ex, SelveViaSeverity.Warning);
            }

            if (loadedData != null)
            {
                this.SetServerData(loadedData);
            }

            return toReturn;
        }

        private GeneralResponse LoadAllServerDataTogether<T>() where T : TruckerServerDataCache
        {
            T loadedData = null;

            string dbPath = Container.Get<IPathManager>().GetLocalServerDataDbPath(ServerDataType.All);

            GeneralResponse toReturn = GeneralResponse.SuccessfulResponse;

            try
            {
                // The combined file deserializes straight into T, with no asset/document merge.
                toReturn = LoadFromDisk<T>(out loadedData, dbPath);
            }
            catch (Exception ex)
            {
                Dictionary<string, string> info = new Dictionary<string, string>();
                // On an exception the combined file is deleted if present, with the same rule for
                // the returned message as the split loader.
                bool fileExists = Container.Get<IFileOperations>().FileExists(dbPath);
                info["fileExists"] = fileExists.ToString();

                if (fileExists)
                {
                    toReturn = Container.Get<IFileOperations>().DeleteFile(dbPath);
                    info["deleteSucceeded"] = toReturn.Succeeded.ToString();
                }

                if (toReturn.Succeeded)
                {
                    toReturn.Succeeded = false;
                    toReturn.Message = "Synced data has failed to load. This data will be downloaded again once logged in.";
                }

                Container.Get<IMetricReporting>().Report(ex, SelveViaSeverity.Warning);
            }

            if (loadedData != null)
            {
                this.SetServerData(loadedData);
            }

            return toReturn;
        }

        private static GeneralResponse LoadFromDisk<T>(out T loadedData, string path)
        {
            // Succeeds only through ReadText's response. A readable file with empty text, or
            // decrypted text of two characters or fewer, returns success with loadedData still
            // default, so callers report success without replacing the cache.
            loadedData = default(T);
            GeneralResponse response = GeneralResponse.UnsuccessfulResponse;

            if (Container.Get<IFileOperations>().FileExists(path))
            {
                string encryptedText = null;

                response = Container.Get<IFileOperations>().ReadText(path, out encryptedText);

                if (response.Succeeded && !string.IsNullOrEmpty(encryptedText))
                {
                    // Decryption and deserialization exceptions are not caught here; both callers
                    // catch them and delete the files involved.
                    string decryptedText = Container.Get<IEncrypter>().DecryptString(encryptedText);

                    if (decryptedText.Length > 2)
                    {
                        if (decryptedText[0] == '<' || decryptedText[1] == '<')
                        {
                            loadedData = Container.Get<IXmlManager>().XmlDeserializeFromString<T>(decryptedText);
                        }
                        else
                        {
                            loadedData = JsonConvert.DeserializeObject<T>(decryptedText);
                        }
                    }
                }
            }
            else
            {
                // Also the path taken on a fresh device, which is why a missing file is described
                // as acceptable.
                response.Message = "Could not find the file " + path + ".  If this is a new device, that's okay!";
            }

            return response;
        }

        /// <summary>
        /// Requires ServerData to be non-null, since it is split into asset and document caches
        /// before writing. Only the asset and document paths are written, never the combined file's
        /// path.
        /// </summary>
        public async Task<GeneralResponse> SaveServerDataAsync(ServerDataType whatToSave = ServerDataType.All)
        {
            string stringToSave;
            IEncrypter encrypter = Container.Get<IEncrypter>();
            IMetricReporting metricReporting = Container.Get<IMetricReporting>();
            metricReporting.Track("Serializing local server data");

            // If we're only wanting to save documents, but the assets don't already exist, just save ALL
            bool saveEverything = whatToSave == ServerDataType.All || whatToSave == ServerDataType.Assets;

            if (whatToSave == ServerDataType.Documents)
            {
                string assetPath = Container.Get<IPathManager>().GetLocalServerDataDbPath(ServerDataType.Assets);

                if (!Container.Get<IFileOperations>().FileExists(assetPath))
                {
                    saveEverything = true;
                }
            }

            this.ServerData.ToAssetDocumentCache(out TruckerServerAssetCache assetCache, out TruckerServerDocumentCache documentCache);

            GeneralResponse response = GeneralResponse.SuccessfulResponse;

            if (saveEverything)
            {
                stringToSave = JsonConvert.SerializeObject(assetCache);

                // Asset encryption is run on the thread pool through Task.Run, while document
                // encryption below runs on the current thread.
                string encryptedJson = await Task.Run(() => encrypter.EncryptString(stringToSave));

                response = await Container.Get<IFileOperations>().SaveTextAsync(Container.Get<IPathManager>().GetLocalServerDataDbPath(ServerDataType.Assets), encryptedJson);
            }

            metricReporting.Track("Saving local server data");
            // When the asset write fails, the documents file is left untouched and the asset
            // failure is returned.
            if (response.Succeeded)
            {
                stringToSave = JsonConvert.SerializeObject(documentCache);

                string encryptedJson = encrypter.EncryptString(stringToSave);

                response = await Container.Get<IFileOperations>().SaveTextAsync(Container.Get<IPathManager>().GetLocalServerDataDbPath(ServerDataType.Documents), encryptedJson);
            }

            return response;
        }

        /// <summary>
        /// serverData must not be null: after SetServerData(null) the next access to
        /// ServerData.LastSyncRecord throws NullReferenceException.
        /// </summary>
        public void ReplaceData(TruckerServerDataCache serverData, bool isFullReplacement)
        {
            SetServerData(serverData);

            // When the incoming record has a FullSyncDate, that same value becomes the full, quick
            // and (for full replacement) replacement sync dates; otherwise the current UTC time is
            // used for all of them.
            DateTime requestCompletion = serverData?.LastSyncRecord?.FullSyncDate ?? DateTime.UtcNow;

            if (ServerData.LastSyncRecord == null)
            { ServerData.LastSyncRecord = new SyncRecord(); }
            ServerData.LastSyncRecord.FullSyncDate = requestCompletion;
            ServerData.LastSyncRecord.QuickSyncDate = requestCompletion;

            if (isFullReplacement)
            {
                ServerData.LastSyncRecord.FullReplacementSyncDate = requestCompletion;
            }

            // The company id is read from the LocalDataTrucker registered in Container, not from
            // this instance's CurrentUser, and is null when that instance has no current user.
            ServerData.LastSyncRecord.LastFullSyncCompanyId = Container.Get<LocalDataTrucker>().CurrentUser?.CompanyId;
        }

        public void RemoveSpecifiedAssetsFromServerCache(AssetsToRemoveDto assetsToRemove)
        {
            // A null DTO or null or empty lists are skipped. Every entry whose ResourceNumber
            // matches is removed, duplicates included, and only in memory; SaveServerDataAsync
            // persists the change.
            if (assetsToRemove?.WellNumbersToRemove != null &&
                assetsToRemove.WellNumbersToRemove.Any())
            {
                foreach (var wellToRemoveResourceNumber in assetsToRemove.WellNumbersToRemove)
                {
                    this.ServerData.Wells.RemoveAll(w => w.ResourceNumber == wellToRemoveResourceNumber);
                }
            }

            if (assetsToRemove?.TankNumbersToRemove != null &&
                assetsToRemove.TankNumbersToRemove.Any())
            {
                foreach (var tankToRemoveResourceNumber in assetsToRemove.TankNumbersToRemove)
                {
                    this.ServerData.Tanks.RemoveAll(t => t.ResourceNumber == tankToRemoveResourceNumber);
                }
            }

            if (assetsToRemove?.MeterNumbersToRemove != null &&
                assetsToRemove.MeterNumbersToRemove.Any())
            {
                foreach (var meterToRemoveResourceNumber in assetsToRemove.MeterNumbersToRemove)
                {
                    this.ServerData.Meters.RemoveAll(m => m.ResourceNumber == meterToRemoveResourceNumber);
                }
            }
        }

        /// <summary>
        /// Only JSON is accepted here, with no XML check. A missing file gives a failure with a
        /// message, a failed read is returned as is, and a decrypt or deserialize exception becomes
        /// a generic failure.
        /// </summary>
        protected GeneralResponse LoadUserSpecificSettings<T>(string username)
            where T : UserSpecificSettingsModelBase
        {
            GeneralResponse toReturn = GeneralResponse.SuccessfulResponse;
            string filePath = Container.Get<IPathManager>().GetLocalUserSpecificSettingsPathFor(username);

            if (Container.Get<IFileOperations>().FileExists(filePath))
            {
                toReturn = Container.Get<IFileOperations>().ReadText(filePath, out string encryptedText);

                if (toReturn.Succeeded)
                {
                    try
                    {
                        T settings = JsonConvert.DeserializeObject<T>(Container.Get<IEncrypter>().DecryptString(encryptedText));
                        // Loaded settings take effect by being registered in Container, where the
                        // save path below looks them up.
                        this.SetUserSpecificSettings(settings);
                    }
                    catch (Exception)
                    {
                        toReturn.Succeeded = false;
                        toReturn.Message = "Error reading user-specific settings";
                    }
                }
            }
            else
            {
                toReturn.Succeeded = false;
                toReturn.Message = "Could not find settings file for user.";
            }

            return toReturn;
        }

        public virtual void SetUserSpecificSettings(UserSpecificSettingsModelBase userSpecificSettings)
        {
            // Virtual so a derived class can do more with the settings beyond registering them in
            // Container.
            Container.Set(userSpecificSettings);
        }

        //  ------------------------------------------------
        //  From LocalUserAndPinState
        //  ------------------------------------------------
        protected async Task<GeneralResponse> SaveUserSpecificSettings<T>(string username)
            where T : new()
        {
            T settings;
            // Saving before any settings are registered writes a new default instance, replacing
            // whatever file was there.
            if (Container.Has<T>()) { settings = Container.Get<T>(); }
            else { settings = new T(); }

            string rawJson = JsonConvert.SerializeObject(settings);
            string encryptedJson = Container.Get<IEncrypter>().EncryptString(rawJson);
            string savePath = Container.Get<IPathManager>().GetLocalUserSpecificSettingsPathFor(username);
            return await Container.Get<IFileOperations>().SaveTextAsync(savePath, encryptedJson);
        }

        public GeneralResponse UpdateUserData(PinLoginUserBase user)
        {
            // Matches ApiKey with an exact, case-sensitive comparison.
            var sharedUserData = this.AllPinLoginUsers.FirstOrDefault(item => item.ApiKey == user.ApiKey);

            if (sharedUserData == null)
            {
                sharedUserData = this.CreateNewUserInstance();
                // With save false the async method reaches no await, so the new entry is already
                // added when the copying below runs. Shared data is not saved here; a later
                // SaveSharedUserData is needed.
                this.AddNewUserToSharedData(sharedUserData, false);
            }

            sharedUserData.CompanyId = user.CompanyId;
            sharedUserData.CompanyName = user.CompanyName;
            sharedUserData.DefaultStateId = user.DefaultStateId;
            sharedUserData.DriverFirstName = user.DriverFirstName;
            sharedUserData.DriverLastName = user.DriverLastName;
            sharedUserData.Email = user.Email;
            sharedUserData.HasSubmittedSignature = user.HasSubmittedSignature;
            sharedUserData.IsActive = user.IsActive;
            sharedUserData.ApiKey = user.ApiKey;
            sharedUserData.UserPin = user.UserPin;
            sharedUserData.UserServerId = user.UserServerId;
            sharedUserData.UserType = user.UserType;
            // Fields not copied above, such as LastPinEntryTimeUtc and RequestedStartupAction,
            // keep their existing values on the stored entry.
            sharedUserData.Version = user.Version;

            return GeneralResponse.SuccessfulResponse;
        }

        public void UnloadLocalUserAndUserCreatedData()
        {
            // Only clears CurrentUser; UserCreatedData and shared data are left in memory.
            Container.Get<IMetricReporting>().TrackMethod(nameof(LocalDataTrucker), nameof(this.UnloadLocalUserAndUserCreatedData));
            this.CurrentUser = null;
        }

        public PinLoginUserBase GetUserInfo(string userKey)
        {
            PinLoginUserBase user = null;

            if (!string.IsNullOrEmpty(userKey))
            {
                // UserKey must match exactly, including case, unlike the file lookups, which try a
                // lower-cased key first; a null or empty key returns null without touching shared
                // data.
                user = (this.AllPinLoginUsers.Where(item => item.UserKey == userKey)).FirstOrDefault();
            }

            return user;
        }

        public GeneralResponse SetFirstUserAsCurrentUser()
        {
            GeneralResponse response = new GeneralResponse();

            // Takes the first user in stored order; an empty list leaves CurrentUser null and
            // yields a failure.
            this.CurrentUser = this.UserAgnosticData.PinLoginUsers.FirstOrDefault();

            Container.Get<IMetricReporting>().TrackMethod(nameof(LocalDataTrucker), nameof(this.SetFirstUserAsCurrentUser), new Dictionary<string, string> { { "CurrentUser", this.CurrentUser?.ToString() } });

            if (this.CurrentUser == null)
            {
                response.Succeeded = false;
                response.Message = "Could not find any users";
            }
            else
            {
                response.Succeeded = true;
            }

            return response;
        }

        /// <summary>
        /// No duplicate check is made. With save true the write goes through SaveSharedUserData,
        /// whose caller name will be this method's name.
        /// </summary>
        public async Task<GeneralResponse> AddNewUserToSharedData(PinLoginUserBase user, bool save = true)
        {
            if (this.UserAgnosticData != null)
            {
                this.UserAgnosticData.Users.Add(user);

                if (save)
                {
                    return await SaveSharedUserData();
                }

                return GeneralResponse.SuccessfulResponse;
            }
            else
            {
                return new GeneralResponse() { Succeeded = false, Message = "Shared User Data has not been loaded!" };
            }
        }

        public void RemoveReservedTicketNumber(string ticketNumber)
        {
            // Removes every matching entry in memory without the device-id check used by
            // ReservedTicketNumbers; the change is saved only by a later SaveSharedUserData.
            this.UserAgnosticData.ReservedTicketNumbers.RemoveAll(item => item == ticketNumber);
        }

        //  ------------------------------------------------
        //  END From LocalUserAndPinState
        //  ------------------------------------------------
    }
}
