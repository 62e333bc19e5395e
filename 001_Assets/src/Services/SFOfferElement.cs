using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one offer; its child button reports clicks to ClickHandler.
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

	/// <summary>
	/// The child button is hooked up here rather than in the scene, so copies made by SFOfferList
	/// report themselves.
	/// </summary>
	private void Start()
	{
		Button button = GetComponentInChildren<Button>();
		if (button != null)
		{
			button.onClick.AddListener(OnOfferButtonClicked);
		}
	}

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
