/*
 * Plays dialogue lines in a typewriter style and runs bracketed script commands embedded in them.
 * StartDialogue hides the listed UI, picks the box by dialogPosition, and runs only the first line
 * through IERunScriptCode. That coroutine strips the tags, acts on some at once, queues the rest,
 * then writes the cleaned text back and hands it to OnScriptEnd. OnScriptEnd either types the text
 * or, for timed boxes, shows it whole. Each click finishes the current line if it is still typing,
 * or moves to the next line. Later lines are typed as stored, without running commands. After the
 * last line, EndDialogue restores the hidden UI and calls EndDialogCallback.
 */
using Boomlagoon.JSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 게임 내 대사를 출력하는데 사용되는 매니저 입니다.
/// </summary>
[RequireComponent(typeof(UI_CanvasCameraPair))]
public class DialogueManager : Singleton<DialogueManager>, IPointerClickHandler
{
    public UI_CanvasCameraPair pair;

    /// <summary>
    /// These are switched off by StartDialogue and switched back on by EndDialogue.
    /// </summary>
    public GameObject[] HideUITargets;

    /// <summary>
    /// Objects disabled by [disableobject] are kept here because GameObject.Find does not find
    /// inactive objects, so [enableobject] searches this list by name instead.
    /// </summary>
    public List<GameObject> HandledObjects = new List<GameObject>();

    public Button skipButton;

    /// <summary>
    /// 대사창 프리팹 목록입니다.
    /// </summary>
    public GameObject[] DialogueBox;

    /// <summary>
    /// 대사창이 출력되는 위치입니다.
    /// </summary>
    public DialogPosition dialogPosition;

    /// <summary>
    /// 출력 중인 대사의 정보가 담긴 컴포넌트입니다.
    /// </summary>
    public DialogPanelBehaviour CurrentDialogBox;
    public System.Action EndDialogCallback;

    /// <summary>
    /// 대사 출력 시 재생되는 효과음 입니다.
    /// </summary>
    public AudioSource talkSoundFX;

    /// <summary>
    /// 배경화면에 대한 Image 컴포넌트 입니다.
    /// </summary>
    public Image Background;

    /// <summary>
    /// Image의 기본 색.
    /// </summary>
    public Color DefaultColor;

    /// <summary>
    /// 대사창이 활성 중인지 판단하는 메소드입니다.
    /// </summary>
    public bool IsDialogActivate => dialogActive;

    /// <summary>
    /// 출력중인 대사창의 활성화 여부판단 bool값입니다.
    /// </summary>
    private bool dialogActive = false;

    /// <summary>
    /// 출력중인 대사창의 다음 대사 내용을 담기 위한 문자열 배열입니다.
    /// </summary>
    public string[] dialogLines;

    /// <summary>
    /// 출력중인 대사창이 몇 번째 대사인지 나타내는 int값입니다.
    /// </summary>
    public int currentLineIndex = 0;

    private IEnumerator StringStream;
    /// <summary>
    /// False while a line is typing or its commands are still running, and true once the whole line
    /// is shown. OnClickDialogueBox uses it to choose between finishing the line and advancing.
    /// </summary>
    private bool IsStreamEnd = false;
    private bool IsUsingBlur = false;

    private Sprite sprite;
    private void Awake()
    {
        pair = GetComponent<UI_CanvasCameraPair>();
    }

    protected override void Start()
    {
        base.Start();
        // Sets a default box so that CurrentDialogBox is not null before the first StartDialogue.
        CurrentDialogBox = DialogueBox[(int)dialogPosition].GetComponent<DialogPanelBehaviour>();
    }

    /// <summary>
    /// 대사를 출력하는 메소드입니다.
    /// </summary>
    /// <param name="_name">출력할 대사의 이름 값입니다.</param>
    /// <param name="dialogue">출력할 대사의 내용이 담긴 문자열 배열입니다.</param>
    public void StartDialogue(string[] dialogue, string _name = "", string imagePath = "", bool setBlur = false, float duration = 0f)
    {
        for (int i = 0; i < HideUITargets.Length; ++i)
        {
            HideUITargets[i].SetActive(false);
        }

        // dialogPosition is used as an index into DialogueBox, so it must lie within the array. It
        // is read again here so that a changed position picks its own box.
        CurrentDialogBox = DialogueBox[(int)dialogPosition].GetComponent<DialogPanelBehaviour>();
        dialogActive = true;
        if (LobbyManager.Instance != null)
        {
            LobbyManager.Instance.gameState = GameState.AnimationPlaying;
        }

        // The duration is set before the box is activated because the box's OnEnable reads it to
        // schedule its own Close. A value above 0 also makes OnScriptEnd skip typing.
        CurrentDialogBox.duration = duration;
        DialogueBox[(int)dialogPosition].SetActive(true);
        dialogLines = dialogue;

        if (_name != string.Empty)
        {
            // The name text's parent is treated as the name frame, so an empty name hides the
            // whole frame.
            CurrentDialogBox.nameText.gameObject.transform.parent.gameObject.SetActive(true);
            CurrentDialogBox.nameText.text = _name;
        }
        else
        {
            CurrentDialogBox.nameText.gameObject.transform.parent.gameObject.SetActive(false);
        }

        if (imagePath != string.Empty)
        {
            try
            {
                CurrentDialogBox.characterImage.sprite = Resources.Load<Sprite>(imagePath);
                CurrentDialogBox.characterImage.enabled = true;
            }
            catch (System.Exception)
            {
            }
        }
        else
        {
            CurrentDialogBox.characterImage.enabled = false;
        }

        currentLineIndex = 0;
        // The new first line has not been shown yet, so a tap during its commands finishes it.
        IsStreamEnd = false;

        // The cleaned first line comes back through OnScriptEnd only after every queued command
        // has run.
        StartCoroutine(IERunScriptCode(dialogLines[currentLineIndex], OnScriptEnd));
    }

