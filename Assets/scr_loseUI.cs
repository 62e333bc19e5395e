/*
 * Fills the lose screen when UpdateLoseScreen is called. It stops offer checks, pauses time, picks
 * a title for the time reached, shows the current and best times and saves a new best. It also
 * shows a random server tip and requests the leaderboard rank asynchronously. When the parent
 * animator notifier fires, EnableSocialButtons turns on the social buttons and lets the tip
 * manager choose a tip, rate or offer dialog.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class scr_loseUI : MonoBehaviour
{
	public GameObject[] titles;
	public float[] title_times;
	public string[] tips;

	public Text CurrentTimeText;
	public Text BestTimeText;
	public Button LeaderBoardsButton;
	public Text bestTimeTitle;
	public Text tipsText;
	public Text RankText;

	public void Start()
	{
		// Setup animation end callback
		SFAnimatorNotifier animatorNotifier = GetComponentInParent<SFAnimatorNotifier>();
		if (animatorNotifier != null)
		{
			animatorNotifier.TriggeredAction1 = EnableSocialButtons;
		}
	}

    public void UpdateLoseScreen()
    {
		// ensure the SFOfferManager does not interfere with our tip system
		SFOfferManager offerWallManager = FindObjectOfType<SFOfferManager>();
		offerWallManager.SkipOfferCheck = true;

		// Stop the time
		SFTimeKeeping.GetInstance().SetPaused(true);

        int title_index = 0;
		// title_times runs in parallel with titles. The last index whose time is below the timer
		// wins, so times {0, 30, 60} with a timer of 45 pick index 1. If none qualify, index 0 is
		// used.
		for (int i = 0; i < titles.Length; i++)
		{
			titles[i].SetActive(false);
			if (title_times[i] < @global.timer)
			{
				title_index = i;
			}
        }

        titles[title_index].SetActive(true);
		CurrentTimeText.text = string.Empty + @global.timer;

		float bestTime = @global.GetBestTime();
		// Only a strictly greater time counts as a new best, so a tie keeps "Best Time:".
		if (@global.timer > bestTime)
		{
			bestTimeTitle.text = "New Hiscore!";
			bestTime = @global.timer;
			@global.SetBestTime(bestTime);
		}
		else
		{
            bestTimeTitle.text = "Best Time:";

		}

		BestTimeText.text = string.Empty + bestTime;

		tipsText.text = @global.GetServerParams().Tips[UnityEngine.Random.Range(0, @global.GetServerParams().Tips.Length)];

		SFLeaderBoards leaderBoards = FindObjectOfType<SFLeaderBoards>();
		// Reads the stored best, which was just updated if a new record was set. The callback may
		// run later, and a rank of -1 is shown as "-".
		leaderBoards.RequestRank(@global.GetBestTime(), (result, rank, count, inLeaderboards) => 
		{
			if (RankText != null)
			{
				if (rank == -1)
				{
					RankText.text = "-";
				}
				else
				{
					RankText.text = string.Empty + rank;
				}
			}

			// The leaderboard button is enabled only when the rank request succeeded.
			LeaderBoardsButton.interactable = result;
		}
		);
    }


	public void EnableSocialButtons()
	{
		SFScreenSelection screenSelection = FindObjectOfType<SFScreenSelection>();
		if (screenSelection != null)
		{
			screenSelection.EnableSocialButtons();
		}

		SFTipManager tipManager = FindObjectOfType<SFTipManager>();
		if (tipManager != null)
		{
			tipManager.NotifyLoseScreenDisplayed();
		}
	}
}
