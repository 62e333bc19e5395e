using System;
using Soomla.Store;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;
using Assets.Common.Source.Achievements;
using Assets.Scripts;
using JetBrains.Annotations;
using Random = UnityEngine.Random;

public class scr_system : MonoBehaviour {

    // Gameplay elements
    public const int NumberOfVerticalFishes = 9;
    public Transform[] fishes; // Fish prefabs to be spawned in the game
	public Transform shark; // Shark prefab to be spawned in the game
	public Transform coin; // Coin prefab to be spawned in the game
    // End of gameplay elements

    // User interface elements
	public Image staminaBar, staminaBarRed; // The meters indicating the current stamina
	float staminaRedness = 0f; // Reddness value of the stamina bar as per the current stamina level
	public Button[] arrow_buttons; // The control buttons used to play the game
    // End of user interface elements

    // Sounds
	public AudioClip fish_attack; // The sound played when the vertical attack (harpoons) are about to drop
    // End of sounds

    // Various
    public bool reset; // Debug flag for convenience in easily resetting the game from the editor
    public Transform pref_player; // The player hook graphic
	public Text play_timer, best_time, uicoins; // Texts on the user interface elements to access the various score values
	public Animator timeranim, coinanim, UIanim; // The object animators on the user interface and elsewhere
	public Transform rope_parent; // The bait that pulls the fish down to the lose level - the container
	public AudioSource music; // The music object in the game scene
    public scr_loseUI lose_screen;
    public AudioClip snd_lose; // The sound played when the players reaches the lose level
	public AudioSource CoinAudioSource; // The sound played when the player earns some coins
    public ParticleSystem CoinsEffect; // The sparkle particle system graphic played when the player earns coins
	public Transform vertical_fish; // The harpoon prefab that starts falling down when the vertical attack is underway
	float timer = 2f; // Timer to control fish spawning
    float sharktimer = 10f; // Timer to control shark spawning
    float delay = 1f; // Little delay to allow for easier lining up with the fish
    private int _currentAchievementIndex; // the index of the current displayed achievement on UI
    private SFScreenSelection _screenSelection;
    public AudioSource MissionCompletedAudioSource;
    public AudioClip MissionCompletedInitialClip;
    public AudioClip[] MissionCompletedClips;
    private bool lost = false; // True if the player reached the low level so it won't happen again this game session
	float start_time; // Time when the game session began
	float fish_attack_time = 0; // Time when the vertical attack is about to drop
	float fish_attack_delay = 15f; // We don't want this to happen too often
    int attacks; // Counter for subsequent vertical attacks to speed things up
	float attack_gap = 1.5f; // Opening between the subsequent harpoons in the attack
	float coin_timer = 10f; // Pesky little coins sometimes spawn all over the place and tease the player
	int coin_strip = 1; // Strip meaning smaller series of coins that the player can 'paint' on with the Hook
	float prevtime; // The previous time value, used to control the animation of the level timer text
	int prevcoins; // Same for the coins text
	Vector3 basepos; // The base position of the players Hook when it's resting
    public GameObject TheTopScore; // The text that pops up after the top score is beaten
    private float _bestTime; // Internal property for properly managing the state of top scores
    private bool _topScoreReached; // Flag to denote that the player's currently plying the top score
    private AnimationClip _animClip; // Playing the currently running animation
    private float prev_stamina; // The previous stamina value, used to control the animation of the stamina bars
    private UnityAction<float, float, int> _recordIncreased;
    private UnityAction<scr_shark> _fishSpawned;
    private Action<float> _loseHandler;
    private AudioSource aud;
    [UsedImplicitly]
    public GameObject CompletedAchievementsPanel;

