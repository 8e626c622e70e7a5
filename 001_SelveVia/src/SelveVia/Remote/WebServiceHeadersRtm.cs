/*
 * Supplies request header values built from the current PIN-login user's api key. User and
 * UserWithTime encrypt the string apiKey|UTC ticks through IEncrypter, so each read gives a new
 * value. For api key abc at 5 ticks, the plain text is abc|5.
 */
using SelveVia.Interfaces;
using System;

namespace SelveVia.Remote
{
	/// <summary>
	/// Header values for the ixleria service; the user value joins the api key and UTC ticks,
	/// then encrypts it.
	/// </summary>
	public class WebServiceHeadersRtm : IWebServiceHeaders
	{
		string IWebServiceHeaders.Application
		{
			get { return Container.Get<IEncrypter>().EncryptString("YOUR_IXLERIA_APPLICATION_ID"); }
		}

		string IWebServiceHeaders.User
		{
			get
			{
				var API = Container.Get<IPinLoginManager>().User.ApiKey;
				return Container.Get<IEncrypter>().EncryptString(API + "|" + DateTime.UtcNow.Ticks);
			}
		}

		string IWebServiceHeaders.UserWithTime
		{
			get
			{
				var user = Container.Get<IPinLoginManager>().User;
				// Throws NullReferenceException naming the lookup when no user is logged in,
				// before ApiKey is read.
				if (user == null)
				{
					throw new NullReferenceException("Container.Get<IPinLoginManager>().User");
				}

				var API = user.ApiKey;
				return Container.Get<IEncrypter>().EncryptString(API + "|" + DateTime.UtcNow.Ticks);
			}
		}

		string IWebServiceHeaders.UnencryptedUserWithTime
		{
			get
			{
				var apiKey = Container.Get<IPinLoginManager>().User.ApiKey;
				// A null or empty api key throws here instead of returning a string without a key.
				if (string.IsNullOrEmpty(apiKey))
				{
					throw new InvalidOperationException("No user is logged in");
				}

				return apiKey + "|" + DateTime.UtcNow.Ticks;
			}
		}
	}
}
