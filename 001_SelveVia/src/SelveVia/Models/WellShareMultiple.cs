/*
 * Holds well ids shared from one company to another, with a lazily built lookup set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelveVia.Models
{
	public class WellShareMultiple
	{
		public int FromCompanyId { get; set; }
		public int ToCompanyId { get; set; }
		public List<int> WellIds { get; set; } = new List<int>();
		HashSet<int> wellIdsHashSet;
		public bool ContainsWell(int wellId)
		{
			if (wellIdsHashSet == null)
			{
				wellIdsHashSet = new HashSet<int>(WellIds);
			}
			return wellIdsHashSet.Contains(wellId);
		}
	}


	public class WellShareWithCompany
	{
		/// <summary>
		/// XmlElement on a list writes each id as a repeated i element without a wrapping element.
		/// </summary>
		[System.Xml.Serialization.XmlElement("i")]
		public List<int> WellIds { get; set; } = new List<int>();
		public int OtherCompany;
	}
}
