using UnityEngine;

public class ConstrainedMouseLook : MonoBehaviour
{
    //	{
    //	    Mouse Y     = Rotation X axis
    //	    Mouse X 	= Rotation Y axis
    //	}

    public float MinimumRotationX = -15.0f;
    public float MaximumRotationX =  10.0f;
    public float MinimumRotationY = -55.0f;
    public float MaximumRotationY =  55.0f;

    private float maximumMouseX;
    private float maximumMouseY;
    
    public static float mouseX;
    public static float mouseY;

    private Vector3 initialRotation;
    private Vector3 currentRotation;

    public ArcheryGame Game { get { return ArcheryGame.Instance; } }

    // Use this for initialization
    void Start()
    {
        var euler = transform.localEulerAngles;
        initialRotation = new Vector3(euler.x, euler.y, euler.z);
        // The limits are signed, so the start is taken in -180..180 degrees.
        currentRotation = new Vector3(Mathf.DeltaAngle(0, euler.x), Mathf.DeltaAngle(0, euler.y), euler.z);
    }

    // Update is called once per frame
    void Update()
    {
        if (!ArcheryGame.Instance.HasRoundBegun())
        {
            return;
        }

        if (ArcheryGame.Instance.HasRoundEnded())
        {
            // At the end of the round the view snaps back to the rotation captured in Start.
            if (transform.localEulerAngles != initialRotation)
            {
                transform.localEulerAngles = initialRotation;
            }

            return;
        }

        mouseX = Input.GetAxis("Mouse X");
        mouseY = Input.GetAxis("Mouse Y");

        if (mouseX != 0.0f || mouseY != 0.0f)
        {
            float sensitivity = Game.SettingsManager.MouseSensitivity;

            // The X rotation takes "Mouse Y" and the Y rotation takes "Mouse X", as described in
            // the block above. Both are clamped to their own limits.
            var rotationXNew = currentRotation.x + mouseY * sensitivity * Time.deltaTime;
            var rotationYNew = currentRotation.y + mouseX * sensitivity * Time.deltaTime;

            currentRotation.x = Mathf.Clamp(rotationXNew, MinimumRotationX, MaximumRotationX);
            currentRotation.y = Mathf.Clamp(rotationYNew, MinimumRotationY, MaximumRotationY);

            transform.localEulerAngles = currentRotation;
        }
    }
}
