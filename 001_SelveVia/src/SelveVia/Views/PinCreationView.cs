/*
 * Builds a PIN setup form: a bound message label, then two labelled numeric password entries whose
 * text binds to FirstPinEntry and SecondPinEntry. No comparison of the two entries happens in this
 * view; the bound context receives both values through the Entry text bindings, which are two-way
 * by default.
 */
using Xamarin.Forms;
using SelveVia;
using SelveVia.Forms.Views;

namespace SelveVia.Views
{
	public class PinCreationView : StackLayout
	{
		public class Ids
		{
			public const string FirstPinEntry = "FirstPIN_Entry";
			public const string SecondPinEntry = "SecondPIN_Entry";
			public const string SubmitButton = "Submit_Button";
		}

		private ExtendedEntry firstPinEntry;
		private ExtendedEntry secondPinEntry;

		public PinCreationView ()
		{
			var messageLabel = new StyledLabel ();
			messageLabel.SetBinding (Label.TextProperty, "Message");
			Children.Add (messageLabel);
			Children.Add (new StyledLabel () {
				Text = "PIN:"
			});
			firstPinEntry = new ExtendedEntry () { 
				AutomationId = Ids.FirstPinEntry,
				Keyboard = Keyboard.Numeric,
				IsPassword = true
			};
			firstPinEntry.SetBinding (Entry.TextProperty, "FirstPinEntry");
			Children.Add (firstPinEntry);
			Children.Add (new StyledLabel () {
				Text = "Confirm PIN:"
			});
			secondPinEntry = new ExtendedEntry { 
				AutomationId = Ids.SecondPinEntry,
				Keyboard = Keyboard.Numeric,
				IsPassword = true
			};
			secondPinEntry.SetBinding (Entry.TextProperty, "SecondPinEntry");
			Children.Add (secondPinEntry);
		}
	}
}
