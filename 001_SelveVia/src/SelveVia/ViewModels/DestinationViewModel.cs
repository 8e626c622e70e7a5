/*
 * Holds the editable destination, facility operator and account text for a destination entry
 * screen. The text is filled either from a load request or from a water ticket's destination.
 * Validation rules registered in the constructor require the destination and facility operator
 * text and cap their length. The account text is checked only while its field is visible.
 */
using SelveVia.Managers;
using SelveVia.Models;
using System;
using Xamarin.Forms;

namespace SelveVia.ViewModels
{
	public class DestinationViewModel : ViewModel
	{
		public string DestinationText
		{
			get { return Get<string>(); }
			set { Set(value); }
		}
		public string FacilityOperatorText
		{
			get { return Get<string>(); }
			set { Set(value); }
		}
		public string ForTheAccountOfText
		{
			get { return Get<string>(); }
			set { Set(value); }
		}
		public bool AreTextBoxesEnabled
		{
			get { return Get<bool>(); }
			set { Set(value); }
		}
		public bool IsReviewingLoadRequest
		{
			get { return Get<bool>(); }
			set { Set(value); }
		}
		public bool IsForTheAccountOfVisible
		{
			get { return Get<bool>(); }
			set { Set(value); }
		}

		LoadRequestModel loadRequest;
		public LoadRequestModel LoadRequest
		{
			get => loadRequest;
			set
			{
				// Null is rejected before SetProperty. The text fields are refilled only when a
				// different request is assigned, so assigning the same instance again keeps any
				// edits.
				if (value == null)
				{
					throw new NullReferenceException("LoadRequest cannot be null.");
				}

				if (SetProperty(ref loadRequest, value))
					SetFrom(loadRequest);
			}
		}
		public Action DisagreeWithLoadRequestClicked;

		public string AlternateWarningText
		{
			get { return Get<string>(); }
			set { Set(value); }
		}

		public bool TitleBarViewVisible => false;

		public DestinationViewModel()
		{
			SubtitleText = Strings.Get("T_EnterDestinationTitle_DestinationUi");
			ShowSubtitleBar = true;
			// Set before AddValidationRules. The account rule reads this flag each time it runs,
			// so hiding the field later switches that check off.
			IsForTheAccountOfVisible = true;
			AddValidationRules();
		}

		#region Validation Rules
		protected override void AddValidationRules()
		{
			AddRule(nameof(DestinationText), ValidateDestinationText);
			AddRule(nameof(FacilityOperatorText), ValidateFacilityOperatorText);
			AddRule(nameof(ForTheAccountOfText), () =>
			{
				// Example: with the field visible, an empty value fails as required and a
				// 51-character value fails the 50-character limit. With the field hidden, any
				// value passes.
				if (IsForTheAccountOfVisible)
				{
					if (string.IsNullOrEmpty(ForTheAccountOfText))
					{
						return Strings.Get("T_ForTheAccountOfRequired_DestinationUi");
					}
					else if (ForTheAccountOfText.Length > 50)
					{
						return Strings.Format("T_ForTheAccountOfExceedsMax_DestinationUi", 50);
					}
				}
				return null;
			});
		}
		protected string ValidateDestinationText()
		{
			if (string.IsNullOrEmpty(DestinationText))
			{
				return Strings.Get("T_DestinationDescriptionRequired_DestinationUi");
			}
			else if (DestinationText?.Length > 100)
			{
				return Strings.Format("T_DestinationExceedsMax_DestinationUi", 100);
			}
			return null;
		}
		protected string ValidateFacilityOperatorText()
		{
			if (string.IsNullOrEmpty(FacilityOperatorText))
			{
				return Strings.Get("T_DestinationFacilityOperatorRequired_DestinationUi");
			}
			else if (FacilityOperatorText.Length > 100)
			{
				return Strings.Format("T_FacilityOperatorExceedsMax_DestinationUi", 100);
			}
			return null;
		}
		#endregion Validation Rules

		public void SetFrom(LoadRequestModel loadRequest)
		{
			DestinationText = loadRequest.DestinationDescription;
			FacilityOperatorText = loadRequest.FacilityOperator;
			ForTheAccountOfText = loadRequest.AccountOf;
		}
		public virtual void SetFrom(WaterTicketModelBase waterTicket)
		{
			// A water ticket without a destination sets all three fields to null. The destination
			// and facility operator rules then report those fields as required.
			DestinationText = waterTicket.Destination?.DestinationDesc;
			FacilityOperatorText = waterTicket.Destination?.FacilityOperator;
			ForTheAccountOfText = waterTicket.Destination?.Account;
		}
	}
}
