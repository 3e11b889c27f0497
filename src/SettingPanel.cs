/*
 * Drives the settings panel. Each time its UI_CanvasCameraPair is added through UIController, the
 * two sound toggles are redrawn from GameParameter's BGMMute and SFXMute flags, and the coupon
 * panel is hidden. Clicks can toggle those flags and redraw the icons. They can also start a cloud
 * save or load, showing LoadingPanel until the SocialServiceManager callback writes the outcome,
 * request a purchase restore, or switch language. A successful cloud load and a language change
 * both end by reloading the active scene, so the whole scene is rebuilt from the new data.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(UI_CanvasCameraPair))]
public class SettingPanel : MonoBehaviour
{
    public UI_CanvasCameraPair pair;
    [SerializeField] public Sprite MusicOnImage;
    [SerializeField] public Sprite MusicOffImage;
    public Button BGMButton;
    public Image BGMImage;
    public Button EffectButton;
    public Image EffectImage;
    public Button TutorialButton;
    public Button CloudSaveButton;
    public Button CloudLoadButton;
    public GameObject CouponPanel;
    public LoadingPanel loadingPanel;
    public Color DeactiveColor = Color.gray;

    private void Awake()
    {
        pair = GetComponent<UI_CanvasCameraPair>();
        // Subscribing in Awake means every later AddUI of this pair, not only the first, re-syncs
        // the icons and hides the coupon panel.
        pair.OnAdded += OnAddPair;
    }

    private void OnAddPair()
    {
        SetButtonState();
        if(CouponPanel != null)
        {
            CouponPanel.SetActive(false);
        }
    }

    public void Show()
    {
        Singleton<UIController>.Instance.AddUI(pair);
    }

    /// <summary>
    /// Only shows or hides whole button objects. SetButtonState changes only sprites and tints, so
    /// the two never overwrite each other.
    /// </summary>
    public void ButtonActiveSetting(bool BGM, bool Effect, bool Tutorial, bool CloudSave, bool CloudLoad)
    {
        BGMButton.gameObject.SetActive(BGM);
        EffectButton.gameObject.SetActive(Effect);
        TutorialButton.gameObject.SetActive(Tutorial);
        CloudSaveButton.gameObject.SetActive(CloudSave);
        CloudLoadButton.gameObject.SetActive(CloudLoad);
    }

    /// <summary>
    /// Both toggles share MusicOnImage and MusicOffImage. A muted channel gets the off sprite and a
    /// DeactiveColor tint on its button; an unmuted one gets the on sprite and a white tint, which
    /// leaves the button image's own colours unchanged.
    /// </summary>
    private void SetButtonState()
    {
        if (Singleton<GameParameter>.Instance.BGMMute)
        {
            BGMImage.sprite = MusicOffImage;
            BGMButton.image.color = DeactiveColor;
        }
        else
        {
            BGMImage.sprite = MusicOnImage;
            BGMButton.image.color = Color.white;
        }

        if(Singleton<GameParameter>.Instance.SFXMute)
        {
            EffectImage.sprite = MusicOffImage;
            EffectButton.image.color = DeactiveColor;
        }
        else
        {
            EffectImage.sprite = MusicOnImage;
            EffectButton.image.color = Color.white;
        }
    }

    public void OnBGMClick()
    {
        // The flag is flipped first, so SetButtonState draws the new state.
        Singleton<GameParameter>.Instance.BGMMute = !Singleton<GameParameter>.Instance.BGMMute;
        SetButtonState();
    }

    public void OnEffectClick()
    {
        Singleton<GameParameter>.Instance.SFXMute = !Singleton<GameParameter>.Instance.SFXMute;
        // Every active VolumeController found in the scene is told to Refresh, so the new SFXMute
        // value takes effect at once rather than on a later update.
        var volumeControllers = FindObjectsOfType<VolumeController>();
        foreach (var element in volumeControllers)
        {
            element.Refresh();
        }
        SetButtonState();
    }

    public void OnTutorialClick()
    {
        SceneManager.LoadScene("Tutorial");
    }

    public void OnCloudSaveClick()
    {
        // Setting runs before the panel is activated, so it already shows the right text on its
        // first frame. The flag is true here and false for a load.
        loadingPanel.Setting(true, "Saving...");
        loadingPanel.gameObject.SetActive(true);
        Singleton<SocialServiceManager>.Instance.CloudSave(SaveResult);
    }

    public void OnCloudLoadClick()
    {
        loadingPanel.Setting(false, "Loading...");
        loadingPanel.gameObject.SetActive(true);
        Singleton<SocialServiceManager>.Instance.CloudLoad(LoadResult);
    }

    public void RestoreClick()
    {
        Singleton<InAppPurchaser>.Instance.RestorePurchase(OnRestoreResult);
    }

    void OnRestoreResult(bool result)
    {
        if(result)
        {
            Singleton<LobbyUI>.Instance.ShowPopup("RESTORE COMPLETE!", 3);
        }
        else
        {
            Singleton<LobbyUI>.Instance.ShowPopup("RESTORE FAIL!", 3);
        }
    }

    private void SaveResult(bool result)
    {
        // Both result callbacks leave the panel open and only reveal its close button, so the
        // outcome text stays until the user dismisses it.
        loadingPanel.CloseButton.gameObject.SetActive(true);
        if (result)
        {
            loadingPanel.loadingText.text = "Success!";
        }
        else
        {
            loadingPanel.loadingText.text = "Fail to save...";
        }
    }

    private void LoadResult(bool result)
    {
        loadingPanel.CloseButton.gameObject.SetActive(true);
        if (result)
        {
            loadingPanel.loadingText.text = "Success!";
            // On success the loaded values are persisted through SaveValues and SaveProgress
            // before the scene reload rebuilds everything.
            Singleton<GameParameter>.Instance.SaveValues();
            Singleton<GameParameter>.Instance.scenarioData.SaveProgress();
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
        else
        {
            loadingPanel.loadingText.text = "Fail to load...";
        }
    }

    public void OnLanguageClick(int lang)
    {
        // The int from the button binding is cast straight to SystemLanguage. The text and pet
        // data managers reload before the scene reload, so the rebuilt UI reads the new language.
        GameData.SetLanguage((SystemLanguage)lang);
        Singleton<DialogueTextDataManager>.Instance.Reload();
        Singleton<PetDataManager>.Instance.Reload();
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