    private void OnScriptEnd(string text)
    {
        if (text == string.Empty)
        {
            IsStreamEnd = false;
            return;
        }

        // A timed box shows the text in full at once through StopCurrentStringStream. IsStreamEnd
        // is set false first so that that method does not return early.
        if (CurrentDialogBox.duration > 0)
        {
            IsStreamEnd = false;
            StopCurrentStringStream(text);
        }
        else
        {
            StartCoroutine(ShowStringStream(text));
        }
    }

    /// <summary>
    /// Runs commands without a callback, so dialogLines is not rewritten and nothing is typed.
    /// </summary>
    public void RunScriptCode(string text)
    {
        StartCoroutine(IERunScriptCode(text, null));
    }

    /// <summary>
    /// Each pass tests every tag once. Replace removes every copy of a plain tag but only the exact
    /// "tag+argument" string of an argument tag. For example,
    /// "[disableobject]A;[disableobject]B;Hi" handles A in pass 1 and B in pass 2, finds nothing in
    /// pass 3, and leaves "Hi".
    /// </summary>
    private IEnumerator IERunScriptCode(string text, System.Action<string> OnScriptEnd)
    {
        bool tagFound = true;
        int maxPasses = 100;
        int passCount = 0;
        Stack<string> scriptStack = new Stack<string>();

        // tagFound stays true while a pass found any tag. The loop ends after a pass that finds none, or
        // after 100 passes.
        while (tagFound && (passCount < maxPasses))
        {
            tagFound = false;
            if (text.Contains("[clear]"))
            {
                // Multiplying by 0 zeroes every channel, making the background fully transparent.
                // ShowStringStream restores DefaultColor and reactivates the box when the next
                // line types.
                Background.color = Color.black * 0f;
                CurrentDialogBox.gameObject.SetActive(false);
                text = text.Replace("[clear]", string.Empty);
                tagFound = true;
            }

            #region Utility
            if (text.Contains("[disableobject]"))
            {
                int startIndex = text.IndexOf("[disableobject]");
                startIndex += "[disableobject]".Length;
                string targetID = string.Empty;

                // The argument is every character after the tag up to the first ';'.
                for (int i = startIndex; i < text.Length; ++i)
                {
                    if (text[i] == ';')
                    {
                        break;
                    }
                    else
                    {
                        targetID += text[i];
                    }
                }

                GameObject go = GameObject.Find(targetID);

                if (go != null)
                {
                    go.SetActive(false);
                    HandledObjects.Add(go);
                }

                // Without its closing ';' the argument runs to the end of the text, and is removed
                // with the tag.
                text = text.Replace("[disableobject]" + targetID + (startIndex + targetID.Length < text.Length ? ";" : string.Empty), string.Empty);
                tagFound = true;
            }

            if (text.Contains("[enableobject]"))
            {
                int startIndex = text.IndexOf("[enableobject]");
                startIndex += "[enableobject]".Length;
                string targetID = string.Empty;

                for (int i = startIndex; i < text.Length; ++i)
                {
                    if (text[i] == ';')
                    {
                        break;
                    }
                    else
                    {
                        targetID += text[i];
                    }
                }

                // Every remembered object with that name is re-enabled. Entries stay in the list,
                // so the same name can be toggled again later.
                foreach (var obj in HandledObjects)
                {
                    if (obj.name == targetID)
                    {
                        obj.SetActive(true);
                    }
                }

                text = text.Replace("[enableobject]" + targetID + (startIndex + targetID.Length < text.Length ? ";" : string.Empty), string.Empty);
                tagFound = true;
            }

            if (text.Contains("[addparam]"))
            {
                int startIndex = text.IndexOf("[addparam]");
                startIndex += "[addparam]".Length;
                string paramID = string.Empty;

                for (int i = startIndex; i < text.Length; ++i)
                {
                    if (text[i] == ';')
                    {
                        break;
                    }
                    else
                    {
                        paramID += text[i];
                    }
                }

                // The argument text is passed to GameEventManager unchanged.
                GameEventManager.Instance.AddParameter(paramID);

                text = text.Replace("[addparam]" + paramID + (startIndex + paramID.Length < text.Length ? ";" : string.Empty), string.Empty);
                tagFound = true;
            }

            if (text.Contains("[getpet]"))
            {
                int startIndex = text.IndexOf("[getpet]");
                startIndex += "[getpet]".Length;
                string petID = string.Empty;
                int nPetID = -1;

                for (int i = startIndex; i < text.Length; ++i)
                {
                    if (text[i] == ';')
                    {
                        break;
                    }
                    else
                    {
                        petID += text[i];
                    }
                }

                int.TryParse(petID, out nPetID);
                if (nPetID > -1)
                {
                    PetData data = PetDataManager.Instance.GetPetData(nPetID);
                    GameParameter.Instance.playerData.SetPetUsable(data.petID - 1);
                    GameParameter.Instance.SaveValues();

                    // The pet is marked usable and saved even when no acquisition panel exists in
                    // the scene; the panel is only shown if there is one.
                    if (PetAcquisitionPanel.Instance != null)
                    {
                        PetAcquisitionPanel.Instance.SetPetData(data);
                        PetAcquisitionPanel.Instance.Show();
                    }
                }

                text = text.Replace("[getpet]" + petID + (startIndex + petID.Length < text.Length ? ";" : string.Empty), string.Empty);
                tagFound = true;
            }

            if (text.Contains("[setpet]"))
            {
                int startIndex = text.IndexOf("[setpet]");
                startIndex += "[setpet]".Length;
                string petID = string.Empty;
                int nPetID = -1;

                for (int i = startIndex; i < text.Length; ++i)
                {
                    if (text[i] == ';')
                    {
                        break;
                    }
                    else
                    {
                        petID += text[i];
                    }
                }

                int.TryParse(petID, out nPetID);
                if (nPetID > -1)
                {
                    PetData data = PetDataManager.Instance.GetPetData(nPetID);
                    
                    // Selection only happens where a PetManagePanel instance exists, so in other
                    // scenes this tag is removed with no effect.
                    if (PetManagePanel.Instance != null)
                    {
                        PetManagePanel.Instance.OnSelectPet(data);
                    }
                }

                text = text.Replace("[setpet]" + petID + (startIndex + petID.Length < text.Length ? ";" : string.Empty), string.Empty);
                tagFound = true;
            }
            #endregion

            // These three tags are deferred. They are pushed onto a stack and acted on only after
            // parsing ends.
            if (text.Contains("[wait]"))
            {
                scriptStack.Push("[wait]");

                text = text.Replace("[wait]", string.Empty);
                tagFound = true;
            }

            if (text.Contains("[normalgamestart]"))
            {
                scriptStack.Push("[normalgamestart]");

                text = text.Replace("[normalgamestart]", string.Empty);
                tagFound = true;
            }

            if (text.Contains("[tutorialstart]"))
            {
                scriptStack.Push("[tutorialstart]");

                text = text.Replace("[tutorialstart]", string.Empty);
                tagFound = true;
            }

            passCount++;
        }

        // The cleaned line replaces the stored one, so a later StopCurrentStringStream shows it
        // without tags.
        if (OnScriptEnd != null)
        {
            dialogLines[currentLineIndex] = text;
        }

        // The stack pops in reverse push order. For example, "[wait][normalgamestart]" pushes both
        // in one pass, so the game starts first and the 3-second wait follows.
        while (scriptStack.Count > 0)
        {
            string script = scriptStack.Pop();

            if (script == "[wait]")
            {
                yield return new WaitForSeconds(3.0f);
            }

            if (script == "[normalgamestart]")
            {
                if (LobbyManager.Instance != null)
                    LobbyManager.Instance.GameStart();
            }

            if (script == "[tutorialstart]")
            {
                GameParameter.Instance.StartGameWithTutorial = true;
                SceneManager.LoadScene("Tutorial");
            }
        }

        // The callback runs after the deferred commands, so a [wait] delays the first line's
        // appearance by 3 seconds.
        if (OnScriptEnd != null)
            OnScriptEnd(text);
    }

