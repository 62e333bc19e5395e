/*
 * A coin that is held still for a short delay, then launched with vel. It spins its graphic and
 * spawns a splash each time it crosses the water line at y -6.34. Touching a layer-11 trigger
 * makes it pull toward the player. Touching layer 9 awards a coin, plays a pickup sound whose
 * pitch rises for quick pickups in a row, and removes the coin. A coin that falls 15 units below
 * the camera is also removed.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class scr_coin : MonoBehaviour
{
	public Transform splash;
	private Vector3 rot;
	public Transform coin_pickup;
	public Transform gfx;
	[HideInInspector]
	public Vector2 vel;
	[HideInInspector]
	public float delay = 0.01f;
	private bool inwater = true;
	private bool magnet;
	private Rigidbody2D rig;
    private static float coinpitch = 1f;
	private SFShopManager _shopManager;

    private void Start()
	{
		// Random spin rate per axis, between -200 and 200 degrees per second.
		rot = new Vector3(Random.Range(200f, -200f), Random.Range(200f, -200f), Random.Range(200f, -200f));
		rig = GetComponent<Rigidbody2D>();

		_shopManager = FindObjectOfType<SFShopManager>();
    }

	private void Update()
	{
		if (delay > 0)
		{
			// Velocity is pinned at zero every frame until the delay runs out, then set to vel
			// once.
			rig.velocity = Vector2.zero;
			delay -= Time.deltaTime;

			if (delay <= 0)
			{
				delay = 0;
				rig.velocity = vel;				
			}
		}
		gfx.Rotate(rot * Time.deltaTime);
		if (transform.position.y < -15 + Camera.main.transform.position.y)
		{
			Destroy(gameObject);
		}
		// The inwater flag makes each surface crossing, up or down, spawn exactly one splash.
		if (transform.position.y > -6.34 && inwater)
		{
			inwater = false;
			Instantiate(splash, new Vector3(transform.position.x, -6.34f, 0), splash.rotation);
		}
		if (transform.position.y < -6.34 && !inwater)
		{
			inwater = true;
			Instantiate(splash, new Vector3(transform.position.x, -6.34f, 0), splash.rotation);
		}
	}

	private void FixedUpdate()
	{
		if (magnet)
		{
			// A constant force of 100 toward the player, with drag 1 to damp overshoot.
			rig.AddForce((scr_player.pref_player.transform.position - transform.position).normalized * 100);
			rig.drag = 1;
		}
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject.layer == 9)
		{
			@global.playerhead.SetTrigger("happy");
			Transform pickup = Instantiate(coin_pickup, transform.position, coin_pickup.rotation);

			// coinpitch is static and shared by all coins. A pickup 0.1 to 1.5 s after the
			// previous one raises it by 0.05, so pickups 0.5 s apart play at 1.05, then 1.10. A
			// pickup within 0.1 s leaves the pitch alone, and one after 1.5 s resets it to 1.
			if (Time.time - @global.cointime < 1.5f)
			{
				// Increase pitch if picked up within 1.5s from last pickup
                if (Time.time - @global.cointime > 0.1f)
                {
					coinpitch += 0.05f;
                    pickup.GetComponent<AudioSource>().pitch = coinpitch;
                }
			}
			else
			{
				coinpitch = 1f;
			}
	
			// Unity defers Destroy to the end of the frame, so the lines below still run.
			Destroy(gameObject);

			if (_shopManager != null)
			{
				_shopManager.AddCoins(1, true);
			}

			@global.coins ++;
			// The global coin count is also saved under "coins", separately from the shop
			// manager's count.
			PlayerPrefs.SetInt("coins", @global.coins);
			
			@global.cointime = Time.time;
		}
		else if (other.gameObject.layer == 11)
		{
			magnet = true;
		}
	}
}
