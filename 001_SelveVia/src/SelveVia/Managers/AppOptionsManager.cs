/*
 * Keeps the app theme and device-location preference in memory and saves them as encrypted XML at
 * LocalAppOptionsPath. LoadAppOptionsData must run first, because both properties read the model
 * it creates.
 */
using System;
using SelveVia.Enums;
using SelveVia.ErrorHandling;
using SelveVia.Forms;
using SelveVia.Interfaces;
using SelveVia.Models;
using System.Threading.Tasks;
using SelveVia.MetricReporting;

namespace SelveVia.Managers {
    public class AppOptionsManager: IAppOptionsManager {
        /// <summary>
        /// Null until LoadAppOptionsData runs.
        /// </summary>
        AppOptionsModel appOptions;
        public AppTheme CurrentAppTheme {
            get {
                return appOptions.AppTheme;
            }
            set {
                // Only a real change restyles and saves, and colors are pushed to the styling
                // classes before the save starts. The save's task isn't awaited, so the setter
                // returns before the file is written.
                if(appOptions.AppTheme != value) {
                    appOptions.AppTheme = value;
                    Styling.PushColorsToOtherStylingClasses();
                    SaveAppOptionsData();
                }
            }
        }
        public bool UseDeviceLocation {
            get {
                return appOptions.UseDeviceLocation;
            }
            set {
                if (appOptions.UseDeviceLocation != value)
                {
                    appOptions.UseDeviceLocation = value;
                    SaveAppOptionsData();
                }
                    
            }
        }
        /// <summary>
        /// A missing file yields defaults and success. If ReadText fails, appOptions is left as it
        /// was and that failed response is returned. Any exception is reported as a warning,
        /// defaults are set and the file is deleted; a successful delete is then turned into a
        /// failure carrying the notice below.
        /// </summary>
        public GeneralResponse LoadAppOptionsData() {
            GeneralResponse response = GeneralResponse.SuccessfulResponse;
            var path = Container.Get < IPathManager > ().LocalAppOptionsPath;
            try {
                if (Container.Get<IFileOperations>().FileExists(path)) {
                    string text;
                    response = Container.Get<IFileOperations>().ReadText(path, out text);
                    if (response.Succeeded) {
                        var toLoad = Container.Get<IEncrypter>().DecryptString(text);
                        appOptions = Container.Get<IXmlManager>().XmlDeserializeFromString<AppOptionsModel>(toLoad);
                    }
                } else {
                    appOptions = new AppOptionsModel ();
                }
            } catch(Exception e) {
                Container.Get<IMetricReporting>().Report(e, SelveViaSeverity.Warning);
                appOptions = new AppOptionsModel ();
                if (Container.Get<IFileOperations>().FileExists(path))
                    response = Container.Get<IFileOperations>().DeleteFile(path);
                if(response.Succeeded) {
                    response.Succeeded = false;
                    response.Message = "App options failed to load. Default options have been set.";
                }
            }
            return response;
        }
        /// <summary>
        /// Serializes to XML and encrypts, reversing the steps of LoadAppOptionsData.
        /// </summary>
        public async Task<GeneralResponse> SaveAppOptionsData() {
            string text;
            Container.Get<IXmlManager>().XmlSerialize(appOptions, out text);
            var encryptedText = Container.Get<IEncrypter>().EncryptString(text);
            return await Container.Get<IFileOperations>().SaveTextAsync(Container.Get<IPathManager>().LocalAppOptionsPath, encryptedText);
        }
    }
}
