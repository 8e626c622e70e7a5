/*
 * Pairs a county id and name with an integer StateId.
 */
namespace SelveVia.UITests.Models
{
    public class County
    {
        public int CountyId { get; set; }

        public string CountyName { get; set; }

        public int StateId { get; set; }
    }
}
