/*
 * Base for target controllers. On Start it binds its child HitReceivers to itself. When a receiver
 * is hit, it reports a HitInfo to the game, optionally leaves a pooled projectile prop at the hit
 * point, and plays the receiver's sound at the target. Subclasses choose which receivers to bind
 * and which HitInfo to build.
 */
using UnityEngine;

public abstract class TargetBaseController : MonoBehaviour
{
    protected ArcheryGame Game { get { return ArcheryGame.Instance; } }

    protected void Start()
    {
        InitializeHitReceivers();
    }

    public virtual void InitializeHitReceivers()
    {
        var hitReceivers = GetComponentsInChildren<HitReceiver>();
        foreach (var hitReceiver in hitReceivers)
        {
            hitReceiver.Controller = this;
        }
    }

    public GameObject SpawnProjectileProp(GameObject projectilePropPrefab, Vector3 location, Vector3 direction, Transform parentTransform)
    {
        // The prop faces the hit direction and is parented to the target, so it moves with it.
        var spawnedProjectileProp = GameObjectPool.Instance.Spawn(projectilePropPrefab, location, Quaternion.LookRotation(direction));
        spawnedProjectileProp.transform.parent = parentTransform;

        // We need to enable projectile prop separately only because we chose to override GameObjectPool.Spawn method right in
        // this class.
        spawnedProjectileProp.GetComponent<PooledGameObject>().Enable();

        return spawnedProjectileProp;
    }

    public virtual void ProcessHit(HitReceiver hitReceiver, GameObject projectilePropPrefab, Vector3 hitLocation, Vector3 hitDirection)
    {
        // Unless overridden, CreateHitInfo returns a non-hit with score 0 whatever the receiver
        // awards.
        Game.ProcessHit(CreateHitInfo(hitLocation, hitDirection, hitReceiver.scoreAward));

        if (hitReceiver.shouldSpawnProjectilePropOnHit)
        {
            SpawnProjectileProp(projectilePropPrefab, hitLocation, hitDirection, gameObject.transform);
        }

        // The sound plays at the target's position, not at the hit location.
        SoundManager.Instance.PlaySoundOnce(hitReceiver.hitSound, transform.position);
    }

    protected virtual HitInfo CreateHitInfo(Vector3 hitLocation, Vector3 hitDirection, int score)
    {
        return new HitInfo(hitLocation, hitDirection);
    }
}
