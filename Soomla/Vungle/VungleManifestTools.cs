/*
 * Declares an ISoomlaManifestTools implementation whose only member is an empty public
 * constructor.
 */
using UnityEditor;
using UnityEngine;

namespace Soomla.Vungle
{
	public class VungleManifestTools : ISoomlaManifestTools
	{
        public VungleManifestTools()
        {
		}
	}
}
