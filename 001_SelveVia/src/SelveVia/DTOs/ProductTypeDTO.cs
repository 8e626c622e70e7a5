/*
 * A product type with its color-cut requirement and flags for selection at ticket creation and for
 * requiring a material.
 */
using SelveVia.Models;

namespace SelveVia.DTOs
{
    public class ProductTypeDTO
    {
        public int ProductTypeId { get; set; }

        public string Description { get; set; }

        public string StringId { get; set; }

        public ColorCutRequirement ColorCutRequirement { get; set; }

        public bool IsSelectableOnTicketCreation { get; set; }

        public bool RequiresMaterialSelection { get; set; }
    }
}