    void Start () {
        aud = GetComponent<AudioSource>();
        _currentAchievementIndex = 0;
        MissionCompletedAudioSource.clip = MissionCompletedInitialClip;
        _screenSelection = GameObject.Find("screen_selection").GetComponent<SFScreenSelection>();
        _screenSelection.AddOnThemeChangedHandler(clip =>
        {
            music.clip = clip;
                music.Play();
        });
        // The first harpoon attack comes 11.25 to 22.5 seconds after load (15 times 0.75 to 1.5),
        // and Update keeps pushing it back until the game starts.
        fish_attack_time = Time.time + fish_attack_delay * Random.Range(0.75f, 1.5f);
		if (reset) {
			PlayerPrefs.DeleteAll(); // Starts with a clean slate if debug flag is set
		}
		global.music = music; // This object is passed to the global object for access as necessary
		music.Play();
	    var shopManager = FindObjectOfType<SFShopManager>();
	    shopManager.AddBalanceChangedHandler(OnBalanceChanged);
		global.started = false;
		// The spawn timers hold absolute times from here on, so the relative starting values
		// become deadlines measured against Time.time.
		timer += Time.time;
		sharktimer += Time.time + Random.Range (0f, 2f);
		coin_timer += Time.time + Random.Range (0f, 2f);
		basepos = transform.position;
		start_time = Time.time;
		best_time.text = "" + global.GetBestTime();
        if (PlayerPrefs.HasKey("coins")) {
            global.coins = Mathf.FloorToInt(PlayerPrefs.GetInt("coins"));
        }
        prevtime = global.timer;
        prevcoins = global.coins;
		_bestTime = global.GetBestTime();
	}

    #region UI interactions

    /// <summary>
    /// Gains above 10 count up in the coin text over one second, from the old balance (amount minus
    /// amountAdded) to the new one, with sound and sparkles. Smaller changes, and every spending,
    /// just set the text.
    /// </summary>
    public void OnBalanceChanged(string currency, int amount, int amountAdded)
    {
        if (amountAdded > 10) // arbitrary
        {
            var duration = 1.0f;
            SFTimerManager.GetInstance().AddAnimator(amount - amountAdded, amount, duration, AnimateCoinText, 0f, "default", false);
            SFTimerManager.GetInstance().AddTimer(duration, AnimateCoinTextFinished, false);
            if (CoinAudioSource != null)
            {
                CoinAudioSource.Play();
            }
            if (CoinsEffect != null)
            {
                CoinsEffect.Play();
            }
        }
        else
        {
            uicoins.text = "" + amount;
        }
    }

    private void AnimateCoinText(float amount)
    {
        uicoins.text = "" + (int)amount;
    }

    /// <summary>
    /// Runs when the one-second count-up ends and stops the sound and sparkles that
    /// OnBalanceChanged started.
    /// </summary>
    private void AnimateCoinTextFinished()
    {
        if (CoinAudioSource != null)
        {
            CoinAudioSource.Stop();
        }
        if (CoinsEffect != null)
        {
            CoinsEffect.Stop();
        }
    }

    #endregion

