/*
 * Declares one call that stores a web request log and returns its outcome.
 */
using SelveVia.ErrorHandling;
using SelveVia.Remote;

namespace SelveVia.Interfaces
{
    public interface IWebRequestLogger
    {
        GeneralResponse InsertRequestLog(WebServiceRequestLog requestLog);
    }
}
