/*
 * Shows a message above a column of option buttons added at run time, followed by a back button.
 * Options and spacers go into an inner stack between two 15-unit gaps, so each added item appears
 * below the message in call order.
 */
using System;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using Xamarin.Forms;
namespace SelveVia.Pages
{
	public class MultiOptionPage : FlowPageBase
	{
		StyledLabel messageLabel;
		StackLayout internalStackLayout;

		public string MessageText {
			get {
				return messageLabel.Text;
			}
			set {
				messageLabel.Text = value;
			}
		}
		public MultiOptionPage () : base(true, false, true)
		{
			Title = "Change Title property";

			messageLabel = new StyledLabel ();
			MainStackLayout.Children.Add (messageLabel);
			AddGap (15);
			internalStackLayout = new StackLayout ();
			MainStackLayout.Children.Add (internalStackLayout);
			AddGap (15);
			AddBackButton ();
		}

		public void AddOption(string text, EventHandler clickEvent)
		{
			var button = new StyledButton ();
			// Spaces become underscores, so "Next Step" gets the AutomationId "Next_Step".
			button.AutomationId = text.Replace(" ", "_");
			button.Text = text;
			button.Clicked += clickEvent;
			internalStackLayout.Children.Add (button);
		}

		public void AddSpacing(float size = 15)
		{
			BoxView spacingBox = new BoxView { HeightRequest = size, Color = Color.Transparent };
			internalStackLayout.Children.Add(spacingBox);
		}
	}
}
