// Stand-in for Soomla's editor manifest-tools interface: a plain local replacement. Not the
// vendor's code.
namespace Soomla
{
	/// <summary>
	/// Implemented by editor tools that may change the Android manifest; declares no members.
	/// </summary>
	public interface ISoomlaManifestTools
	{
	}
}
