/*
 * Exposes one read-only description string for a basic text cell.
 */
namespace SelveVia.Forms.Cells
{
    public interface IBasicTextViewModel
    {
        string Description { get; }
    }
}
