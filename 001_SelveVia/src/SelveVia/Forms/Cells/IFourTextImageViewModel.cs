/*
 * Extends the four-text cell contract with an image, its name and the width of its column.
 */
using Xamarin.Forms;

namespace SelveVia.Forms.Cells
{
    public interface IFourTextImageViewModel : IFourTextViewModel
    {
        ImageSource Image { get; }
        string ImageName { get; }
        GridLength ImageColumnWidth { get; }
    }
}
