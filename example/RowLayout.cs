using UnityEngine;

/// <summary>
/// The scene's layout of a list's content: its rows stand one under another from the content's
/// top, as the vertical layout group on the content lays them out in Unity.
/// </summary>
public class RowLayout : MonoBehaviour
{
	private void LateUpdate()
	{
		float top = ((RectTransform)transform).rect.yMax;
		for (int i = 0; i < transform.childCount; i++)
		{
			RectTransform row = (RectTransform)transform.GetChild(i);
			row.localPosition = new Vector3(0, top - row.rect.yMax, 0);
			top -= row.rect.height;
		}
	}
}
