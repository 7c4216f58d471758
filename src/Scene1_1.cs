/*
 * Builds the title page. Awake hides the logos, the info bubble and the gift button so nothing
 * shows before StartAnimations runs. StartAnimations slides the logos in, fades the bubble in at 4
 * s and starts locutorTalk. locutorTalk plays either the narration or a recording, then a logo
 * sound, and then either arms the automatic page turn or shows the swipe hint. This page reads no
 * touches.
 */
using UnityEngine;
using System.Collections;

public class Scene1_1 : StoryScene
{
    public GameObject logoWorld;
    public GameObject logoGrand;
    public GameObject logoPrix;
    public GameObject infoBubble;
    public GuiButton btnGiftApp;
    public GameObject logoReadAndRace;

    public AudioSource locutor;

    public override void Awake()
    {
        base.Awake();
        unlockIdx = 0;

        logoWorld.renderer.enabled = false;
        logoGrand.renderer.enabled = false;
        logoPrix.renderer.enabled = false;
        // Only alpha is zeroed and the material's own color is kept, so the later FadeTo to alpha
        // 1 shows the bubble in that color.
        Color c = infoBubble.renderer.material.color;
        c.a = 0;
        infoBubble.renderer.material.color = c;
        logoReadAndRace.renderer.enabled = false;
        btnGiftApp.gameObject.active = false;
    }

    public override void StartAnimations()
    {
        base.StartAnimations();
        logoWorld.renderer.enabled = true;
        logoGrand.renderer.enabled = true;
        logoPrix.renderer.enabled = true;
        logoReadAndRace.renderer.enabled = true;
        // Each logo slides in from x -42 or 42 to its placed position. The starts are staggered at
        // 1, 1.2, 1.4 and 3 s.
        iTween.MoveFrom(logoWorld, iTween.Hash("x",-42, "delay", 1f,"time",2f));
        iTween.MoveFrom(logoGrand, iTween.Hash("x", 42, "delay", 1.2f, "time", 2f));
        iTween.MoveFrom(logoPrix, iTween.Hash("x", -42, "delay", 1.4f, "time", 2f));
        iTween.MoveFrom(logoReadAndRace, iTween.Hash("x", 42, "delay", 3f, "time", 1.5f));

        iTween.FadeTo(infoBubble, iTween.Hash("alpha", 1, "delay", 4f,"time",.5f));
        // Awake deactivates the button, so this fade runs only if the button has been activated
        // again since then.
        if (btnGiftApp.gameObject.active)
        {
            iTween.FadeTo(btnGiftApp.gameObject, iTween.Hash("alpha", 1, "delay", 4f, "time", .5f));
        }
        
        StartCoroutine(locutorTalk(1.5f));
    }

    IEnumerator locutorTalk(float delayTime)
    {
        locutor.clip = LocalizationManager.GetLocution("Scene1_1");
        
        yield return new WaitForSeconds(delayTime);
        // Se não está usando uma gravação e não está gravando ele toca a locução do tablet!
        if (!eBookSystem.useRecording && !eBookSystem.record)
        {
            locutor.Play();
        }
        // se não está gravando e ta usando audio do reader, toca...
        else if (!eBookSystem.record && eBookSystem.readToMe)
        {
            playRecording();
        }
        
        // Measured from StartAnimations, the narration starts at 1.5 s and the logo sound at 3 s.
        // After that, the page turn is armed at 6.5 s, or the swipe hint appears at 6 s.
        yield return new WaitForSeconds(1.5f);
        // Somente grava
        if (!eBookSystem.record)
        {
            logoReadAndRace.audio.Play();
        }

        //AUTOTURN
        if (eBookSystem.autoTurnPages)
        {
            yield return new WaitForSeconds(3.5f);
            autoTurnTimer = 1;
        }
        else
        {
            if (handSwipe != null)
            {
                if (!eBookSystem.youngReader)
                {
                    yield return new WaitForSeconds(3f);
                    handSwipe.SetActiveRecursively(true);
                }
            }
        }
    }
}
