using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Audio;

/// <summary>
/// Defines the expandable list.
/// </summary>
public class SFExpandableList : MonoBehaviour
{
	/// <summary>
	/// The expanded element.
	/// </summary>
	private Animator _expandedElement;
	/// <summary>
	/// The scroll rect.
	/// </summary>
	private ScrollRect _scrollRect;
	/// <summary>
	/// The duration of the expand.
	/// </summary>
	public float ExpandDuration = 0.13f;
	/// <summary>
	/// Element expandde handler that notifies other objects when an element has been expanded.
	/// </summary>
	public UnityAction<Animator> ElementExpandedHandler;
	/// <summary>
	/// Element expande finished handler.
	/// </summary>
	public UnityAction<Animator> ElementExpandedFinishedHandler;
	/// <summary>
	/// The expand sound.
	/// </summary>
	public AudioClip ExpandSound;
	/// <summary>
	/// The audio source.
	/// </summary>
	private AudioSource _audioSource;

	/// <summary>
	/// The audio mixer.
	/// </summary>
	private SFAudioMixer _audioMixer;

	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update()
	{
		// Rebuilt every frame: text and image components of rows wholly above or below the scroll
		// frame are disabled so they are not drawn, and re-enabled once any part of the row
		// overlaps the frame again.
		Vector3[] frameWorldCorners = new Vector3[4];
		_scrollRect.GetComponent<RectTransform>().GetWorldCorners(frameWorldCorners);
		float frameHeight = frameWorldCorners[1].y - frameWorldCorners[0].y;

		for (int i=0; i < _scrollRect.content.childCount; i++)
		{
			RectTransform child = (RectTransform)_scrollRect.content.GetChild(i);

			//Disable elements that are outside of the bounds.
			Vector3[] childWorldCorners = new Vector3[4];
			child.GetWorldCorners(childWorldCorners);

			bool visible = true;
			// A row whose top edge is below the frame's bottom edge lies entirely under the
			// visible area.
			if (childWorldCorners[1].y < frameWorldCorners[0].y)
			{
				visible = false;
			}
			// A row whose bottom edge is above the frame's top edge lies entirely over the visible
			// area; partial overlap keeps the row visible.
			if (childWorldCorners[0].y > frameWorldCorners[1].y)
			{
				visible = false;
			}

			//Disable rendering of clipped element.
			Text[] texts = child.gameObject.GetComponentsInChildren<Text>();
			for (int j=0; j < texts.Length; j++)
			{
				texts[j].enabled = visible;
			}
			Image[] images = child.gameObject.GetComponentsInChildren<Image>();
			for (int j = 0; j < images.Length; j++)
			{
				images[j].enabled = visible;
			}
		}
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		//Get component references.
		_scrollRect = GetComponent<ScrollRect>();
		// The mixer is optional; without it the expand sound plays through the default output.
		_audioMixer = FindObjectOfType<SFAudioMixer>();
		
		//Add event handler to the scroll rect view.
		AddEventHandler(EventTriggerType.PointerUp, OnPointerUp);

		if (ExpandSound != null)
		{
			// An audio source is added only when an expand sound is assigned, so _audioSource
			// stays null otherwise and playback is skipped.
			_audioSource = gameObject.AddComponent<AudioSource>();
			_audioSource.clip = ExpandSound;

			if (_audioMixer != null)
			{
				AudioMixerGroup[] audioMixerGroups = _audioMixer.audioMixer.FindMatchingGroups("Sound");
				// Assumes the mixer holds at least one group matching "Sound"; an empty match
				// would throw here.
				_audioSource.outputAudioMixerGroup = audioMixerGroups[0];
			}
			
			_audioSource.playOnAwake = false;
		}
	}

	/// <summary>
	/// Contracts the expanded element.
	/// </summary>
	public void ContractExpandedElement()
	{
		// Calling this with nothing expanded does nothing.
		if (_expandedElement == null) { return; }

		//Contract the expanded element.
		_expandedElement.SetBool("IsExpanded", false);
		_expandedElement = null;
	}
	
	/// <summary>
	/// Expands the element.
	/// </summary>
	/// <param name="animator">Animator.</param>
	public void ExpandElement(Animator animator)
	{
		if (animator == null) { return; }
		// Tapping the already expanded row neither replays the animation nor restarts the scroll
		// correction.
		if (animator == _expandedElement) { return; }

		//Collapse the previous expanded item.
		if (_expandedElement != null)
		{
			// Only one row is expanded at a time; the previous one is collapsed before the new one
			// is stored.
			_expandedElement.SetBool("IsExpanded", false);
		}
		_expandedElement = animator;
		animator.SetBool("IsExpanded", true);

		//Notify that an element has been expanded.
		if (ElementExpandedHandler != null)
		{
			ElementExpandedHandler(animator);
		}
		
		_scrollRect = GetComponent<ScrollRect>();
		
		//Call the scroll centering method after the animation complete.
		GetTimerManager().AddTimer(ExpandDuration, EnsureVisible, false);
	}
	
