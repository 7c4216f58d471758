/*
 * Puts a physics body to sleep at start and wakes it the first time a camera sees it. A coroutine
 * then checks once a second and destroys the object after enough checks with no contact. Contact
 * is tracked through the collision callbacks, and checks only count once the object has been seen.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody))]
public class ColliderAutoDestroy : MonoBehaviour
{
    [System.NonSerialized]
    public int collidingCount = 0;
    protected float timeNoCollision = 0;
    public float destroyTimeNoCollision = 4;
    protected Rigidbody rBody;
    protected bool wasVisible;

    void Awake()
    {
        rBody = rigidbody;
    }

    void Start()
    {
        rigidbody.Sleep();
        timeNoCollision = 0;
        StartCoroutine(CheckCollision());
    }

    void OnCollisionEnter() {
        collidingCount++;
        timeNoCollision = 0;
    }

    void OnCollisionExit() {
        collidingCount--;
        if (collidingCount < 0) {
            collidingCount = 0;
        }
    }

    void OnBecameVisible()
    {
        rBody.WakeUp();
        wasVisible = true;
    }

    IEnumerator CheckCollision() {
        WaitForSeconds waitTime = new WaitForSeconds(1);

        while (true) {
            yield return waitTime;

            if (collidingCount == 0 && wasVisible) {
                timeNoCollision++;

                // With the default of 4, the object is destroyed on the fourth check counted since
                // the last OnCollisionEnter. Checks made while contacts are active add nothing,
                // but they do not reset the count.
                if (timeNoCollision >= destroyTimeNoCollision) {
                    Destroy(gameObject);
                }
            }
        }
    }

}
