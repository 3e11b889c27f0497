/*
 * Button handlers that report an analytics event and then open the leaderboard or achievement
 * screen through SocialServiceManager.
 */
using UnityEngine;

public class UI_RankAndAchievement : MonoBehaviour {

    public void OnLeaderboardShow()
    {
        Singleton<AnalyticsManager>.Instance.ReportAppEvent("LeaderboardClick");

        Singleton<SocialServiceManager>.Instance.ShowLeaderboardUI();
    }

    public void OnAchievementShow()
    {
        Singleton<AnalyticsManager>.Instance.ReportAppEvent("AchievementClick");
        Singleton<SocialServiceManager>.Instance.ShowAchievementUI();
    }



}
