/*
 * Adds a TrackMethod helper that records a tracking event. The calling file path is the event
 * name, and the properties include the calling member name and a user description.
 */
using SelveVia.Managers;
using SelveVia.Models;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SelveVia.Interfaces
{
	public static class MetricReportingExtensions
	{
		/// <summary>
		/// The className and method parameters are filled in by CallerFilePath and
		/// CallerMemberName, so callers normally pass neither.
		/// </summary>
		public static void TrackMethod(this IMetricReporting metricReporting, 
									   [CallerFilePath] string? className = null, 
									   [CallerMemberName] string? method = null,
									   Dictionary<string, string>? additionalProperties = null)
		{
			// Stays null when no PIN login manager is registered. With a PIN manager, it holds the
			// user's email, name and company, or "Not logged in" when no user is set.
			string? userInfo = null;
			if (Container.Has<IPinLoginManager>())
			{
				var user = Container.Get<IPinLoginManager>().User;
				if (user != null)
				{
					userInfo = "User Email: " + user.Email + 
							   "User Name: " + user.DriverFirstName + " " + user.DriverLastName +
							   "Company: " + user.CompanyName;
				}
				else
				{
					userInfo = "Not logged in";
				}
			}
			else if (Container.Has<IPasswordLoginManager>())
			{

			}

			// The caller's own dictionary is used and receives the added keys. Because
			// Dictionary.Add throws ArgumentException on a duplicate key, a dictionary that
			// already contains "method" or "user" makes this call throw.
			var properties = additionalProperties;
			if (properties == null)
			{
				properties = new Dictionary<string, string>();
			}
			
			properties.Add("method", method);
			properties.Add("user", userInfo);
			metricReporting.Track(className, properties);
		}
	}
}
