using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// List scrolled by dragging with all elements representing the same spacing.
/// </summary>
public class SFList : MonoBehaviour
{
	/// <summary>
	/// The items.
	/// </summary>
	public RectTransform[] Items;

	/// <summary>
	/// The scroll position.
	/// </summary>
	private float _scrollPosition = 0;

	/// <summary>
	/// The last position y.
	/// </summary>
	private float _lastPosY;

	/// <summary>
	/// Vertical gap placed above each item, in the list's local units.
	/// </summary>
	public float Spacing = 5;

	/// <summary>
	/// The total height.
	/// </summary>
	private float _totalHeight = 0;

	/// <summary>
	/// The duration of expanding.
	/// </summary>
	public float ExpandDuration = 1;

	/// <summary>
	/// The rect transform.
	/// </summary>
	private RectTransform _rectTransform;

	/// <summary>
	/// The click position.
	/// </summary>
	private Vector2 _clickPos;

	/// <summary>
	/// The expanded item.
	/// </summary>
	private Animator _expandedItem;
	
	/// <summary>
	/// The last expand time.
	/// </summary>
	private float _lastExpandTime = -1;

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		Debug.Log("testStart");
		_rectTransform = GetComponent<RectTransform>();

		//Set the scroll to drag.
		AddEventHandler(EventTriggerType.Drag, OnDrag);
		AddEventHandler(EventTriggerType.BeginDrag, OnDragStart);
		AddEventHandler(EventTriggerType.EndDrag, OnDragEnd);
		AddEventHandler(EventTriggerType.PointerDown, OnPointerDown);
		AddEventHandler(EventTriggerType.PointerUp, OnPointerUp);

