/*
 * Dresses a character from shop events: SFShopManager's equip and unequip callbacks reach
 * EquipItem and UnequipItem, which accept only SFBaitApparelItem and route hats, costumes and
 * shoes to their slot methods. Each slot method destroys the object it held before, then places
 * the new instance or restores the default look when given null, and stores the new instance as
 * current. On shop initialization, each equippable item the shop reports as equipped is equipped
 * again, rebuilding the look. If no SFShopManager is found at Start, no handlers are registered
 * and only direct calls to the public Equip methods change the doll.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class SFPaperdoll : MonoBehaviour {

	/// <summary>
	/// The hat slot.
	/// </summary>
	public Transform DefaultHat;

	/// <summary>
	/// The default left shoe.
	/// </summary>
	public Transform DefaultLeftShoe;

	/// <summary>
	/// The default right shoe.
	/// </summary>
	public Transform DefaultRightShoe;

	/// <summary>
	/// The slot where we put our costumes to.
	/// </summary>
	public Transform CostumeSlot;

	/// <summary>
	/// The current hat.
	/// </summary>
	private Transform _currentHat;

	/// <summary>
	/// The current costume.
	/// </summary>
	private Transform _currentCostume;

	/// <summary>
	/// The current left shoe.
	/// </summary>
	private Transform _currentLeftShoe;

	/// <summary>
	/// The current right shoe.
	/// </summary>
	private Transform _currentRightShoe;

	private SFShopManager _shopManager;

	// Use this for initialization
	void Start () {
	
		_shopManager = FindObjectOfType<SFShopManager>();

		if (_shopManager != null)
		{
			_shopManager.AddItemEquippedHandler(OnItemEquipped);
			_shopManager.AddItemUnequippedHandler(OnItemUnequipped);
			_shopManager.AddShopInitializedHandler(OnShopInitialized);
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {
	
	}

	public void OnItemEquipped(SFShopItem shopItem)
	{
		EquipItem(shopItem);
	}

	public void OnItemUnequipped(SFShopItem shopItem)
	{
		UnequipItem(shopItem);
	}

	void EquipItem(SFShopItem shopItem)
	{
		if (!(shopItem is SFBaitApparelItem))
		{
			return;
		}

		SFDebug.Log("equipping item " + shopItem.Id);

		SFBaitApparelItem apparelItem = (SFBaitApparelItem)shopItem;
		// Items without prefabs are ignored, so the current look stays.
		if (apparelItem.Prefabs == null || apparelItem.Prefabs.Length == 0)
		{
			return;
		}

		if (apparelItem.ApparelType == SFBaitApparelItem.EBaitApparelItemType.Hat)
		{
			// Each equip instantiates a fresh copy of the prefab, and the slot method destroys the
			// copy it held before, so the doll owns the instances it holds.
			EquipHat(Object.Instantiate(apparelItem.Prefabs[0]));
		}

		if (apparelItem.ApparelType == SFBaitApparelItem.EBaitApparelItemType.Costume)
		{
			EquipCostume(Object.Instantiate(apparelItem.Prefabs[0]));
		}

		if (apparelItem.ApparelType == SFBaitApparelItem.EBaitApparelItemType.Shoes)
		{
			// The first prefab becomes the left shoe and the second the right, so a shoes item
			// needs at least two prefabs.
			EquipShoes(Object.Instantiate(apparelItem.Prefabs[0]), Object.Instantiate(apparelItem.Prefabs[1]));
		}
	}

	void UnequipItem(SFShopItem shopItem)
	{
		if (!(shopItem is SFBaitApparelItem))
		{
			return;
		}

		SFDebug.Log("unequipping item " + shopItem.Id);

		SFBaitApparelItem apparelItem = (SFBaitApparelItem)shopItem;
		if (apparelItem.ApparelType == SFBaitApparelItem.EBaitApparelItemType.Hat)
		{
			// Passing null destroys the current piece and restores the default; the item is not
			// checked against what is actually worn.
			EquipHat(null);
		}
		else if (apparelItem.ApparelType == SFBaitApparelItem.EBaitApparelItemType.Costume)
		{
			EquipCostume(null);
		}
		else if (apparelItem.ApparelType == SFBaitApparelItem.EBaitApparelItemType.Shoes)
		{
			EquipShoes(null, null);
		}
	}

	void OnShopInitialized()
	{
		// Items come from the shop manager's child components; GetComponentsInChildren skips
		// inactive children by default.
		SFShopItem[] items = _shopManager.GetComponentsInChildren<SFShopItem>();

		foreach(SFShopItem item in items)
		{
			if (item.ShopItemType != SFShopItem.EShopItemType.Equippable)
			{
				continue;
			}

			// Equipped state comes from a static lookup on SFShopManager, so equipment the shop
			// already records is applied when the shop initializes.
			if (SFShopManager.IsItemEquipped(item.Id))
			{
				EquipItem(item);
			} 
		}
	}

	public void EquipHat(Transform hat)
	{
		if (_currentHat != null)
		{
			// Destroy is deferred to the end of the frame, so the old hat still exists for the
			// rest of this frame.
			Destroy(_currentHat.gameObject);
		}
		if (DefaultHat != null)
		{
			// The default hat is hidden while a custom hat is worn and shown again when null is
			// passed.
			DefaultHat.gameObject.SetActive(hat == null);
		}
		// Without a DefaultHat, the new hat is stored but left where it was instantiated.
		if (hat != null && DefaultHat != null)
		{
			hat.position = DefaultHat.position;
			hat.rotation = DefaultHat.rotation;
			// Becomes a sibling of the default hat while keeping the world pose set above; its
			// local scale is then copied so its size matches the default hat.
			hat.SetParent(DefaultHat.parent);
            hat.localScale = DefaultHat.localScale;
		}

		_currentHat = hat;
	}

	public void EquipCostume(Transform costume)
	{
		if (_currentCostume != null)
		{
			Destroy(_currentCostume.gameObject);
		}
		if (costume != null)
		{
			// Placed at the slot's origin with unit local scale, so the slot transform alone sets
			// its position and size.
			costume.SetParent(CostumeSlot);
			costume.localPosition = Vector3.zero;
            costume.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}

		_currentCostume = costume;
	}

	public void EquipShoes(Transform left, Transform right)
	{
		if (_currentLeftShoe != null)
		{
			Destroy(_currentLeftShoe.gameObject);
		}
		if (_currentRightShoe != null)
		{
			Destroy(_currentRightShoe.gameObject);
		}
		if (DefaultLeftShoe != null)
		{
			DefaultLeftShoe.GetComponent<SpriteRenderer>().enabled = (left == null);
		}
		if (DefaultRightShoe != null)
		{
			DefaultRightShoe.GetComponent<SpriteRenderer>().enabled = (left == null);
		}

		if (left != null && DefaultLeftShoe != null)
		{
			// Takes the default shoe's world position and rotation before parenting, and SetParent
			// keeps that world pose.
			left.position = DefaultLeftShoe.position;
			left.rotation = DefaultLeftShoe.rotation;
			// Shoes are children of the default shoes, which stay active; only their
			// SpriteRenderers are switched off. As children they already take the default shoe's
			// scale, so their own stays at one.
			left.SetParent(DefaultLeftShoe);
			left.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
		if (right != null && DefaultRightShoe != null)
		{
			right.position = DefaultRightShoe.position;
			right.rotation = DefaultRightShoe.rotation;
			right.SetParent(DefaultRightShoe);
			right.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}

		_currentLeftShoe = left;
		_currentRightShoe = right;
	}

	public GameObject GetEquipedHat()
	{
		// Unity's null check also treats a destroyed hat as null.
		return _currentHat == null ? null : _currentHat.gameObject;
	}

	public GameObject GetEquipedCostume()
	{
		return _currentCostume == null ? null : _currentCostume.gameObject;
	}

	public GameObject GetEquipedShoes()
	{
		// Reports the left shoe's object to represent the pair.
		return _currentLeftShoe == null ? null : _currentLeftShoe.gameObject;
	}

}
