/*
 * Holds a product type id and the Description text that BasicTextCell binds to.
 */
using SelveVia.Forms.Cells;

namespace SelveVia.Forms.ViewModels
{
    public class ProductTypeViewModel : IBasicTextViewModel
    {
        public int ProductTypeId { get; set; }
        public string Description { get; set; }
    }
}
