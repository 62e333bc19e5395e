// Stand-in for Soomla Profile's social login and story posting; a plain stand-in for a local user,
// not Soomla: nothing leaves this machine, a post is printed.
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Profile
{
	/// <summary>
	/// Login state per provider (for this process) and story posting.
	/// </summary>
	public static class SoomlaProfile
	{
		/// <summary>
		/// Set by a test to make the next logins fail; false (logins succeed) otherwise.
		/// </summary>
		public static bool LoginFails;

		private static readonly HashSet<Provider> _loggedIn = new HashSet<Provider>();

		public static bool IsLoggedIn(Provider provider)
		{
			return _loggedIn.Contains(provider);
		}

		/// <summary>
		/// Logs the local user in and answers at once whether it worked.
		/// </summary>
		public static bool Login(Provider provider)
		{
			if (LoginFails)
			{
				Debug.Log("[Profile] " + provider + " login failed");
				return false;
			}

			_loggedIn.Add(provider);
			Debug.Log("[Profile] " + provider + " logged in as the local user");
			return true;
		}

		public static void Logout(Provider provider)
		{
			_loggedIn.Remove(provider);
		}

		/// <summary>
		/// Prints the story that would be posted; false (nothing posted) when not logged in.
		/// </summary>
		public static bool UpdateStory(Provider provider, string message, string name, string caption, string description, string link, string pictureUrl, Reward reward)
		{
			if (!IsLoggedIn(provider))
			{
				Debug.Log("[Profile] " + provider + " story not posted: not logged in");
				return false;
			}

			Debug.Log("[Profile] " + provider + " story posted: message \"" + message + "\", name \"" + name + "\", caption \"" + caption
				+ "\", description \"" + description + "\", link " + link + ", picture " + pictureUrl + (reward != null ? ", reward " + reward : string.Empty));
			return true;
		}
	}
}
