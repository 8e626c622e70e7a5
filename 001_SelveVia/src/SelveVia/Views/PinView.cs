/*
 * Shows a bound message and one numeric password entry bound to EnteredPin. When the user
 * completes the entry, Completed is raised with no arguments, so listeners read the PIN from the
 * bound context.
 */
using System;
using Xamarin.Forms;
using SelveVia.Managers;
using SelveVia.Forms.Views;

namespace SelveVia.Views
{
	public class PinView : ContentView
	{
		public class Ids
		{
			public const string PinEntry = "EnteredPin_Entry";
		}

		public event Action Completed;

		public PinView ()
		{
			var layout = new StackLayout ();
			Content = layout;
			var message = new StyledLabel ();
			message.SetBinding (Label.TextProperty, "Message");
			layout.Children.Add (message);
			var pinEntry = new ExtendedEntry () { 
				IsPassword = true,
				Placeholder = Strings.Get ("T_TouchHereEnterPinPlaceholder_PinLogin"),
				Keyboard = Keyboard.Numeric,
				AutomationId = Ids.PinEntry
			};
			pinEntry.SetBinding (Entry.TextProperty, "EnteredPin");
			pinEntry.Completed += (not, used) => Completed?.Invoke ();
			layout.Children.Add (pinEntry);
		}
	}
}
