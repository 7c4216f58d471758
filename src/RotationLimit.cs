using UnityEngine;

/// <summary>
/// Keeps each enabled axis of the local Euler angles within deltaRotationLimit degrees of the
/// angles read in Awake.
/// </summary>
public class RotationLimit : MonoBehaviour {

    public Vector3 deltaRotationLimit = new Vector3(25, 0, 25);

    public bool limitXRotation = true;
    public bool limitYRotation = false;
    public bool limitZRotation = true;

    private Transform xForm;
    private Vector3 initialRotation = Vector3.zero;
    private Vector3 deltaRotation = Vector3.zero;
    private Vector3 newRotationAngles = Vector3.zero;
    private bool rotationLimitReached;

    void Awake()
    {
        xForm = transform;
        initialRotation = xForm.localEulerAngles;
    }

    public void FixedUpdate()
    {
        // Starts from the current angles, so unlimited or in-range axes are written back
        // unchanged.
        newRotationAngles = xForm.localEulerAngles;
        if (limitXRotation)
        {
            // Determine the rotation delta from the initial rotation
            deltaRotation.x = Mathf.DeltaAngle(initialRotation.x, xForm.localEulerAngles.x);
            // If the delta rotation exceeds the range, clamp the new rotation angle to the rotation limit.
            if (deltaRotation.x > deltaRotationLimit.x)
            {
                rotationLimitReached = true;
                // The clamped angle may leave 0..360, e.g. 350 + 25 = 375, which is the same
                // rotation as 15.
                newRotationAngles.x = initialRotation.x + deltaRotationLimit.x;
            }
            // If the delta rotation exceeds the range, clamp the new rotation angle to the rotation limit.
            else if (deltaRotation.x < -deltaRotationLimit.x)
            {
                rotationLimitReached = true;
                newRotationAngles.x = initialRotation.x - deltaRotationLimit.x;
            }
        }

        if (limitYRotation)
        {
            // Determine the rotation delta from the initial rotation
            deltaRotation.y = Mathf.DeltaAngle(initialRotation.y, xForm.localEulerAngles.y);
            // If the delta rotation exceeds the range, clamp the new rotation angle to the rotation limit.
            if (deltaRotation.y > deltaRotationLimit.y)
            {
                rotationLimitReached = true;
                newRotationAngles.y = initialRotation.y + deltaRotationLimit.y;
            }
            // If the delta rotation exceeds the range, clamp the new rotation angle to the rotation limit.
            else if (deltaRotation.y < -deltaRotationLimit.y)
            {
                rotationLimitReached = true;
                newRotationAngles.y = initialRotation.y - deltaRotationLimit.y;
            }
        }

        if (limitZRotation)
        {
            // Determine the rotation delta from the initial rotation
            deltaRotation.z = Mathf.DeltaAngle(initialRotation.z, xForm.localEulerAngles.z);
            // If the delta rotation exceeds the range, clamp the new rotation angle to the rotation limit.
            if (deltaRotation.z > deltaRotationLimit.z)
            {
                rotationLimitReached = true;
                newRotationAngles.z = initialRotation.z + deltaRotationLimit.z;
            }
            // If the delta rotation exceeds the range, clamp the new rotation angle to the rotation limit.
            else if (deltaRotation.z < -deltaRotationLimit.z)
            {
                rotationLimitReached = true;
                newRotationAngles.z = initialRotation.z - deltaRotationLimit.z;
            }
        }

        // Angles are written back only when an axis was clamped, and the flag is cleared for the
        // next step.
        if (rotationLimitReached)
        {
            xForm.localEulerAngles = newRotationAngles;
            rotationLimitReached = false;
        }
    }
}
