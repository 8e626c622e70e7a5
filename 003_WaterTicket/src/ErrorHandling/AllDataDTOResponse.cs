/*
 * Network response that carries an AllDataDTO payload in addition to the base network result
 * fields.
 */
using SelveVia.Dto;
using SelveVia.ErrorHandling;

namespace WaterTicket.ErrorHandling
{
    public class AllDataDTOResponse : GeneralNetworkResponse
    {
        public AllDataDTO ResponseDTO { get; set; }
    }
}