    void Update () {

		// Before the first move, every spawn deadline is pushed forward each frame so nothing
		// spawns while the player idles. The attack time is advanced by the frame time, so its
		// countdown stays paused rather than reset.
		if (!global.started) {
			
			// The attack and timer related variable values are managed apropriately
			fish_attack_time += Time.deltaTime;
			timer = Time.time + 2f;
			sharktimer = Time.time + 15;
			coin_timer = Time.time + 10f;
			start_time = Time.time;

		} else {

			// Some annoying blinking of the trigger
			if(start_time > Time.time - Time.deltaTime*1.5f) {
				timeranim.SetTrigger("blink");
			}
		}

		// Oh the dreaded vertical fish attack gets spawned...
		if(Time.time > fish_attack_time && global.lives > 0) {
			global.fish_attack_time = Time.time;
			// The gap slot is one of indexes 2 to 6, so the opening never sits at either edge of
			// the row of nine.
			int exclude = Random.Range(2,7); // We want a little opening
			// With a gap of 1.5, the harpoons start at x = -10.75 and step 2.5 apart. The skipped
			// slot adds 2 + gap instead, so the opening widens or narrows with attack_gap.
			float offset = -10f - attack_gap/2f;
			for (int f = 0; f < NumberOfVerticalFishes; f++) {
				if(f!=exclude) {
					Transform someFish = Instantiate(vertical_fish, new Vector3(offset,-6f + transform.position.y,0f), vertical_fish.rotation);
				    if (someFish != null)
				    {
				        someFish.gameObject.GetComponent<SFVerticalFish>().AddFishSpawnedHandler(_fishSpawned);
				    }
					offset += 2.5f;
				} else {
					offset += 2f + attack_gap;
				}
			}
			// This reaches its cap of 2 at 40 seconds, so follow-up attacks come every 4.5 seconds
			// at the start and every 2.5 seconds from then on.
			float rate = Mathf.Min(global.timer/20f,2f);
			aud.PlayOneShot(fish_attack,1f);
			if(attacks<=0) {
				fish_attack_time = Time.time + fish_attack_delay * Random.Range(1f,1.5f);
				// After a long pause, round(timer/30) quick follow-ups are queued. At 65 seconds
				// that is 2, and below 15 seconds it is none.
				attacks = Mathf.RoundToInt(global.timer/30f);
			} else {
				fish_attack_time = Time.time + 4.5f - rate; // The rate of attacking speeds up
				attacks--;
			}
			// The gap shrinks by 0.01 per second of play and stays at 0 from 100 seconds on.
			attack_gap = 1.5f - global.timer/100f; // Again the gap speeds up
			if(attack_gap<0f) {
				attack_gap = 0f;
			}
		}
		
		// The timers are delayed as fish haven't got time to catch the rope as it's passing up high
		if(Time.time > global.fish_attack_time && Time.time < global.fish_attack_time + 5f) {
			timer += Time.deltaTime;
			sharktimer += Time.deltaTime;
			coin_timer += Time.deltaTime;
		}

		// Spawn a standard fish...
		if(timer < Time.time && rope_parent) {
			int fishkind = Random.Range(0,fishes.Length);
			Transform fishTransform = Instantiate(fishes[fishkind], new Vector3(Random.Range(-6f,6f),-6f + transform.position.y,0f), fishes[fishkind].rotation);
		    if (_fishSpawned != null && fishTransform != null)
		        _fishSpawned(fishTransform.gameObject.GetComponent<scr_shark>());
			if(global.lives <= 0) {
				// Once lives are gone, fish come every 0.1 to 0.3 seconds to swamp the line.
				timer = Time.time + 0.1f + Random.Range(0f,0.2f); // The game is lost, spawn all the damn fish NOW!
			} else {
				timer = Time.time + 1f + Random.Range (0f, 1f) + delay; // The game goes on...
			}
			// The extra delay drops by 0.1 per fish, so only the first ten or so fish get extra
			// spacing.
			if(delay > 0f) {
				delay -= 0.1f;
			}
		}

		// Spawn a shark as necessary
		if(sharktimer < Time.time && global.lives > 0) {
			Transform sharkTransform = Instantiate (shark, new Vector3 (Random.Range (-6f, 6f), -6f + transform.position.y, 0f), shark.rotation);
		    if (_fishSpawned != null && sharkTransform != null)
		        _fishSpawned(sharkTransform.gameObject.GetComponent<scr_shark>());
		    // Each repeller level cuts 10% off the random part only. At level 3 the next shark
		    // comes 7.5 + 0 to 5.25 seconds later, and the 7.5 second floor never shrinks.
		    var relativeSharkRepeller = 1f - 0.1f * SFShopManager.GetGoodUpgradeLevel(global.UpgradeRepeller);
			sharktimer = Time.time + 7.5f + Random.Range (0f, 7.5f) * relativeSharkRepeller;
		}

		// Spawn a coin or sequence of coins against all odds...
		if (coin_timer < Time.time && global.lives > 0) {
			Vector3 pos = new Vector3(Random.Range(-6f,6f),-6f + transform.position.y,0f);
			// Subtracting half of x aims coins spawned near an edge back toward the middle.
			Vector2 vel = new Vector2(Random.Range(5f,-5f) - pos.x/2f, Random.Range(5f,3f) + 10f);
			for(int c = 0; c < coin_strip; c++) {
				GameObject cn = Instantiate(coin, pos, coin.rotation).gameObject;
				scr_coin script = cn.GetComponent<scr_coin>();
				// Coins in a strip launch 0.2 seconds apart and are shifted sideways. With
				// coin_strip 3, the delays are 0.01, 0.21 and 0.41, and the x shifts are -1.74,
				// -0.54 and +0.66.
				script.delay = 0.01f + c*0.2f;
				cn.transform.position += new Vector3((-0.1f*coin_strip+script.delay)*6f,0f,0f);
				script.vel = vel;
			}
		    var relativeGreedySpawn = 1f - 0.1f * SFShopManager.GetGoodUpgradeLevel(global.UpgradeGreedy);
			coin_timer = Time.time + Random.Range(global.GetServerParams().MinCoinSpawnTime, global.GetServerParams().MaxCoinSpawnTime) * relativeGreedySpawn;
			// Random.Range(0,2) gives 0 or 1, so early in a game the next strip can be 0 coins,
			// and a burst then spawns nothing.
			coin_strip = Random.Range(0,2) + Mathf.FloorToInt(global.timer / global.GetServerParams().CoinStripDivider);
		}

		// Stamina replenishment...
		if (global.stamina < 100) {
			// Stamina refills at 25 per second, so it goes from empty to full in 4 seconds, and it
			// is capped at 100.
			global.stamina += 25f * Time.deltaTime;
			if(global.stamina > 100) {
				global.stamina = 100;
			}
		}

		// Red change is for clue when getting locked out
		if (prev_stamina > global.stamina) {
			staminaRedness = 1f;
		} else {
			if(staminaRedness > 0f) {
				staminaRedness -= Time.deltaTime*10;
				if(staminaRedness < 0) {
					staminaRedness = 0;
				}
			}
		}

		// Colors of the arrow buttons change to reflect the colors of the stamina bar
		var arrowColours = arrow_buttons[0].colors;
		// This reads the red bar's alpha from the previous frame, because the alpha is set further
		// down.
		arrowColours.pressedColor = Color.red * staminaBarRed.color.a + Color.yellow * (1f - staminaBarRed.color.a);
		arrow_buttons[0].colors = arrowColours;
		arrow_buttons[1].colors = arrowColours;

		// The butiful stamina bar
		staminaBarRed.color = new Color (1f, 1f, 1f, 1f - global.stamina/100f + staminaRedness/5f);
		staminaBarRed.fillAmount = global.stamina / 100;
		staminaBar.fillAmount = global.stamina / 100;
		prev_stamina = global.stamina;
	}
	
