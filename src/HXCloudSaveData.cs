/*
 * Serializable snapshot of currencies, score, progress, pet choices and attendance state for cloud
 * saving.
 */
using UnityEngine;

[System.Serializable]
public class HXCloudSaveData
{
    public int Golds;
    public int Gems;
    public int HighScore;
    public int BuildData; //클라우드 저장시 필요한 내용이 없음.

    public int ProgressData;

    public int SelectedPetId;

    public string saveDate; // 저장날짜

    public string attendanceCheckDate;
    public int attendanceProccessDay;

    public int[] OwnPets = new int[2];
}
