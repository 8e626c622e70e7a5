/*
 * Holds a county's id and name and the id of its state.
 */
namespace SelveVia.Models
{
    public class County
    {
        public int CountyId { get; set; }
        public string CountyName { get; set; }
        public int StateId { get; set; }
    }
}
