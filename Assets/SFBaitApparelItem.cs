using UnityEngine;

/// <summary>
/// Apparel items instanciate prefabs.
/// </summary>
public class SFBaitApparelItem : SFShopItem
{
	/// <summary>
	/// The type of the apparel item.
	/// </summary>
	public enum EBaitApparelItemType
	{
		/// <summary>
		/// Values are chosen in the inspector and stored by index; reordering them changes what
		/// existing items mean.
		/// </summary>
		Hat,
		Costume,
        Shoes
	}

	/// <summary>
	/// The prefabs.
	/// </summary>
    public Transform[] Prefabs;

	/// <summary>
	/// The type of the apparel.
	/// </summary>
    public EBaitApparelItemType ApparelType;
}
