/*
 * Subclasses FullPageMessageManagerBase, overriding only ShowStandaloneAbout, which throws
 * NotImplementedException on every call.
 */
using System;

using SelveVia.Managers;

namespace WaterTicket.Managers
{
	public class FullPageMessageManagerWater : FullPageMessageManagerBase
	{
		public override void ShowStandaloneAbout ()
		{
			throw new NotImplementedException ();
		}

		public FullPageMessageManagerWater ()
		{
		}
	}
}
