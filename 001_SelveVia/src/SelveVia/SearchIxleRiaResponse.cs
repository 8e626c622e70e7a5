/*
 * Network response carrying an IxleRia search request model and its result DTO beside the general
 * status fields.
 */
using SelveVia.Dto;
using SelveVia.ErrorHandling;
using SelveVia.Models;

namespace SelveVia
{
    public class SearchIxleRiaResponse : GeneralNetworkResponse
    {
        public IxleRiaSearchRequestModel IxleRiaSearchRequestModel { get; set; }
        public SearchIxleRiaResponseDto SearchResponseValue { get; set; }
    }
}
