using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Lobby scene flow: the lobby state, the chosen pet, the attendance check and the start of a
/// normal or hard-mode run.
/// </summary>
public class LobbyManager : Singleton<LobbyManager>
{
    /// <summary>
    /// Playing while the lobby is idle.
    /// </summary>
    public GameState gameState = GameState.Playing;

    public AttendanceCheckPanel attendanceCheckPanel;

    /// <summary>
    /// The entrance of hard mode, shown once building 4 is built.
    /// </summary>
    public GameObject HardModePortal;

    public Animator PetAnimator;

    protected override void Start()
    {
        base.Start();

        SetCurrentPet();

        if (Singleton<GameParameter>.Instance.playerData.IsBuilt(4))
        {
            SetHardMode();
        }

        // Invoked rather than called, so UIController's Start, which closes every pair, runs
        // before the attendance panel opens.
        if (Singleton<GameParameter>.Instance.playerData.IsBuilt((int)Buildings.Entrance))
        {
            Invoke("CheckAttendance", 0f);
        }
    }

    public void GameStart()
    {
        Singleton<GameParameter>.Instance.HardModeStarted = false;
        SceneManager.LoadScene("Game");
    }

    /// <summary>
    /// Starts a hard-mode run; nothing happens before building 4 is built.
    /// </summary>
    public void HardModeGameStart()
    {
        if (!Singleton<GameParameter>.Instance.playerData.IsBuilt(4))
            return;

        Singleton<GameParameter>.Instance.HardModeStarted = true;
        SceneManager.LoadScene("Game");
    }

    public void SetHardMode()
    {
        HardModePortal.SetActive(true);
    }

    /// <summary>
    /// Opens the attendance panel unless today's reward was already claimed.
    /// </summary>
    public void CheckAttendance()
    {
        if (!attendanceCheckPanel.CheckAttendance())
        {
            Singleton<UIController>.Instance.AddUI(attendanceCheckPanel.GetComponent<UI_CanvasCameraPair>());
        }
    }

    /// <summary>
    /// Shows the selected pet; with no pet selected the lobby shows none.
    /// </summary>
    public void SetCurrentPet()
    {
        PetData petData = Singleton<PetDataManager>.Instance.GetPetData((int)Singleton<GameParameter>.Instance.playerData.SelectedPetID);

        if (petData == null)
        {
            PetAnimator.gameObject.SetActive(false);
            return;
        }

        PetAnimator.gameObject.SetActive(true);
        PetAnimator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(string.Concat("PetAni/", petData.animatorName));
        PetAnimator.Play("Idle");
    }
}
