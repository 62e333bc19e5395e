/*
 * Controls one jumping fish. Start picks a size, colour and launch speed aimed at the player, and
 * FixedUpdate makes it rise through the water, leap out once and fall, with optional gliding. On
 * contact, OnCollisionEnter2D either latches onto the player, taking a life and registering with
 * scr_player.AddFish, or bounces off and drains stamina. Listeners added through the Add...Handler
 * methods are told about avoided, bitten and hit fish.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

public class scr_shark : MonoBehaviour {
	public Animator anim;
	public Transform splash;
	public Transform splashbubbles;
	public ParticleSystem bubbles;
	public ParticleSystem drops;
	/// <summary>
	/// Seconds of gliding left for fish that can fly.
	/// </summary>
	float flytime=0.75f;
	public bool canfly;
	public bool canbite=true;
	public float verspeed=20;
	public bool big_shark;
	/// <summary>
	/// True until the fish first leaves the water; only then does it keep accelerating along its
	/// launch direction.
	/// </summary>
	bool speedup=true;
	bool fled=false;
	public AudioClip flysound;
	public AudioClip hitsound;
	public AudioClip[] jumpsound;
	AudioSource aud;
	public SpriteRenderer[] sprites;
	public Color[] colors;
	Rigidbody2D rig;
	public Collider2D push_collider;
	bool inwater;
	float horspd,verspd;
	bool hit=false;
	bool vertical=false;
	public Transform gfx;
	public Transform bite_effect;

	public AudioClip[] snd_bite;
	public AudioClip[] snd_splash;
	public AudioClip[] snd_divesplash;

	scr_player Player;

	// Use this for initialization
	void Start () {
		Player = FindObjectOfType<scr_player> ();

		// Fish spawned within 5 s after @global.fish_attack_time jump straight up instead of
		// aiming at the player.
		if (Time.time>@global.fish_attack_time && Time.time<@global.fish_attack_time+5) {
			vertical=true;
		}
		if(big_shark){
			transform.position=transform.position-new Vector3(0,1,0);
			@global.pref_shark=transform;
		}
		aud=GetComponent<AudioSource>();
		// Random size between 0.75 and 1.25, and vertical speed is divided by it: at size 1.25 a
		// speed of 20 becomes 16.
		float s=UnityEngine.Random.Range(0.75f,1.25f);
		if(big_shark){
			s=1;
		}
		verspeed=verspeed/s;
		if(big_shark){
			verspeed=verspeed/1.5f;
		}
		transform.localScale=new Vector3(s,s,s);
		rig=GetComponent<Rigidbody2D>();
		// Horizontal launch speed is the player's x distance. Upward speed is random between
		// verspeed/1.25 and verspeed, less a quarter of that distance, so far fish jump lower.
		horspd=scr_player.pref_player.position.x-transform.position.x;
		verspd=UnityEngine.Random.Range(verspeed/1.25f,verspeed)-Mathf.Abs(horspd)/4;
		// A big shark closer than 3 units sideways is pushed out to ±3.
		if(big_shark && Mathf.Abs(horspd)<3){
			if(horspd>0){
				horspd=3;
			}
			if(horspd<0){
				horspd=-3;
			}
		}
		if(vertical){
			horspd=UnityEngine.Random.Range(0.1f,-0.1f);
			verspd=verspeed;
		}
		// The graphics face left by default and are mirrored to face right.
		if(horspd>0){
			gfx.localScale=new Vector3(-1,1,1);
			bubbles.transform.localScale=new Vector3(-1,1,1);
		}
		rig.centerOfMass=new Vector2(0,0);
		Color color=colors[UnityEngine.Random.Range(0,colors.Length)];
		// Colours all sprites except the last two with one random colour from the palette.
		for(int i=0;i<sprites.Length-2;i++){
			sprites[i].color=color;
		}
	}

	void LateUpdate(){
		if(!hit){
			// Until it hits the player's push collider, the fish points along its velocity.
			gfx.rotation=Quaternion.FromToRotation(new Vector2(-gfx.localScale.x,0),rig.velocity);
		}
	}

	void FixedUpdate () {
		if(transform.position.y<-7){
			// Entering the water: weak gravity, half speed, and a splash only when moving down. An
			// avoided event fires only while the player is alive.
			if(inwater==false){
				rig.gravityScale=0.2f;
				rig.velocity=rig.velocity/2;
				inwater=true;
				anim.SetBool("inwater",true);
				bubbles.Play();
				drops.Stop();
				if(rig.velocity.y<0){
					Instantiate(splash, new Vector3(transform.position.x, -6.34f, 0), splash.rotation);
					Instantiate(splashbubbles,new Vector3(transform.position.x,-6.34f,0),Quaternion.FromToRotation(new Vector2(-1,0),rig.velocity));
					aud.pitch=UnityEngine.Random.Range(0.9f,1.1f);
					aud.PlayOneShot(snd_divesplash[UnityEngine.Random.Range(0,snd_divesplash.Length)],1);
					if (_fishAvoided != null && @global.lives > 0)
					{
						_fishAvoided(gameObject.name, vertical);
					}
				}
			}
			// Every step in the water adds launch speed / 300, or a small pull toward the player
			// once all lives are gone.
			if(speedup && scr_player.pref_player){
				if(@global.lives<=0){
					rig.velocity+=new Vector2(scr_player.pref_player.position.x-transform.position.x,scr_player.pref_player.position.y-transform.position.y).normalized/10;
				}
				else{
					rig.velocity+=(new Vector2(horspd,verspd))/300;
				}
			}
		}
		else {
			// Leaving the water restores strong gravity and doubles speed. speedup turns off, so
			// the fish never gathers speed again.
			if(inwater){
				if(jumpsound.Length>0){
					aud.pitch=UnityEngine.Random.Range(0.9f,1.1f);
					aud.PlayOneShot(jumpsound[UnityEngine.Random.Range(0,jumpsound.Length)],1);
				}
				rig.gravityScale=2.0f;
				anim.SetBool("inwater", false);
				inwater=false;
				speedup=false;
				rig.velocity=rig.velocity*2;
				Instantiate(splash, new Vector3(transform.position.x, -6.34f, 0), splash.rotation);
				bubbles.Stop();
				drops.Play();
				aud.pitch=UnityEngine.Random.Range(0.9f,1.1f);
				aud.PlayOneShot(snd_splash[UnityEngine.Random.Range(0,snd_splash.Length)],1);
			}
		}
		if(canfly){
			// While falling, a flying fish glides with almost no vertical speed for flytime
			// seconds. The fly sound plays once, above water.
			if(rig.velocity.y<0){
				if(flytime>0){
					if(fled==false){
						if(transform.position.y>-7){
							anim.SetBool("fly",true);
							aud.pitch=UnityEngine.Random.Range(0.9f,1.1f);
							aud.PlayOneShot(flysound,1);
							fled=true;
						}
					}
					anim.SetBool("fly",true);
					rig.velocity=new Vector2(rig.velocity.x/1.01f,-0.001f);
					flytime-=Time.fixedDeltaTime;
					if(flytime<=0){
						anim.SetBool("fly",false);
					}
				}
			}
		}
		// Fish more than 15 units below the camera are destroyed.
		if(transform.position.y < -15 + Camera.main.transform.position.y)
		{
			Destroy(gameObject);
		}
	}

	void OnCollisionEnter2D(Collision2D coll){
		// Small fish lose their Rigidbody2D after biting, so any later contact is ignored here.
		if(rig==null)
			return;
		if(canbite){
			// A bite lands unless the contact is with push_collider.
			if (!push_collider || !push_collider.IsTouching (coll.collider)) {
				aud.pitch=UnityEngine.Random.Range(0.9f,1.1f);
				aud.PlayOneShot(snd_bite[UnityEngine.Random.Range(0,snd_bite.Length)],1);
				gfx.rotation=Quaternion.FromToRotation(new Vector2(-gfx.localScale.x,0),@global.fishparent.position-transform.position);
				transform.parent=@global.fishparent;
				// Attaches the fish to the player's fish parent and moves it toward the parent's
				// origin by 0.4 to 0.5 of a unit.
				transform.localPosition-=transform.localPosition.normalized/UnityEngine.Random.Range(2.5f,2);
				Player.AddFish (this);
				if(!big_shark){
					Destroy(rig);
				}
				else{
					// A big shark is held by a hinge with both angle limits at 0, so it cannot
					// swing. It also throws the player at 1.5 times its speed.
					HingeJoint2D joint=gameObject.AddComponent<HingeJoint2D>();
					joint.connectedBody=coll.rigidbody;
					joint.anchor=transform.InverseTransformPoint(coll.transform.position);
					joint.useLimits=true;
					JointAngleLimits2D limits=new JointAngleLimits2D();
					limits.max=0;
					limits.min=0;
					joint.limits=limits;
					coll.rigidbody.velocity=rig.velocity*1.5f;
					rig.mass=rig.mass*2;
					rig.gravityScale=1;
					rig.angularVelocity=-rig.velocity.x*300;
				}
				if(@global.lives>0){
					coll.rigidbody.AddForceAtPosition(((@global.fishparent.position-transform.position).normalized)*100,transform.position,ForceMode2D.Impulse);
				}
				else{
					coll.rigidbody.AddForceAtPosition(((@global.fishparent.position-transform.position).normalized)*20,transform.position,ForceMode2D.Impulse);
				}
				// Disabling the component stops FixedUpdate and LateUpdate, so a latched fish no
				// longer moves itself.
				enabled=false;

				anim.SetBool ("bite", true);
				@global.playerhead.SetTrigger("bite");
				if (_fishBite != null)
				{
					_fishBite(gameObject.name, vertical, @global.lives == 0);
				}
				drops.Stop();
				// A small fish takes one life; a big shark takes all remaining lives.
				if(!big_shark){
					@global.lives--;
				}
				else{
					if(@global.lives>0){
						@global.lives=0;
					}
				}
				if (@global.lives == 0) {
					Player.NotifyDeath ();

				}
				for(int i=0;i<sprites.Length;i++){
					sprites[i].sortingLayerName="PlayerFish";
					// Fewer lives means a higher sorting order, so later biters draw on top. With
					// 5 sprites and 2 lives left the orders are -10 to -6.
					sprites[i].sortingOrder=i-(@global.lives*sprites.Length);
				}
			}
			else {
				anim.SetBool ("bite", true);
				@global.playerhead.SetTrigger("bite");
				hit=true;
				rig.angularVelocity=rig.velocity.x*10;
				// Stamina cost is 50 at tough level 0, 25 at level 1 and 0 at level 2.
				float toughfactor=(2f - SFShopManager.GetGoodUpgradeLevel(@global.UpgradeTough))/2f;
				@global.stamina-=50*toughfactor;
				if(@global.stamina<0){
					@global.stamina=0;
				}
				if(@global.lives>0){
					coll.rigidbody.AddForceAtPosition(((@global.fishparent.position-transform.position).normalized)*200,transform.position,ForceMode2D.Impulse);
					aud.pitch=UnityEngine.Random.Range(0.9f,1.1f);
					aud.PlayOneShot(hitsound,1);
				}

				if (_fishHit != null && @global.lives > 0)
				{
					_fishHit(gameObject.name);
				}
			}

			// The bite effect is parented to the fish parent so it moves with the player.
			GameObject eff = Instantiate(bite_effect.gameObject, coll.contacts[0].point, bite_effect.rotation);
			eff.transform.parent = @global.fishparent; // keep it together with the rest of the fish

		}else{
			// Fish that cannot bite always take the bounce path: stamina loss and a push away.
			anim.SetBool ("bite", true);
			@global.playerhead.SetTrigger("bite");
			hit=true;
			rig.angularVelocity=rig.velocity.x*10;
			float toughfactor=(2f - SFShopManager.GetGoodUpgradeLevel(@global.UpgradeTough))/2f;
			@global.stamina-=50*toughfactor;
			if(@global.stamina<0){
				@global.stamina=0;
			}
			if(@global.lives>0){
				coll.rigidbody.AddForceAtPosition(((@global.fishparent.position-transform.position).normalized)*200,transform.position,ForceMode2D.Impulse);
				aud.pitch=UnityEngine.Random.Range(0.9f,1.1f);
				aud.PlayOneShot(hitsound,1);
			}

			if (_fishHit != null && @global.lives > 0)
			{
				_fishHit(gameObject.name);
			}
			
			GameObject eff = Instantiate(bite_effect.gameObject, coll.contacts[0].point, bite_effect.rotation);
			eff.transform.parent = @global.fishparent; // keep it together with the rest of the fish
			
		}
	}

	private UnityAction<string, bool> _fishAvoided;
	/// <summary>
	/// Handlers are combined, so every handler added gets each event.
	/// </summary>
	public void AddFishAvoidedHandler (UnityAction<string, bool> handler)
	{
		if (_fishAvoided == null)
		{
			_fishAvoided = handler;
		}
		else
		{
			_fishAvoided += handler;
		}
	}
	
	private UnityAction<string> _fishHit;
	public void AddFishHitHandler (UnityAction<string> handler)
	{
		if (_fishHit == null)
		{
			_fishHit = handler;
		}
		else
		{
			_fishHit += handler;
		}
	}
	
	private UnityAction<string, bool, bool> _fishBite;
	public void AddFishBiteHandler (UnityAction<string, bool, bool> handler)
	{
		if (_fishBite == null)
		{
			_fishBite = handler;
		}
		else
		{
			_fishBite += handler;
		}
	}
}
