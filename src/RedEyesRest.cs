/*
 * Counterpart of RedEyes: keeps this rest state for a random 2 to 3 seconds, then plays RedEyes
 * again.
 */
using UnityEngine;

public class RedEyesRest : StateMachineBehaviour
{
    float interval = 0;
    float idleTime = 3f;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        idleTime = Random.Range(2f, 3f);

    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Time accumulates only while in this state and is cleared on exit.
        interval += Time.deltaTime;

        if(interval >= idleTime)
            animator.Play("RedEyes");

    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        interval = 0;

    }

}
