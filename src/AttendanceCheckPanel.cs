/*
 * When the panel is added, it grants at most one attendance reward per calendar day. If the saved
 * last-open date is not today, it advances a 1 to 7 day counter and stamps the earlier days. It
 * then adds the coin or diamond reward for the current day and saves the new day and date.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UI_CanvasCameraPair))]
public class AttendanceCheckPanel : MonoBehaviour
{
    UI_CanvasCameraPair pair;
    public GameObject rewardItems;

    void Awake()
    {
        pair = GetComponent<UI_CanvasCameraPair>();

        pair.OnAdded += () => { StartAttendance(); };
    }

    public bool CheckAttendance()
    {
        // Only the local calendar dates are compared, so an open at any earlier time today counts
        // as already checked and returns true.
        var lastDate = (long)Singleton<GameParameter>.Instance.lastOpenDate;
        var nowDate = DateTime.Now.ToBinary();
        if (DateTime.FromBinary(nowDate).Date != DateTime.FromBinary(lastDate).Date)
            return false;

        return true;
    }

    public void StartAttendance()
    {
        if (CheckAttendance())
        {
            return;
        }
    
        var nowDate = DateTime.Now.ToBinary();
        var proccessDay = Singleton<GameParameter>.Instance.AttendanceProccessDay;
        ++proccessDay;
        // The cycle wraps after day 7, so a saved 7 becomes 1 and child 0 gets the reward.
        if (proccessDay == 8)
            proccessDay = 1;

        // Earlier days are stamped instantly while the current day animates: for day 3, children 0
        // and 1 show stamps and child 2 animates.
        for (int i = 0; i < proccessDay - 1; i++)
        {
            rewardItems.transform.GetChild(i).GetComponent<AttendanceItem>().Stamp.SetActive(true);
        }

        var rewardItem = rewardItems.transform.GetChild(proccessDay - 1).GetComponent<AttendanceItem>();
        rewardItem.StartStamp();
        if (rewardItem.rewardType == AssetType.Coin)
        {
            var PD = Singleton<GameParameter>.Instance.playerData;
            PD.Coin += rewardItem.rewardAmount;
            Singleton<LobbyUI>.Instance.UpdateAsset(AssetType.Coin);
        }
        else
        {
            var PD = Singleton<GameParameter>.Instance.playerData;
            PD.Diamond += rewardItem.rewardAmount;
            Singleton<LobbyUI>.Instance.UpdateAsset(AssetType.Diamond);
        }
        Singleton<GameParameter>.Instance.AttendanceProccessDay = proccessDay;
        Singleton<GameParameter>.Instance.lastOpenDate = (ObscuredLong)nowDate;

        Singleton<GameParameter>.Instance.SaveValues();

    }
}
