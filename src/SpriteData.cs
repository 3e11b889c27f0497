/*
 * Singleton holding sprite and prefab references for cells and pets. Pet sprites are loaded from
 * the Resources path "PetSheet" on Awake and looked up by name.
 */
using UnityEngine;

public class SpriteData : Singleton<SpriteData>
{
    public BGMType bgm;
    [SerializeField]
    public Sprite[] CellSpritedata = null;
    public GameObject[] CellCharacters;
    public Sprite[] PetSprites;
    public GameObject ClearEffect;
    public Color BackgroundColor = Color.black;
    
    // Use this for initialization
    private void Awake()
    {
        Initialize();
    }

    protected override void Start()
    {
        base.Start();
    }

    public void Initialize()
    {
        PetSprites = null;
        PetSprites = Resources.LoadAll<Sprite>("PetSheet");
    }

    /// <summary>
    /// A linear search by sprite name that returns null when no sprite matches.
    /// </summary>
    public Sprite GetPetSprite(string name)
    {
        for(int i = 0; i < PetSprites.Length; i++)
        {
            if(PetSprites[i].name == name)
            {
                return PetSprites[i];
            }
        }

        return null;
    }
}
