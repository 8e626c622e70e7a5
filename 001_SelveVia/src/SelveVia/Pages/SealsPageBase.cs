/*
 * Adds seal-specific behaviour to BarcodePage: it exposes the view model's seal type and valve
 * type for ISealsPage and handles a gauger review step. When the view model has gauger backing
 * info and isn't already reviewing it, Back switches to the review instead of leaving the page.
 * Agreeing runs the view model's post-validation callback, and disagreeing ends the review.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using SelveVia.Dto;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Pages;
using SelveVia.Enums;

namespace SelveVia.Pages
{
	public class SealsPageBase : BarcodePage, ISealsPage
	{
		#region Non User Modifiable Properties

		/// <summary>
		/// either SealTypes.Open,  or SealTypes.Close, required
		/// by ISealsPage
		/// </summary>
		public SealTypes SealType
		{
			get
			{
				return ViewModel.SealType;
			}
		}


		public ValveTypes ValveType
		{
			get
			{
				return ViewModel.ValveType;
			}
		}
		#endregion

		public SealsPageBase()
		{ }
		#region Layout functions

		protected override void CreateView()
		{
			base.CreateView();
		}


		#endregion

		#region Events

		protected void HandleAgreeWithGauger()
		{
			ViewModel.AfterSuccessfulValidation?.Invoke();
		}

		protected void HandleDisagreeWithGauger()
		{
			ViewModel.IsReviewingGauger = false;
		}

		protected override async Task HandleBackClicked()
		{
			if (ViewModel.HasGaugerBackingInfo && !ViewModel.IsReviewingGauger)
			{
				ViewModel.IsReviewingGauger = true;
			}
			else
			{
				await base.HandleBackClicked();
			}
		}

		#endregion
	}
}
