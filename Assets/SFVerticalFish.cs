/*
 * Spawns one fish after a delay that shortens as the run goes on. It plays bubbles as a warning
 * first, passes the new fish's scr_shark to any registered handlers, then destroys itself two
 * seconds later. Handlers must be added before the spawn fires.
 */
using System;
using UnityEngine;

public class SFVerticalFish : MonoBehaviour
{
	public ParticleSystem bubbles;
	public Transform fish;
	private bool started;
	public float delay;
	private float reducer;

    private UnityEngine.Events.UnityAction<scr_shark> _fishSpawned;

	private void Start()
	{
		// Apply a small delta to the delay so the fish are randomly distributed.
		delay += Time.time + UnityEngine.Random.Range(-0.1f, 0.1f);
	}

	private void Update()
	{
		if (reducer < 2)
		{
			// Recomputed until it reaches 2 or more, then it stops changing. A timer of 30 moves
			// the spawn 1.5 s earlier.
			reducer = (@global.timer / 20);
		}

		// Bubbles start 1.5 s before the spawn time.
		if (Time.time > delay - 1.5f - reducer && bubbles.isStopped)
		{
			bubbles.Play();
		}

        if (Time.time > delay - reducer && !started)
        {
            // With no lives left, the fish is skipped but the spawner still shuts down.
            if (@global.lives > 0)
            {
                Transform fishInstance = Instantiate(fish, transform.position, transform.rotation);

                if (_fishSpawned != null && fishInstance != null)
                {
    				_fishSpawned(fishInstance.gameObject.GetComponent<scr_shark>());
                }
            }

            bubbles.emissionRate = 0;
            // Makes the spawn happen only once.
            started = true;
            Destroy(gameObject, 2);
        }
	}

    public void AddFishSpawnedHandler(UnityEngine.Events.UnityAction<scr_shark> handler)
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
}
