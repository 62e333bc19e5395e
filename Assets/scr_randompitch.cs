/*
 * Gives the attached AudioSource one random pitch between low_pitch and high_pitch at Start.
 */
using UnityEngine;

public class scr_randompitch : MonoBehaviour {
	public float low_pitch=0.9f;
	public float high_pitch=1.1f;

	// Use this for initialization
	void Start () {
		AudioSource sound=GetComponent<AudioSource>();
		sound.pitch=UnityEngine.Random.Range(low_pitch,high_pitch);
	}
}
