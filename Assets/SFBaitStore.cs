using System;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;


/// <summary>
/// Store screen: scrolls the camera between four pages, keeps coin and fish shake counters in step
/// with the shop manager, and routes Escape to back or exit.
/// </summary>
public class SFBaitStore : MonoBehaviour {

	/// <summary>
	/// The main game camera.
	/// We use it to scroll between different store pages.
	/// </summary>
	public Camera MainCamera;

	/// <summary>
	/// The main page in the store.
	/// </summary>
	public SFBaitStorePage MainPage;

	/// <summary>
	/// The Offers page.
	/// </summary>
	public SFBaitStorePage OffersPage;

	/// <summary>
	/// The Shop page.
	/// </summary>
	public SFBaitStorePage ShopPage;

	/// <summary>
	/// The Upgrade page.
	/// </summary>
	public SFBaitStorePage UpgradePage;

	/// <summary>
	/// The "not enough coins" warning thing.
	/// </summary>
	public GameObject TheNotEnoughCoins;

	/// <summary>
	/// This is the background.
	/// We pick up the page color from the parent page object and set it to material.
	/// The page object has a child with a "page specific gradient" texture that we combine
	/// with the color in shader.
	/// </summary>
	public MeshRenderer Background;

	/// <summary>
	/// The target page we are animating to.
	/// </summary>
	private SFBaitStorePage _targetObject;

	/// <summary>
	/// The time when the move animation has been started.
	/// </summary>
	private float _moveStartTime;

	private SFShopManager _shopManager;

	/// <summary>
	/// The base camera Z coordinate, when page is in the center.
	/// The other page centers have a different Z coordinate, so we animate between them when scrolling.
	/// </summary>
	private float _baseZ;

	/// <summary>
	/// Current animated Z coordinate of the camera.
	/// </summary>
	private float zpos;

	/// <summary>
	/// Current selected page.
	/// </summary>
	private SFBaitStorePage _currentPage;

	/// <summary>
	/// References to store pages.
	/// </summary>
	private SFBaitStorePage[] _pages;

    //coin sounds
    public AudioSource CoinAudioSource;

    public ParticleSystem CoinsEffect;

	public Text FishFryCountText;

	public AudioSource FishFryBuyAudioSource;

	public Text[] CoinTextFields = new Text[0];

	/// <summary>
	/// Last shown fish shake count, -1 until it has been shown once.
	/// </summary>
	private int _fishShakeCount = -1;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
			SFDebug.Log("BaitStore start called");
		// Throws if no SFShopManager is in the scene, since the result is used without a null
		// check.
		_shopManager = FindObjectOfType<SFShopManager>();
		_shopManager.AddBalanceChangedHandler(OnBalanceChanged);

		// The starting camera Z is the resting depth; Update pulls the camera back from it by up
		// to 100 units while moving.
		_baseZ = MainCamera.transform.position.z;
		Vector3 mainPagePos = MainCamera.transform.position;
		MainCamera.transform.position = new Vector3(MainPage.transform.position.x, MainPage.transform.position.y, mainPagePos.z);

		// This writes the shared material, so every renderer using it changes colour and the
		// change is not undone when the store closes.
		Background.sharedMaterial.SetColor("_Color", MainPage.PageColor);

		_currentPage = MainPage;

		UpdateFishFryCount();
		// Any item whose Id contains "fish_shake" refreshes the counter, not only an exact match.
		_shopManager.AddItemPurchasedHandler((SFShopItem shopItem) => {
			if (shopItem.Id.Contains("fish_shake"))
			{
				UpdateFishFryCount();
			}
		});

