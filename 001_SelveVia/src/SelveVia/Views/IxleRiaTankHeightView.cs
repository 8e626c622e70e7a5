/*
 * Builds a vertical stack bound by property name to a TankHeightViewModelRtm supplied as
 * BindingContext, which child views inherit. Children are appended in a fixed order: a gap, the
 * tank height and temperature view, the strap-on-call text, the truck barrels text, another gap,
 * then the "gauged by" label and button. Both gaps and the gauger label and button bind their
 * visibility to IsOpenGaugerButtonVisible, so they appear and disappear together. Clicking the
 * button is passed on to subscribers through ManualGaugerButtonClicked. The view itself holds no
 * state beyond its children and that event.
 */
using System;
using Xamarin.Forms;
using IxleRia.ViewModels;
using SelveVia.Managers;
using SelveVia.Forms.Views;

namespace SelveVia.Views
{
	public class IxleRiaTankHeightView : StackLayout
	{
		public class Ids
		{
			public const string ManualGaugingDropdown = "GaugedByDropDown";
		}

		public event EventHandler ManualGaugerButtonClicked;

		/// <summary>
		/// The view is its own layout, so every helper adds directly to this StackLayout's
		/// children.
		/// </summary>
		private StackLayout MainStackLayout { get { return this; } }

		public IxleRiaTankHeightView () : base()
		{
			CreateLayout ();
		}

		/// <summary>
		/// Used only inside nameof, which is resolved at compile time, so the cast never runs and a
		/// missing or different BindingContext cannot make layout creation fail.
		/// </summary>
		private TankHeightViewModelRtm ViewModel { get { return (BindingContext as TankHeightViewModelRtm); } }

		private void CreateLayout ()
		{
			AddGap (5, "IsOpenGaugerButtonVisible");
			var tankHeightView = new TankHeightAndTemperatureView ();
			tankHeightView.SetBinding (IsVisibleProperty, nameof (ViewModel.ShouldShowGaugedUi));
			MainStackLayout.Children.Add(tankHeightView);
			var strapOnCallLayout = CreateStrapOnCallDisplay ();
			MainStackLayout.Children.Add (strapOnCallLayout);
			AddTruckBarrels (MainStackLayout);
			AddGap (5, "IsOpenGaugerButtonVisible");
			AddManualGaugerUi ();
		}

		private void AddManualGaugerUi ()
		{
			var label = new StyledLabel () { Text = Strings.Get ("T_GaugedBy_OpenTankPage") };
			label.SetBinding (IsVisibleProperty, nameof (ViewModel.IsOpenGaugerButtonVisible));
			MainStackLayout.Children.Add (label);
			var button = new StyledButton ();
			button.SetBinding (Button.TextProperty, nameof (ViewModel.EffectiveGaugerName));
			button.SetBinding (IsVisibleProperty, nameof (ViewModel.IsOpenGaugerButtonVisible));
			// Subscribers get this view as the sender and null as the event arguments, so they
			// must not read the arguments.
			button.Clicked += (not, used) => ManualGaugerButtonClicked?.Invoke (this, null);
			button.AutomationId = Ids.ManualGaugingDropdown;
			MainStackLayout.Children.Add (button);
		}

		protected BoxView AddGap (float size, string visibilityBinding = null)
		{
			return AddGap (size, MainStackLayout, visibilityBinding);
		}

		/// <summary>
		/// The visibility binding is attached only for a non-null, non-empty path; otherwise the
		/// gap is always visible.
		/// </summary>
		protected BoxView AddGap (float size, StackLayout stackLayout, string visibilityBinding = null)
		{
			var box = new BoxView () {
				HeightRequest = size,
				Color = Color.Transparent
			};
			if (!String.IsNullOrEmpty (visibilityBinding)) {
				box.SetBinding (IsVisibleProperty, visibilityBinding);
			}
			stackLayout.Children.Add (box);
			return box;
		}

		private View CreateStrapOnCallDisplay ()
		{
			var label = new StyledLabel ();
			label.SetBinding (Label.TextProperty, nameof (ViewModel.StrapOnCallDisplayText));
			return label;
		}

		private void AddTruckBarrels (StackLayout stackLayout)
		{
			var label = new StyledLabel ();
			label.SetBinding (Label.TextProperty, nameof (ViewModel.EstimatedTruckBarrelsString));
			label.SetBinding (IsVisibleProperty, nameof (ViewModel.BottomTextVisible));
			label.SetBinding (Label.TextColorProperty, nameof (ViewModel.EstimatedTruckBarrelsTextColor));
			stackLayout.Children.Add (label);
		}
	}
}
