/*
 * Destroys its GameObject delay seconds after it starts.
 */
using UnityEngine;

public class scr_destroy : MonoBehaviour
{
	public float delay;
	private void Start()
	{
		Destroy(gameObject, delay);
	}
}
