/*
 * Archery base controller: optionally deactivates the whole target on hit, then runs the shared
 * hit handling, and builds HitInfo records marked as hits that carry the score and the moving and
 * distant flags set on it.
 */
using UnityEngine;

public abstract class ArcheryTargetController : TargetBaseController
{
    public bool disableOnHit;

    public bool IsMovingTarget;
    public bool IsDistantTarget;

    public override void ProcessHit(HitReceiver hitReceiver, GameObject projectilePropPrefab, Vector3 hitLocation, Vector3 hitDirection)
    {
        if (disableOnHit)
        {
            gameObject.SetActive(false);
        }

        base.ProcessHit(hitReceiver, projectilePropPrefab, hitLocation, hitDirection);
    }

    protected override HitInfo CreateHitInfo(Vector3 hitLocation, Vector3 hitDirection, int score)
    {
        return new HitInfo(hitLocation, hitDirection, score, true, IsMovingTarget, IsDistantTarget);
    }
}
