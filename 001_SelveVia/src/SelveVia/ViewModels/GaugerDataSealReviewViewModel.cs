/*
 * Groups a well, a tank, a StartOrEnd value and two seal lists. WellName and TankNumber read
 * through Well and Tank, so both must be set before those are read. Both seal lists start empty.
 */
using System.Collections.Generic;
using SelveVia.Managers;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
	class GaugerDataSealReviewViewModel : ViewModel
	{
		#region Public Properties

		public string WellName => Well.Name;

		public string TankNumber => Tank.ProducerId;

		public Well Well { get; set; }

		public Tank Tank { get; set; }

		public StartOrEnd StartOrEnd { get; set; }

		#endregion Public Properties

		#region Constructors

		public GaugerDataSealReviewViewModel()
		{
		}

		#endregion Constructors

		public List<Seal> StartingSeals { get; set; } = new List<Seal>();

		public List<Seal> EndingSeals { get; set; } = new List<Seal>();

		protected override void AddValidationRules()
		{
		}
	}
}
