/*
 * Drives the rope-swinging player. Start turns shop upgrade levels into shared @global values
 * (lives, stamina, swing power, magnet radius) and maps the left and right buttons. Update polls
 * input, and FixedUpdate turns held buttons into sideways impulses paid for with stamina. After
 * death, FixedUpdate releases the rope and lets the body sink. It also picks voice lines by
 * comparing lives and coins with the values saved at the end of the previous step. scr_shark calls
 * AddFish when a fish latches on and NotifyDeath when lives reach zero. OnShakeOffButtonPressed
 * spends a shop item to knock one latched fish off and give back a life.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class scr_player : MonoBehaviour {

	public Animator head_anim;

	/// <summary>
	/// Set to this transform in Start; scr_shark reads it to aim each jump at the player.
	/// </summary>
	public static Transform pref_player;

	public Transform playerPuller;
	public Transform constraint;
	public Rigidbody2D rope;

	public Transform fishparent;
	public ParticleSystem bubbles;
	public Transform directions;
	public Transform KeyboardDirections;
	public Transform big_splash;

	public AudioSource aud;
	public AudioClip[] voice_happy;
	public AudioClip[] voice_hurt;
	public AudioClip voice_die;
	public AudioClip[] voice_underwater;
	public AudioClip[] ropesound;
	public AudioClip[] idlevoice;
	public AudioClip[] voice_shark;
	bool shark;
	/// <summary>
	/// Earliest Time.time at which the next rope creak may play; the idle voice timer below works
	/// the same way.
	/// </summary>
	float rsound_time=0;
	float ivoice_time;
	bool pulling=false;
	bool inwater=false;
	/// <summary>
	/// Time of the last happy voice, used to play it at most once every half second.
	/// </summary>
	float happytime=0;

	/// <summary>
	/// Values of lives and coins at the end of the previous FixedUpdate; comparing them with the
	/// current ones reveals hits and pickups made elsewhere.
	/// </summary>
	int prevlives;
	int prevcoins;
	private Vector2 touch;
	private Vector2 prevTouch;
	private int prevTouchCount = 0;
	private Vector2 touchDelta;
	Rigidbody2D rig;

	public Button LeftButton;
	public Button RightButton;
	public Button FishShakeButon;
	/// <summary>
	/// Fish currently latched onto the player, in bite order; AddFish appends, and the shake-off
	/// removes one at random.
	/// </summary>
	public List<scr_shark> Fish = new List<scr_shark>();
	public CircleCollider2D MagnetCollider;
	/// <summary>
	/// Shake-offs used this round, checked against the shake upgrade level.
	/// </summary>
	private int _numFishShakesUsed = 0;
	public GameObject ZapEffect;

	private SFButtonHandler _buttonHandler = new SFButtonHandler();

	// Use this for initialization
	void Start () {
		string[] upgradeKeys = new string[] { @global.UpgradeExtraFish, @global.UpgradeStamina, @global.UpgradeCoinMagnet, @global.UpgradeRepeller, @global.UpgradeTough, @global.UpgradeSwing, @global.UpgradeGreedy };
		foreach (string upgradeKey in upgradeKeys)
		{
			SFDebug.Log(upgradeKey + " current upgade level=" + SFShopManager.GetGoodUpgradeLevel(upgradeKey));
		}

		// Example: extra-fish level 2 gives 5 lives, or 6 with the friend reward below.
		@global.maxlives = 3 + SFShopManager.GetGoodUpgradeLevel (@global.UpgradeExtraFish);
		// Give a small boost to players who got here via a friend invite
		bool extraFish = (SFShopManager.GetItemBalance ("friend_reward_extra_fish") > 0);
		if (extraFish)
		{
			@global.maxlives++;
		}

		if (MagnetCollider != null)
		{
			MagnetCollider.radius = 0.8f + SFShopManager.GetGoodUpgradeLevel(@global.UpgradeCoinMagnet) * @global.GetServerParams().MagnetRadiusPerLevel;
		}

		prevlives=@global.lives;
		prevcoins=@global.coins;
		@global.playerhead=head_anim;
		GetComponent<Rigidbody2D> ().velocity = new Vector2 (UnityEngine.Random.Range (2f, -2f), 0);
		pref_player = transform;
		rig = GetComponent<Rigidbody2D> ();
		// Example: stamina level 3 starts the round at 130.
		@global.stamina = 100 + SFShopManager.GetGoodUpgradeLevel (@global.UpgradeStamina) * 10;
		@global.lives = @global.maxlives;
		@global.fishparent = fishparent;
		// Impulse per physics step while a button is held; swing level 2 gives 8 * 1.2 = 9.6.
		@global.player_power=8*(1 + 0.1f*SFShopManager.GetGoodUpgradeLevel(@global.UpgradeSwing));



		_buttonHandler.Buttons = new Button[] { LeftButton, RightButton };
		_buttonHandler.SetupButtons ();

		// Keys A and D act as the on-screen buttons.
		_buttonHandler.SetMapping (LeftButton, KeyCode.A, false, false);
		_buttonHandler.SetMapping (RightButton, KeyCode.D, false, false);

		FishShakeButon.interactable = false;  // will be activated by the first Fish that gets jumped by the player
		FishShakeButon.gameObject.SetActive (true);
		Text t = FishShakeButon.GetComponentInChildren<Text> ();
		// The label shows how many shake-offs the player owns.
		t.text = "" + SFShopManager.GetItemBalance ("fish_shake");
	}


	void Update () {
		// Button state is polled every frame here, and FixedUpdate reads it through IsButtonDown.
		_buttonHandler.CheckInput (new List<int> ());
	}

	void FixedUpdate () {
		if (@global.lives > 0) {
			if (_buttonHandler.IsButtonDown (LeftButton) || _buttonHandler.IsButtonDown (RightButton)
			) {
				// The first press removes the instruction overlays, marks the game started and
				// unpauses. Destroyed Unity objects test as false, so this runs once.
				if (directions) {
					Destroy (directions.gameObject);
					@global.started = true;
					SFTimeKeeping.GetInstance().SetPaused(false);
				}
				if (KeyboardDirections) {
					Destroy (KeyboardDirections.gameObject);
				}
			}
			if (_buttonHandler.IsButtonDown (RightButton) || _buttonHandler.IsButtonDown (LeftButton)
			) {
				// Drains 75 stamina per second while either button is held; 100 stamina falls
				// below the cutoff of 5 after about 1.27 s.
				@global.stamina -= 75 * Time.fixedDeltaTime;
			}
			// Impulses are only added below 10 units/s of horizontal speed and above 5 stamina.
			// Holding both buttons adds opposite impulses that cancel out.
			if (Mathf.Abs (rig.velocity.x) < 10 && @global.stamina > 5) {
				bool pressedAnything = false;
				if (_buttonHandler.IsButtonDown (RightButton)) {
					rig.AddForce (new Vector2 (@global.player_power, 0), ForceMode2D.Impulse);
					pressedAnything = true;
				}
				if (_buttonHandler.IsButtonDown (LeftButton)) {
					rig.AddForce (new Vector2 (-@global.player_power, 0), ForceMode2D.Impulse);
					pressedAnything = true;
				}

				// Playing at the very edge of the area ended with the player spinning wildly. Mitigate that
				if (Mathf.Abs (transform.position.x) > 7)
				{
					rig.velocity = new Vector2 (rig.velocity.x/2, rig.velocity.y);
				}
			}
			if (@global.stamina < 0) {
				@global.stamina = 0;
			}
		} else {
			// After death the rope becomes dynamic and its constraint is destroyed, so the player
			// falls. The isKinematic test keeps this to a single run.
			if(rope.isKinematic){
				rope.isKinematic=false;
				Destroy(constraint.gameObject);
			}
			// Below y = -7 the body counts as under water: heavy drag, stopped velocity, bubbles
			// and one splash at the surface (-6.34). The inwater flag prevents repeats.
			if(transform.position.y<-7 && !inwater){
				bubbles.Play();
				rig.drag=5;
				rig.velocity=new Vector2(0,0);
				inwater=true;
				Instantiate(big_splash,new Vector3(transform.position.x,-6.34f,0),big_splash.rotation);
				aud.PlayOneShot(voice_underwater[UnityEngine.Random.Range(0,voice_underwater.Length)],1);
			}
		}

		// The rope creak only plays while swinging faster than 2 units/s, then waits 1.5–6 s. The
		// idle voice below waits 3–12 s.
		if(rsound_time<Time.time){
			if(Mathf.Abs(rig.velocity.x)>2){
				aud.pitch=UnityEngine.Random.Range(0.8f,1.2f);
				aud.PlayOneShot(ropesound[UnityEngine.Random.Range(0,ropesound.Length)],1);
				rsound_time=Time.time+UnityEngine.Random.Range(1.5f,6);
			}
		}

		if(ivoice_time<Time.time){
			if(Mathf.Abs(rig.velocity.x)>2){
				aud.pitch=UnityEngine.Random.Range(0.9f,1.1f);
				aud.PlayOneShot(idlevoice[UnityEngine.Random.Range(0,idlevoice.Length)],1);
				ivoice_time=Time.time+UnityEngine.Random.Range(3f,12f);
			}
		}

		// A lost life plays the hurt voice only while the player survives; the last life plays
		// voice_die instead.
		if(prevlives>@global.lives && @global.lives>0){
			aud.pitch=UnityEngine.Random.Range(0.9f,1.1f);
			aud.PlayOneShot(voice_hurt[UnityEngine.Random.Range(0,voice_hurt.Length)],1);
		}
		// Any coin increase while alive plays a happy voice, at most once every 0.5 s.
		if(@global.lives>0 && prevcoins<@global.coins && Time.time-happytime>0.5f){
			aud.pitch=UnityEngine.Random.Range(0.9f,1.1f);
			aud.PlayOneShot(voice_happy[UnityEngine.Random.Range(0,voice_happy.Length)],1);
			happytime=Time.time;
		}
		if(@global.lives==0 && prevlives>0){
			aud.pitch=UnityEngine.Random.Range(0.9f,1.1f);
			aud.PlayOneShot(voice_die,1);
		}

		// These snapshots must be taken last, so the next step compares against this step's
		// values.
		prevlives=@global.lives;
		prevcoins=@global.coins;
	}

	public void OnDirectionsClicked () {
	}

	/// <summary>
	/// Removes one random latched fish, returns one life, and turns the fish into a dark
	/// free-falling body. It consumes one shop item and may disable the button afterwards.
	/// </summary>
	public void OnShakeOffButtonPressed () {
		if (Fish.Count == 0)
		{
			return;
		}

		if (@global.lives <= 0)
		{
			// If the player is dead then Fish aren't attacking, there's no point in letting
			// them shake any hungry fish off
			return;
		}

		// The button is disabled once the count of shakes used goes above this level. So level 0
		// allows one shake per round and level 1 allows two.
		int numFishShakesAllowed = SFShopManager.GetGoodUpgradeLevel ("fish_shake_upgrade");

		int balance = SFShopManager.GetItemBalance ("fish_shake");
		if (balance <= 0) {
			return;
		}
		int randomIndex = UnityEngine.Random.Range (0, Fish.Count);
		scr_shark selectedFish = Fish [randomIndex];
		Fish.RemoveAt (randomIndex);

		// Give the player another life for the dead Shark
		@global.lives++;

		// Unparenting and adding a Rigidbody2D below lets the fish fall away under physics, apart
		// from the player.
		selectedFish.transform.parent = null;
		if (ZapEffect != null) {
			GameObject g = Instantiate (ZapEffect, selectedFish.transform.position, selectedFish.transform.rotation);
			g.transform.parent = selectedFish.transform;
			var anim = selectedFish.GetComponentInChildren<Animator>();
			if (anim != null)
			{
				// Disable Animator (otherwise it keeps changing the color of the fish)
				Destroy (anim);
			}

			SpriteRenderer[] _parts = selectedFish.GetComponentsInChildren<SpriteRenderer>();
			foreach (var part in _parts)
			{
				// Make black easily. This algorithm lets the color of fish like Pink Ninja
				// bleed through.
				part.color = new Color (0.3f, 0.3f, 0.3f);
			}
		}
		selectedFish.gameObject.AddComponent<Rigidbody2D>();

		// Takes one item from the shop and updates the local copy of the balance to match, so the
		// label needs no new lookup.
		SFShopManager.TakeItem ("fish_shake", 1);
		balance--;

		Text t = FishShakeButon.GetComponentInChildren<Text> ();
		t.text = "" + balance;

		_numFishShakesUsed++;

		if (Fish.Count == 0)
		{
			this.FishShakeButon.interactable = false;
		}
		if (_numFishShakesUsed > numFishShakesAllowed)
		{
			// Until there's a reason to give the player more than on of these per round,
			// don't let them activate it multiple times
			this.FishShakeButon.interactable = false;
		}
		// With no items left, the tip manager is made to show its fish-fry tip and the button
		// stays off.
		if (balance <= 0) {

			var tipManager = FindObjectOfType<SFTipManager> ();
			tipManager.ForceFishFryTip = true;
			this.FishShakeButon.interactable = false;
		}
	}

	/// <summary>
	/// Registers a biting fish. The button turns on only when the first fish arrives, the shake
	/// limit is not yet used up and the player owns at least one shake-off; later fish are just
	/// appended.
	/// </summary>
	public void AddFish(scr_shark fish)
	{
		int numFishShakesAllowed = SFShopManager.GetGoodUpgradeLevel ("fish_shake_upgrade");

		int balance = SFShopManager.GetItemBalance ("fish_shake");
		if ((Fish.Count == 0) && (!FishShakeButon.interactable) && _numFishShakesUsed <= numFishShakesAllowed && balance > 0)
		{
			this.FishShakeButon.interactable = true;
		}
		Fish.Add(fish);
	}

	/// <summary>
	/// Called by scr_shark when lives reach zero, so no shake-off can be used after death.
	/// </summary>
	public void NotifyDeath (){
		if (FishShakeButon.gameObject.activeSelf && FishShakeButon.interactable) {
			FishShakeButon.interactable = false;
		}
	}
}
