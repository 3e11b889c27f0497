/*
 * Signs the local user in to the platform's social service at start and keeps this object across
 * scene loads. A successful sign-in copies the user's id and nickname into GameParameter, marks
 * the service as Google Play, and saves that choice to PlayerPrefs. CloudSave and CloudLoad both
 * go through SaveRestore, which reports false at once when no user is signed in.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using System;

public class GooglePlayManager : Singleton<GooglePlayManager>
{ 
    public Text resultText;
    public Text nameText;
    public RawImage picture;
    DateTime startTime;
    List<byte> DataList = new List<byte>();

    void Awake()
    {
        
    }

    void OnBannerLoaded(object sender, EventArgs args)
    {

    }

    protected override void Start()
    {
        base.Start();
        startTime = DateTime.Now;
        // This call keeps the manager alive through scene loads.
        DontDestroyOnLoad(this.gameObject);
        //Login
        OnInitService();
    }

    public void CloseCallBack(System.Object sender, EventArgs args)
    {
       
    }

    public void OnInitService()
    {
        Social.localUser.Authenticate(LoginCallBack);
    }

    void LoginCallBack(bool result)
    {
        // On failure, GameParameter and PlayerPrefs are left unchanged.
        if (result == false)
            return;

        string loginid = Social.localUser.id;
        string nickname = Social.localUser.userName;
        Singleton<GameParameter>.Instance.loginID = loginid;
        Singleton<GameParameter>.Instance.socialNickname = nickname;
        Singleton<GameParameter>.Instance.serviceType = SocialServiceType.GooglePlay;
        // The enum is stored as its int value under GameParameter.SocialTypeSaveName.
        PlayerPrefs.SetInt(GameParameter.SocialTypeSaveName, (int)SocialServiceType.GooglePlay);
    }

    void AfterLogin(bool result)
    {

    }

    System.Collections.IEnumerator PictureUpdate()
    {

        // The loop checks at the end of every frame until the platform has loaded the profile
        // picture.
        while (Social.localUser.image == null)
        {
            yield return new WaitForEndOfFrame();
            // Wait for profile picture to load.
        }

        picture.texture = Social.localUser.image; // Assign it.
    }
    
    //LeaderBoard
    public void OnLeaderboardShow()
    {
        Social.ShowLeaderboardUI();
    }

    void LeaderboardCallBack(bool result)
    {
      
    }

    public void CloudSave(System.Action<bool> resultcallback)
    {
        // A restore flag of false selects saving; CloudLoad passes true to select restoring.
        SaveRestore(false, resultcallback);
    }

    public void CloudLoad(System.Action<bool> resultcallback)
    {
        SaveRestore(true, resultcallback);
    }

    bool OnRestoreData(byte[] data)
    {
        return false;
    }

    void SaveRestore(bool restore, System.Action<bool> resultCallback)
    {
        if (!Social.localUser.authenticated)
        {
            resultCallback(false);
            return;
        }

       
    }
}
