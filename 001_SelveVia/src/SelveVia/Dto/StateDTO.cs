/*
 * One state record: numeric id, full name and abbreviation, both defaulting to empty.
 */
namespace SelveVia.Dto {
    public class StateDTO {
        public int StateId { get; set; }
        public string StateDesc { get; set; } = "";
        public string StateAbbreviation { get; set; } = "";
    }
}
