/*
 * Runs the scenario. At start it collects the GameEventData on each direct child, hides them, and
 * plays the first one whose IsRunnable check passes. Each event's end callback saves scenario
 * progress and checks again, so runnable events play one after another. A list of string
 * parameters, grown by AddParameter or by script text, also gates events and triggers a new check.
 * Dialog events are coroutines that feed DialogueManager one content line at a time and wait on a
 * flag set by its end callback. Script text is parsed for bracketed tags that toggle objects, add
 * parameters, grant or select pets, and queue waits or a game start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

public class GameEventManager : Singleton<GameEventManager>
{
    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        // Must run before CheckAndPlayScenario, which walks eventDataList.
        InitializeEventDataList();

        CheckAndPlayScenario();
    }

    /// <summary>
    /// Order follows the child order in the hierarchy, and that order sets priority when several
    /// events are runnable.
    /// </summary>
    public List<GameEventData> eventDataList = new List<GameEventData>();

    public List<string> Parameter = new List<string>();

    /// <summary>
    /// Objects hidden by [disableobject]; kept because GameObject.Find does not return inactive
    /// objects, so [enableobject] looks them up here instead.
    /// </summary>
    private List<GameObject> HandledObjects = new List<GameObject>();

    public DialogueManager dlManager;

    System.Action OnEndEvent;
    /// <summary>
    /// Set by OnEndDialog through dlManager.EndDialogCallback and cleared by the dialog coroutine
    /// after each line; one flag serves every running dialog.
    /// </summary>
    bool endDialog;

    void InitializeEventDataList()
    {
        for(int i=0; i<transform.childCount ; i++)
        {
            // Every direct child is expected to carry a GameEventData, and each stays deactivated
            // until chosen.
            GameEventData data = transform.GetChild(i).GetComponent<GameEventData>();
            eventDataList.Add(data);
            data.gameObject.SetActive(false);
        }
    }

    public void CheckAndPlayScenario()
    {
        for (int i = 0; i < eventDataList.Count; i++)
        {
            // Only the first runnable event starts; the rest wait until its callback triggers the
            // next check.
            if (eventDataList[i].IsRunnable())
            {
                eventDataList[i].gameObject.SetActive(true);
                eventDataList[i].RunEvent(OnScenarioChecking);
                break;
            }
        }
    }

    void OnScenarioChecking()
    {
        // Persists the progress number that Progressing may have raised before looking for the
        // next event.
        Singleton<GameParameter>.Instance.scenarioData.SaveProgress();
        CheckAndPlayScenario();
    }
	
    public void AddParameter(string text)
    {
        if(!Parameter.Contains(text))
            Parameter.Add(text);

        // The check runs even when the parameter was already present.
        CheckAndPlayScenario();
    }

    public void DeleteParameter(string text)
    {
        // Unlike AddParameter, removal does not re-check events.
        Parameter.Remove(text);

    }

    public void PlayDialogEvent(string event_id, System.Action endCallback = null)
    {
        StartCoroutine(IEPlayDialogEvent(event_id, endCallback));
    }

    IEnumerator IEPlayDialogEvent(string event_id, System.Action OnDialogEnd)
    {
        Debug.Log("Play Dialog at GameEventManager - "+event_id);
        endDialog = false;

        DialogueData data = Singleton<DialogueTextDataManager>.Instance.GetEventData(event_id);
        // Rebound on every call, so the latest dialog receives the end signal.
        dlManager.EndDialogCallback = OnEndDialog;
        // Remembered so the music playing before the dialog resumes after it.
        BGMType currentBGM = (BGMType)Singleton<AudioManager>.Instance.PlayingIndex;

        if (data != null)
        {

            Singleton<UIController>.Instance.AddUI(dlManager.pair);

            for (int i = 0; i < data.ContentData.Count; i++)
            {
                // A bgmIndex above zero switches the music, below zero pauses it, and zero leaves
                // the current track.
                if (data.ContentData[i].bgmIndex > 0)
                {
                    Singleton<AudioManager>.Instance.PlayBGM((BGMType)data.ContentData[i].bgmIndex, false);
                }
                else if (data.ContentData[i].bgmIndex < 0)
                {
                    Singleton<AudioManager>.Instance.PauseBGM();
                }


                dlManager.StartDialogue(data.ContentData[i].ContentText, data.ContentData[i].CharacterName, data.ContentData[i].ImagePath, false, 0);
                // Polls once per frame until the dialog manager reports that this line is
                // finished.
                while (!endDialog)
                {
                    yield return new WaitForEndOfFrame();
                }
                endDialog = false;
            }
        }
        else
        {
            // A missing dialog id skips straight to closing and still fires the callback.
            endDialog = true;
        }

        dlManager.CloseDialog();
        Singleton<AudioManager>.Instance.PlayBGM(currentBGM, false);

        if (OnDialogEnd != null)
        {
            OnDialogEnd();
        }

    }

    void OnEndDialog()
    {
        endDialog = true;
    }

    public void RunScriptCode(string text)
    {
        StartCoroutine(IERunScriptCode(text));
    }

    IEnumerator IERunScriptCode(string text, Action<string> OnScriptEnd = null)
    {
        bool ScriptRun = true;
        // Caps parsing at 100 passes; each pass handles at most the first occurrence of each
        // object, parameter or pet tag, and a pass that finds no tag ends the loop.
        int iteration = 100;
        int i = 0;

        Queue<string> ScriptResolvData = new Queue<string>();

        while (ScriptRun && i < iteration)
        {
            ScriptRun = false;

            if (text.Contains("[disableobject]"))
            {
                int startIndex = text.IndexOf("[disableobject]");
                startIndex += 15;
                string obj_name = string.Empty;
                for(int k=startIndex; k<text.Length ; k++)
                {
                    if (text[k] == ';')
                        break;

                    obj_name += text[k];
                }

                GameObject target = GameObject.Find(obj_name);

                if(target != null)
                {
                    target.SetActive(false);
                    HandledObjects.Add(target);
                }
               
                // Replace removes every identical tag-and-argument pair, not only the one just
                // handled.
                text = text.Replace("[disableobject]" + obj_name + (startIndex + obj_name.Length < text.Length ? ";" : string.Empty), string.Empty);
                ScriptRun = true;
            }

            if (text.Contains("[enableobject]"))
            {
                int startIndex = text.IndexOf("[enableobject]");
                startIndex += "[enableobject]".Length;
                string obj_name = string.Empty;
                for (int k = startIndex; k < text.Length; k++)
                {
                    if (text[k] == ';')
                        break;

                    obj_name += text[k];
                }

                // Every remembered object with the matching name is reactivated; an object not
                // hidden by [disableobject] is not found.
                foreach (GameObject obj in HandledObjects)
                {
                    if (obj.name == obj_name)
                        obj.SetActive(true);
                }
               
                text = text.Replace("[enableobject]" + obj_name + (startIndex + obj_name.Length < text.Length ? ";" : string.Empty), string.Empty);
                ScriptRun = true;
            }

            if (text.Contains("[addparam]"))
            {
                int startIndex = text.IndexOf("[addparam]");
                startIndex += "[addparam]".Length;
                string obj_name = string.Empty;
                for (int k = startIndex; k < text.Length; k++)
                {
                    if (text[k] == ';')
                        break;

                    obj_name += text[k];
                }


                // AddParameter also runs CheckAndPlayScenario, so an event can start while this
                // script is still being parsed.
                Singleton<GameEventManager>.Instance.AddParameter(obj_name);

                // The argument runs from the tag to the next ';' or the end of the text, and the
                // ';' is removed with it only when one follows. Example: in "[addparam]A;[wait]"
                // the argument is A, and since 11 is below the length 18, "[addparam]A;" is
                // removed, leaving "[wait]".
                text = text.Replace("[addparam]" + obj_name + (startIndex + obj_name.Length < text.Length ? ";" : string.Empty), string.Empty);
                ScriptRun = true;
            }

            if (text.Contains("[getpet]"))
            {
                int startIndex = text.IndexOf("[getpet]");
                startIndex += "[getpet]".Length;
                string obj_name = string.Empty;

                int petID = -1;

                for (int k = startIndex; k < text.Length; k++)
                {
                    if (text[k] == ';')
                        break;

                    obj_name += text[k];
                }

                int.TryParse(obj_name, out petID);

                if (petID > -1)
                {
                    PetData newPetData = Singleton<PetDataManager>.Instance.GetPetData(petID);
                    // The ownership bit is petID minus one, so petID 1 sets bit 0 of OwnPetData.
                    Singleton<GameParameter>.Instance.playerData.SetPetUsable(newPetData.petID - 1);
                    Singleton<GameParameter>.Instance.SaveValues();
                    Singleton<PetAcquisitionPanel>.Instance.SetPetData(newPetData);
                    Singleton<PetAcquisitionPanel>.Instance.Show();
                }

                text = text.Replace("[getpet]" + obj_name + (startIndex + obj_name.Length < text.Length ? ";" : string.Empty), string.Empty);
                ScriptRun = true;
            }

            if (text.Contains("[setpet]"))
            {
                int startIndex = text.IndexOf("[setpet]");
                startIndex += "[setpet]".Length;
                string obj_name = string.Empty;

                int petID = -1;

                for (int k = startIndex; k < text.Length; k++)
                {
                    if (text[k] == ';')
                        break;

                    obj_name += text[k];
                }

                int.TryParse(obj_name, out petID);

                if (petID > -1)
                {
                    PetData newPetData = Singleton<PetDataManager>.Instance.GetPetData(petID);
                    Singleton<PetManagePanel>.Instance.OnSelectPet(newPetData);
                }

                text = text.Replace("[setpet]" + obj_name + (startIndex + obj_name.Length < text.Length ? ";" : string.Empty), string.Empty);
                ScriptRun = true;
            }


            if (text.Contains("[wait]"))
            {
                ScriptResolvData.Enqueue("[wait]");
                // Replace clears every [wait] in this pass, so several [wait] tags in one text
                // queue a single wait.
                text = text.Replace("[wait]", string.Empty);
                ScriptRun = true;
            }

            if (text.Contains("[normalgamestart]"))
            {
                ScriptResolvData.Enqueue("[normalgamestart]");
                text = text.Replace("[normalgamestart]", string.Empty);
                ScriptRun = true;
            }

            if (text.Contains("[tutorialstart]"))
            {
                ScriptResolvData.Enqueue("[tutorialstart]");
                text = text.Replace("[tutorialstart]", string.Empty);
                ScriptRun = true;
            }
            i++;
        }

        // The queue runs markers in order of discovery, the order their checks appear above, so a
        // wait comes before the game start.
        while (ScriptResolvData.Count > 0)
        {
            string data = ScriptResolvData.Dequeue();
            if (data == "[wait]")
            {
                // Each [wait] delays the actions taken after it by 3 seconds.
                yield return new WaitForSeconds(3f);
            }

            if (data == "[normalgamestart]")
            {
                Singleton<LobbyManager>.Instance.GameStart();
            }
        }

        if (OnScriptEnd != null)
        {
            // Receives whatever text no tag handler removed.
            OnScriptEnd(text);
        }
    }
}

[Serializable]
public class ScenraioProcessData
{
    public int progress_number;
    public const string SaveProgressNumberName = "SaveProgressName";
    public const string SaveProgressParametersName = "SaveProgressParametersName";
    public List<string> parameters = new List<string>();

    public void SaveProgress()
    {
        string param = string.Empty;
        for (int i = 0; i < parameters.Count; i++)
        {
            param += parameters[i];
            if (i < parameters.Count - 1)
                param += "|";
        }

        ObscuredPrefs.SetInt(SaveProgressNumberName, progress_number);
        ObscuredPrefs.SetString(SaveProgressParametersName, param);
    }

    public bool LoadProgress()
    {
        string data = string.Empty;
        parameters.Clear();

        progress_number = ObscuredPrefs.GetInt(SaveProgressNumberName, 0);
        data = ObscuredPrefs.GetString(SaveProgressParametersName, data);

        string container = string.Empty;

        for(int i=0; i<data.Length ; i++)
        {
            if (data[i].Equals('|'))
            {
                parameters.Add(container);
                container = string.Empty;
            }
            else
            {
                container += data[i];
            }
        }

        parameters.Add(container);

        return false;
    }
}
