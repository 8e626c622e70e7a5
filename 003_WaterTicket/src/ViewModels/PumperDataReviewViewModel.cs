/*
 * Lets a reviewer disagree with the well and tank a pumper entered on a load request. The
 * constructor remembers the request's original tank. SaveCommand writes the selected Well and Tank
 * ids back into the request. Validate requires a different tank and a non-empty disagreement
 * comment, and reports only the first failure.
 */
using System;
using System.Windows.Input;
using SelveVia.ErrorHandling;
using SelveVia.Forms.ViewModels;
using SelveVia.Models;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace WaterTicket.ViewModels
{
	public class PumperDataReviewViewModel : ViewModel
	{
		private readonly LoadRequestModel loadRequest;
		/// <summary>
		/// Stays 0 when the load request has no tank.
		/// </summary>
		private readonly int originalTankId;

		public PumperDataReviewViewModel(LoadRequestModel loadRequest)
		{
			if (loadRequest == null) throw new ArgumentNullException(nameof(loadRequest));

			this.loadRequest = loadRequest;

			if (loadRequest.TankId != null)
			{
				originalTankId = loadRequest.TankId.Value;
			}

			// Save does not call Validate; Well and Tank must both be set, or dereferencing them
			// throws.
			SaveCommand = new Command(() =>
			{
				loadRequest.WellId = Well.WellId;
				loadRequest.TankId = Tank.TankId;
			});
		}

		private Well well;
		public Well Well { get { return well; } set { SetProperty(ref well, value); } }

		[DependsOn(nameof(Tank))]
		public string TankName { get { return Tank.ProducerId; } }
		
		[DependsOn(nameof(Well))]
		public string WellName { get { return Well.Name; } }

		public string TankLabelText { get { return "Tank"; } }
		public string WellLabelText { get { return "Well"; } }
		public string ReviewText { get { return "Review the following information entered by the Pumper:"; } }
		public string CommentLabelText { get { return "Enter Disagreement Comment:"; } }

		private Tank tank;
		public Tank Tank { get { return tank; } set { SetProperty(ref tank, value); } }

		public string DisagreementCommentText { get; set; }

		private bool hasBeenDisagreedWith;
		public bool HasBeenDisagreedWith { get { return hasBeenDisagreedWith; } set { SetProperty(ref hasBeenDisagreedWith, value); } }

		public int? TruckingCompanyId { get { return loadRequest.TruckingCompanyId; } }

		public ICommand SaveCommand { get; private set; }

		public override GeneralResponse Validate()
		{
			var result = new GeneralResponse();
			result.Succeeded = true;

			// Compares the backing field; for example, original tank 12 and selected tank 12
			// fails.
			if (tank.TankId == originalTankId)
			{
				result.Message = "Please select a different tank than the tank chosen in the load request";
				result.Succeeded = false;
			}

			// The comment is checked only if the tank check passed, so Message always holds a
			// single reason.
			if (result.Succeeded && string.IsNullOrEmpty(DisagreementCommentText))
			{
				result.Message = "A disagreement comment is required";
				result.Succeeded = false;
			}

			return result;
		}

		protected override void AddValidationRules()
		{
		}
	}
}
