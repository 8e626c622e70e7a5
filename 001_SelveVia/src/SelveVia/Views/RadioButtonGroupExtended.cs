/*
 * Radio group that appends StyledRadioButton options carrying a Value, either plain or with an
 * image inserted into each button's children.
 */
using Plugin.InputKit.Shared.Controls;
using Xamarin.Forms;

namespace SelveVia.Views
{
	public class RadioButtonGroupExtended : RadioButtonGroupView
	{
		public StyledRadioButton AddOption (object value)
		{
			var radioButton = new StyledRadioButton () {
				Value = value
			};
			Children.Add (radioButton);
			return radioButton;
		}

		public StyledRadioButton AddOptionWithIcon (object value, ImageSource imageSource, double imageDimensions = 20)
		{
			var radioButton = new StyledRadioButton () {
				Value = value
			};
			var image = new Image () {
				Source = imageSource,
				WidthRequest = imageDimensions,
				HeightRequest = imageDimensions
			};
			// The element at index 1 moves to the end and the image takes its slot, so the icon
			// precedes it; a button with fewer than two children throws here.
			var originalStackLayout = radioButton.Children[1];
			radioButton.Children[1] = image;
			radioButton.Children.Add (originalStackLayout);
			Children.Add (radioButton);
			return radioButton;
		}
	}
}
