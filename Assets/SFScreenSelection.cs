/*
 * Runs the single-scene menu flow, switching between start screen, game, shop and a pause/quit
 * overlay, and wiring social, leaderboard, audio, theme and achievement UI to their managers. Most
 * screen swaps first trigger the fader and hand it a callback, which does the real activation once
 * the fade reports back through its notifier. Pausing saves the current time scale into the shared
 * global state and lowers music, and DisableQuitConfirmation restores both. A static first-run
 * flag survives level reloads, so a reload lands straight in the game. Achievement panels are
 * filled from the achievement managers, and completion popups are serialized through a single
 * pending slot.
 */
using System;
using System.Linq;
using Assets.Common.Source.Achievements;
using Assets.Scripts;
using JetBrains.Annotations;
using Soomla;
using Soomla.Profile;
using Soomla.Store;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SFScreenSelection : MonoBehaviour
{
	public GameObject TheStartScreen;
	public GameObject TheShop;
	public GameObject TheGame;
	public GameObject TheQuitConfirmation;
	public Animator Fader;

	public Button MusicButton;
	public Button SoundButton;

	/// <summary>
	/// Static, so it keeps its value across Application.LoadLevel; only the first Start of the
	/// process shows the start screen.
	/// </summary>
	private static bool _firstTime = true;

	private SFSocialManager _socialManager;

	/// <summary>
	/// Set by OnGameHidden (false) and OnStartScreenHiddenForShop (true); OnShopHidden reads it to
	/// choose between returning to the title and restarting the level.
	/// </summary>
	private bool _shopCameFromStartScreen;

	public Button PauseButton;

	private SFAudioMixer _audioMixer;

	/// <summary>
	/// Holds 0 when music is on and -80 when toggled off, and is saved to PlayerPrefs under
	/// "MusicVolume".
	/// </summary>
	private float _musicVolume;

	/// <summary>
	/// Same on/off encoding as the music volume, saved under "SoundVolume".
	/// </summary>
	private float _soundVolume;

	public Sprite MusicSpriteNormal;

	public Sprite MusicSpitePressed;

	public Sprite SoundSpriteNormal;

	public Sprite SoundSpritePressed;

	public Button LeaderBoardsButton;

	public Button FacebookButton;

	public Button TwitterButton;

	public GameObject GenericMessageBox;

	private SFShopManager _shopManager;

	public GameObject GenericMessageBoxOkButton;

	public Theme[] Themes = new Theme[0];

	/// <summary>
	/// Multicast delegate that receives the chosen theme's music clip; it may be null until
	/// AddOnThemeChangedHandler is called.
	/// </summary>
	private Action<AudioClip> _onThemeChangedHandler;

	private Theme _selectedTheme;

	private bool _achievementPanelVisible;

	[UsedImplicitly]
	public GameObject[] QuitConfirmationAchievementsPanels;

	[UsedImplicitly]
	public GameObject[] GameOverScreenAchievementsPanels;

	[UsedImplicitly]
	public GameObject AchievedAchievementsPanel;

	[UsedImplicitly]
	public Animator CanvasAnimator;

	[UsedImplicitly]
	public Sprite FishFryIcon;

	[UsedImplicitly]
	public Sprite GreenBackgroundIcon;

	[UsedImplicitly]
	public Sprite DefaultBackgroundIcon;

	public Button LeftButton;

	public Button RightButton;

	public Button[] GetMoreCoinsButtons;

	public GameObject LeftDirections;

	public GameObject RightDirections;

	public GameObject OffersPage;

	public GameObject Keyboardshortcuts;

	public Font PreloadFont;

	private bool _animationPlayed;

	/// <summary>
	/// One-shot callback for the message box OK button; OnGenericOkPressed clears it after calling
	/// it.
	/// </summary>
	public UnityAction<bool> GenericMessageBoxOkHandler;

	public void Awake()
	{
		// Runs in Awake, before this object's Start, so statistics and server parameters are
		// requested before the screens and social hooks are set up.
		SFStatisticsManager.Initialize();
		global.GetServerParams();
	}

	private void Start()
	{
		// Adds the digits and the dot at size 48 bold to the font texture up front, so the first
		// time these characters are drawn they are already there.
		PreloadFont.RequestCharactersInTexture("0123456789.", 48, FontStyle.Bold);

		SFAchievementsManager.Instance.SetAllAchievementsCompletedHandler(OnAllMissionsCompleted);
		SelectRandomBackground();

		var leaderBoard = FindObjectOfType<SFLeaderBoards>();
		// Any call this component makes to FindObjectOfType here and below assumes the object
		// exists in the scene; only the offer manager is null-checked.
		leaderBoard.ShowMessageCallback = ShowGenericMessageBox;

		var offerManager = FindObjectOfType<SFOfferManager>();
		if (offerManager != null) {
			offerManager.ShowMessageBox = this.ShowGenericMessageBox;
		}
		
		Keyboardshortcuts.SetActive(false);

		_audioMixer = FindObjectOfType<SFAudioMixer>();
		var notifier = this.TheStartScreen.GetComponent<SFAnimatorNotifier>();
		notifier.TriggeredAction1 = OnStartAnimationPlayed;

		_socialManager = FindObjectOfType<SFSocialManager>();
		_socialManager.FacebookLoggedInHandler = OnFacebookLoginFinished;
		_socialManager.TwitterLoggedInHandler = OnTwitterLoginFinished;

		// After a reload (_firstTime already false) the game screen is shown directly; on the
		// first run the start screen is shown and the game stays inactive.
		if (_firstTime == false) {
			this.TheStartScreen.SetActive(false);
			this.TheGame.SetActive(true);
			this.TheShop.SetActive(false);
		} else {
			this.TheStartScreen.SetActive(true);
			this.TheGame.SetActive(false);
			this.TheShop.SetActive(false);
		}

		_firstTime = false;

		SFAchievementsManager.Instance.addAchievementCompletedHandler(OnAchievementCompletedHandler);

		// Setup music/sound levels at startup
		_musicVolume = PlayerPrefs.HasKey("MusicVolume") ? PlayerPrefs.GetFloat("MusicVolume") : 0.0f;
		// A missing key means 0, which is the "on" value, so a fresh install starts with music and
		// sound on.
		_soundVolume = PlayerPrefs.HasKey("SoundVolume") ? PlayerPrefs.GetFloat("SoundVolume") : 0.0f;
		_audioMixer.SetMusicVolume(_musicVolume);
		_audioMixer.SetSoundVolume(_soundVolume);

		// A volume of 0 (on) shows the normal sprite and any other value shows the pressed sprite,
		// matching what the toggle methods set.
		if (_soundVolume == 0.0f) {
			if (this.SoundButton != null && this.SoundSpriteNormal != null) {
				this.SoundButton.image.sprite = this.SoundSpriteNormal;
			}
		}
		else if (this.SoundButton != null && this.SoundSpritePressed != null) {
			this.SoundButton.image.sprite = this.SoundSpritePressed;
		}
		
		if (_musicVolume == 0.0f) {
			if (this.MusicButton != null && this.MusicSpriteNormal != null) {
				this.MusicButton.image.sprite = this.MusicSpriteNormal;
			}
		}
		else if (this.MusicButton != null && this.MusicSpitePressed != null) {
			this.MusicButton.image.sprite = this.MusicSpitePressed;
		}

		_shopManager = FindObjectOfType<SFShopManager>();
		// The first-run gift in OnShopInitialized needs the shop to be ready, so it waits for this
		// callback rather than running in Start.
		_shopManager.AddShopInitializedHandler(OnShopInitialized);
	}

	private void OnShopInitialized()
	{
		// An empty or missing "First" value marks the first run: five fish_shake items are given
		// and the key is written so it happens once.
		string first = KeyValueStorage.GetValue("First");
		if (string.IsNullOrEmpty(first)) {
			var fishShake = _shopManager.GetShopItem("fish_shake");
			fishShake.GetSoomlaPurchableVirtualItem().Give(5);
			KeyValueStorage.SetValue("First", "false");
		}
	}

	private void CheckForInstalledOffers()
	{
		var offerManager = FindObjectOfType<SFOfferManager>();
		if (offerManager != null) {
			// Clears the skip flag before asking the offer manager to check, so the check is not
			// suppressed.
			offerManager.SkipOfferCheck = false;
			offerManager.CheckForInstalledOffers(string.Empty);
		}
	}

	private void OnStartAnimationPlayed()
	{
		// Only the first notification matters; later ones return without changing anything.
		if (_animationPlayed) {
			return;
		}
		
		_animationPlayed = true;
	}

	private void Update()
	{
		// Try not to sleep
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// We need this to fix a weird bug with some phones that do not rotate the game
		if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeLeft) {
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		} else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight && Screen.orientation != ScreenOrientation.LandscapeRight) {
			Screen.orientation = ScreenOrientation.LandscapeRight;
		}

		if (Input.GetKeyDown(KeyCode.Escape)) {
			// Escape only toggles pause while the start screen or the game is active; it is
			// ignored in the shop.
			if (TheStartScreen.gameObject.activeSelf || TheGame.gameObject.activeSelf) {
				OnChangeGameState();
			}
		}
	}

	public void OnRetryButtonClicked()
	{
		// Unpausing first restores Time.timeScale, which matters because Invoke runs on scaled
		// time and would not fire while the scale is 0.
		DisableQuitConfirmation(true);
		Invoke("ReloadLevel", 0.11f);
	}

	private void ReloadLevel()
	{
		// Reloads the current scene; the static _firstTime is already false, so the new instance's
		// Start opens the game screen.
		Application.LoadLevel(Application.loadedLevel);
		SFBaitAchievementsManager.Instance.OnLevelReloaded();

		// Offers are checked one second after the reload.
		SFTimerManager.GetInstance().AddTimer(1.0f, CheckForInstalledOffers, false);
	}

	private void DisableQuitConfirmation(bool unPauseGame)
	{
		// The overlay is always hidden; the rest only runs when unpausing is requested and the
		// game is actually paused.
		TheQuitConfirmation.SetActive(false);

		if (unPauseGame == false) {
			return;
		}

		if (global.gamePaused == false) {
			return;
		}

		if (global.music != null) {
			// Puts music back to the player's stored level after the ducking applied in
			// OnChangeGameState.
			_audioMixer.SetMusicVolume(_musicVolume);
		}

		// Restores the time scale saved when pausing, then releases the pause flag and tells time
		// keeping the game is running again.
		Time.timeScale = global.gameTimeScale;
		global.gamePaused = false;
		PauseButton.interactable = true;
		SFTimeKeeping.GetInstance().NotifyGameStateChanged(true);
	}

	public void OnFaceBookButtonClicked()
	{
		// Rebinds the login callback on each click so OnFacebookLoginFinished re-enables the
		// button.
		_socialManager.FacebookLoggedInHandler = OnFacebookLoginFinished;
		SFDebug.Log("Facebook login state : " + SFSocialManager.IsLoggedInFacebook());
		if (SFSocialManager.IsLoggedInFacebook() == false) {
			// The button is disabled only while a login is pending; the login callbacks turn it
			// back on.
			FacebookButton.interactable = false;
		}

		PostStory(Provider.FACEBOOK);
	}

	public void OnTwitterButtonClicked()
	{

		if (SFSocialManager.IsLoggedInTwitter() == false) {
			TwitterButton.interactable = false;
		}
		PostStory(Provider.TWITTER);
	}

	public void OnLeaderBoardsButtonClicked()
	{
		var leaderBoard = FindObjectOfType<SFLeaderBoards>();
		// Passes the stored best time to the leaderboard component.
		leaderBoard.Show(global.GetBestTime());

	}

	private void OnGooglePlayAuthenticated(bool success)
	{
		// The button is re-enabled whether or not authentication succeeded.
		LeaderBoardsButton.interactable = true;
		if (success == false) {
			ShowGenericMessageBox("Google Play Games login failed. Check your connection and try again.");
			return;
		}

		ShowLeaderBoards();
	}

	private void ShowLeaderBoards()
	{
		var timeAlive = global.GetBestTime();
		this._socialManager.SetDefaultLeaderBoardUI(global.GetServerParams().LeaderBoardId);
		// The best time is posted in milliseconds, e.g. 12.345 seconds becomes 12345.
		this._socialManager.PostScore(((long)(timeAlive * 1000.0f)), global.GetServerParams().LeaderBoardId);
		this._socialManager.ShowLeaderBoardUI();
	}

	private void PostStory(Provider provider)
	{

		// The story text uses the current run's timer, not the best time.
		var text = "I survived for " + global.timer + "″. How long can you survive?";
		_socialManager.PostStory(provider, text, "The Bait", string.Empty, "The Bait", global.GetServerParams().FacebookPostLink, global.GetServerParams().FacebookPostImageUrl, null);
	}

	public void OnShopButtonClicked()
	{
		DisableQuitConfirmation(true);
		// The fade's notifier will call OnGameHidden, which swaps the game for the shop; assigning
		// TriggeredAction1 replaces any earlier callback.
		this.Fader.SetTrigger("OnFade");

		var notifier = this.Fader.GetComponent<SFAnimatorNotifier>();
		notifier.TriggeredAction1 = OnGameHidden;

		SFTimerManager.GetInstance().AddTimer(1.0f, CheckForInstalledOffers, false);
	}

	private void OnGameHidden()
	{
		// Marks that leaving the shop should restart the level rather than go back to the title.
		this._shopCameFromStartScreen = false;
		this.TheShop.SetActive(true);
		this.TheGame.SetActive(false);
	}

	public void OnGameButtonClicked()
	{
		DisableQuitConfirmation(true);
		this.Fader.SetTrigger("OnFade");

		var notifier = this.Fader.GetComponent<SFAnimatorNotifier>();
		// When the fade finishes, OnShopHidden decides where the player goes from the shop.
		notifier.TriggeredAction1 = OnShopHidden;
	}

	public void OnBackButtonClicked()
	{
		DisableQuitConfirmation(true);

	}

	private void OnShopHidden()
	{
		// From the title, the title screen is restored and its idle animation played; otherwise
		// the level is restarted through the retry path.
		if (this._shopCameFromStartScreen) {
			this.TheShop.SetActive(false);
			this.TheStartScreen.SetActive(true);
			var animator = this.TheStartScreen.GetComponent<Animator>();
			animator.Play("title_screen_idle");
		} else {
			DisableQuitConfirmation(true);
			this.TheShop.SetActive(false);
			OnRetryButtonClicked();
		}
	}

	public void OnStartScreenPlayButtonClicked()
	{
		this.Fader.SetTrigger("OnFade");

		var notifier = this.Fader.GetComponent<SFAnimatorNotifier>();
		// The fade's notifier will call OnStartScreenHiddenForGame to swap the title for the game.
		notifier.TriggeredAction1 = OnStartScreenHiddenForGame;
	}

	private void OnStartScreenHiddenForGame()
	{
		this.TheStartScreen.SetActive(false);
		this.TheGame.SetActive(true);
		SFTimerManager.GetInstance().AddTimer(1.0f, CheckForInstalledOffers, false);
	}

	public void OnStartScreenShopButtonClicked()
	{
		this.Fader.SetTrigger("OnFade");

		var notifier = this.Fader.GetComponent<SFAnimatorNotifier>();
		notifier.TriggeredAction1 = OnStartScreenHiddenForShop;
	}

	private void OnStartScreenHiddenForShop()
	{
		// Marks that leaving the shop should return to the title screen.
		this._shopCameFromStartScreen = true;
		this.TheStartScreen.SetActive(false);
		this.TheShop.SetActive(true);
		SFTimerManager.GetInstance().AddTimer(1.0f, CheckForInstalledOffers, false);
	}

	public void OnChangeGameState()
	{
		// Acts as a toggle: a paused game is resumed through DisableQuitConfirmation, otherwise
		// the game is paused and the overlay shown.
		if (global.gamePaused) {
			DisableQuitConfirmation(true);
			this.PauseButton.interactable = true;
		} else {
			// Ducks music while paused: a muted value like -80 is kept, while the on value 0
			// becomes -10.
			_audioMixer.SetMusicVolume(_musicVolume < 0.0f ? _musicVolume : -10.0f);
			
			global.gamePaused = true;
			// The current time scale is saved before zeroing it, so resuming restores whatever
			// speed the game was running at.
			global.gameTimeScale = Time.timeScale;
			Time.timeScale = 0;
			SFTimeKeeping.GetInstance().NotifyGameStateChanged(false);

			TheQuitConfirmation.SetActive(true);
			this.PauseButton.interactable = false;

			var animator = TheQuitConfirmation.GetComponent<Animator>();
			animator.Play("appear");

			// The pause overlay lists active achievements and also any pending completed ones.
			PopulateAchievements(QuitConfirmationAchievementsPanels, true);
		}
	}

	public void OnQuitButtonClicked()
	{
		Application.Quit();
	}

	public void OnMusicButtonToggle()
	{
		// Flips between 0 (on) and -80 (off), showing the pressed sprite when muted, then applies
		// and saves the new value.
		if (_musicVolume == 0.0f) {
			if (MusicButton != null && MusicSpitePressed != null) {
				MusicButton.image.sprite = this.MusicSpitePressed;
			}

			_musicVolume = -80.0f;
		} else {
			if (MusicButton != null && MusicSpriteNormal != null) {
				MusicButton.image.sprite = this.MusicSpriteNormal;
			}

			_musicVolume = 0.0f;
		}
		
		_audioMixer.SetMusicVolume(_musicVolume);
		PlayerPrefs.SetFloat("MusicVolume", _musicVolume);
	}

	public void OnSoundButtonToggle()
	{
		// Same toggle as music: 0 becomes -80 with the pressed sprite, anything else becomes 0
		// with the normal sprite.
		if (_soundVolume == 0.0f) {
			if (SoundButton != null && SoundSpritePressed != null) {
				SoundButton.image.sprite = SoundSpritePressed;
			}

			_soundVolume = -80.0f;
		} else {
			if (SoundButton != null && SoundSpriteNormal != null) {
				SoundButton.image.sprite = SoundSpriteNormal;
			}

			_soundVolume = 0.0f;
		}
		
		_audioMixer.SetSoundVolume(_soundVolume);
		PlayerPrefs.SetFloat("SoundVolume", _soundVolume);
	}

	public void OnFacebookLoginFinished(bool success)
	{

		// Failure shows a message; in every case the button is re-enabled after the login attempt.
		if (success == false) {
			ShowGenericMessageBox("Facebook login failed. Check your connection and try again.");
		}

		FacebookButton.interactable = true;
	}
	public void OnTwitterLoginFinished(bool success)
	{

		if (success == false) {
			ShowGenericMessageBox("Twitter login failed. Check your connection and try again.");
		}

		TwitterButton.interactable = true;
	}

	public void ShowGenericMessageBox(string message, UnityAction<bool> onOkPressed)
	{
		// The handler is stored before the box is shown; this overload shows the OK button so the
		// handler can be reached.
		GenericMessageBoxOkHandler = onOkPressed;
		this.ShowGenericMessageBox(message, true, true);
	}

	public void ShowGenericMessageBox(string message)
	{
		// Shows the box with sound and without the OK button, leaving any stored handler
		// untouched.
		ShowGenericMessageBox(message, true, false);
	}

	public void ShowGenericMessageBox(string message, bool playSound, bool showOkButton)
	{
		// Nothing happens without a message box object; the text and audio source are each changed
		// only when found among its children.
		if (this.GenericMessageBox != null) {
			this.GenericMessageBoxOkButton.SetActive(showOkButton);
			this.GenericMessageBox.SetActive(true);
			var theMessage = this.GenericMessageBox.GetComponentInChildren<Text>();
			if (theMessage != null) {
				theMessage.text = message;
			}

			var audioSource = this.GenericMessageBox.GetComponentInChildren<AudioSource>();
			if (audioSource != null) {
				audioSource.enabled = playSound;
			}
		}
	}

	public void OnGenericOkPressed(bool ok)
	{
		if (this.GenericMessageBox != null) {
			this.GenericMessageBox.SetActive(false);
		}

		// The handler is cleared after its call, so each one set through ShowGenericMessageBox
		// runs at most once.
		if (GenericMessageBoxOkHandler != null) {
			GenericMessageBoxOkHandler(ok);
			GenericMessageBoxOkHandler = null;
		}
	}

	public void EnableSocialButtons()
	{
		FacebookButton.interactable = true;
		TwitterButton.interactable = true;
	}

	private void SelectRandomBackground()
	{
		// Range with integer bounds excludes the upper bound, so selection is 0 to Length-1; e.g.
		// with 3 themes and selection 1, theme 1's background is shown and themes 0 and 2 are
		// hidden.
		var selection = UnityEngine.Random.Range(0, Themes.Length);
		for (int i = 0; i < Themes.Length; i++) {
			if (i == selection) {
				_selectedTheme = Themes[i];
				_selectedTheme.Background.SetActive(true);
				// Listeners only get the music here if they registered before Start; later ones
				// are caught up by AddOnThemeChangedHandler.
				if (_onThemeChangedHandler != null) {
					_onThemeChangedHandler(_selectedTheme.ThemeMusic);
				}
			} else {
				Themes[i].Background.SetActive(false);
			}
		}
	}

	public void AddOnThemeChangedHandler(Action<AudioClip> OnThemeChangedHandler)
	{
		if (_onThemeChangedHandler == null) {
			_onThemeChangedHandler = OnThemeChangedHandler;
		} else {
			_onThemeChangedHandler += OnThemeChangedHandler;
		}

		// Once a theme is selected, the whole combined delegate is invoked at once, so listeners
		// added earlier are called again along with the new one.
		if (_selectedTheme != null) {
			_onThemeChangedHandler(_selectedTheme.ThemeMusic);
		}
	}

	[UsedImplicitly]
	public void OnAchievementsButtonClicked()
	{
		// Each click flips the panel and drives the canvas animator's "achievements" bool; panels
		// are only filled when it becomes visible.
		this._achievementPanelVisible = !this._achievementPanelVisible;
		this.CanvasAnimator.SetBool("achievements", this._achievementPanelVisible);

		if (!this._achievementPanelVisible) {
			return;
		}

		var arraySizesDoNotMatch = this.GameOverScreenAchievementsPanels.Length > SFBaitAchievementsManager.Instance.GetMaxNumberOfActiveAchievements();
		if (arraySizesDoNotMatch) {
			SFDebug.LogError("Number of achievement panels is higher that the max allowed concurrent active achievements.");
			return;
		}

		// The game-over panels show active achievements only, without pending completed ones.
		PopulateAchievements(this.GameOverScreenAchievementsPanels, false);
	}

	private void PopulateAchievements(GameObject[] achievementsPanelsGameObjects, bool showCompletedAchievemts)
	{
		// Returns without changes unless the panel count equals the maximum number of active
		// achievements.
		if (achievementsPanelsGameObjects == null || achievementsPanelsGameObjects.Count() != SFAchievementsManager.Instance.GetMaxNumberOfActiveAchievements()) {
			return;
		}

		// Active achievements fill panels first; pending completed ones follow when allowed.
		var activeAchievement = SFBaitAchievementsManager.Instance.GetActiveAchievements();
		var completedAchievement = SFBaitAchievementsManager.Instance.GetPendingCompletedAchievements();

		// Make sure the panels are active.
		for (int i = 0; i < achievementsPanelsGameObjects.Count(); i++) {
			var panel = achievementsPanelsGameObjects[i];
			panel.SetActive(true);
			for (int j = 0; j < panel.transform.childCount; j++) {
				panel.transform.GetChild(j).gameObject.SetActive(true);
			}
		}

		// If no achievements: All missions completed.
		if (activeAchievement.Any() == false && completedAchievement.Any() == false) {
			var firstPanelGameObject = achievementsPanelsGameObjects[0];
			var completedIcon = firstPanelGameObject.GetComponentsInChildren<Image>().FirstOrDefault(x => x.name == "completed_icon");
			var backgroundCompletedIcon = firstPanelGameObject.GetComponentsInChildren<Image>().First(x => x.name == "icon");
			var completedIconHidden = firstPanelGameObject.GetComponentsInChildren<Image>().First(x => x.name == "Image");
			var completedPanelText = firstPanelGameObject.GetComponentsInChildren<Text>().First(x => x.name == "Text");
			var progressTextPanel = firstPanelGameObject.GetComponentsInChildren<Text>().First(x => x.name == "progress_text");
			var progressReward = firstPanelGameObject.GetComponentsInChildren<Text>().First(x => x.name == "reward");
			progressTextPanel.text = string.Empty;
			progressReward.text = string.Empty;
			completedPanelText.text = "All missions complete!";
			completedIconHidden.gameObject.SetActive(false);
			backgroundCompletedIcon.sprite = this.GreenBackgroundIcon;
			if (completedIcon != null) {
				completedIcon.gameObject.SetActive(true);
			}

			var secondPanelGameObject = achievementsPanelsGameObjects[1];
			var secondBackgroundCompletedIcon = secondPanelGameObject.GetComponentsInChildren<Image>().FirstOrDefault(x => x.name == "icon");
			var secondCompletedIcon = secondPanelGameObject.GetComponentsInChildren<Image>().FirstOrDefault(x => x.name == "completed_icon");
			var secondCompletedIconHidden = secondPanelGameObject.GetComponentsInChildren<Image>().First(x => x.name == "Image");
			var secondCompletedPanelText = secondPanelGameObject.GetComponentsInChildren<Text>().First(x => x.name == "Text");
			var secondProgressTextPanel = secondPanelGameObject.GetComponentsInChildren<Text>().First(x => x.name == "progress_text");
			var secondProgressReward = secondPanelGameObject.GetComponentsInChildren<Text>().First(x => x.name == "reward");
			secondProgressTextPanel.text = string.Empty;
			secondProgressReward.text = string.Empty;
			secondCompletedPanelText.text = "Double Fish Fry unlocked!\nGo to Shop>Upgade";
			if (secondBackgroundCompletedIcon != null) {
				secondBackgroundCompletedIcon.sprite = FishFryIcon;
			}

			if (secondCompletedIcon != null) {
				secondCompletedIcon.gameObject.SetActive(false);
			}

			secondCompletedIconHidden.gameObject.SetActive(false);
			
			achievementsPanelsGameObjects[2].SetActive(false);

			return;
		}
		
		for (int i = 0; i < achievementsPanelsGameObjects.Count(); i++) {
			var panel = achievementsPanelsGameObjects[i];
			panel.SetActive(true);
			for (int j = 0; j < panel.transform.childCount; j++) {
				panel.transform.GetChild(j).gameObject.SetActive(true);
			}
		}

		// Counts the panels filled by active achievements; panel i shows active achievement i.
		var visibleAchievementsCount = 0;

		// Initialize active achievements panels
		for (int i = 0; i < activeAchievement.Count; i++) {
			var panel = achievementsPanelsGameObjects[i];
			var completedIcon = panel.GetComponentsInChildren<Image>().FirstOrDefault(x => x.name == "completed_icon");
			var backgroundCompletedIcon = panel.GetComponentsInChildren<Image>().First(x => x.name == "icon");
			var completedPanelText = panel.GetComponentsInChildren<Text>().First(x => x.name == "Text");
			var progressTextPanel = panel.GetComponentsInChildren<Text>().First(x => x.name == "progress_text");
			var rewardText = panel.GetComponentsInChildren<Text>().First(x => x.name == "reward");

			if (completedIcon != null) {
				completedIcon.gameObject.SetActive(false);
			}

			var achievement = activeAchievement.ElementAt(i);
			backgroundCompletedIcon.sprite = achievement.GetImage();
			completedPanelText.text = achievement.GetDescription();

			// Do not show progress for dead mission or one time instance missions.
			if (achievement.GetTrigger().GetTriggerType() == SFAchievementTriggerType.LostTrigger || achievement.GetTrigger().GetLimit() == 1) {
				progressTextPanel.text = string.Empty;
			} else {
				progressTextPanel.text = achievement.GetProgression();
			}

			// Without a reward the reward text is hidden; otherwise it shows the reward quantity
			// as a number.
			if (achievement.GetReward() == null) {
				rewardText.gameObject.SetActive(false);
			} else {
				rewardText.text = string.Empty + achievement.GetReward().GetQuantity();
			}

			visibleAchievementsCount++;
		}

		var panelCount = visibleAchievementsCount;
		// Make sure we have enough room to show a completed achievement if any. Without room or
		// pending ones, the unused panels are still hidden below.
		var maxActiveAchievements = SFAchievementsManager.Instance.GetMaxNumberOfActiveAchievements();
		// Completed achievements go into the panels after the active ones, e.g. with 3 panels, 1
		// active and 1 pending: panel 0 active, panel 1 completed, panel 2 hidden since panelCount
		// ends at 2.
		if (showCompletedAchievemts && visibleAchievementsCount < maxActiveAchievements && completedAchievement.Any()) {
			for (int i = 0; i < completedAchievement.Count; i++) {
				var panel = achievementsPanelsGameObjects[visibleAchievementsCount + i];
				var achievement = completedAchievement.ElementAt(i);
				var completedIcon = panel.GetComponentsInChildren<Image>().First(x => x.name == "completed_icon");
				var backgroundCompletedIcon = panel.GetComponentsInChildren<Image>().First(x => x.name == "icon");
				var completedPanelText = panel.GetComponentsInChildren<Text>().First(x => x.name == "Text");
				var progressTextPanel = panel.GetComponentsInChildren<Text>().FirstOrDefault(x => x.name == "progress_text");
				var rewardText = panel.GetComponentsInChildren<Text>().First(x => x.name == "reward");

				backgroundCompletedIcon.sprite = achievement.GetImage();
				completedPanelText.text = achievement.GetDescription();
				if (progressTextPanel != null) {
					progressTextPanel.gameObject.SetActive(false);
				}

				if (achievement.GetReward() == null) {
					rewardText.gameObject.SetActive(false);
				} else {
					rewardText.text = string.Empty + achievement.GetReward().GetQuantity();
				}

				panelCount++;
			}
		}
		
		// Hide other panels.
		for (int i = panelCount; i < achievementsPanelsGameObjects.Count(); i++) {
			achievementsPanelsGameObjects[i].SetActive(false);
		}
	}

	private void OnAchievementCompletedHandler(SFAchievement achievement)
	{
		if (AchievedAchievementsPanel == null) {
			return;
		}

		// While a popup animation plays, the new achievement is kept for later; only the most
		// recent one is kept.
		if (_completedAnimationIsPlaying) {
			_pendingCompletedAchievement = achievement;
			return;
		}

		_completedAnimationIsPlaying = true;
		// Fires the "achieved" animation and fills the popup's icon and text from the achievement.
		CanvasAnimator.SetTrigger("achieved");
		AchievedAchievementsPanel.SetActive(true);
		
		var completedIcon = AchievedAchievementsPanel.GetComponentsInChildren<Image>().First(x => x.name == "icon");
		var completedPanelText = AchievedAchievementsPanel.GetComponentsInChildren<Text>().First(x => x.name == "Text");
		
		completedIcon.sprite = achievement.GetImage();
		completedPanelText.text = achievement.GetDescription();

		var notifier = this.CanvasAnimator.GetComponent<SFAnimatorNotifier>();
		// The canvas notifier's third action reports when the popup animation ends.
		notifier.TriggeredAction3 = CompletedAnimationFinished;
	}

	private bool _completedAnimationIsPlaying;

	private SFAchievement _pendingCompletedAchievement;

	private void CompletedAnimationFinished()
	{
		// The flag is cleared first so the re-call shows the pending achievement instead of
		// storing it again; the slot is emptied afterwards.
		_completedAnimationIsPlaying = false;
		if (_pendingCompletedAchievement != null) {
			OnAchievementCompletedHandler(_pendingCompletedAchievement);
		}

		_pendingCompletedAchievement = null;
	}

	public void OnResetAllClicked()
	{
		// Deletes all PlayerPrefs, including the saved volumes, and then quits.
		PlayerPrefs.DeleteAll();
		Application.Quit();

	}

	public void OnAllMissionsCompleted()
	{
		// Finishing every mission unlocks the first fish shake upgrade in the shop and records a
		// statistic.
		var fishFry = _shopManager.GetShopItem("fish_shake_upgrade_one");
		fishFry.UnlockItem();

		// Record game statistics
		SFStatisticsManager.GetInstance().RecordAction("COMPLETED_ALL_MISSIONS", string.Empty, 0, 0.0f);
	}

	[Serializable]
	public class Theme
	{
		public GameObject Background;
		public AudioClip ThemeMusic;
	}
}
