/*
 * Record of one web request: its type, endpoint, JSON body and local timestamp.
 */
using System;
using SelveVia.Enums;

namespace SelveVia.Remote
{
	public class WebServiceRequestLog
	{
		public WebRequestType Type { get; set; }

		public string Endpoint { get; set; }
		
		public string Json { get; set; }
		
		public DateTime LocalDate { get; set; }
	}
}
