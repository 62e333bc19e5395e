/*
 * Scrolls the renderer's main texture offset by scroll per second.
 */
using UnityEngine;

public class scr_UVscroll : MonoBehaviour
{
	public Vector2 scroll;
	public Renderer ren;
	private void LateUpdate()
	{
		ren.material.mainTextureOffset += (scroll * Time.deltaTime);
	}
}
