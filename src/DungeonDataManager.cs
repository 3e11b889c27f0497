/*
 * Keeps the lobby's building slots in line with the player's saved build bitmask and runs the
 * purchase flow. Start marks each child DungeonCell as built or not. PurchaseBuilding sets the
 * bit, starts that cell's construction and saves. The construction callback plays an optional
 * dialog event and then OnEndEvent, which checks attendance, grants the boss-room pet and raises
 * OnBuildComplete.
 */
using System;
using UnityEngine;

public class DungeonDataManager : Singleton<DungeonDataManager>
{
    public AudioSource AudioUnderConstruction;
    public ParticleSystem smokeParticle;

    public AudioSource AudioMoveFinish;

    public int LastBuildingID = 0;
    public GameObject BuildingItemGrid;
    public Action<Buildings> OnBuildComplete;

    protected override void Start()
    {
        base.Start();
        SetupBuildingList();
    }

    /// <summary>
    /// Every direct child is expected to carry a DungeonCell. Loading a save that owns the BossRoom
    /// also makes pet 38 usable if the player does not own it yet.
    /// </summary>
    public void SetupBuildingList()
    {
        for (int i = 0; i < this.transform.childCount; i++)
        {
            var dungeonCell = this.transform.GetChild(i).GetComponent<DungeonCell>();
            dungeonCell.BuildCheck = IsPurchased((int)dungeonCell.building);

            if (dungeonCell.BuildCheck && dungeonCell.building == Buildings.BossRoom)
            {
                if (!Singleton<GameParameter>.Instance.playerData.IsOwnPet(38))
                {
                    Singleton<GameParameter>.Instance.playerData.SetPetUsable(38);
                }
            }
        }
    }

    /// <summary>
    /// Linear search of BuildingItemGrid's children by id; it returns null when no child matches.
    /// </summary>
    public BuildingItem GetBuildingItem(Buildings building)
    {
        for (int i = 0; i < BuildingItemGrid.transform.childCount; i++)
        {
            var buildingItem = BuildingItemGrid.transform.GetChild(i).GetComponent<BuildingItem>();
            if (buildingItem.id == building)
            {
                return buildingItem;
            }
        }
        return null;
    }

    public void PurchaseBuilding(int id)
    {
        // Each building owns one bit: id 3 ORs in 1 << 3 = 8, and setting a bit that is already
        // set changes nothing.
        Singleton<GameParameter>.Instance.playerData.BuildData |= 1 << id;

        if (Singleton<GameParameter>.Instance.playerData.IsBuilt((int)Buildings.Entrance) && Social.localUser.authenticated)
        {
            SocialServiceManager.ReportAchievement(Achievements.WELCOME_TO_THE_DUNGEON);
        }
        
        
      

        for (int i = 0; i < this.transform.childCount; i++)
        {
            var dungeonCell = this.transform.GetChild(i).GetComponent<DungeonCell>();
            if ((int)dungeonCell.building == id)
            {
                dungeonCell.BuildCheck = IsPurchased((int)dungeonCell.building);
                // BuildCheck is set before the animation starts, so the cell counts as built even
                // while its sequence plays.
                dungeonCell.StartConstruction(AfterConstructionAnimation);
                Singleton<UIController>.Instance.CloseUI();
            }
        }
        Singleton<GameParameter>.Instance.SaveValues();
    }

    /// <summary>
    /// LastBuildingID is stored so that OnEndEvent, which may run later as a dialog callback, knows
    /// which building finished.
    /// </summary>
    void AfterConstructionAnimation(int id, string EventID)
    {
        LastBuildingID = id;
        
        if (EventID != string.Empty)
        {
            Singleton<GameEventManager>.Instance.PlayDialogEvent(EventID, OnEndEvent);    
        }
        else
        {
            OnEndEvent();
        }
        
        // 난이도가 상승합니다.
        if (id == 4)
        {
            Singleton<LobbyManager>.Instance.SetHardMode();
        }
        
    }

    void OnEndEvent()
    {

        if (Singleton<GameParameter>.Instance.playerData.IsBuilt((int)Buildings.Entrance))
        {
            Singleton<LobbyManager>.Instance.CheckAttendance();
        }
 
        if (LastBuildingID == (int)Buildings.BossRoom)
        {
            // 신석기 펫 나오게
            Singleton<GameParameter>.Instance.playerData.SetPetUsable(38);
            Singleton<PetAcquisitionPanel>.Instance.SetPetData(Singleton<PetDataManager>.Instance.GetPetData(39));
            Singleton<PetAcquisitionPanel>.Instance.Show();
            
        }

        OnBuildComplete?.Invoke((Buildings)LastBuildingID);
        
    }
    
    
    public bool IsPurchased(int id)
    {
        var BuildValue = Singleton<GameParameter>.Instance.playerData.BuildData & 1 << id;
        
        return BuildValue > 0;
    }
}
