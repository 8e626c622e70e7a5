/*
 * Network response that carries the multi-registration result data.
 */
using SelveVia.Dto;

namespace SelveVia.ErrorHandling
{
    public class RegisterMultiResponse : GeneralNetworkResponse
    {
        public ResponseMultiDTO RegisterResponseValues { get; set; }
    }
}
