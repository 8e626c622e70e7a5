/*
 * Exposes app-wide options, the theme and whether device location is used, with a synchronous load
 * and an asynchronous save that each return a GeneralResponse.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SelveVia.Enums;
using SelveVia.ErrorHandling;
using System.Threading.Tasks;

namespace SelveVia.Interfaces
{
    public interface IAppOptionsManager
    {
        AppTheme CurrentAppTheme { get; set;}
        bool UseDeviceLocation { get; set; }
        GeneralResponse LoadAppOptionsData();
        Task<GeneralResponse> SaveAppOptionsData();
    }
}
