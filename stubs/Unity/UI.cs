// Stand-in for the Unity engine's UI (UnityEngine.UI): Text, Image, Button, ScrollRect; headless:
// they hold state, nothing is drawn. Not the engine.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}

	public class Image : Graphic
	{
		private float _fillAmount = 1;
		public Sprite sprite { get; set; }
		public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
	}

	public struct ColorBlock
	{
		public Color pressedColor { get; set; }

		public static ColorBlock defaultColorBlock => new ColorBlock { pressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1) };
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
		/// <summary>The Graphic on the same object (as the editor sets it up).</summary>
		public Image image => GetComponent<Graphic>() as Image;
		public virtual bool IsInteractable() => interactable;
	}

	/// <summary>A click runs onClick when the button is active, enabled and interactable.</summary>
	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }

		private ButtonClickedEvent _onClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick => _onClick;

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable()) onClick.Invoke();
		}
	}

	/// <summary>Plain: the view is this object's rect; verticalNormalizedPosition (1 top, 0 bottom) moves content.</summary>
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }

		public float verticalNormalizedPosition
		{
			get
			{
				if (content == null) return 0;
				Bounds(out float viewMin, out float viewHeight, out float contentMin, out float contentHeight);
				float hidden = contentHeight - viewHeight;
				return hidden <= 0 ? (viewMin > contentMin ? 1 : 0) : (viewMin - contentMin) / hidden;
			}
			set
			{
				if (content == null) return;
				Bounds(out float viewMin, out float viewHeight, out float contentMin, out float contentHeight);
				float hidden = contentHeight - viewHeight;
				if (hidden <= 0) return;
				Vector3 p = content.localPosition;
				p.y += viewMin - value * hidden - contentMin;
				content.localPosition = p;
			}
		}

		private void Bounds(out float viewMin, out float viewHeight, out float contentMin, out float contentHeight)
		{
			Vector3[] c = new Vector3[4];
			((RectTransform)transform).GetWorldCorners(c);
			viewMin = c[0].y;
			viewHeight = c[1].y - c[0].y;
			content.GetWorldCorners(c);
			contentMin = c[0].y;
			contentHeight = c[1].y - c[0].y;
		}
	}
}
