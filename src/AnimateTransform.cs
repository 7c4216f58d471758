/*
 * Moves a transform in a straight line over animDelay real seconds, then sends a message such as
 * DestroyWindow to another object if one is set. In FromCurrentPos mode it travels from where the
 * object is to toPosition. In ToCurrentPos mode the object's placed position becomes the
 * destination, and the object first jumps to fromPosition.
 */
using UnityEngine;
using System.Collections;

public class AnimateTransform : MonoBehaviour 
{
    public enum AnimMode
    {
        FromCurrentPos,
        ToCurrentPos
    }

    public Transform targetTransform;

    public Vector3 fromPosition = Vector3.zero;
    public Vector3 toPosition = Vector3.zero;

    public AnimMode animMode = AnimMode.ToCurrentPos;

    public GameObject eventsTarget;
    public string eventFinishedAnim;

    public float animDelay = 0.5f;

    [System.NonSerialized]
    public Transform cachedTransform;

    /// <summary>
    /// Animate GameObject to target position. Animation begins in current position
    /// </summary>       
    public static AnimateTransform AnimateFromCurrentPos(GameObject target, Vector3 toPosition, float _animDelay = 0.5f, GameObject animEventsTarget = null, string onAnimFinished = null)
    {
        AnimateTransform transAnimControl = target.AddComponent<AnimateTransform>();

        transAnimControl.toPosition = toPosition;
        transAnimControl.animDelay = _animDelay;
        // FromCurrentPos: Start reads the current position as the start point.
        transAnimControl.animMode = AnimMode.FromCurrentPos;
        transAnimControl.eventsTarget = animEventsTarget;
        transAnimControl.eventFinishedAnim = onAnimFinished;

        return transAnimControl;
    }

    void Awake()
    {
        this.cachedTransform = this.transform;
    }

    IEnumerator Start()
    {
        if (this.targetTransform == null)
        {
            this.targetTransform = this.cachedTransform;
        }

        // The position set in the scene is the end point here, so the object starts at
        // fromPosition and slides back into place.
        if (this.animMode == AnimMode.ToCurrentPos)
        {
            this.toPosition = targetTransform.position;
            this.targetTransform.position = this.fromPosition;
        }
        else
        {
            this.fromPosition = this.targetTransform.position;
        }

        float t = 0;
        float lastTime = Time.realtimeSinceStartup;
        while (t <= 1)
        {
            // Each frame adds the real elapsed time divided by animDelay, clamped to 1. Example:
            // animDelay 0.2 with 0.05 s frames adds 0.25 per frame, so t reaches 1.0 after four
            // frames. It runs once more at 1.25, which Lerp clamps to toPosition.
            t += Mathf.Clamp01((Time.realtimeSinceStartup - lastTime) / this.animDelay);
            lastTime = Time.realtimeSinceStartup;

            this.targetTransform.position = Vector3.Lerp(this.fromPosition, this.toPosition, t);
            yield return null;
        }

        if (this.eventsTarget != null)
        {
            this.eventsTarget.SendMessage(this.eventFinishedAnim, SendMessageOptions.DontRequireReceiver);
        }
    }
}