    /// <summary>
    /// Types one character per 0.05 s, so a 20-character line takes 1 s. The not-yet-typed rest is
    /// kept in the text inside a fully transparent color tag, so the layout and line breaks stay
    /// fixed while the line appears.
    /// </summary>
    private IEnumerator ShowStringStream(string text)
    {
        IsStreamEnd = false;
        ShowMarker(false);
        // Line text can hold a literal backslash-n, which is turned into a real line break here.
        text = text.Replace("\\n", "\n");

        CurrentDialogBox.gameObject.SetActive(true);
        Background.color = DefaultColor;
        talkSoundFX.GetComponent<VolumeController>().Refresh();
        // After the volume is refreshed, an audible talk sound is set to 0.3, and a muted one
        // stays silent.
        if (talkSoundFX.volume > 0)
            talkSoundFX.volume = 0.3f;

        CurrentDialogBox.dialogText.text = string.Empty;

        for (int i = 0; i < text.Length; ++i)
        {
            CurrentDialogBox.dialogText.text = text.Substring(0, i);

            // Whitespace characters are typed silently, and every other character plays the talk
            // sound.
            if (text[i].ToString().Trim() != string.Empty)
                talkSoundFX.Play();

            CurrentDialogBox.dialogText.text += ("<color=#00000000>");
            CurrentDialogBox.dialogText.text += text.Substring(i);
            CurrentDialogBox.dialogText.text += ("</color>");

            yield return new WaitForSeconds(0.05f);
        }

        CurrentDialogBox.dialogText.text = text;
        ShowMarker(true);
        IsStreamEnd = true;
    }

