using SelveVia.Dto;

namespace SelveVia.DTOs
{
    /// <summary>
    /// A load request as the server sends it.
    /// </summary>
    public class LoadRequestDownloadDto : LoadRequestDto
    {
    }
}
