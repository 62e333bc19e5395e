/*
 * Passes the configured activation, limit and requeue settings to the bait achievements manager
 * singleton when the component wakes.
 */
namespace Assets.Scripts
{
    public class SFBaitAchievementsConfiguration : Assets.Common.Source.Achievements.SFAchievementsConfiguration
    {
        private void Awake()
        {
            SFBaitAchievementsManager.Instance.AwakeManager(AllowActivationBeforeAllCompletion, MaxActiveAchievements, RequeueAchievements);
        }
    }
}
