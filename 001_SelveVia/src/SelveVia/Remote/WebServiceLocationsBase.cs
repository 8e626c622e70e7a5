/*
 * Resolves service URLs from a selected domain and an app-specific service path. The constructor
 * fills Domains for Beta and Production and selects Production. ServiceBase joins ServiceDomain
 * with the Svc path chosen by the subclass's AppEndpointType, and both are read on every access.
 * CurrentWebUrl maps CurrentDomain to a separate site address.
 */
using System;
using System.Collections.Generic;
using SelveVia.Enums;
using SelveVia.Interfaces;

namespace SelveVia.Remote
{
	public abstract class WebServiceLocationsBase : IWebServiceLocations
	{
		protected Dictionary<DomainNames, string> Domains;

		protected abstract AppEndpoint AppEndpointType { get; }

        protected string Svc
        {
            get
            {
                // Common and any endpoint not listed throw NotImplementedException, so reading
                // ServiceBase fails for them.
                switch (this.AppEndpointType)
                {
                    case AppEndpoint.Common:
                        throw new NotImplementedException();
                    case AppEndpoint.Gauger:
                        return "GaugerServiceV1.svc/";
                    case AppEndpoint.Pumper:
                        return "PumperV3.svc/";
                    case AppEndpoint.IxleRiaMobile:
                        return "IxleRiaMobile/Service/IxleRiaV4.svc/";
                    case AppEndpoint.Water:
                        return "WaterTicket/Service/WaterTicketV1.svc/";
                    default:
                        throw new NotImplementedException($"Need to handle {this.AppEndpointType}");
                }
            }
        }
		protected string BetaDomain => "https://beta-api.fieldtickets.example/";
		protected string ProductionDomain => "https://mobile.fieldtickets.example/";

		public DomainNames CurrentDomain { get; set; }

		/// <summary>
		/// Only Beta and Production are keys, so any other CurrentDomain makes this throw
		/// KeyNotFoundException.
		/// </summary>
		public string ServiceDomain => this.Domains[this.CurrentDomain];

		public string ServiceBase => this.ServiceDomain + this.Svc;

		public string CurrentWebUrl
		{
			get
			{
				// Developer and Test share one address, and Production and any value not listed
				// take the default.
				switch (this.CurrentDomain)
				{
					case DomainNames.Developer:
					case DomainNames.Test:
						return "https://testing.fieldtickets.example/";
					case DomainNames.Staging:
						return "http://staging.fieldtickets.example";
					case DomainNames.Beta:
						return "http://beta.fieldtickets.example";
					default:
						return "http://fieldtickets.example";
				}
			}
		}

		public WebServiceLocationsBase()
		{
			// When WATERTICKET_SERVER is set, both Beta and Production point to its value. When it
			// is unset, each uses its own fixed domain.
			var server = Environment.GetEnvironmentVariable("WATERTICKET_SERVER");
			this.Domains = new Dictionary<DomainNames, string>
			{
				{ DomainNames.Beta, server ?? this.BetaDomain },
				{ DomainNames.Production, server ?? this.ProductionDomain }
			};
			this.CurrentDomain = DomainNames.Production;
		}
	}
}
