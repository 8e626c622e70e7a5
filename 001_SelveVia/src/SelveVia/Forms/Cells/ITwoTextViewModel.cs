/*
 * Supplies a read-only title and detail string pair for a two-line cell.
 */
namespace SelveVia.Forms.Cells
{
    public interface ITwoTextViewModel
    {
        string Title { get; }
        string Detail { get; }
    }
}