    /// <summary>
    /// Timed boxes never show a marker. Otherwise, the last line gets the END shape and earlier
    /// lines get CONTINOUS.
    /// </summary>
    private void ShowMarker(bool isShow)
    {
        if (CurrentDialogBox.duration > 0)
            return;
        if (currentLineIndex + 1 >= dialogLines.Length)
        {
            CurrentDialogBox.Marker.ChangeShape(DialogueMarkerType.END);
        }
        else
        {
            CurrentDialogBox.Marker.ChangeShape(DialogueMarkerType.CONTINOUS);
        }

        CurrentDialogBox.Marker.gameObject.SetActive(isShow);
    }

    /// <summary>
    /// This returns at once if the line is already fully shown. Otherwise, StopAllCoroutines halts
    /// typing and any command coroutine still running on this component.
    /// </summary>
    private void StopCurrentStringStream(string text = "")
    {
        if (IsStreamEnd == false)
            StopAllCoroutines();

        else
            return;

        // Without a text argument, the stored line is shown. That line is already cleaned of tags
        // only for a first line that went through the command parser.
        if (dialogLines[currentLineIndex].Replace("\\n", "\n") != string.Empty)
        {
            if (text == string.Empty)
                CurrentDialogBox.dialogText.text = dialogLines[currentLineIndex].Replace("\\n", "\n");
            else
                CurrentDialogBox.dialogText.text = text.Replace("\\n", "\n");
        }
        else
        {
            // A line that is empty after its commands are removed is skipped by advancing straight
            // away; the next line's typing keeps its own flag and marker.
            IsStreamEnd = true;
            OnClickDialogueBox();
            return;
        }

        IsStreamEnd = true;
        ShowMarker(true);
    }

    /// <summary>
    /// 대사를 종료하는 메소드입니다.
    /// </summary>
    public void EndDialogue()
    {
        if (IsUsingBlur)
        {
        }
        // Hides the skip button as well, so whatever shows it must do so for each dialogue.
        skipButton.gameObject.SetActive(false);
        for (int i = 0; i < HideUITargets.Length; ++i)
        {
            HideUITargets[i].SetActive(true);
        }

        dialogActive = false;
        if (LobbyManager.Instance != null)
        {
            LobbyManager.Instance.gameState = GameState.Playing;
        }

        DialogueBox[(int)dialogPosition].SetActive(false);
        currentLineIndex = 0;

        // The callback runs last, after the state is reset, so it may start another dialogue.
        if (EndDialogCallback != null)
        {
            EndDialogCallback();
        }
    }

    /// <summary>
    /// Closes only when this dialogue's pair is on top of the UIController stack, so another UI
    /// opened above it is not closed.
    /// </summary>
    public void CloseDialog()
    {
        if (UIController.Instance.Peek() == this.pair)
        {
            UIController.Instance.CloseUI();
        }
    }

    public void OnClickDialogueBox()
    {
        if (IsStreamEnd == false)
        {
            StopCurrentStringStream();
            return;
        }

        // The index advances only while a dialogue is active. Reaching the end of the lines ends
        // the dialogue instead of typing.
        if (dialogActive == true)
            currentLineIndex++;

        if (currentLineIndex >= dialogLines.Length)
        {
            EndDialogue();
            return;
        }

        StartCoroutine(ShowStringStream(dialogLines[currentLineIndex]));
    }

    /// <summary>
    /// Any click on this component's raycast area acts the same as clicking the dialogue box.
    /// </summary>
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        OnClickDialogueBox();
    }
}
