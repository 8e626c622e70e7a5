/*
 * Names a route by id and description, tied to a basin id.
 */
namespace SelveVia.Dto
{
    public class RouteDTO
    {
        public int RouteId { get; set; }

        public string Description { get; set; }

        public int BasinId { get; set; }
    }
}