	/// <summary>
	/// Ensures the visible.
	/// </summary>
	private void EnsureVisible()
	{
		// The row may have been contracted before the timer fired.
		if (_expandedElement == null) { return; }

		//Notify on expanded finished handler.
		if (ElementExpandedFinishedHandler != null)
		{
			// Passes the element that is expanded when the timer fires, which may differ from the
			// one that started the timer if another row was tapped in between.
			ElementExpandedFinishedHandler(_expandedElement);
		}

		//Scrolls to the expanded element if it does not fit in the frame.
		Vector3[] frameWorldCorners = new Vector3[4];
		_scrollRect.GetComponent<RectTransform>().GetWorldCorners(frameWorldCorners);
		float frameHeight = frameWorldCorners[1].y - frameWorldCorners[0].y;
		
		RectTransform rect = _expandedElement.GetComponent<RectTransform>();
		Vector3[] corners = new Vector3[4];
		rect.GetWorldCorners(corners);
		
		RectTransform contentRect = _scrollRect.content.GetComponent<RectTransform>();
		Vector3[] contentCorners = new Vector3[4];
		contentRect.GetWorldCorners(contentCorners);
		
		float elementHeight = corners[1].y - corners[0].y;
		float contentHeight = contentCorners[1].y - contentCorners[0].y;

		//The elements is smaller than the frame.
		if (contentHeight <= frameHeight) { return; }

		// -1000 is a sentinel meaning "no scroll needed"; it is tested against -100 below.
		float newPosition = -1000;

		// A 30-unit margin keeps the row's edge from sitting flush against the frame edge.
		if (corners[1].y > frameWorldCorners[1].y-30)
		{
			// World-space offset is turned into a normalized scroll change by dividing by the
			// scrollable range. Example: the row's top is 50 units above the margin line and the
			// range is 500, so the position rises by 0.1.
			newPosition = _scrollRect.verticalNormalizedPosition - (frameWorldCorners[1].y-30 - corners[1].y) / (contentHeight - frameHeight);
		}

		// Runs after the top check, so when a row is too tall for both margins the bottom edge
		// wins.
		if (corners[0].y < frameWorldCorners[0].y+30)
		{
			newPosition = _scrollRect.verticalNormalizedPosition - (frameWorldCorners[0].y+30 - corners[0].y) / (contentHeight - frameHeight);
		}

		if (newPosition > -100)
		{
			// Normalized scroll must stay in 0..1; the computed shift can overshoot at either end.
			if (newPosition < 0) { newPosition = 0; }
			if (newPosition > 1) { newPosition = 1; }

			// Animates from the current position to the target over 0.1 s instead of jumping.
			GetTimerManager().AddAnimator(_scrollRect.verticalNormalizedPosition, newPosition, 0.1f, UpdateScrollValue);
		}
	}

	/// <summary>
	/// Updates the scroll value.
	/// </summary>
	/// <param name="val">Value.</param>
	public void UpdateScrollValue(float val)
	{
		_scrollRect.verticalNormalizedPosition = val;
	}

	/// <summary>
	/// Gets the timer manager.
	/// </summary>
	/// <returns>The timer manager.</returns>
	private SFTimerManager GetTimerManager()
	{
		// Reuses one timer manager per object, adding it on first use.
		SFTimerManager timerManager = GetComponent<SFTimerManager>();
		if (timerManager == null)
		{
			timerManager = gameObject.AddComponent<SFTimerManager>();
		}
		return timerManager;
	}
	
	/// <summary>
	/// Adds the event handler.
	/// </summary>
	/// <param name="triggerType">Trigger type.</param>
	/// <param name="callback">Callback.</param>
	private void AddEventHandler(EventTriggerType triggerType, UnityAction<BaseEventData> callback)
	{
		EventTrigger et = GetComponent<EventTrigger>();
		if (et == null)
		{
			et = gameObject.AddComponent<EventTrigger>();
		}
		
		// Older EventTrigger instances may have a null delegate list, so it is created before
		// appending.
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
	/// Raises the pointer up event.
	/// </summary>
	/// <param name="baseEventData">Base event data.</param>
	public void OnPointerUp(BaseEventData baseEventData)
	{

		SFDebug.Log("OnPointerUp entering method");
		PointerEventData ped = (PointerEventData)baseEventData;

		//Fast swipes are not counted as a press.
		float drag = (ped.position - ped.pressPosition).magnitude;
		// A pointer that moved more than 3% of screen height since the press is treated as a
		// scroll, not a tap. Example: on a 1920-pixel-tall screen, more than 57.6 pixels.
		if (drag > 0.03f*Screen.height) { return; }
		
		//Check with raytrace
		if (ped.pointerCurrentRaycast.gameObject == null) { return; }
		
		// The tapped object may be a nested child; the nearest Animator up the hierarchy
		// identifies the row.
		Animator animator = ped.pointerCurrentRaycast.gameObject.GetComponentInParent<Animator>();
		if (animator != null)
		{
            // Play sound when another item gets expanded
            if (animator != _expandedElement && _audioSource != null)
            {
                // The sound is played before ExpandElement so the "another item" test still sees
                // the old expanded element.
                _audioSource.Play();
            }

            ExpandElement(animator);
		}
	    else
	    {
		    SFDebug.Log("OnPointerUp animator is null");
	    }
	}

	/// <summary>
	/// Gets the expanded element.
	/// </summary>
	/// <returns>The expanded element.</returns>
	public Animator GetExpandedElement()
	{
		return _expandedElement;
	}
}
