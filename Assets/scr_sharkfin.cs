/*
 * Moves a shark fin back and forth along x between the negative and positive of its starting |x|.
 * It picks a new random speed at each turn and mirrors the sprite to match its direction.
 */
using UnityEngine;

public class scr_sharkfin : MonoBehaviour {
	float limitx;
	Rigidbody2D rig;
	public float spd;

	// Use this for initialization
	void Start () {
		limitx=Mathf.Abs(transform.position.x);
		rig=GetComponent<Rigidbody2D>();
		// Speed ranges from spd/1.5 to spd*1.5; with spd = 3, between 2 and 4.5.
		rig.velocity=new Vector2(UnityEngine.Random.Range(spd/1.5f,spd*1.5f),0);
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		// Past either limit the fin is sent back the other way and its scale flips between -2 and
		// 2 to face that way.
		if(transform.position.x>limitx){
			rig.velocity=new Vector2(UnityEngine.Random.Range(-spd/1.5f,-spd*1.5f),0);
			transform.localScale=new Vector3(-2,2,2);
		}
		if(transform.position.x<-limitx){
			rig.velocity=new Vector2(UnityEngine.Random.Range(spd/1.5f,spd*1.5f),0);
			transform.localScale=new Vector3(2,2,2);
		}
	}
}
