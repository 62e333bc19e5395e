// Stand-in for Soomla's reward type: a plain local replacement. Not the vendor's code.
namespace Soomla
{
	/// <summary>
	/// A reward that may go with a social action; the game passes none.
	/// </summary>
	public class Reward
	{
	}
}
