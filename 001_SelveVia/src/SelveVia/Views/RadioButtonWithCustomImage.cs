/*
 * Radio button whose first child is exposed, cast to Grid, as IconLayout.
 */
using Plugin.InputKit.Shared.Controls;
using RadioButton = Plugin.InputKit.Shared.Controls.RadioButton;
using Xamarin.Forms;

namespace SelveVia.Views
{
	public class RadioButtonWithCustomImage : RadioButton
	{
		public Grid IconLayout => (Grid)this.Children [0];
	}
}
