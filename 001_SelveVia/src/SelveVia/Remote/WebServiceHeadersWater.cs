/*
 * Header values for the Water service. Application is a fixed unencrypted string, User and
 * UserWithTime both return the logged-in user's UserKey, and only UnencryptedUserWithTime appends
 * | and the UTC ticks.
 */
using SelveVia.Interfaces;
using System;

namespace SelveVia.Remote
{
	public class WebServiceHeadersWater : IWebServiceHeaders
	{
		private IEncrypter Encrypter => Container.Get<IEncrypter>();
		public string Application => "YOUR_WATER_APPLICATION_ID";
		public string User
		{
			get
			{
				var user = Container.Get<IPinLoginManager>().User;
				if (user == null) throw new InvalidOperationException("user is null");
				return user.UserKey;
			}
		}
		/// <summary>
		/// Gives the same value as User, with no time part.
		/// </summary>
		public string UserWithTime => this.User;

		string IWebServiceHeaders.UnencryptedUserWithTime
		{
			get
			{
				var userKey = Container.Get<IPinLoginManager>().User.UserKey;
				if (string.IsNullOrEmpty(userKey))
				{
					throw new InvalidOperationException("No user is logged in");
				}

				return userKey + "|" + DateTime.UtcNow.Ticks;
			}
		}
	}
}
