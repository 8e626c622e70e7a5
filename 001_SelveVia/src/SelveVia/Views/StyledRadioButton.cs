/*
 * Radio button that uses the app's label text color. On UWP it also draws its own indicator from
 * two stacked images, a circle and a dot, placed in IconLayout. The dot's visibility follows
 * IsChecked through a Checked handler, which is registered only on UWP. On other platforms the dot
 * image field stays null.
 */
using SelveVia.Content;
using SelveVia.Forms;

using Xamarin.Forms;

namespace SelveVia.Views
{
    public class StyledRadioButton : RadioButtonWithCustomImage
    {
        public StyledRadioButton()
        {
            InitializeStyling();

            if (Container.Get<SelveVia.Interfaces.IDevice>().OperatingSystem == "UWP")
            {
                var circleSource = Container.Get<ContentManager>().LoadGlobal("circle.png");
                var dotSource = Container.Get<ContentManager>().LoadGlobal("dot.png");

                var circle = new Image
                {
                    Source = circleSource
                };
                // The circle is added before the dot so that the dot is drawn over it.
                IconLayout.Children.Add(circle);

                dotImage = new Image
                {
                    Source = dotSource
                };
                IconLayout.Children.Add(dotImage);

                // Both images get the same 30-unit square, so the dot lines up centered within the
                // circle.
                circle.WidthRequest = circle.HeightRequest = defaultUwpCircleSize;
                dotImage.WidthRequest = dotImage.HeightRequest = defaultUwpCircleSize;

                // Sets the starting visibility here, since the Checked handler only reacts to
                // changes made after it is attached.
                dotImage.IsVisible = IsChecked;
                Checked += HandleCheckedUwp;
            }

            // Doesn't seem to make a difference for the UWP but keeping it here in case it changes
            CircleColor = Styling.LabelTextColor;
        }

        /// <summary>
        /// Shows or hides the dot to match the current IsChecked value each time the checked state
        /// changes.
        /// </summary>
        private void HandleCheckedUwp(object sender, System.EventArgs e)
        {
            if (Container.Get<SelveVia.Interfaces.IDevice>().OperatingSystem == "UWP")
            {
                dotImage.IsVisible = IsChecked;
                return;
            }
        }

        void InitializeStyling()
        {
            TextColor = Styling.LabelTextColor;
        }

        private const double defaultUwpCircleSize = 30;
        /// <summary>
        /// Assigned only in the UWP branch of the constructor.
        /// </summary>
        private Image dotImage;
    }
}
