/*
 * Water app's print settings view model, adding nothing to PrintSettingsViewModel.
 */
using SelveVia.Dto;
using SelveVia.Managers;
using SelveVia.ViewModels;

namespace WaterTicket.ViewModels
{
    public class PrintSettingsViewModelWater : PrintSettingsViewModel
	{
	}
}
