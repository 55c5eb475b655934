/*
 * On entering an animator state, clears every trail on the player's current fighter so old trail
 * segments vanish.
 */
using UnityEngine;

public class ResetTrail : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

        foreach (TrailRenderer tr in Player.Me.Fighters.MyFighter.Trails)
        {
            tr.Clear();
        }

    }

   
}
