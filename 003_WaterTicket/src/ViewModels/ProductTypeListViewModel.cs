/*
 * Drives a filterable product type picker. When the load request already names a product type,
 * that choice is shown first with Back and Next buttons and a disagree option. The full list
 * appears once the user taps disagree, or straight away when no type is preselected.
 */
using System;
using System.ComponentModel;
using SelveVia;
using Container = SelveVia.Container;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;

namespace WaterTicket.ViewModels
{
	public class ProductTypeListViewModel : FilterableListSelectionViewModel<SelveVia.Forms.ViewModels.ProductTypeViewModel>
	{
		public bool ShowLoadRequestProductTypeUi { get { return LoadRequest?.ProductTypeId != null; } }
		public LoadRequestModel LoadRequest { get { return Get<LoadRequestModel>(); } set { Set(value); } }
		public bool HasTappedDisagreeButton { get { return Get<bool>(); } set { Set(value); } }

		[DependsOn(nameof(LoadRequest))]
		public bool ShowSingleBackButton { get { return LoadRequest == null ? true : LoadRequest.ProductTypeId == null; } }

		[DependsOn(nameof(LoadRequest))]
		public bool ShowBackNextButtons { get { return LoadRequest == null ? false : LoadRequest.ProductTypeId != null; } }

		[DependsOn(nameof(LoadRequest))]
		[DependsOn(nameof(HasTappedDisagreeButton))]
		public bool IsDisagreeButtonVisible { get { return LoadRequest == null ? false : LoadRequest.ProductTypeId != null && HasTappedDisagreeButton == false; } }

		[DependsOn(nameof(LoadRequest))]
		[DependsOn(nameof(HasTappedDisagreeButton))]
		public bool IsListVisible { get { return HasTappedDisagreeButton ? true : LoadRequest == null ? true : LoadRequest.ProductTypeId == null; } }

		public string ProductTypeName
		{
			get
			{
				// A null ProductTypeId is still passed to the finder; a missing type or an empty
				// StringId yields null instead of a string lookup.
				var stringId = Container.Get<IFinder>().GetProductTypeById(LoadRequest?.ProductTypeId)?.StringId;
				return stringId.IsNullOrEmpty() ? null : Strings.Get(stringId);
			}
		}
	}
}
