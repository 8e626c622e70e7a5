/*
 * Extends the tank height page with three extra items, appended in this order to its
 * StackLayoutForAddingItems after the base constructor has built the page: an optional-height
 * note, a total-volume-removed line and a framed warning.
 */
using SelveVia.Forms;
using SelveVia.Forms.Views;
using Xamarin.Forms;

namespace SelveVia.Pages
{
	public class ColorCutConsideringTankHeightPage : TankHeightPage
	{
		public ColorCutConsideringTankHeightPage()
		{
			AddOptionalMessage();
			AddVolumeRemovedFromTank();
			AddHeightWarningMessage();
		}

		private void AddOptionalMessage()
		{
			var optionalHeightLabel = new StyledLabel();
			// These bindings use string paths, so they resolve by name against the inherited
			// BindingContext; a misspelt path is not a compile error and leaves the property at
			// its default value.
			optionalHeightLabel.SetBinding(IsVisibleProperty, "ShowNaToggle");
			optionalHeightLabel.Text = Managers.Strings.Get("T_ClosingColorCutHeightOptional_HeightInformation");
			StackLayoutForAddingItems.Children.Add(optionalHeightLabel);
		}

		private void AddVolumeRemovedFromTank()
		{
			var totalVolumeRemovedFromTank = new StyledLabel();
			totalVolumeRemovedFromTank.SetBinding(Label.TextProperty, "TotalVolumeRemovedString");
			totalVolumeRemovedFromTank.SetBinding(IsVisibleProperty, "ShowTotalVolumeRemovedMessage");
			StackLayoutForAddingItems.Children.Add(totalVolumeRemovedFromTank);
		}

		private void AddHeightWarningMessage()
		{
			var targetFrame = new Frame
			{
				BorderColor = SelveVia.Forms.Styling.WarningLabelTextColor,
				Padding = 10,
				HasShadow = false,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				BackgroundColor = SelveVia.Forms.Styling.WarningLabelBackground
			};
			// The whole frame is bound, not only the label, so the border and background disappear
			// together with the text.
			targetFrame.SetBinding(IsVisibleProperty, "IsHeightWarningMessageShown");

			var targetLabel = new StyledLabel
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				FontAttributes = FontAttributes.Bold,
				Text = Managers.Strings.Get("T_RemovedVolumeExceedsColorCut_HeightSealsFlow"),
				TextColor = SelveVia.Forms.Styling.WarningLabelTextColor,
			};


			targetFrame.Content = targetLabel;

			StackLayoutForAddingItems.Children.Add(targetFrame);
		}
	}
}
