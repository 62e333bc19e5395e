using System;
using UnityEngine;

/// <summary>
/// One point of an SFLineCreator line: its position (in the line object's space), colour and width.
/// </summary>
[Serializable]
public struct SFLinePoint
{
	public Vector3 Pos;
	public Color Color;
	public float Width;
}
