using UnityEngine;

/// <summary>
/// Pins the object to its starting local position after all Update and animation changes each
/// frame.
/// </summary>
public class scr_positionHolder : MonoBehaviour {

	private Vector3 basePos;

	// Use this for initialization
	void Start () {
		basePos = transform.localPosition;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		transform.localPosition = basePos;
	}
}