	void LateUpdate () {

        if (pref_player) { // Player exists
			Vector3 relativepos = new Vector3(pref_player.position.x/3,pref_player.position.y/2 + 1.5f,0f);
			// The camera eases a frame-rate-scaled fraction of the way toward the hook's scaled
			// position each frame, and x is then held within -3.5 to 3.5.
			transform.position -= (transform.position - (basepos + relativepos)) * Time.deltaTime;
			if(transform.position.x > 3.5f) {
				transform.position = new Vector3(3.5f,transform.position.y,transform.position.z);
			} 
			if(transform.position.x < -3.5f) {
				transform.position = new Vector3(-3.5f,transform.position.y,transform.position.z);
			} 
		}

		// Player's been losing for so long the line bends down to the game over line
        if (transform.position.y < -7.5f) {
            if (!lost) {
                if (_loseHandler != null)
                {
                    _loseHandler(global.timer);
                }
				Destroy(rope_parent.gameObject,3f); // The big destruction of the line to be replaced by a new one
                // If missions were completed, the lose music and OnGameOver wait until the reward
                // chain ends in NotifyRewardAnimationEnded. Otherwise they run right here, one
                // second after the music stops.
                var pendingAchievements = SFBaitAchievementsManager.Instance.GetPendingCompletedAchievements();
                if (pendingAchievements.Any())
                {
                    UIanim.SetBool("end_achievements", true);
                    var notifier = UIanim.GetComponentInChildren<SFAnimatorNotifier>();
                    notifier.TriggeredAction2 = NotifyCompletedAchievementsShouldBeShown;
                }
                UIanim.SetTrigger("lose"); // Lose screen animation is played out
    			lost = true;
    			scr_player.pref_player.GetComponent<Rigidbody2D>().gravityScale = 2f;
    			lose_screen.UpdateLoseScreen();
    			music.Stop();
                if (!pendingAchievements.Any())
                {   
                    music.clip = snd_lose;
                    music.loop = false;
                    music.PlayDelayed(1f);
                    SFBaitAchievementsManager.Instance.OnGameOver();
                }
			}
			// Maintain positioning no matter what
			transform.position = new Vector3(transform.position.x, -7.5f, transform.position.z);
		}

		// Good old level and player timer updating
		if (global.lives > 0) {	
            // The time is rounded to tenths, and whole numbers get ".0" added so the text keeps
            // one decimal: 12 shows as "12.0".
            float timer_disp = Mathf.Round((Time.time - start_time)*10)/10;
			string decimal_point = "";
			if(timer_disp == Mathf.Floor(timer_disp)) {
				decimal_point = ".0";
			}
			play_timer.text = "" + timer_disp + decimal_point;
			global.timer = Mathf.Round((Time.time - start_time)*10)/10;
		    // A best time of 0.5 seconds or less means no record exists yet, so there is no alert.
		    // The alert fires at most once per session.
		    if (_bestTime > 0.5 && !_topScoreReached && global.timer > _bestTime)
		    {
		        _topScoreReached = true;
		        TheTopScore.SetActive(true);
		        if (global.music != null)
		        {
		            // Music dips to half volume over 0.2 seconds while the alert plays, and
		            // NotifyAnimationEnded brings it back.
		            SFTimerManager.GetInstance().AddAnimator(global.music.volume, 0.5f, 0.2f, SetMusicVolume, 0f, "default", false);
		        }
		        TheTopScore.GetComponentInChildren<Animator>().SetTrigger("top_score_beaten");
		        var notifier = TheTopScore.GetComponentInChildren<SFAnimatorNotifier>();
		        notifier.TriggeredAction1 = NotifyAnimationEnded;
		    }
		    if (global.started && _recordIncreased != null) {
                _recordIncreased(start_time, global.timer, global.maxlives - global.lives);
            }
		}

		// Blink animation kicks in as necessary
		if(Mathf.Floor(prevtime/10) < Mathf.Floor(global.timer/10)) {
			timeranim.SetTrigger("blink");
		}
		if(prevcoins < global.coins) {
			coinanim.SetTrigger("blink");
		}
		prevtime = global.timer;
		prevcoins = global.coins;
	}

