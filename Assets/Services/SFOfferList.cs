using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The store's list of offers: one copy of ElementPrefab per offer of the SFOfferManager, rebuilt
/// each time the list is shown. A click opens the offer.
/// </summary>
public class SFOfferList : MonoBehaviour
{
	/// <summary>
	/// Inactive template row; copies go into the ScrollRect's content (or under this object).
	/// </summary>
	public SFOfferElement ElementPrefab;

	private readonly List<SFOfferElement> _elements = new List<SFOfferElement>();

	private bool _started;

	private void Start()
	{
		_started = true;
		Refresh();
	}

	private void OnEnable()
	{
		if (_started)
		{
			Refresh();
		}
	}

	/// <summary>
	/// Scrolls to the bottom of the list.
	/// </summary>
	public void ScrollToEnd()
	{
		ScrollRect scrollRect = GetComponent<ScrollRect>();
		if (scrollRect != null)
		{
			scrollRect.verticalNormalizedPosition = 0f;
		}
	}

	private void Refresh()
	{
		foreach (SFOfferElement element in _elements)
		{
			Destroy(element.gameObject);
		}

		_elements.Clear();
		SFOfferManager offerManager = FindObjectOfType<SFOfferManager>();
		if (offerManager == null || ElementPrefab == null)
		{
			return;
		}

		ScrollRect scrollRect = GetComponent<ScrollRect>();
		Transform parent = scrollRect != null && scrollRect.content != null ? scrollRect.content : transform;
		foreach (SFOffer offer in offerManager.Offers)
		{
			SFOfferElement element = Instantiate(ElementPrefab);
			element.transform.parent = parent;
			element.gameObject.SetActive(true);
			element.SetOffer(offer);
			element.ClickHandler = OnOfferClicked;
			_elements.Add(element);
		}
	}

	/// <summary>
	/// The button stays off until the offer's URL has been resolved.
	/// </summary>
	private void OnOfferClicked(SFOfferElement element)
	{
		Button button = element.GetComponentInChildren<Button>();
		button.interactable = false;

		SFOfferManager offerManager = FindObjectOfType<SFOfferManager>();
		offerManager.UrlResolvedHandler = success => button.interactable = true;
		offerManager.ClickOffer(element.GetOffer());
	}
}
