using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Defines the SFProgress Bar.
/// </summary>
public class SFProgressBar : MonoBehaviour
{
	/// <summary>
	/// The bar.
	/// </summary>
	public Image Bar;
	/// <summary>
	/// The progress text.
	/// </summary>
	public Text ProgressText;

	// Use this for initialization
	void Start
		()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}

    /// <summary>
    /// Sets the progress.
    /// </summary>
    /// <param name="progress">Progress.</param>
    public void SetProgress(int progress)
    {
        // progress is in tenths of a percent, 0..1000. Example: 455 shows "45.5%" and fills the
        // bar to 0.455.
        float percent = (float)progress / 10;
        ProgressText.text = percent.ToString("n1") + "%";
        Bar.fillAmount = progress / 1000f;
    }
}