    #region Achievements

    /// <summary>
    /// An animation event calls this to show the first pending mission in panel 0. The index then
    /// points at the next one.
    /// </summary>
    private void NotifyCompletedAchievementsShouldBeShown()
    {
        MissionCompletedAudioSource.clip = MissionCompletedInitialClip;
        MissionCompletedAudioSource.Play();
        var pendingAchievements = SFBaitAchievementsManager.Instance.GetPendingCompletedAchievements();
        var panel = CompletedAchievementsPanel.transform.Find("achievementPanel 0").gameObject;
        var achievement = pendingAchievements[_currentAchievementIndex];
        _currentAchievementIndex++;
        SetUpAchievementPanel(achievement, panel);
        var notifier = UIanim.GetComponentInChildren<SFAnimatorNotifier>();
        notifier.TriggeredAction4 = NotifyRewardAnimationEnded;
    }

    /// <summary>
    /// Grants the reward for the mission just shown, at index minus 1, then either shows the next
    /// mission or ends the chain with the lose music and OnGameOver.
    /// </summary>
    private void NotifyRewardAnimationEnded()
    {
        var pendingAchievements = SFBaitAchievementsManager.Instance.GetPendingCompletedAchievements();
        var achievement = pendingAchievements[_currentAchievementIndex - 1];
        if (achievement.GetReward() != null)
        {
            StoreInventory.GiveItem(achievement.GetReward().GetVirtualItemId(), achievement.GetReward().GetQuantity());
        }
        if (pendingAchievements.Count > _currentAchievementIndex)
        {
            // Clips are picked by position in the chain, so MissionCompletedClips needs at least
            // as many entries as the pending count minus one.
            MissionCompletedAudioSource.clip = MissionCompletedClips[_currentAchievementIndex - 1];
            MissionCompletedAudioSource.Play();
            var nextAchievement = pendingAchievements[_currentAchievementIndex];
            _currentAchievementIndex++;

            SetUpAchievementPanel(nextAchievement, CompletedAchievementsPanel);
        }
        else
        {
            UIanim.SetBool("reward_achievement", true);
            SFBaitAchievementsManager.Instance.OnGameOver();

            music.clip = snd_lose;
            music.loop = false;
            music.PlayDelayed(1f);
        }
    }

