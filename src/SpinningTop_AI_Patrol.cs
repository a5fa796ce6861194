/*
 * Animator patrol state subclass whose enter callback does nothing.
 */
using UnityEngine;
using UnityEngine.AI;

public class SpinningTop_AI_Patrol : Enemy_AI_FSM
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        
    }
}
