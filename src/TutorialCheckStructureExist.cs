/*
 * Completes at once when TargetStructure is not purchased in the dungeon data; a purchased
 * structure leaves it incomplete.
 */
using UnityEngine;

public class TutorialCheckStructureExist : BaseTutorialStartStateChecker
{

    public Buildings TargetStructure;

    public override void StartChecking(System.Action _OnComplete)
    {
        base.StartChecking(_OnComplete);

        if(Singleton<DungeonDataManager>.Instance.IsPurchased((int)TargetStructure) != true)
        {
            Complete();
        }
    }
}
