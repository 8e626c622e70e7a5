/*
 * Creates pages through IPageFactory. Barcode pages are unsupported and throw
 * NotImplementedException. Seal pages are a SealsPageBase bound to a new BarcodeViewModel carrying
 * the requested valve, seal and role, with the role defaulting to Trucker.
 */
using System;
using SelveVia.Dto;
using SelveVia.Interfaces;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.ViewModels;

namespace WaterTicket.Managers
{
	public class PageFactory : IPageFactory
	{
		public IBarcodePage CreateBarcodePage ()
		{
			throw new NotImplementedException ("Gauger does not currently support barcode scanning.");
		}

		public ISealsPage CreateSealsPage (ValveTypes valve, SealTypes seal, UserRole userRole = UserRole.Trucker)
		{
			var page = new SealsPageBase ();

			page.BindingContext = new BarcodeViewModel ()
			{
				CanDeviceScanBarcode = true,
				ValveType = valve,
				SealType = seal,
				UserRole = userRole
			};

			return page;
		}
	}
}
