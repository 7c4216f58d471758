/*
 * Spins the object about rotationAxis at rotationSpeed degrees per second, scaled by
 * Time.deltaTime.
 */
using UnityEngine;

public class RotateController : MonoBehaviour {
    public Transform xForm;
    public float rotationSpeed = 20;
    public Vector3 rotationAxis = Vector3.up;

    void Awake()
    {
        xForm = transform;
    }

    public void Update()
    {
        xForm.Rotate(rotationAxis * rotationSpeed * Time.deltaTime);
    }
}
