/*
 * Loads or creates the shared user data kept in an encrypted file at LocalSharedUserPath. A
 * subclass supplies the storage property and CreateUserAgnosticData, which can delegate to
 * CreateUserAgnosticDataInternal. The load method calls it when no file exists.
 */
using System;
using SelveVia.Models;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;

namespace SelveVia.Managers {
    public abstract class LocalDataPasswordUser {
        protected abstract SharedPasswordUserData SharedPasswordUserData { get; set; }
        protected abstract Task<GeneralResponse> CreateUserAgnosticData();
        /// <summary>
        /// Decrypted text of two characters or fewer is rejected. Otherwise a '&lt;' in either of
        /// the first two positions selects XML, which tolerates one leading character such as
        /// whitespace; anything else is read as JSON. Any exception becomes a failed response
        /// carrying only the exception's Message.
        /// </summary>
        protected async Task<GeneralResponse> LoadSharedUserDataInternal<T>() where T:SharedPasswordUserData {
            GeneralResponse toReturn = new GeneralResponse ();
            toReturn.Succeeded = true;
            try {
                var path = Container.Get<IPathManager>().LocalSharedUserPath;
                var filePaths = System.IO.Directory.GetFiles(Container.Get<IPathManager>().DatabaseFolder);
                if (Container.Get<IFileOperations>().FileExists(path)) {
                        string text;
                        toReturn = Container.Get<IFileOperations>().ReadText(path, out text);
                        if (toReturn.Succeeded) {
                            var toLoad = Container.Get<IEncrypter>().DecryptString(text);
                            if(toLoad.Length > 2) {
                                if(toLoad[0] == '<' || toLoad[1] == '<') {
                                    SharedPasswordUserData = Container.Get<IXmlManager>().XmlDeserializeFromString<T>(toLoad);
                                } else {
                                    SharedPasswordUserData = JsonConvert.DeserializeObject<T>(toLoad);
                                }

                            } else {
                                toReturn = GeneralResponse.UnsuccessfulResponse;
                                toReturn.Message = "Loaded file has 0 or 1 characters - an invalid length for shared user data";
                            }
                        }

                } else {
                    // No file exists yet, so the subclass creates and saves defaults and that
                    // result is returned.
                    toReturn = await CreateUserAgnosticData();
                }
            } catch(Exception e) {
                toReturn.Succeeded = false;
                toReturn.Message = e.Message;
            }
            return toReturn;
        }
        /// <summary>
        /// The new instance is assigned before saving, so it is in use even if SaveTextAsync fails.
        /// It is written as JSON, so the next load takes the JSON branch.
        /// </summary>
        protected async Task<GeneralResponse> CreateUserAgnosticDataInternal<T>() where T:SharedPasswordUserData, new() {
                          
            SharedPasswordUserData = new T();
            string text = JsonConvert.SerializeObject (SharedPasswordUserData);
            var encryptedText = Container.Get<IEncrypter> ().EncryptString (text);
            return await Container.Get<IFileOperations> ().SaveTextAsync (Container.Get<IPathManager> ().LocalSharedUserPath, encryptedText);
        }
    }
}
