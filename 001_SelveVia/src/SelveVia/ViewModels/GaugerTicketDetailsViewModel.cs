/*
 * Holds display strings for one ticket's details as plain auto-properties, plus two flags derived
 * from them; no validation rules are added.
 */
using SelveVia.Managers;

namespace SelveVia.ViewModels
{
	public class GaugerTicketDetailsViewModel : ViewModel
	{
		/// <summary>
		/// Typed as object; nothing in this class reads it.
		/// </summary>
		public object BackingData { get; set;}

		/// <summary>
		/// These auto-properties raise no change notification, unlike the Get/Set properties
		/// elsewhere, so values should be filled in before a view binds to them.
		/// </summary>
		public string SelveViaTicketNumber { get; set; }

		public string LoadRequestNumber { get; set; }

		public string LoadRequestOrderNumber { get; set; }

		public string MarketingCompanyName { get; set; }

		public string AcceptedOrRejected { get; set; }

		public string LeaseName { get; set; }

		public string Field { get; set; }

		public string CrudeType { get; set; }

		public string TankNumber { get; set; }

		public string TankSize { get; set; }

		public string LookupDate { get; set; }

		public string SaveDate { get; set; }

		/// <summary>
		/// True for any non-empty SaveDate; null and empty both give false, while whitespace counts
		/// as present.
		/// </summary>
		public bool HasSaveDate => !string.IsNullOrEmpty(SaveDate);

		public string ObsGravity { get; set; }

		public string ObsTemperature { get; set; }

		public string BswPercentage { get; set; }

		public string BswDepth { get; set; }

		public string OpenTankHeight { get; set; }

		public string OpenTankTemperature { get; set; }

		public string OpenSalesSeal { get; set; }

		public string ExistingProductionSeal { get; set; }

		public string CloseProductionSeal { get; set; }

		public string ExistingEqualizingOverflowLeftSeal { get; set; }

		public string CloseEqualizingOverflowLeftSeal { get; set; }

		public string ExistingEqualizingOverflowRightSeal { get; set; }

		public string CloseEqualizingOverflowRightSeal { get; set; }

		public string ExistingDrainSeal { get; set; }

		public string ExistingRecycleSeal { get; set; }

		public string CloseSalesSeal { get; set; }

		public string OpenProductionEndingSeal { get; set; }

		public string OpenEqualizingOverflowEndingLeftSeal { get; set; }

		public string OpenEqualizingOverflowEndingRightSeal { get; set; }

		public string Comments { get; set; }

		public string Witness { get; set; }

		public string SendToWitnessEmail { get; set; }

		/// <summary>
		/// Same rule as HasSaveDate, applied to SendToWitnessEmail.
		/// </summary>
		public bool WitnessEmailExists => !string.IsNullOrEmpty(SendToWitnessEmail);

		public string TankDisagreementComments { get; set; }


		protected override void AddValidationRules()
		{

		}
	}
}
