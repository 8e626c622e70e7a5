/*
 * Holds one bindable flag, ShowNoVolumeMeasurementButton, and adds no validation rules.
 */
using SelveVia.Managers;

namespace SelveVia.ViewModels
{
	public class GaugeOrVolumeViewModel : ViewModel
	{
		public bool ShowNoVolumeMeasurementButton
		{
			get => Get<bool>();
			set => Set(value);
		}

		protected override void AddValidationRules()
		{
		}
	}
}
