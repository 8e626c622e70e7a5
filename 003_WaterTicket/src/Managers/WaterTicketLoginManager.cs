/*
 * PIN login management comes entirely from PinLoginManagerBase. The subclass only adds an empty
 * public parameterless constructor and overrides nothing.
 */
using SelveVia.Remote;
using SelveVia.Models;
using SelveVia.Managers;
using SelveVia;
using SelveVia.Interfaces;
using SelveVia.Dto;
using SelveVia.ErrorHandling;
using SelveVia.ViewModels;
using WaterTicket.Remote;
using WaterTicket.DataAccess;

namespace WaterTicket.Managers
{
	/// <summary>
	/// WaterTicket Implementation for login PIN management.
	/// </summary>
	public class WaterTicketLoginManager : PinLoginManagerBase
	{
		public WaterTicketLoginManager () { }
	}
}
