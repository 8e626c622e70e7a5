/*
 * Holds a settable current domain plus read-only service base and web URL strings.
 */
using SelveVia.Enums;

namespace SelveVia.Interfaces
{
    public interface IWebServiceLocations
    {
        DomainNames CurrentDomain { get; set; }
        string ServiceBase { get; }
        string CurrentWebUrl { get; }
    }
}
