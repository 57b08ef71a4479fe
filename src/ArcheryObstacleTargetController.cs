/*
 * Binds every child HitReceiver to this controller except those whose exact runtime type is
 * ArcheryTargetHitReceiver; subclasses of that type are still bound.
 */
using UnityEngine;

public class ArcheryObstacleTargetController : TargetBaseController
{
    public override void InitializeHitReceivers()
    {
        var hitReceivers = GetComponentsInChildren<HitReceiver>();

        foreach (var hitReceiver in hitReceivers)
        {
            if (hitReceiver.GetType() != typeof(ArcheryTargetHitReceiver))
            {
                hitReceiver.Controller = this;
            }
        }
    }
}
