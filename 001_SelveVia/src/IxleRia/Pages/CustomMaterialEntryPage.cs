/*
 * Presents a 90-unit-tall editor bound to the view model's Text, with Back/Next buttons below it.
 * The layout is built once a CustomMaterialViewModel becomes the binding context.
 */
using System;

using Xamarin.Forms;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Pages;

namespace IxleRia.Pages
{
	public class CustomMaterialEntryPage : FlowPageBase
	{
		public CustomMaterialViewModel ViewModel => BindingContext as CustomMaterialViewModel;

		public CustomMaterialEntryPage() : base(true, false, true)
		{
			BindingContextChanged += HandleBindingContextChangedInternal;
		}

		private void HandleBindingContextChangedInternal(object sender, EventArgs e)
		{
			if (ViewModel != null)
			{
				CreateLayout();
			}
		}

		protected void CreateLayout()
		{
			var editor = new ExtendedEditor()
			{
				BindingContext = BindingContext
			};
			editor.SetBinding(Editor.TextProperty, new Binding("Text"));
			editor.HeightRequest = 90;
			editor.AutomationId = Ids.Editor;
			MainStackLayout.Children.Add(editor);
			// The current AfterSuccessfulValidation delegate is passed as a value, so reassigning
			// it on the view model later does not change what Next runs.
			AddBackNextButtons(ViewModel.AfterSuccessfulValidation);
		}

		public new class Ids : FlowPageBase.Ids
		{
			public const string Editor = "Editor";
		}
	}
}
