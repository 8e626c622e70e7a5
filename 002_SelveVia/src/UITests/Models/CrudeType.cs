/*
 * Minimal id-and-name pair for a crude type, with no behavior.
 */
namespace SelveVia.UITests.Models
{
    public class CrudeType
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
