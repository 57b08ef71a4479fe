/*
 * Moves a pooled arrow each physics step with its own velocity integration and detects hits with a
 * short raycast around its position. A collider carrying a HitReceiver gets the hit and the arrow
 * returns to the pool; dropping below minimumHeight also returns it. OnDisable clears velocity and
 * the hit flag so a reused arrow starts fresh, and the renderers follow the enabled state.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ArrowProjectile : MonoBehaviour
{
    private ArcheryGame Game { get { return ArcheryGame.Instance; } }

    public GameObject arrowPropPrefab;
    public GameObject flyingScorePrefab;

    public float minimumHeight = -20.0f;

    public AudioClip arrowHitSound;

    /// <summary>
    /// ~0 sets every bit, so by default the raycast tests all layers.
    /// </summary>
    public LayerMask raycastHitLayer = ~0;

    private Vector3 velocity;

    private MeshRenderer meshRenderer;
    private TrailRenderer trailRenderer;

    /// <summary>
    /// Once set, FixedUpdate stops moving the arrow, and Update no longer hides it at round end.
    /// </summary>
    private bool hasHitTarget;

    // Use this for initialization
    public void Awake()
    {
        meshRenderer = GetComponentInChildren<MeshRenderer>();
        trailRenderer = GetComponent<TrailRenderer>();
    }

    public void SetVelocity(Vector3 newVelocity)
    {
        velocity = newVelocity;
    }

    void OnEnable()
    {
        SetRenderersEnabled(true);
    }

    void OnDisable()
    {
        velocity = Vector3.zero;
        hasHitTarget = false;
        SetRenderersEnabled(false);
    }

    // Update is called once per frame
    void Update()
    {
        // At round end, arrows still in flight are hidden, while arrows stuck in targets stay
        // visible.
        if (Game.HasRoundEnded() && !hasHitTarget)
        {
            SetRenderersEnabled(false);
        }
    }

    void FixedUpdate()
    {
        if (hasHitTarget)
        {
            return;
        }

        if (transform.position.y < minimumHeight)
        {
            GetComponent<PooledGameObject>().Disable();
            return;
        }

        // direction has length 1.65, so the ray starts 1.65 * (0.4 + 1.1) = 2.475 units behind the
        // arrow. With a 2.75 reach, it spans from there to 0.275 units ahead.
        var direction = transform.forward * 1.65f;
        var worldBackwardPosition = transform.position - direction * 0.4f;
        worldBackwardPosition -= direction * 1.1f;

        RaycastHit raycastHit;
        var didHit = Physics.Raycast(worldBackwardPosition, direction, out raycastHit, 2.75f, raycastHitLayer);

        if (didHit && raycastHit.collider != null)
        {
            // Set even when no HitReceiver is found; the arrow then moves this one step, freezes
            // and stays active.
            hasHitTarget = true;
            var hitReceiver = raycastHit.collider.GetComponent<HitReceiver>();
            if (hitReceiver != null)
            {
                ProcessTargetHit(hitReceiver);
                return;
            }
            else
            {
                Debug.LogError("Raycast hit for object '" + raycastHit.collider.gameObject.name + "' but no target behaviour was found. Did you forget to add target behaviour?");
            }
        }

        // Gravity is scaled by 30 * deltaTime squared: at deltaTime 0.02 that is 0.012 * gravity,
        // about -0.118 units per second per step.
        velocity += 30.0f * Physics.gravity * Time.deltaTime * Time.deltaTime;

        if (rigidbody != null)
        {
            rigidbody.MovePosition(rigidbody.transform.position + velocity * Time.deltaTime);

            // Turning the arrow to face its velocity makes its nose follow the arc.
            var newRotation = Quaternion.LookRotation(velocity.normalized);
            rigidbody.MoveRotation(newRotation);
        }
    }

    /// <summary>
    /// Writes a renderer flag only when it differs from the requested state.
    /// </summary>
    private void SetRenderersEnabled(bool enabled)
    {
        if (meshRenderer != null && meshRenderer.enabled != enabled)
        {
            meshRenderer.enabled = enabled;
        }

        if (trailRenderer != null && trailRenderer.enabled != enabled)
        {
            trailRenderer.enabled = enabled;
        }
    }

    /// <summary>
    /// Reports the arrow's current position and forward direction, then returns the arrow to the
    /// pool.
    /// </summary>
    void ProcessTargetHit(HitReceiver hitReceiver)
    {
        hitReceiver.Hit(arrowPropPrefab, transform.position, transform.forward);
        GetComponent<PooledGameObject>().Disable();
    }
}
