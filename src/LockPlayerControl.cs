/*
 * Sets the animator's ControlLocked bool while the state holding this behaviour is active, and
 * clears it when that state exits.
 */
using UnityEngine;

public class LockPlayerControl : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("ControlLocked", true);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("ControlLocked", false);
    }
}