		//Update the items with the defaults.
		UpdatePositions();
	}

	/// <summary>
	/// Adds the event handler.
	/// </summary>
	/// <param name="triggerType">Trigger type.</param>
	/// <param name="callback">Callback.</param>
	private void AddEventHandler(EventTriggerType triggerType, UnityEngine.Events.UnityAction<BaseEventData> callback)
	{
		EventTrigger et = GetComponent<EventTrigger>();
		if (et == null)
		{
			et = gameObject.AddComponent<EventTrigger>();
		}
	
		if (et.delegates == null)
		{
			et.delegates = new System.Collections.Generic.List<EventTrigger.Entry>();
		}

		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = triggerType;
		entry.callback = new EventTrigger.TriggerEvent();
		entry.callback.AddListener(callback);
		et.delegates.Add(entry);
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		//Catch updates when they items are animated.
		if ((Time.time-_lastExpandTime) < ExpandDuration)
		{
			// Positions are recomputed every frame for ExpandDuration seconds after an expand, so
			// rows follow the changing height of the animated item.
			UpdatePositions();
		}
	}

	/// <summary>
	/// Updates the positions.
	/// </summary>
	public void UpdatePositions()
	{
		//No items to update...
		if (Items.Length == 0) { return; }

		// Accumulates downward as a negative offset from the top. Example: Spacing 5 with items 40
		// and 60 tall places them at -5 and -50 and ends at -110.
		float totalHeight = 0;
		for (int i=0; i < Items.Length; i++)
		{
			RectTransform item = Items[i];

			//Find the biggest child.
			RectTransform[] childs = item.GetComponentsInChildren<RectTransform>();
			// An item's height is taken as the tallest RectTransform among it and its descendants.
			float maxHeight = 0;
			for (int j=0; j < childs.Length; j++)
			{
				if (childs[j].rect.height > maxHeight)
				{
					maxHeight = childs[j].rect.height;
				}
			}

			//Update the position of the item.
			totalHeight -= Spacing;
			Vector2 pos = item.anchoredPosition;
			// _scrollPosition shifts every item up by the dragged amount.
			pos.y = totalHeight + _scrollPosition;
			item.anchoredPosition = pos;
			totalHeight -= maxHeight;
		}
		// UpdatePositions can run before Start has cached the transform; items are then placed but
		// the scroll limit is left unchanged.
		if (_rectTransform == null) { return; }
		
		//Update the total height of all elements.
		_totalHeight = -totalHeight - _rectTransform.rect.height;
		// Content shorter than the view cannot scroll.
		if (_totalHeight < 0) {_totalHeight = 0;}
	}

	/// <summary>
	/// Raises the pointer down event.
	/// </summary>
	/// <param name="baseEventData">Base event data.</param>
	public void OnPointerDown(BaseEventData baseEventData)
	{
		PointerEventData ped = (PointerEventData)baseEventData;
		// The press point is stored in local space so the tap test in OnPointerUp compares like
		// with like.
		_clickPos = transform.InverseTransformPoint(ped.position);
	}


	/// <summary>
	/// Raises the pointer up event.
	/// </summary>
	/// <param name="baseEventData">Base event data.</param>
	public void OnPointerUp(BaseEventData baseEventData)
	{
		PointerEventData ped = (PointerEventData)baseEventData;

		//Quick swipes are not counted as a press.
		float d = ((Vector2)transform.InverseTransformPoint(ped.position) - _clickPos).magnitude;
		// Movement over 5 local units between press and release counts as a swipe.
		if (d > 5)
		{
			//Swipe up/down.
			return;
		}

		//Go through rect transforms to find the clicked item.
		for (int i=0; i < Items.Length; i++)
		{
			//Find animator attached to the entire item
			Animator itemAnimator = Items[i].GetComponentInChildren<Animator>();
			// The already expanded item is skipped, so tapping it again does nothing.
			if (itemAnimator == _expandedItem) { continue; }

			RectTransform[] childs = Items[i].GetComponentsInChildren<RectTransform>();
			for (int j=0; j < childs.Length; j++)
			{
             
				// Hit test uses each descendant's own rect in its local space, so taps anywhere in
				// an item's child hierarchy select it.
				if (childs[j].rect.Contains(childs[j].InverseTransformPoint(ped.position)))
				{
					//Clicked an item.

					if (itemAnimator != null)
					{
						//Collapse the expanded item.
						if (_expandedItem != null)
						{
							_expandedItem.SetBool("IsExpanded", false);
						}

						//Expand the new item
						_expandedItem = itemAnimator;
						itemAnimator.SetBool("IsExpanded", true);
						// Starts the window during which Update keeps re-laying out the items.
						_lastExpandTime = Time.time;
					}
					// Only the first item hit is handled; a hit item without an animator still
					// ends the search.
					return;
				}
			}
		}
	}

	/// <summary>
	/// Raises the drag start event.
	/// </summary>
	/// <param name="baseEventData">Base event data.</param>
	public void OnDragStart(BaseEventData baseEventData)
	{
		PointerEventData ped = (PointerEventData)baseEventData;
		
		//Remember point when dragging started.
		var localPos = transform.InverseTransformPoint(ped.position);
		_lastPosY = localPos.y;
	}

	/// <summary>
	/// Raises the drag event.
	/// </summary>
	/// <param name="baseEventData">Base event data.</param>
	public void OnDrag(BaseEventData baseEventData)
	{
		PointerEventData ped = (PointerEventData)baseEventData;
		var localPos = transform.InverseTransformPoint(ped.position);
		// Dragging up raises _scrollPosition, clamped to 0.._totalHeight.
		_scrollPosition += localPos.y-_lastPosY;
		_lastPosY = localPos.y;
		if (_scrollPosition < 0) {_scrollPosition = 0;}
		if (_scrollPosition > _totalHeight) {_scrollPosition = _totalHeight;}
		UpdatePositions();
	}

	/// <summary>
	/// Raises the drag end event.
	/// </summary>
	/// <param name="baseEventData">Base event data.</param>
	public void OnDragEnd(BaseEventData baseEventData)
	{

	}
}
