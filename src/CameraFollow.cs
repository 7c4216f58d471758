/*
 * Moves the camera smoothly toward a follow point on the target car, keeps it aimed at a look
 * point, and drags an optional skybox along. The height comes from the follow point's local
 * height, except while the car touches the road, when it is fixed above the car.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public float distance = 10.0f;
    public float height = 5.0f;
    public float heightDamping = 2.0f;
    public float rotationDamping = 3.0f;
    public float translationDamping = 3.0f;
    public Transform targetLook;
    public Transform targetPosition;

    public Vector3 targetRotationOffset = new Vector3(0, 35, 0);
    public float offsetPosition = 0f;
	
    public GameObject skybox;
    Vector3 skyboxOffset = new Vector3(0,4,0);
    private Vector3 newPos = Vector3.zero;
    private Vector3 translationSpeed = Vector3.zero;

    float wantedRotationAngleY = 0;
    float wantedRotationAngleZ = 0;
    float wantedHeight = 0;

    float currentRotationAngleY = 0;
    float currentHeight = 0;
    float rotationSpeed = 0.0f;

    Quaternion currentRotation;
    Transform xForm;
    Vector3 wantedPosition;
    Rigidbody targetBody;
    Vector3 moveDir, moveVel;

    public GenericCarController myCarMyOwnMyPreeecious;
	
    void Awake()
    {
        xForm = transform;
        // Awake runs one LateUpdate so the camera is placed at once if its targets are already
        // set.
        LateUpdate();
    }

    void LateUpdate()
    {
        if(targetPosition == null || targetLook == null)
        {
            return;
        }
        if(myCarMyOwnMyPreeecious == null)
        {
            // The car controller is looked up on the follow point's parent and cached for later
            // frames.
            myCarMyOwnMyPreeecious = targetPosition.transform.parent.gameObject.GetComponent<GenericCarController>();
        }
        currentHeight = targetPosition.localPosition.y;
        wantedPosition = targetPosition.position;

        if (myCarMyOwnMyPreeecious == null || !myCarMyOwnMyPreeecious.collidedWithRoad)
        {
            // The follow point's local y is used directly as the world y.
            wantedPosition.y = currentHeight;
        }
        else
        {
            // While on the road, the camera sits a fixed 16.9 units above the car.
            wantedPosition.y = myCarMyOwnMyPreeecious.transform.position.y + 16.9f;
        }
        // translationDamping is the SmoothDamp smooth time, and translationSpeed carries the
        // velocity between frames.
        xForm.position = Vector3.SmoothDamp(xForm.position, wantedPosition, ref translationSpeed, translationDamping);
        xForm.LookAt(targetLook);

        if(skybox != null)
{
            skybox.transform.position = this.gameObject.transform.position - skyboxOffset;
        }
    }
}
