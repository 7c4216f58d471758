/*
 * Fades a renderer's material colour from one value to another over animDelay real seconds, then
 * sends a message to a chosen object if one is set. AnimAlphaFromCurrent adds the component and
 * passes the end colour by writing it into the material. Start reads that colour back as the
 * target, restores the start colour and lerps towards the target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimateMaterialColor : MonoBehaviour
{
    public Material targetMaterial;
    public Color fromColor;
    [System.NonSerialized]
    public Material currentMaterial;

    public GameObject eventsTarget;
    public string eventFinishedAnim;

    public float animDelay = 0.5f;

    public static AnimateMaterialColor AnimAlphaFromCurrent(GameObject target, float targetAlpha, float _animDelay = 0.2f, GameObject animEventsTarget = null, string onAnimFinished = null)
    {
        AnimateMaterialColor animControl = target.AddComponent<AnimateMaterialColor>();
        animControl.eventsTarget = animEventsTarget;
        animControl.eventFinishedAnim = onAnimFinished;
        animControl.animDelay = _animDelay;

        // Example: current alpha 1 and targetAlpha 0. fromColor keeps alpha 1, the material now
        // holds alpha 0, and Start turns that into the destination.
        Color currentColor = target.renderer.material.color;
        animControl.fromColor = currentColor;
        currentColor.a = targetAlpha;
        target.renderer.material.color = currentColor;

        return animControl;
    }

    void Awake()
    {
        if (this.renderer != null)
        {
            this.currentMaterial = this.renderer.material;
        }
    }

    IEnumerator Start()
    {
        // When no material is set, the renderer's material captured in Awake is animated.
        if (this.targetMaterial == null)
        {
            this.targetMaterial = this.currentMaterial;
        }

        Color toColor = this.targetMaterial.color;
        this.targetMaterial.color = this.fromColor;
       

        float t = 0;
        float lastTime = Time.realtimeSinceStartup;
        while (t <= 1)
        {
            // Steps of real time keep the duration in real seconds whatever the time scale, 0 too;
            // t passes 1 on the last frame so the final colour is reached.
            t += Mathf.Clamp01((Time.realtimeSinceStartup - lastTime) / this.animDelay);
            lastTime = Time.realtimeSinceStartup;

            this.targetMaterial.color = Color.Lerp(this.fromColor, toColor, t);
            yield return null;
        }

        if (this.eventsTarget != null)
        {
            this.eventsTarget.SendMessage(this.eventFinishedAnim, SendMessageOptions.DontRequireReceiver);
        }


    }
}
