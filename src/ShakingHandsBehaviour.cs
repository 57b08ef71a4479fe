/*
 * Jitters rotatedObject by turning it in FixedUpdate toward a random small X/Y offset from its
 * current pose, picking a new offset on each arrival. StopShakingHands snaps the object back to
 * the pose captured in Awake and targets that pose, so the next arrival switches rotation off.
 */
using UnityEngine;

public class ShakingHandsBehaviour : MonoBehaviour
{
    public GameObject rotatedObject;

    private Quaternion baseRotation;
    private Quaternion endRotation;

    public float rotationLimit = 0.5f;
    public float rotationSpeed = 1.0f;

    /// <summary>
    /// The true initial value is overwritten with false in Awake.
    /// </summary>
    private bool isRotating = true;

    void Awake()
    {
        baseRotation = rotatedObject.transform.localRotation;
        endRotation = GetRandomXYRotation(rotationLimit);
        isRotating = false;
    }

    // Use this for initialization
    void Start()
    {
    }

    void FixedUpdate()
    {
        if (isRotating)
        {
            Rotate();
        }
    }

    void Rotate()
    {
        var rotatedTransform = rotatedObject.transform;
        // The step is halved: with rotationSpeed 1 and deltaTime 0.02, it turns at most 0.01
        // degrees.
        rotatedTransform.localRotation = Quaternion.RotateTowards(rotatedTransform.localRotation, endRotation, rotationSpeed * Time.deltaTime * 0.5f);

        float angleDotProduct = Quaternion.Dot(rotatedTransform.localRotation, endRotation);
        // A dot product this close to 1 counts as arrival; rotation continues unless the target
        // was the base pose.
        if (angleDotProduct > 0.999999)
        {
            isRotating = baseRotation != endRotation;
            endRotation = GetRandomXYRotation(rotationLimit);
        }
    }

    Quaternion GetRandomXYRotation(float limit)
    {
        // The offset is taken from the current pose rather than the base one, so successive
        // targets can drift.
        return rotatedObject.transform.localRotation * Quaternion.Euler(Random.Range(-limit, limit), Random.Range(-limit, limit), 0.0f);
    }

    public bool IsWorking()
    {
        return isRotating;
    }

    public void StartShakingHands()
    {
        endRotation = GetRandomXYRotation(rotationLimit);
        isRotating = true;
    }

    public void StopShakingHands()
    {
        rotatedObject.transform.localRotation = baseRotation;
        endRotation = baseRotation;
    }
}
