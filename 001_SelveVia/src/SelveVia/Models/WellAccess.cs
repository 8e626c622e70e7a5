/*
 * Describes which companies may access a set of wells and answers membership checks against
 * WellIds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelveVia.Interfaces;

namespace SelveVia.Models
{
	public class WellAccess
	{
		public int? FirstPurchasingMarketerCompanyId { get; set; }
		public int? PrimaryTruckingCompanyId { get; set; }
		public int? HaulingCompanyId { get; set; }
		public int[] WellIds { get; set; }

		private HashSet<int> wellIdsHashSet;
		public bool ContainsWell(int wellId)
		{
			// Builds the set once, on first call. Reassigning WellIds afterwards does not rebuild
			// it.
			if (wellIdsHashSet == null)
			{
				wellIdsHashSet = new HashSet<int>(WellIds);
			}
			return wellIdsHashSet.Contains(wellId);
		}

		public bool ContainsAllWells(ICollection<int> wellIds)
		{
			// An empty collection returns true.
			foreach (var wellId in wellIds)
			{
				if (!ContainsWell(wellId))
				{
					return false;
				}
			}
			return true;
		}

		public override string ToString()
		{
			// Company names are looked up through the container. A null id or an unknown company
			// gives an empty name through ?.
			var finder = Container.Get<SelveVia.Interfaces.IFinder>();
			return "Marketer:" + finder.GetCompanyByKey(FirstPurchasingMarketerCompanyId)?.CompanyName + " Trucking:" +
				finder.GetCompanyByKey(PrimaryTruckingCompanyId)?.CompanyName + " Hauling:" +
				finder.GetCompanyByKey(HaulingCompanyId)?.CompanyName + " " + $"with {WellIds.Length} wells";
		}
	}
}
