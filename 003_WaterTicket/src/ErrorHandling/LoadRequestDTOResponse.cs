/*
 * Network response that carries a list of load request DTOs as Assignments, in addition to the
 * base network result.
 */
using SelveVia.Dto;
using SelveVia.ErrorHandling;
using System.Collections.Generic;

namespace WaterTicket.ErrorHandling
{
    public class LoadRequestDTOResponse : GeneralNetworkResponse
    {
        public List<LoadRequestDto> Assignments { get; set; }
    }
}
