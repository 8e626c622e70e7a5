/*
 * Horizontal direction; Right is 0, so an unset value reads as Right.
 */
namespace SelveVia.Views
{
    public enum Direction
    {
        Right = 0,
        Left = 1,
    }
}
