/*
 * After each block generation, completes once the game is Playing and five or fewer empty blocks
 * remain. Events outside Playing are ignored without unsubscribing; 6 empty blocks does nothing,
 * and 5 completes.
 */
using UnityEngine;

public class TutorialCheckOnEmptyBlockLeft5 : BaseTutorialStartStateChecker
{
    public override void StartChecking(System.Action _OnComplete)
    {
        base.StartChecking(_OnComplete);
        Singleton<NextCellManager>.Instance.AfterGenerateBlock += OnGenerateBlock;
    }

    void OnGenerateBlock(int[] blocks)
    {
        if (Singleton<PlayManager>.Instance.gameState == GameState.Playing)
        {
            if (Singleton<NextCellManager>.Instance.EmptyBlockCount() <= 5)
            {
                Singleton<NextCellManager>.Instance.AfterGenerateBlock -= OnGenerateBlock;
                Complete();
            }
        }
    }
}
