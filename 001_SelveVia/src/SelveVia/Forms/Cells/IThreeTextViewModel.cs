/*
 * Supplies three read-only strings for a cell's top-left, top-right and bottom-left slots.
 */
namespace SelveVia.Forms.Cells
{
    public interface IThreeTextViewModel
    {
        string TopLeftText { get; }
        string TopRightText { get; }
        string BottomLeftText { get; }
    }
}
