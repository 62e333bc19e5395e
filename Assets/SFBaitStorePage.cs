using UnityEngine;

/// <summary>
/// One store page, with a tint that SFBaitStore blends the background toward.
/// </summary>
public class SFBaitStorePage : MonoBehaviour {

	public GameObject[] Buttons;

	/// <summary>
	/// "Original" lists that are modified or swapped when buttons are pressed.
	/// </summary>
	public GameObject[] ItemLists;

	/// <summary>
	/// Index of currently selected list.
	/// This is used to toggle between the texts in buttons when they are pressed.
	/// </summary>
	private int _currentSelectedListIndex;

	public Color PageColor = Color.white; 
	public Color AlternatePageColor = Color.white; 

	public Color GetPageColor()
	{
		// Index 0 uses PageColor. Any other list index uses AlternatePageColor.
		if (_currentSelectedListIndex == 0)
		{
			return PageColor;
		}

		return AlternatePageColor;
	}

	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start () {


	}

	/// <summary>
	/// Swaps the list.
	/// </summary>
	public void SwapList()
	{	
		// Shows the next list (the first after the last) and its button, hiding the others.
		_currentSelectedListIndex = (_currentSelectedListIndex + 1) % ItemLists.Length;
		for (int i = 0; i < ItemLists.Length; i++)
		{
			ItemLists[i].SetActive(i == _currentSelectedListIndex);
			Buttons[i].SetActive(i == _currentSelectedListIndex);
		}
	}
}
