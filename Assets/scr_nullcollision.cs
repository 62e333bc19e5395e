/*
 * Defines an empty OnCollisionEnter2D, so 2D collisions here trigger nothing.
 */
using UnityEngine;

public class scr_nullcollision : MonoBehaviour
{
	private void OnCollisionEnter2D(Collision2D coll)
	{
	}
}
