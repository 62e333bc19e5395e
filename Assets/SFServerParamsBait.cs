/*
 * Holds tunable gameplay, sharing and tip parameters with built-in defaults, and overwrites them
 * from remote config when LoadParamsFromConfig runs. Each GetValue call writes into its field by
 * reference, so the declared values are what callers see until loading replaces them. Tips are
 * read as a count followed by numbered keys, and they replace the default array as a whole.
 */
using JetBrains.Annotations;
using System.Collections.Generic;
using UnityEngine;
using Soomla;

public class SFServerParamsBait : SFServerParams
{
    public float MinCoinSpawnTime = 9f;
    public float MaxCoinSpawnTime = 15f;
    public float CoinStripDivider = 15f;

    public float MagnetRadiusPerLevel = 0.8f;
    public string FacebookPostImageUrl = "https://images.example/post.jpg";
    public string FacebookPostLink = "https://page.example/game";

    public string LeaderBoardId = "LEADERBOARD_ID_PLACEHOLDER";

    /// <summary>
    /// The tip manager subtracts these two from one random value in turn. With 0.4 and 0.3, a lose
    /// screen with no forced or rate dialog shows an upgrade tip 40% of the time, an offer 30% of
    /// the time, and nothing otherwise.
    /// </summary>
    public float TipRandomChance = 0.4f;
    public float OfferRandomChance = 0.3f;
    /// <summary>
    /// The lose screen shows one entry of this array at random. It is replaced only by the config
    /// tips below.
    /// </summary>
    public string[] Tips = new string[] { 
        "Visit the Shop to upgrade your turtle and survive longer!",
        "Want a fresh new look? Customize your turtle at the Shop!",
        "Not enough coins? Visit the Shop to earn FREE coins!",
        "Get the \"Pump Up\" upgrade at the Shop, to withstand more fish attacks!",
        "The longer you survive, the more coins appear!",
        "Avoid long pressing on swing buttons as it consumes all your stamina!",
        "Visit the Shop to dress up your turtle and share funny snapshots on FB!",
        "Join the leaderboards to beating your friends' scores!",
        "Avoid long pressing on swing buttons as it consumes all your stamina!",
        "Visit the Shop to dress up your turtle and share funny snapshots on FB!",
        "Join the leaderboards to beating your friends' scores!"


    };

    public override void LoadParamsFromConfig()
    {
        base.LoadParamsFromConfig();

        GetValue("ParamMinCoinSpawnTime", ref MinCoinSpawnTime);
        GetValue("ParamMaxCoinSpawnTime", ref MaxCoinSpawnTime);
        GetValue("ParamCoinStripDivider", ref CoinStripDivider);
        GetValue("ParamFacebookPostImageUrl", ref FacebookPostImageUrl);
        GetValue("ParamMagnetRadiusPerLevel", ref MagnetRadiusPerLevel);
        GetValue("ParamLeaderBoardId", ref LeaderBoardId);
        GetValue("ParamFacebookPostLink", ref FacebookPostLink);

        GetValue("ParamTipRandomChance", ref TipRandomChance);
        GetValue("ParamOfferRandomChance", ref OfferRandomChance);

        // Starts at -1 so that, unless config supplies a positive count, the block below is
        // skipped and the default Tips stay.
        int numTips = -1;
        GetValue("ParamNumTips", ref numTips);
        if (numTips > 0)
        {
            List<string> tips = new List<string>();
            for (int i = 0; i < numTips; ++i)
            {
                string tip = string.Empty;
                // Tip keys are numbered from 1, so a count of 3 reads ParamTip1 to ParamTip3.
                GetValue("ParamTip" + (i + 1), ref tip);
                // Blank entries are dropped, so a count of 3 with ParamTip2 blank yields two tips.
                if (tip.Length > 0)
                {
                    tips.Add(tip);
                }
            }

            // Tips is replaced only if at least one entry is non-empty, so it never becomes an
            // empty array, which the lose screen's random index into Tips relies on.
            if (tips.Count > 0)
            {
                Tips = tips.ToArray();
            }

        }
    }
}
