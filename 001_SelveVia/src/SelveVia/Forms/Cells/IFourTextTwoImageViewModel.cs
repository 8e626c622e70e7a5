/*
 * Adds a second image source to the four-text image cell contract.
 */
using Xamarin.Forms;

namespace SelveVia.Forms.Cells
{
    public interface IFourTextTwoImageViewModel : IFourTextImageViewModel
    {
        ImageSource Image2 { get; }
    }
}
