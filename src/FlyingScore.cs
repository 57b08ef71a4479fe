/*
 * Shows a score text at a world point, turned so its forward axis points away from the main camera
 * in the horizontal plane. It can also fly the text with a random start velocity under a custom
 * gravity, integrated step by step in FixedUpdate. Animated texts are hidden when the round ends.
 */
using UnityEngine;

public class FlyingScore : MonoBehaviour
{
    public Vector3 minimumInitialVelocity;
    public Vector3 maximumInitialVelocity;
    public Vector3 gravity;

    private Vector3 initialPosition;
    private Vector3 initialVelocity;

    private Vector3 currentVelocity;

    private TextMesh textMesh;

    private ArcheryGame Game { get { return ArcheryGame.Instance; } }

    private bool shouldAnimate;

    // Use this for initialization
    void Awake()
    {
        textMesh = GetComponent<TextMesh>();
    }

    void Update()
    {
        // Only animated texts are hidden at round end; static ones stay visible.
        if (shouldAnimate && Game.HasRoundEnded() && textMesh.renderer.enabled)
        {
            textMesh.renderer.enabled = false;
        }
    }

    void FixedUpdate()
    {
        if (!shouldAnimate)
        {
            return;
        }

        // Simple Euler integration: velocity first, then position with the updated velocity.
        currentVelocity += gravity * Time.deltaTime;
        transform.position += currentVelocity * Time.deltaTime;
    }

    public void Show(Vector3 position, string text, bool animate)
    {
        transform.position = position;

        var lookDirection = (position - Camera.main.transform.position);
        // The y component is zeroed, so the text stands upright facing the camera's level.
        lookDirection.y = 0;
        lookDirection.Normalize();
        transform.rotation = Quaternion.LookRotation(lookDirection);

        textMesh.text = text;
        shouldAnimate = animate;
        textMesh.renderer.enabled = true;

        // Each axis is drawn independently between its minimum and maximum.
        var randomX = Random.Range(minimumInitialVelocity.x, maximumInitialVelocity.x);
        var randomY = Random.Range(minimumInitialVelocity.y, maximumInitialVelocity.y);
        var randomZ = Random.Range(minimumInitialVelocity.z, maximumInitialVelocity.z);
        initialVelocity = new Vector3(randomX, randomY, randomZ);
        currentVelocity = initialVelocity;
    }
}
