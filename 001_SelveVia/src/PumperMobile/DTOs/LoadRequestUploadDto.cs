/*
 * Extends the load-request DTO with a count of loads to create.
 */
using SelveVia.Dto;

namespace PumperMobile.DTOs
{
	public class LoadRequestUploadDto : LoadRequestDto
    {
		public int NumberOfLoadsToCreate { get; set; }
    }
}
