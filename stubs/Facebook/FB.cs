// Stand-in for the Facebook SDK's canvas sizing (web-page embedding); a plain stand-in, not the SDK:
// it prints what it is given.
using System.Globalization;
using UnityEngine;

/// <summary>
/// The Facebook canvas calls.
/// </summary>
public static class FB
{
	public static class Canvas
	{
		public static void SetResolution(int width, int height, bool fullscreen, int preferredFullscreenWidth, params FBScreen.Layout[] layout)
		{
			Debug.Log("[Facebook] Canvas.SetResolution(" + width + ", " + height + ", " + fullscreen + ", " + preferredFullscreenWidth
				+ (layout.Length > 0 ? ", " + string.Join(", ", (object[])layout) : string.Empty) + ")");
		}
	}
}

/// <summary>
/// Layout options for FB.Canvas.SetResolution.
/// </summary>
public static class FBScreen
{
	public class Layout
	{
		private readonly string _description;

		internal Layout(string description)
		{
			_description = description;
		}

		public override string ToString()
		{
			return _description;
		}
	}

	public static Layout CenterHorizontal()
	{
		return new Layout("CenterHorizontal");
	}

	public static Layout Top(float margin)
	{
		return new Layout("Top(" + margin.ToString(CultureInfo.InvariantCulture) + ")");
	}
}
