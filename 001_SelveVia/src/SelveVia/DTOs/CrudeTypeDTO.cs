/*
 * A crude type's id, name, display order and active flag.
 */
namespace SelveVia.DTOs
{
    public class CrudeTypeDTO
    {
        public int CrudeTypeId { get; set; }

        public string Name { get; set; }

        public int Ordering { get; set; }

        public bool IsActive { get; set; }
    }
}