		_pages = new SFBaitStorePage[] {MainPage, OffersPage, ShopPage, UpgradePage};
		// Pages stay active for 1.5 seconds before the inactive ones are disabled, so they can run
		// their own Start first.
		SFTimerManager.GetInstance().AddTimer(1.5f, HideInactivePages);
	}

	/// <summary>
	/// Shows the fish shake balance, animating it when it has grown.
	/// </summary>
	private void UpdateFishFryCount()
	{
		int count = SFShopManager.GetItemBalance("fish_shake");
		// On the first call the value is shown without animation or sound, and it becomes the
		// baseline later purchases count up from.
		if (_fishShakeCount == -1)
		{
			FishFryCountText.text = string.Empty + count;
		}
		else if (count > _fishShakeCount)
		{
			// Counts up only on a gain, for example 3 to 5 over 0.8 seconds. A drop is stored but
			// the text is left unchanged.
			SFTimerManager.GetInstance().AddAnimator(_fishShakeCount, count, 0.8f, (float value) => {
				FishFryCountText.text = string.Empty + (int)value;
			});
			FishFryBuyAudioSource.PlayDelayed(0f);
		}
		_fishShakeCount = count;
	}

	/// <summary>
	/// Disables all the inactive pages.
	/// </summary>
	private void HideInactivePages()
	{
		foreach(SFBaitStorePage page in _pages)
		{
			if (page != _currentPage)
			{
				page.gameObject.SetActive(false);
			}
		}
	}

	public void OnBalanceChanged(string currecy, int amount, int amountAdded)
	{
		// Gains of more than 10 are animated with sound and particles. Spends and small gains just
		// set every coin field at once.
		if (amountAdded > 10)
		{
			float duration = 1f;


			// Counts from the old balance to the new one, for example 40 to 65 when 25 coins are
			// added.
			SFTimerManager.GetInstance().AddAnimator(amount - amountAdded, amount, duration, AnimateCoinText);
			// The timer has the same length as the animator, so the sound and particles stop when
			// the count reaches its value.
			SFTimerManager.GetInstance().AddTimer(duration, AnimateCoinTextFinished);

            if (CoinAudioSource != null)
            {
                CoinAudioSource.Play();
            }

            //particles
            if (CoinsEffect != null)
            {
                CoinsEffect.Play();
            }
		}
		else
		{
			foreach(Text text in CoinTextFields)
			{
				text.text = string.Empty + amount;
			}
		}
	}

    void AnimateCoinTextFinished()
    {
        if (CoinAudioSource != null)
        {
            CoinAudioSource.Stop();
        }
        
        //particles
        if (CoinsEffect != null)
        {
            CoinsEffect.Stop();
        }

    }

	void AnimateCoinText(float amount)
	{
		foreach(Text text in CoinTextFields)
		{
			text.text = string.Empty + (int)amount;
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape on the main page leaves the store. On any other page it goes back to the main
			// page.
			if (_currentPage == MainPage || _currentPage == null)
			{
				OnExitButtonClicked();
			}
			else
			{
				OnBackButtonClicked();
			}
		}

		if (_targetObject == null)
		{
			return;
		}



		Vector3 toTarget = _targetObject.transform.position - MainCamera.transform.position;
		toTarget.z = 0;



		float time = Time.time - _moveStartTime;
		// After 1.6 seconds the move is treated as finished, the camera stays where it is, and the
		// other pages are hidden.
		if (time > 1.6f)
		{
			_targetObject = null;
			HideInactivePages();

			return;
		}

		// Each frame the camera moves a fixed share of the remaining distance in X and Y, so it
		// slows down as it nears the page.
		Vector3 toMove = (MainCamera.transform.position + toTarget * Time.deltaTime * 4);

		// par goes from 0 to 1 over the first second, so zpos first eases toward 1 (pulled back by
		// about 100 units) and then toward 0 (back at the base depth).
		float par = Mathf.Clamp(time / 1f, 0, 1);
		zpos = Mathf.Lerp(zpos, (1 - par), Time.deltaTime * 8);
		MainCamera.transform.position = new Vector3(toMove.x, toMove.y, _baseZ - zpos * 100);


		Color color = Background.sharedMaterial.GetColor("_Color");
		// The background blends toward the target page colour at the same per-frame rate as the
		// camera.
		Background.sharedMaterial.SetColor("_Color", Color.Lerp(color, _targetObject.GetPageColor(), Mathf.Clamp(Time.deltaTime * 4, 0, 1)));
	}


	private void MoveTo(SFBaitStorePage target)
	{
		SFOfferList list = target.GetComponentInChildren<SFOfferList>();
		if (list != null)
		{
			list.ScrollToEnd();
		}
		
		// The page may have been disabled by HideInactivePages, so it has to be reactivated before
		// the camera moves to it.
		target.gameObject.SetActive(true);
		// _currentPage is set right away, so Escape and HideInactivePages treat the target page as
		// current while the camera is still moving.
		_currentPage = target;
		_targetObject = target;
		_moveStartTime = Time.time;
	}

	public void OnGetFreeCoinsClicked()
	{
		OffersPage.SwapList();
		MoveTo(OffersPage);
	}

	public void OnGetMoreCoinsClicked()
	{
		DisableNotEnoughCoins();


		// When the store was inactive, the game object is swapped out for the store before the
		// move.
		if (!gameObject.activeSelf)
		{
			SFScreenSelection selection = FindObjectOfType<SFScreenSelection>();
			selection.TheGame.SetActive(false);
			gameObject.SetActive(true);
		}


		// The short delay lets the store run Start after it has been reactivated, before MoveTo
		// uses the pages.
		SFTimerManager.GetInstance().AddTimer(0.1f, () => {

			if (!SFCyvaFenServer.GetInstance().IsRegistrationCompleted())
			{
				// Request country if it's not already got one.
				SFCyvaFenServer.GetInstance().SendCountryRequest();
			}

			MoveTo(OffersPage);
		});
	}

	private void DisableNotEnoughCoins()
	{
		if (TheNotEnoughCoins.activeInHierarchy)
		{
			TheNotEnoughCoins.SetActive(false);
		}
	}

	public void OnBuyCoinsClicked(bool startFresh)
	{
        OffersPage.SwapList();
        MoveTo(OffersPage);
	}

	public void OnShopButtonClicked()
	{
		MoveTo(ShopPage);
	}

	public void OnUpgradeButtonClicked()
	{
		MoveTo(UpgradePage);
	}

	public void OnBackButtonClicked()
	{
		DisableNotEnoughCoins();
		MoveTo(MainPage);
	}

	public void OnNotEnoughCoinsBackButtonClicked()
	{
		DisableNotEnoughCoins();
	}

	public void OnExitButtonClicked()
	{
		Application.LoadLevel("test");
	}
}
