// Stand-in for Soomla Profile's social provider ids; a plain stand-in, not Soomla.
namespace Soomla.Profile
{
	/// <summary>
	/// The social networks a story can be posted to.
	/// </summary>
	public enum Provider
	{
		FACEBOOK,
		TWITTER
	}
}
