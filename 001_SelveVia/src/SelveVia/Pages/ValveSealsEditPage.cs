/*
 * Hosts a ValveSealsEditView inside a flow page and adds back and next buttons. A press of next
 * becomes a NextClicked event, raised with this page as sender and null event data.
 */
namespace SelveVia.Pages {
	using System;

	using Dto;

	using Models;

	using ViewModels;

	using Views;

	using Xamarin.Forms;

	// ReSharper disable once ClassNeverInstantiated.Global
	public class ValveSealsEditPage : FlowPageBase {
		public ValveSealsEditViewModel ViewModel => BindingContext as ValveSealsEditViewModel;

		/// <summary>
		/// Extends the base page's ids with an entry, a disagree button and a disagree-comments id
		/// for each of the seal-off, seal-on and reopen stages; each value equals its name.
		/// </summary>
		public class Ids : FlowPageBase.Ids {
			public const string SealOffEntry = nameof( SealOffEntry );
			public const string SealOffDisagreeButton = nameof( SealOffDisagreeButton );
			public const string SealOffDisagreeComments = nameof( SealOffDisagreeComments );

			public const string SealOnEntry = nameof( SealOnEntry );
			public const string SealOnDisagreeButton = nameof( SealOnDisagreeButton );
			public const string SealOnDisagreeComments = nameof( SealOnDisagreeComments );

			public const string SealReopenEntry = nameof( SealReopenEntry );
			public const string SealReopenDisagreeButton = nameof( SealReopenDisagreeButton );
			public const string SealReopenDisagreeComments = nameof( SealReopenDisagreeComments );
		}

		public event EventHandler NextClicked;

		/// <summary>
		/// The role, valve type and ixleria flag are passed straight to the view, which decides
		/// what it shows.
		/// </summary>
		public ValveSealsEditPage( UserRole userRole = UserRole.NotSpecified, ValveTypes? valveType = null, Boolean isIxleRia = false ) : base( true, true, true ) {
			var layout = new ValveSealsEditView( userRole, valveType, isIxleRia );

			MainStackLayout.Children.Add( layout );

			// The null-conditional call means a next press with no subscriber does nothing.
			AddBackNextButtons( () => NextClicked?.Invoke( this, null ) );
		}
	}
}
