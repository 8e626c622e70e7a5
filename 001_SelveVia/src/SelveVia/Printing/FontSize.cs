/*
 * Print font sizes with implicit values 0 (Small) to 3 (Title).
 */
namespace SelveVia.Printing
{
    public enum FontSize
    {
        Small,
        SmallWidthMediumHeight,
        Medium,
        Title
    }
}