    /// <summary>
    /// The panel needs child objects named exactly "icon", "Text" and "reward". First throws if one
    /// is missing.
    /// </summary>
    private void SetUpAchievementPanel(SFAchievement achievement, GameObject achievementPanel)
    {
        const string iconName = "icon";
        const string textName = "Text";
        const string rewardName = "reward";

        var icon = achievementPanel.GetComponentsInChildren<Image>().First(x => x.name == iconName);
        var text = achievementPanel.GetComponentsInChildren<Text>().First(x => x.name == textName);
        var reward = achievementPanel.GetComponentsInChildren<Text>(true).First(x => x.name == rewardName);

        icon.sprite = achievement.GetImage();
        text.text = achievement.GetDescription();
        if (achievement.GetReward() == null)
        {
            reward.gameObject.SetActive(false);
        }
        else
        {
            reward.gameObject.SetActive(true);
            reward.text = "" + achievement.GetReward().GetQuantity();
        }
    }

    private void PopulateAchievements(GameObject[] achievementsPanelsGameObjects, bool showCompletedAchievemts)
    {
        const string completedIconPanelName = "completed_icon";
        const string iconName = "icon";
        const string textName = "Text";
        const string progressTextName = "progress_text";
        const string rewardName = "reward";

        // Nothing is drawn unless there is exactly one panel per active mission slot.
        if (achievementsPanelsGameObjects == null || achievementsPanelsGameObjects.Count() != SFAchievementsManager.Instance.GetMaxNumberOfActiveAchievements()) {
            return;
        }

        var activeAchievements = SFBaitAchievementsManager.Instance.GetActiveAchievements();
        var pendingAchievements = SFBaitAchievementsManager.Instance.GetPendingCompletedAchievements();
        if (!activeAchievements.Any() && !pendingAchievements.Any()) {
            return;
        }

        for (int i = 0; i < achievementsPanelsGameObjects.Count(); i++) {
            var panel = achievementsPanelsGameObjects[i];
            panel.SetActive(true);
            for (int j = 0; j < panel.transform.childCount; j++) {
                panel.transform.GetChild(j).gameObject.SetActive(true);
            }
        }
        var panelIndex = 0;

        for (int i = 0; i < activeAchievements.Count; i++)
        {
            var panel = achievementsPanelsGameObjects[i];
            var completedIcon = panel.GetComponentsInChildren<Image>().FirstOrDefault(x => x.name == completedIconPanelName);
            var icon = panel.GetComponentsInChildren<Image>().First(x => x.name == iconName);
            var text = panel.GetComponentsInChildren<Text>().First(x => x.name == textName);
            var progressText = panel.GetComponentsInChildren<Text>().First(x => x.name == progressTextName);
            var reward = panel.GetComponentsInChildren<Text>().First(x => x.name == rewardName);
            if (completedIcon != null)
            {
                completedIcon.gameObject.SetActive(false);
            }

            var achievement = activeAchievements.ElementAt(i);
            icon.sprite = achievement.GetImage();
            text.text = achievement.GetDescription();
            // Lost triggers and one-step missions show no progress text.
            if (achievement.GetTrigger().GetTriggerType() == SFAchievementTriggerType.LostTrigger || achievement.GetTrigger().GetLimit() == 1)
            {
                progressText.text = "";
            }
            else
            {
                progressText.text = achievement.GetProgression();
            }
            if (achievement.GetReward() == null)
            {
                reward.gameObject.SetActive(false);
            }
            else
            {
                reward.text = "" + achievement.GetReward().GetQuantity();
            }

            panelIndex++;
        }

        var totalAchievements = panelIndex;

        if (showCompletedAchievemts)
        {
            if (panelIndex >= SFAchievementsManager.Instance.GetMaxNumberOfActiveAchievements())
            {
                return;
            }
            if (!pendingAchievements.Any())
            {
                return;
            }
            for (int i = 0; i < pendingAchievements.Count; i++)
            {
                // Completed missions fill the panels after the active ones. This indexing needs
                // the active and pending counts together to fit within the panel count.
                var panel = achievementsPanelsGameObjects[panelIndex + i];
                var achievement = pendingAchievements.ElementAt(i);
                var completedIcon = panel.GetComponentsInChildren<Image>().First(x => x.name == completedIconPanelName);
                var icon = panel.GetComponentsInChildren<Image>().First(x => x.name == iconName);
                var text = panel.GetComponentsInChildren<Text>().First(x => x.name == textName);
                var progressText = panel.GetComponentsInChildren<Text>().First(x => x.name == progressTextName);
                var reward = panel.GetComponentsInChildren<Text>().First(x => x.name == rewardName);

                icon.sprite = achievement.GetImage();
                text.text = achievement.GetDescription();
                progressText.gameObject.SetActive(false);
                if (achievement.GetReward() == null)
                {
                    reward.gameObject.SetActive(false);
                }
                else
                {
                    reward.text = "" + achievement.GetReward().GetQuantity();
                }

                totalAchievements++;
            }
        }

        // Any panel left unfilled is hidden.
        for (int i = totalAchievements; i < achievementsPanelsGameObjects.Count(); i++)
        {
            achievementsPanelsGameObjects[i].SetActive(false);
        }
    }

