/*
 * Keeps only one target of a group eligible at a time: when any target goes up, every other one is
 * marked not activatable, and when one goes down all become activatable again. TargetDirector
 * calls Initialize at Start to subscribe to each target's events.
 */
using UnityEngine;

public class TargetGroup : MonoBehaviour
{
    UpDownArcheryTargetController[] targets;

    public void Initialize()
    {
        // Children are looked up only if no targets are set yet.
        if (targets == null || targets.Length <= 0)
        {
            targets = GetComponentsInChildren<UpDownArcheryTargetController>();
        }

        foreach (var target in targets)
        {
            target.TargetWentDown += (downTarget) => { TargetDeactivated(downTarget); };
            target.TargetWentUp += (upTarget) => { TargetActivated(upTarget); };
        }
    }

    public void TargetActivated(UpDownArcheryTargetController activatedTarget)
    {
        foreach (var target in targets)
        {
            if (target != activatedTarget)
            {
                target.CanBeActivated = false;
            }
        }
    }

    public void TargetDeactivated(UpDownArcheryTargetController deactivatedTarget)
    {
        deactivatedTarget.CanBeActivated = false;
        foreach (var target in targets)
        {
            if (target != deactivatedTarget)
            {
                target.CanBeActivated = true;
            }
        }
        // The deactivated target also ends up eligible, so after any target goes down the whole
        // group can be activated.
        deactivatedTarget.CanBeActivated = true;
    }
}
