/*
 * Animator state behaviour that keeps this state for a random 1 to 10 s, then plays RedEyesRest.
 */
using UnityEngine;

public class RedEyes : StateMachineBehaviour
{
    float interval = 0;
    float idleTime = 3f;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        idleTime = Random.Range(1f, 10f);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        interval += Time.deltaTime;

        if (interval >= idleTime)
        {
            animator.Play("RedEyesRest");
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Reset on exit, so the timer starts from zero on the next entry.
        interval = 0;
    }
}
