using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Held state of on-screen buttons, each also mapped to a key: a button is down while its key is held
/// or while a pointer presses it (from pointer down to pointer up). CheckInput reads the state once a
/// frame; IsButtonDown answers from the last read.
/// </summary>
public class SFButtonHandler
{
	public Button[] Buttons = new Button[0];

	private readonly Dictionary<Button, Mapping> _mappings = new Dictionary<Button, Mapping>();

	private readonly HashSet<Button> _pressed = new HashSet<Button>();

	private readonly HashSet<Button> _down = new HashSet<Button>();

	/// <summary>
	/// Adds pointer down and up entries to each button's EventTrigger to follow its presses.
	/// </summary>
	public void SetupButtons()
	{
		foreach (Button button in Buttons)
		{
			Button target = button;
			EventTrigger trigger = button.GetComponent<EventTrigger>();
			if (trigger == null)
			{
				trigger = button.gameObject.AddComponent<EventTrigger>();
			}

			if (trigger.delegates == null)
			{
				trigger.delegates = new List<EventTrigger.Entry>();
			}

			trigger.delegates.Add(NewEntry(EventTriggerType.PointerDown, data => _pressed.Add(target)));
			trigger.delegates.Add(NewEntry(EventTriggerType.PointerUp, data => _pressed.Remove(target)));
		}
	}

	/// <summary>
	/// Maps key to button; with shift or control set, that modifier must be held too.
	/// </summary>
	public void SetMapping(Button button, KeyCode key, bool shift, bool control)
	{
		_mappings[button] = new Mapping { Key = key, Shift = shift, Control = control };
	}

	/// <summary>
	/// Reads this frame's state and adds the indexes (in Buttons) of the buttons down to downButtons.
	/// </summary>
	public void CheckInput(List<int> downButtons)
	{
		_down.Clear();
		for (int i = 0; i < Buttons.Length; i++)
		{
			if (_pressed.Contains(Buttons[i]) || IsKeyHeld(Buttons[i]))
			{
				_down.Add(Buttons[i]);
				downButtons.Add(i);
			}
		}
	}

	public bool IsButtonDown(Button button)
	{
		return _down.Contains(button);
	}

	private bool IsKeyHeld(Button button)
	{
		Mapping mapping;
		if (!_mappings.TryGetValue(button, out mapping) || !Input.GetKey(mapping.Key))
		{
			return false;
		}

		return (!mapping.Shift || Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
			&& (!mapping.Control || Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl));
	}

	private static EventTrigger.Entry NewEntry(EventTriggerType type, UnityEngine.Events.UnityAction<BaseEventData> callback)
	{
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = type;
		entry.callback = new EventTrigger.TriggerEvent();
		entry.callback.AddListener(callback);
		return entry;
	}

	private struct Mapping
	{
		public KeyCode Key;
		public bool Shift;
		public bool Control;
	}
}
