/*
 * Marks a collider that arrows can hit and carries its score, sound and prop settings. Hit
 * forwards to the controller that a TargetBaseController assigned in its Start.
 */
using UnityEngine;

public class HitReceiver : MonoBehaviour
{
    public AudioClip hitSound;

    public bool shouldSpawnProjectilePropOnHit;

    public int scoreAward;

    public TargetBaseController Controller
    {
        get;
        set;
    }

    // Use this for initialization
    void Start()
    {
        // Both checks only log warnings; the receiver works either way.
        var allTargetsLayerIndex = LayerMask.NameToLayer("ArcheryTargets");
        if (allTargetsLayerIndex < 0)
        {
            Debug.LogWarning("Layer with weird name does not exist. Value is " + allTargetsLayerIndex);
        }

        if (gameObject.layer != LayerMask.NameToLayer("ArcheryTargets"))
        {
            Debug.LogWarning("HitReceiver '" + gameObject.name + "'  does not have ArcheryTargets layer assigned.");
        }
    }

    public void Hit(GameObject projectilePropPrefab, Vector3 hitLocation, Vector3 hitDirection)
    {
        // Controller must already be assigned; if no controller bound this receiver, the call
        // throws.
        Controller.ProcessHit(this, projectilePropPrefab, hitLocation, hitDirection);
    }
}