    #endregion

    // Controls the reduction of music volume as the top score has been played out
    private void SetMusicVolume(float vol) {
		if(global.music != null) {
			global.music.volume = vol;
		}
	}

	// Animations on events
    private void NotifyAnimationEnded()
    {
		TheTopScore.SetActive(false);
		SFTimerManager.GetInstance().AddAnimator(0.5f, 1f, 0.2f, SetMusicVolume, 0f, "default", false);
	}

	public void OnShopButtonClicked()
    {
        Application.LoadLevel("shop");
    }

    /// <summary>
    /// Handlers are chained, so each one added is called in turn. The same handler added twice runs
    /// twice.
    /// </summary>
    public void AddRecordIncreasedHandler(UnityAction<float, float, int> handler)
    {
        if (_recordIncreased == null)
        {
            _recordIncreased = handler;
        }
        else
        {
            _recordIncreased += handler;
        }
    }

    public void AddFishSpawnedHandler(UnityAction<scr_shark> handler)
    {
        if (_fishSpawned == null)
        {
            _fishSpawned = handler;
        }
        else
        {
            _fishSpawned += handler;
        }
    }

    public void AddLoseHandler(Action<float> handler)
    {
        if (_loseHandler == null)
        {
            _loseHandler = handler;
        }
        else
        {
            _loseHandler += handler;
        }
    }
}
