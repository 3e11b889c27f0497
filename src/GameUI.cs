/*
 * Drives the in-game HUD as a singleton: it toggles panels and texts, animates warnings, popups,
 * combo text and the skill bar with DOTween, and places pooled floating texts over world
 * positions. Start reads GameParameter's hard-mode flag once and picks either the skill panel or
 * the hard-mode panel, locking or unlocking every skill button to match. Floating texts turn a
 * world point into a screen point through WorldCamera, then back into a world point through the
 * paired UI camera, and parent the pooled object to the paired canvas. Timed closes use Invoke
 * with method-name strings, and most animated methods first complete running tweens so that new
 * ones start from a settled state.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls all the UI elements in the game.
/// </summary>
public class GameUI : Singleton<GameUI>
{
    [Header("Cameras")]
    public Camera WorldCamera = null;
    [Header("Prefabs")]
    public GameObject DamageUITextPrefab;
    public GameObject GoldUITextPrefab;
    [Header("UI Elements")]
    public UI_CanvasCameraPair pair;
    public Text ScoreText;
    public Text HighScoreText;
    public Text CoinText;
    public Text DiaText;
    public Text EarnCoinText;
    public Text AttackPointText;
    public Text IntruderLevelText;
    public Image EarnCoinImage;
    public GameObject InformationPanel;
    public GameObject DialogPanel;
    public Text DialogText;
    public Text InformationText;
    public Button informationButton;
    public GameObject RotateCircleBody;
    public Color[] cellDataColorList;

    public Image LowHPWarningScreenImage;
    public Image LowHPWarningHPBG;

    [Header("UI Panels")]
    public GameOverPanel gameOverPanel = null;
    public PausePanel pausePanel;
    public ContinuePanel continuePanel;
    public RectTransform BottomUI = null;
    public ExplainPanel explainPanel = null;
    public BossAppearPanel bossAppearPanel = null;
    public SpecialComboPanel specialComboPanel = null;
    public MessageBoxPanel messageBoxPanel = null;

    public LevelUpPanel levelUpPanel = null;
    public Image EnemyAttackWarnningPanel;
    public Image NextShieldPopupPanel;
    [Header("Next Shield UI Elements")]
    public Image[] NextShieldCellImages;
    public Sprite[] MiniCellSprites;

    public GameObject SkillPanel;
    public GameObject HardModePanel;
    public Stack<BaseDialogPanelBehaviour> dialogStack = new Stack<BaseDialogPanelBehaviour>();

    public UI_SkillButton[] SkillButtons;
    public GameObject EmoticonList;
    public GameObject BuffList;
    public GameObject EffectTextPanel;
    public Text SuperEffectiveText;
    public GameObject NoMoreSpaceText;
    public Text ComboText;
    public Button PauseButton;
    Vector3 bottomUIposition;
    public RectTransform TopUIRect;
    public RectTransform iPhoneX_TopUI_Rect;

    public bool Check1Depth = true;

    void Awake()
    {
        // The pair is read from this GameObject here, replacing any inspector value; the
        // floating-text methods use its camera and canvas.
        pair = GetComponent<UI_CanvasCameraPair>();
        ComboText.gameObject.SetActive(false);
        // A Y scale of 0 hides the shield popup until ShowNextShieldPopup scales it to 1.
        NextShieldPopupPanel.transform.localScale = new Vector3(1, 0, 1);
        CheckIPhoneDevice();
    }

    public void CheckIPhoneDevice()
    {
    }

    protected override void Start()
    {
        base.Start();
        bottomUIposition = BottomUI.position;

        // Hard mode hides the skill panel, shows the hard-mode panel and locks every skill button;
        // normal mode does the reverse and unlocks them. The buff list is shown only in hard mode.
        if (Singleton<GameParameter>.Instance.HardModeStarted == true)
        {
            SkillPanel.SetActive(false);
            HardModePanel.SetActive(true);
            foreach (UI_SkillButton skillbutton in SkillButtons)
            {
                skillbutton.Lock(false);
            }
        }
        else
        {
            SkillPanel.SetActive(true);
            HardModePanel.SetActive(false);
            foreach (UI_SkillButton skillbutton in SkillButtons)
            {
                skillbutton.Unlock();
            }
        }
        BuffList.SetActive(Singleton<GameParameter>.Instance.HardModeStarted);
    }

    public void ShowEnemyAttackWarnning()
    {
        // The panel slides left by its own width in 0.5s, then waits 1.5s and slides back right by
        // the same width, so it ends where it began.
        float DisappearPosition = EnemyAttackWarnningPanel.GetComponent<RectTransform>().rect.width;

        // Relative moves add to wherever the panel currently is, so any running tween on it is
        // completed first.
        EnemyAttackWarnningPanel.transform.DOComplete();
        EnemyAttackWarnningPanel.transform.DOLocalMoveX(-(DisappearPosition), 0.5f).SetRelative().OnComplete(() =>
        {
            EnemyAttackWarnningPanel.transform.DOLocalMoveX(DisappearPosition, 0.5f).SetRelative().SetDelay(1.5f);
        });
    }

    /// <summary>
    /// A value above zero is a cell type, and value n uses MiniCellSprites[n - 1], so 3 uses sprite
    /// index 2. Shown images fill slots from the front; the slots after them are hidden.
    /// </summary>
    public void ShowNextShieldPopup(int[] ShieldCells)
    {
        int ActiveCellCount = 0;
        // The number of positive entries must not exceed NextShieldCellImages.Length. For example,
        // {0, 3, 0, 1} puts sprite 2 in slot 0 and sprite 0 in slot 1, and hides the remaining
        // slots.
        for (int i = 0; i < ShieldCells.Length; i++)
        {
            if (ShieldCells[i] > 0)
            {
                NextShieldCellImages[ActiveCellCount].gameObject.SetActive(true);
                NextShieldCellImages[ActiveCellCount].sprite = MiniCellSprites[ShieldCells[i] - 1];
                ActiveCellCount++;
            }
        }
        for (int i = ActiveCellCount; i < NextShieldCellImages.Length; i++)
        {
            NextShieldCellImages[i].gameObject.SetActive(false);
        }

        NextShieldPopupPanel.transform.DOComplete();
        // The popup opens vertically over 0.5s, stays open for 2s, and closes over 0.5s.
        NextShieldPopupPanel.transform.DOScaleY(1.0f, 0.5f).OnComplete(() =>
        {
            NextShieldPopupPanel.transform.DOScaleY(0f, 0.5f).SetDelay(2f);
        });
    }
    
    public void SkillButtonUnsetAll()
    {
        foreach (UI_SkillButton skillbutton in SkillButtons)
        {
            skillbutton.UnsetFocus();
        }
    }

    public void ShowComboText(int comboCount)
    {
        ComboText.gameObject.SetActive(true);
        // The text shows one more than the argument. A comboCount of 1 gives "2COMBO!" in green, 2
        // gives yellow, and 4 or more gives red. Counts of 0 and 3 match no branch, so they keep
        // the color left by the previous call.
        ComboText.text = (comboCount + 1) + "COMBO!";

        if (comboCount == 1)
            ComboText.color = Color.green;
        else if (comboCount == 2)
            ComboText.color = Color.yellow;
        else if (comboCount > 3)
            ComboText.color = Color.red;

        // Both the color tweens and the transform tweens are completed, so a previous fade and
        // punch end before new ones start.
        ComboText.DOComplete();
        ComboText.transform.DOComplete();
        // Alpha is set back to 1 at once because the last call faded it to 0. The text then
        // punches in scale for 0.3s and, after 1s, fades out over 0.3s.
        ComboText.DOFade(1f, 0f);
        ComboText.transform.DOPunchScale(Vector3.one * 0.2f, 0.3f, 6, 1);
        ComboText.DOFade(0f, 0.3f).SetDelay(1f);
    }
    
    public void ShowDialog(string text, float ShowTime = 3.0f)
    {
       
        DialogText.text = text;
        DialogPanel.SetActive(true);
        

        // Invoke finds the method by its name string, so renaming CloseDialog causes no compile
        // error, but the dialog would no longer close. An earlier dialog's close is dropped.
        CancelInvoke("CloseDialog");
        Invoke("CloseDialog", ShowTime);
    }

    public void ShowEmoticon(EmoticonType type, float time = 3.0f)
    {
        EmoticonList.SetActive(true);
        for (int i = 0; i < EmoticonList.transform.childCount; i++)
        {
            // Only the child whose index equals the enum value stays active, so EmoticonType
            // values must follow the children's order; a value of 2 shows the third child.
            if (i == (int)type)
            {
                EmoticonList.transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                EmoticonList.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        Invoke("HideEmoticon", time);
    }

    void HideEmoticon()
    {
        EmoticonList.SetActive(false);
    }

    System.Collections.IEnumerator ieShowEmoticon;
    /// <summary>
    /// This coroutine makes the same child selection as ShowEmoticon, then waits time seconds with
    /// WaitForSeconds and hides the whole list.
    /// </summary>
    System.Collections.IEnumerator IEShowEmoticon(EmoticonType type, float time = 3.0f)
    {
        EmoticonList.SetActive(true);
        for (int i = 0; i < EmoticonList.transform.childCount; i++)
        {
            if (i == (int)type)
            {
                EmoticonList.transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                EmoticonList.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        yield return new WaitForSeconds(time);
        EmoticonList.SetActive(false);
    }

    

    void CloseDialog()
    {
        DialogPanel.SetActive(false);
    }

    public void HideSkillBar()
    {
        // The bar moves down by its own height over 0.5s. ShowSkillBar moves it up by the same
        // amount, so the two calls must alternate for the bar to return to its start.
        BottomUI.DOLocalMoveY(-BottomUI.rect.height, 0.5f).SetRelative();
    }

    public void ShowSkillBar()
    {
        BottomUI.DOLocalMoveY(BottomUI.rect.height, 0.5f).SetRelative();
    }

    public void RegistBuffImage(Sprite image)
    {
        // Only the first child of BuffList is used, so one buff image shows at a time and a new
        // registration replaces the previous sprite.
        BuffList.transform.GetChild(0).GetComponent<Image>().sprite = image;
        BuffList.transform.GetChild(0).GetComponent<Image>().enabled = true;
    }

    public void EndBuffImage()
    {
        BuffList.transform.GetChild(0).GetComponent<Image>().enabled = false;
    }

    public void ShowSuperEffectText()
    {
        EffectTextPanel.SetActive(true);
        SuperEffectiveText.GetComponent<TextEffect>().ShowText();
        // The close waits for the effect's whole run, which is appear time plus duration plus
        // disappear time; with 0.2, 1 and 0.3 the panel hides after 1.5s.
        Invoke("CloseSuperEffectText", SuperEffectiveText.GetComponent<TextEffect>().AppearTime + SuperEffectiveText.GetComponent<TextEffect>().duration + SuperEffectiveText.GetComponent<TextEffect>().DisappearTime);
    }

    void CloseSuperEffectText()
    {
        EffectTextPanel.SetActive(false);
    }

    public void ShowDamageText(string text, Vector3 position, float X_Cor = 0f, float Y_Cor = 0.2f)
    {
        Camera MainCamera = WorldCamera;
        Camera UICamera = pair.PairCamera;

        // Calculate InGame Position
        Vector2 ScreenPos = MainCamera.WorldToScreenPoint(position + new Vector3(X_Cor, Y_Cor, 0f));
        // The world camera projects the target, shifted by X_Cor and Y_Cor (0.2 up by default), to
        // a screen point. The UI camera maps that point back into world space so the text sits
        // over the target on the UI canvas.
        var worldPos = UICamera.ScreenToWorldPoint(ScreenPos);
        var gameObject = ObjectPool.current.GetObject(DamageUITextPrefab);
        var DamageEffectTextItem = gameObject.GetComponent<EffectText>();
        // With worldPositionStays set to false, the prefab's local values are kept. The scale is
        // then forced to 1, and only x and y are set, so the object keeps its own z.
        DamageEffectTextItem.transform.SetParent(pair.PairCanvas.transform, false);
        DamageEffectTextItem.transform.localScale = Vector3.one;
        DamageEffectTextItem.transform.position = new Vector3(worldPos.x, worldPos.y, DamageEffectTextItem.transform.position.z);
        // As the last sibling, the text draws on top of the canvas's other children.
        DamageEffectTextItem.gameObject.transform.SetAsLastSibling();

        DamageEffectTextItem.text = text;
        DamageEffectTextItem.Show();

    }

    public void ShowColorText(string text, Vector3 position, Color _color, float X_Cor = 0.0f, float Y_Cor = 0f)
    {
        Camera MainCamera = WorldCamera;
        Camera UICamera = pair.PairCamera;

        // Calculate InGame Position
        var ScreenPos = RectTransformUtility.WorldToScreenPoint(MainCamera, position + new Vector3(X_Cor, Y_Cor, 0f));
        // The mapping matches ShowDamageText, but it goes through RectTransformUtility and uses no
        // default vertical offset.
        var worldPos = UICamera.ScreenToWorldPoint(ScreenPos);
        var gameObject = ObjectPool.current.GetObject(GoldUITextPrefab);

        var GoldEffectTextItem = gameObject.GetComponent<EffectText>();

        // The color is set on the pooled object's TextMeshProUGUI before it is shown, and it is
        // set again on each reuse.
        GoldEffectTextItem.GetComponent<TMPro.TextMeshProUGUI>().color = _color;


        GoldEffectTextItem.transform.SetParent(pair.PairCanvas.transform, false);
        GoldEffectTextItem.transform.localScale = Vector3.one;
        GoldEffectTextItem.transform.position = new Vector3(worldPos.x, worldPos.y, GoldEffectTextItem.transform.position.z);
        GoldEffectTextItem.gameObject.transform.SetAsLastSibling();

        GoldEffectTextItem.text = text;
        GoldEffectTextItem.Show();
    }

    public void AddDialog(BaseDialogPanelBehaviour dialog)
    {
        // Dialogs are only pushed here; nothing in this class pops dialogStack.
        dialogStack.Push(dialog);
    }
}
