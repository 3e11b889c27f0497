/*
 * One lobby slot for a building. It switches between an empty hex and the building object, opens a
 * description or the build panel when tapped, and plays the construction sequence.
 * DungeonDataManager sets BuildCheck from saved data and calls StartConstruction after a purchase.
 * The coroutine then hands the building id and event id back through the callback once the
 * sequence ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DungeonCell : MonoBehaviour
{
    public Buildings building;
    public BuildingItem buldingItem;
    private bool isBuilt = false;

    public GameObject defaultHexCell;
    public GameObject BulidingCell;

    public string AfterConstructionEventID = String.Empty;
    
    
    /// <summary>
    /// Setting this keeps isBuilt and the two visuals in step: true shows BulidingCell and hides
    /// defaultHexCell, and false does the reverse.
    /// </summary>
    public bool BuildCheck
    {
        get
        {
            return isBuilt;
        }
        set
        {
            isBuilt = value;
            BulidingCell.SetActive(value);
            defaultHexCell.SetActive(!value);
        }
    }

    public void ShowBuildingDescription()
    {

        // A built slot shows its text only while the lobby is in the Playing state, so taps during
        // the construction sequence, which sets AnimationPlaying, do nothing. An unbuilt slot
        // opens the building panel whatever the state.
        if (isBuilt)
        {
            if (Singleton<LobbyManager>.Instance.gameState == GameState.Playing)
            {
                Singleton<ExplainPanel>.Instance.ShowTextExplain(Singleton<TextDataManager>.Instance.GetText(buldingItem.explain_id),true, AfterConstructionEventID);
            }
            
        }
        else
        {
            Singleton<UIController>.Instance.AddUI(Singleton<BuildingPanel>.Instance.pair);
        }
    }

    public void StartConstruction(Action<int,string> AfterConstructionAnimation)
    {
        StartCoroutine(IEOnConstruction(AfterConstructionAnimation));
    }
    
    /// <summary>
    /// The sequence takes 9.5 seconds before the callback: 1.5 s showing the empty hex, 6 s of
    /// rise, fade, shake, smoke and sound, then a 2 s pause. The lobby state and main UI are
    /// restored only after the callback returns.
    /// </summary>
    IEnumerator IEOnConstruction(Action<int,string> AfterConstructionAnimation)
    {
        Singleton<LobbyUI>.Instance.HideMainUI();
        Singleton<LobbyUI>.Instance.HidePortal();
        Singleton<LobbyManager>.Instance.gameState = GameState.AnimationPlaying;
        
        // BuildCheck may already be true when this starts, so the empty hex is forced back on for
        // the opening pause.
        defaultHexCell.gameObject.SetActive(true);
        BulidingCell.gameObject.SetActive(false);
        yield return new WaitForSeconds(1.5f);
       
        
        Camera.main.GetComponent<GameCamera>().StartEarthquake(6f);
        Singleton<DungeonDataManager>.Instance.smokeParticle.transform.position = 
            new Vector3(this.transform.position.x, this.transform.position.y + 0.4f, this.transform.position.z);
        Singleton<DungeonDataManager>.Instance.smokeParticle.Play();
        Singleton<DungeonDataManager>.Instance.AudioUnderConstruction.Play();
        
        
        BulidingCell.gameObject.SetActive(true);
        iTween.MoveFrom(BulidingCell, new Vector3(this.transform.position.x,this.transform.position.y -1f, this.transform.position.z), 6f);
        iTween.FadeFrom(BulidingCell, 0f, 5f);
        
        yield return new WaitForSeconds(6f);
        
        Singleton<DungeonDataManager>.Instance.AudioUnderConstruction.Stop();
        Singleton<DungeonDataManager>.Instance.smokeParticle.Stop();
        Singleton<DungeonDataManager>.Instance.AudioMoveFinish.Play();
        
        BulidingCell.transform.localScale = Vector3.one;
        defaultHexCell.gameObject.SetActive(false);
        
        yield return new WaitForSeconds(2f);
        AfterConstructionAnimation?.Invoke((int)buldingItem.id,AfterConstructionEventID);
        
        
        

        Singleton<LobbyManager>.Instance.gameState = GameState.Playing;

        Singleton<LobbyUI>.Instance.ShowMainUI();
        Singleton<LobbyUI>.Instance.ShowPortal();
    }
}
