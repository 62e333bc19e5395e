using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one offer; its button (wired to OnOfferButtonClicked) reports clicks to ClickHandler.
/// </summary>
public class SFOfferElement : MonoBehaviour
{
	public Text TitleText;
	public Text DescriptionText;
	public Text RewardText;
	public Image IconImage;

	/// <summary>
	/// Told when the offer's button is clicked.
	/// </summary>
	public Action<SFOfferElement> ClickHandler;

	private SFOffer _offer;

	public void SetOffer(SFOffer offer)
	{
		_offer = offer;
		if (TitleText != null)
		{
			TitleText.text = offer.Title;
		}

		if (DescriptionText != null)
		{
			DescriptionText.text = offer.Description;
		}

		if (RewardText != null)
		{
			RewardText.text = "+" + offer.RewardCoins;
		}

		if (IconImage != null)
		{
			IconImage.sprite = offer.Icon;
		}
	}

	public SFOffer GetOffer()
	{
		return _offer;
	}

	public void OnOfferButtonClicked()
	{
		if (ClickHandler != null)
		{
			ClickHandler(this);
		}
	}
}
