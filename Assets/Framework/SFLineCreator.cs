using UnityEngine;

/// <summary>
/// Draws a line through Points as a strip mesh in this object's MeshFilter: two vertices per point,
/// set apart across the line by the point's width and given its colour, and two triangles per
/// segment.
/// </summary>
public class SFLineCreator : MonoBehaviour
{
	public SFLinePoint[] Points = new SFLinePoint[0];

	private Mesh _mesh;

	public void UpdateMesh()
	{
		if (_mesh == null)
		{
			MeshFilter meshFilter = GetComponent<MeshFilter>();
			if (meshFilter == null)
			{
				meshFilter = gameObject.AddComponent<MeshFilter>();
			}

			_mesh = new Mesh();
			meshFilter.mesh = _mesh;
		}

		int count = Points.Length;
		Vector3[] vertices = new Vector3[count * 2];
		Color[] colors = new Color[count * 2];
		int[] triangles = new int[Mathf.Max(count - 1, 0) * 6];
		for (int i = 0; i < count; i++)
		{
			// Across is perpendicular to the direction between the point's neighbours (itself at the
			// ends), half the width long on each side.
			Vector3 along = Points[Mathf.Min(i + 1, count - 1)].Pos - Points[Mathf.Max(i - 1, 0)].Pos;
			Vector3 across = new Vector3(-along.y, along.x, 0f).normalized * (Points[i].Width / 2f);
			vertices[i * 2] = Points[i].Pos + across;
			vertices[i * 2 + 1] = Points[i].Pos - across;
			colors[i * 2] = Points[i].Color;
			colors[i * 2 + 1] = Points[i].Color;
		}

		for (int i = 0; i < count - 1; i++)
		{
			int vertex = i * 2;
			triangles[i * 6] = vertex;
			triangles[i * 6 + 1] = vertex + 2;
			triangles[i * 6 + 2] = vertex + 1;
			triangles[i * 6 + 3] = vertex + 1;
			triangles[i * 6 + 4] = vertex + 2;
			triangles[i * 6 + 5] = vertex + 3;
		}

		// Cleared first, so old triangles never point past a shorter vertex list.
		_mesh.Clear();
		_mesh.vertices = vertices;
		_mesh.colors = colors;
		_mesh.triangles = triangles;
	}
}
