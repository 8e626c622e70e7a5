namespace SelveVia.Models
{
    public class Route
    {
        /// <summary>
        /// Groups wells into a route within the basin given by BasinId.
        /// </summary>
        public int RouteId { get; set; }

        public string Description { get; set; }

        public int BasinId { get; set; }
    }
}
