using System;
using SelveVia.Forms.Cells;
using SelveVia.Interfaces;
using Xamarin.Forms;

namespace SelveVia
{
    public class LoadRequestCell : FourTextImageCell
    {
        public LoadRequestCell() : base()
        {
            // Only iOS changes the row; other platforms keep the base cell's height and row
            // sizing.
            if (Container.Get<IDevice>().OperatingSystem == "iOS")
            {
                // Need a bit more room here do to alignment requirements
                Height = 95;

                // Make the first 2 rows take up all the space.
                innerGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                innerGrid.RowDefinitions[1].Height = GridLength.Auto;
            }
        }
    }
}
