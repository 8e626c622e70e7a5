/*
 * Data holder for a state's id, description and abbreviation.
 */
namespace SelveVia.Models
{
    public class State
    {
        public int StateId { get; set; }
        public string StateDesc { get; set; }
        public string StateAbbreviation { get; set; }
    }
}
