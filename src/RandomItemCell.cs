/*
 * Pickup placed in a board cell. ShowItem plays its sound and pops it in, and Update orbits it
 * around its parent. CheckItem matches a number against toGetNumber. ApplyItem grants diamonds
 * and, after a 0.3 s scale-up, shows the gain text and hides the object so the pool can reuse it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class RandomItemCell : MonoBehaviour
{
    public CellItemType cellItemType;
    public int amount;
    public Color textColor;
    public RaisingText EffectTextPrefab;

    public int toGetNumber;

    public Sprite ItemSprite;
    public bool IsActive = false;

    public SFXType AppearSFX;
    SpriteRenderer spriteRenderer;

    // Use this for initialization
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = ItemSprite;
    }
    float delta;

    public bool UseRotateAround = true;
    public float RotateDistance = 1f;
    public float angle = 1f;

    public bool CheckItem(int clearNumber)
    {
        if (clearNumber != toGetNumber)
            return false;

        return true;
    }

    public void ApplyItem()
    {
        switch (cellItemType)
        {
            case CellItemType.Diamond:
                IsActive = false;
                Singleton<PlayManager>.Instance.Diamond += amount;
                iTween.ScaleTo(gameObject, new Vector3(1.3f, 1.3f, 1f), 0.3f);
                Singleton<RandomItemCellCreator>.Instance.BlueEffect.Stop();
                Singleton<RandomItemCellCreator>.Instance.RedEffect.Stop();

                // The delay matches the 0.3 s scale tween, so the text, sound and deactivation
                // follow it; IsActive is cleared at once.
                Invoke("ActivateItem", 0.3f);
                break;

            default:
                break;
        }
    }
    

    public void ReleaseItem()
    {
        gameObject.SetActive(false);
    }

    public void ActivateItem()
    {
        Singleton<GameUI>.Instance.ShowColorText("GEM +" + amount, transform.position, Color.magenta, 0, 0);
        Singleton<AudioManager>.Instance.PlaySFX(SFXType.GET_DIAMOND);

        ReleaseItem();
    }

    public void ShowItem()
    {
        Singleton<AudioManager>.Instance.PlaySFX(AppearSFX);
        // The object must be active before StartCoroutine, as Unity cannot start coroutines on an
        // inactive object.
        gameObject.SetActive(true);
        IsActive = true;

        StartCoroutine(OnAppear());
    }

    void OnEnable()
    {
    }

    IEnumerator OnAppear()
    {
        // Resets the 1.3 scale left by ApplyItem, then iTween grows the object from zero back to
        // this scale over 1 s.
        transform.localScale = Vector3.one;
        yield return new WaitForEndOfFrame();
        iTween.ScaleFrom(gameObject, Vector3.zero, 1f);
    }

    void Update()
    { 
        if (UseRotateAround)
        {
            Vector3 pos = Vector3.zero;
            delta += Time.deltaTime * angle;
            // Circle of radius RotateDistance around the parent origin at angle radians per
            // second; with radius 1 and delta π/2 the position is (0, 1).
            pos.x += RotateDistance * Mathf.Cos(delta);
            pos.y += RotateDistance * Mathf.Sin(delta);
            transform.localPosition = pos;
        }
    }
}
