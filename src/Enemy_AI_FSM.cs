using UnityEngine;

/// <summary>
/// States for SpinningTop; Dead has no handler there.
/// </summary>
public enum AIState
{
    Patrol,
    Attack,
    Dizzy,
    Dead
}

/// <summary>
/// Animator state base whose OnStateEnter subclasses override.
/// </summary>
public class Enemy_AI_FSM : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

    }
}
