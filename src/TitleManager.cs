/*
 * Runs the title screen. A timed intro coroutine shows the logo, fades in the dragon eye and then
 * the title logo, and then blinks the touch prompt. Taps in Update go to ToLobby, which ignores
 * input until the loading text clears. The first early tap skips the rest of the intro, and the
 * next tap fades the screen to black and loads the Lobby scene. The flags ShowingLogo,
 * DataLoadingDone, ReadyToStart and started gate these stages in that order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TitleManager : MonoBehaviour
{
    public GameObject logoPanel;
    public GameObject TitlePanel;
    public Text TouchToStartText;
    public Text LoadingText;

    public bool ReadyToStart;
    public bool DataLoadingDone;

    bool textTwinkle = true;

    public Image DragonEye;
    public Image ScreenPanel;

    public ParticleSystem FlameParticle;

    bool started;
    bool ShowingLogo = true;

    public Image TitleLogoImage;

    void Start()
    {
        ShowLogo();

        Application.targetFrameRate = 45;
    }

    void Update()
    {
        if (started == false)
        {
            // Taps during the 1.5-second logo are ignored entirely.
            if (ShowingLogo == true) return;

            if (Input.GetMouseButtonUp(0))
            {
                ToLobby();
            }
        }
    }

    public void ShowLogo()
    {
        StartCoroutine(StartShowLogo());
    }

    IEnumerator TwinkleText(Text textCompo, float time)
    {
        while (textTwinkle == true)
        {
            textCompo.gameObject.SetActive(true);
            yield return new WaitForSeconds(time);
            textCompo.gameObject.SetActive(false);
            yield return new WaitForSeconds(time);
        }
    }

    IEnumerator StartShowLogo()
    {
        logoPanel.SetActive(true);
        FlameParticle.Stop();
        ShowingLogo = true;
        // From here: 1.5 s of logo, 0.5 s until DataLoadingDone, a 5 s eye fade, a 1 s pause and a
        // 3 s logo fade, so ReadyToStart is set about 11 s in.
        yield return new WaitForSeconds(1.5f);

        FlameParticle.Play();

        AudioManager.Instance.PlayBGM(BGMType.Title, false);
        TitleLogoImage.gameObject.SetActive(false);

        logoPanel.SetActive(false);
        ShowingLogo = false;
        TouchToStartText.gameObject.SetActive(false);
        TitlePanel.SetActive(true);
        DragonEye.color = new Color(1, 1, 1, 0);


        yield return new WaitForSeconds(0.5f);
        LoadingText.gameObject.SetActive(false);
        DataLoadingDone = true;

        float delta = 0;
        while (delta < 5)
        {
            // Alpha is elapsed/5, so 0.4 at 2 seconds; the loop ends just short of 1, which is why
            // the colour is set to white after the logo fade.
            DragonEye.color = new Color(1, 1, 1, delta / 5);
            delta += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(1f);

        TitleLogoImage.gameObject.SetActive(true);
        delta = 0;
        iTween.MoveFrom(TitleLogoImage.gameObject, TitleLogoImage.transform.position + new Vector3(0, 0.5f, 0), 3f);
        while (delta < 3)
        {
            TitleLogoImage.color = new Color(TitleLogoImage.color.r, TitleLogoImage.color.g, TitleLogoImage.color.b, delta / 3);
            delta += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        TouchToStartText.gameObject.SetActive(true);

        StartCoroutine(TwinkleText(TouchToStartText, 0.3f));

        DragonEye.color = Color.white;

        ReadyToStart = true;
    }



    public void ToLobby()
    {
        if (DataLoadingDone == false) return;

        if (ReadyToStart == false)
        {
            // Stopping all coroutines halts the intro mid-fade, so each element is forced to its
            // final state here; the twinkle is not restarted, and the prompt stays shown steadily.
            StopAllCoroutines();

            DragonEye.color = Color.white;

            TouchToStartText.gameObject.SetActive(true);

            TitleLogoImage.gameObject.SetActive(true);
            TitleLogoImage.color = Color.white;
            ReadyToStart = true;
            return;
        }

        if (started == true) return;

        started = true;
        // This also stops the prompt's twinkle, which is why IEToLobby shows the prompt again in
        // case it stopped while hidden.
        StopAllCoroutines();
        StartCoroutine(IEToLobby());

        AudioManager.Instance.PlaySFX(SFXType.UI_GAME_START);
    }

    IEnumerator IEToLobby()
    {
        DragonEye.color = Color.white;

        ScreenPanel.gameObject.SetActive(true);
        TouchToStartText.gameObject.SetActive(true);

        TitleLogoImage.gameObject.SetActive(true);
        TitleLogoImage.color = Color.white;

        float delta = 0;
        float time = 2;

        while (delta < time)
        {
            delta += Time.deltaTime;
            ScreenPanel.color = new Color(0, 0, 0, delta / time);
            yield return new WaitForEndOfFrame();
        }

        SceneManager.LoadScene("Lobby");
    }

    public void ScenarioInit()
    {
        GameParameter.Instance.scenarioData.progress_number = 0;
    }
}
