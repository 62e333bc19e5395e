using System;
using UnityEngine;

/// <summary>
/// An offer to install another app for coins. Scene data of SFOfferManager.Offers.
/// </summary>
[Serializable]
public class SFOffer
{
	/// <summary>
	/// The offered app's package name; the device is asked whether it is installed.
	/// </summary>
	public string Id;
	public string Title;
	public string Description;
	/// <summary>
	/// Opened when the offer is clicked.
	/// </summary>
	public string Url;
	/// <summary>
	/// Coins given once the clicked app is installed.
	/// </summary>
	public int RewardCoins;
	public Sprite Icon;
}
