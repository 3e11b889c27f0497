/*
 * Defines one scripted scenario event that decides whether it may run from the shared scenario
 * progress number and the manager's parameter list. It then plays its child action scripts, an
 * optional dialog and an optional progressor in a fixed order. RunEvent is the entry point; it may
 * wait on StartStateChecker before calling Run, and the caller's callback fires once the chain
 * ends. Progressing raises the shared progress number at most once per instance and stores a
 * completion flag under CompleteSaveKey plus eventId, which IsRunnable reads back when
 * RequiredOver is set.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class GameEventData : MonoBehaviour
{
    /// <summary>
    /// Key suffix for the saved completion flag; it is separate from EventID, which names the
    /// dialog to play.
    /// </summary>
    public string eventId = string.Empty;

    public const string CompleteSaveKey = "GAME_EVENT_COMPLETE_KEY_";

    public int RequireProgressNumber = 0;
    public bool RequiredOver = false;
    public BaseTutorialStartStateChecker StartStateChecker;

    public bool DontUpdateProgressNumber = false;

    [TextArea]
    public string EventExplain;
    [TextAreaAttribute]
    public string preSetting;

    /// <summary>
    /// Guards Progressing so the progress number and flag are written once per instance; it is
    /// never loaded from storage, which IsCompleted reads instead.
    /// </summary>
    bool Progressed = false;

    public bool IsTriggerByParameter = false;
    /// <summary>
    /// When IsTriggerByParameter is set, every entry must be present in GameEventManager.Parameter;
    /// an empty array passes.
    /// </summary>
    public string[] RequireParameter;

    BaseTutorialActionBehaviour[] scripts;
    public BaseTutorialActionBehaviour EventProgressor;

    public string EventID = string.Empty;
    public bool EventDialogFirst = true;

    /// <summary>
    /// When true, RunEvent calls Progressing before anything plays, so the later Progressing calls
    /// inside Run do nothing.
    /// </summary>
    public bool IsProgressingOnRun = true;

    void Awake()
    {
        // Collected once; GetComponentsInChildren includes this object's own components as well as
        // its children's.
        scripts = GetComponentsInChildren<BaseTutorialActionBehaviour>();
    }

    /// <summary>
    /// With RequiredOver false the progress must equal RequireProgressNumber; with it true any
    /// value at or above it qualifies until the event has completed once.
    /// </summary>
    public bool IsRunnable()
    {
        if (!RequiredOver)
        {
            if (Singleton<GameParameter>.Instance.scenarioData.progress_number != RequireProgressNumber)
            {
                return false;
            }
        }
        else
        {
            if (Singleton<GameParameter>.Instance.scenarioData.progress_number < RequireProgressNumber || IsCompleted())
            {
                return false;
            }
        }

        if (IsTriggerByParameter)
        {
            for (int i = 0; i < RequireParameter.Length; i++)
            {
                if (!Singleton<GameEventManager>.Instance.Parameter.Contains(RequireParameter[i]))
                {
                    return false;
                }
            }
        }

        return true;
    }

    public void RunEvent(System.Action OnEventEnd)
    {
        if (IsProgressingOnRun)
        {
            Progressing();
        }

        if (StartStateChecker == null)
        {
            Run(OnEventEnd);
        }
        else
        {
            // The checker decides when Run starts; Run is reached only through its callback.
            StartStateChecker.StartChecking(delegate()
            {
                Run(OnEventEnd);
            });
        }
    }

    void Run(System.Action OnEventEnd)
    {
        for (int i = 0; i < scripts.Length; i++)
        {
            // Child scripts start with no completion callback, so nothing waits for them before
            // the dialog or progressor begins.
            scripts[i].Run(null);
        }

        if (EventProgressor == null)
        {
            // A blank or whitespace-only EventID means no dialog; without a progressor the
            // callback then fires at once.
            if (!EventID.Trim().Equals(string.Empty))
            {
                Singleton<GameEventManager>.Instance.PlayDialogEvent(EventID, OnEventEnd);
            }
            else
            {
                if (OnEventEnd != null)
                {
                    OnEventEnd();
                }
            }
        }
        else
        {
            // Dialog-first order: dialog, then progressor, then Progressing and the callback.
            if (EventDialogFirst && !EventID.Trim().Equals(string.Empty))
            {
                Singleton<GameEventManager>.Instance.PlayDialogEvent(EventID, delegate ()
                {
                    EventProgressor.Run(delegate ()
                    {
                        Progressing();

                        if (OnEventEnd != null)
                        {
                            OnEventEnd();
                        }
                    });
                });
            }
            else
            {
                // Progressor-first order: with a dialog the progressor runs, the dialog plays,
                // then the progressor runs a second time before Progressing; without a dialog
                // Progressing follows the single run.
                EventProgressor.Run(delegate ()
                {
                    if (!EventID.Trim().Equals(string.Empty))
                    {
                        Singleton<GameEventManager>.Instance.PlayDialogEvent(EventID, delegate ()
                        {
                            EventProgressor.Run(delegate ()
                            {
                                Progressing();

                                if (OnEventEnd != null)
                                {
                                    OnEventEnd();
                                }
                            });
                        });
                    }
                    else
                    {
                        Progressing();

                        if (OnEventEnd != null)
                        {
                            OnEventEnd();
                        }
                    }
                });
            }
            
        }
    }

    bool IsCompleted()
    {
        return ObscuredPrefs.GetBool(CompleteSaveKey+eventId, false);
    }

    void SaveProgress()
    {
        // SaveProgress is reached only after Progressing sets Progressed to true, so the stored
        // flag marks the event complete.
        ObscuredPrefs.SetBool(CompleteSaveKey+eventId, Progressed);
        ObscuredPrefs.Save();
    }

    /// <summary>
    /// Only the first call counts; later calls in the same run do nothing. Example:
    /// RequireProgressNumber 3 sets progress to 4, and a progress already past that stays.
    /// </summary>
    void Progressing()
    {
        if (!Progressed)
        {
            if (!DontUpdateProgressNumber)
            {
                Singleton<GameParameter>.Instance.scenarioData.progress_number = System.Math.Max(Singleton<GameParameter>.Instance.scenarioData.progress_number, RequireProgressNumber + 1);
            }

            Progressed = true;

            SaveProgress();
        }
    }
}
