using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Announces the pet whose required score a new high score has just reached.
/// </summary>
[RequireComponent(typeof(UI_CanvasCameraPair))]
public class NewPartnerPanel : MonoBehaviour
{
    public UI_CanvasCameraPair pair;

    public Image PetImage;
    public Text PetNameText;

    PetData newPartner;

    void Awake()
    {
        pair = GetComponent<UI_CanvasCameraPair>();
    }

    /// <summary>
    /// True when newHighScore reaches a pet's requireScore that oldHighScore did not. Of several
    /// such pets, the one with the highest requireScore is kept for Show.
    /// </summary>
    public bool FindNewPartner(int oldHighScore, int newHighScore)
    {
        newPartner = null;

        for (int i = 0; i < Singleton<PetDataManager>.Instance.Count; i++)
        {
            PetData data = Singleton<PetDataManager>.Instance.GetPetDataIndex(i);
            if (data.requireScore > oldHighScore && data.requireScore <= newHighScore)
            {
                if (newPartner == null || data.requireScore > newPartner.requireScore)
                {
                    newPartner = data;
                }
            }
        }

        return newPartner != null;
    }

    /// <summary>
    /// FindNewPartner must have returned true first.
    /// </summary>
    public void Show()
    {
        PetImage.sprite = Singleton<SpriteData>.Instance.GetPetSprite(newPartner.imagePath);
        PetNameText.text = newPartner.petName;
        Singleton<UIController>.Instance.AddUI(pair);
    }
}
