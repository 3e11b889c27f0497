/*
 * One day's reward slot shows its amount with digit grouping. When asked, it reveals its stamp
 * after one second and scales it down from ten times size over one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AttendanceItem : MonoBehaviour
{
    public AssetType rewardType;
    public int rewardAmount;

    public Text RewardText;
    
    public GameObject Stamp;

    // Start is called before the first frame update
    void Start()
    {
        RewardText.text = rewardAmount.ToString("N0");
    }

    public void StartStamp()
    {
        StartCoroutine(Stamping());
    }

    IEnumerator Stamping()
    {
        yield return new WaitForSeconds(1);

        Stamp.SetActive(true);
        iTween.ScaleFrom(Stamp.gameObject, iTween.Hash("scale", Vector3.one * 10, "time", 1f));
    }
}
