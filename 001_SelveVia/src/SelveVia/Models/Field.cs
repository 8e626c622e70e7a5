/*
 * Names a field by id; ToString shows both, e.g. "North (12)".
 */
namespace SelveVia.Models
{
    public class Field
    {
        public int FieldId { get; set; }

        public string FieldName { get; set; }

        public override string ToString()
        {
            return $"{FieldName} ({FieldId})";
        }
    }
}
