using UnityEngine;

/// <summary>
/// Groups the SFShopItems below it. Store lists show a category's items, and equippable items of
/// one category replace each other (one hat at a time), so keep hats, costumes and shoes apart.
/// </summary>
public class SFShopCategory : MonoBehaviour
{
}
