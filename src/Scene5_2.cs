/*
 * Runs a page in which a row of cars moves and scales toward marker objects over five seconds
 * while a sound plays, and then activateVasilicaTouch is called. Update routes taps on Zoom_Cars
 * by the zoomed flag. Its idle branch calls treatTheTouchablesToSomeBiscuits only while
 * buttonTouched is clear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Scene5_2 : StoryScene
{
	public GameObject cameraZoomed;
	public GameObject zoomCars;
	public GameObject carGroup;
	
	private bool zoomed = false;
	
	/// <summary>
	/// The same time is used by the car tweens and by the wait after them, so the wait ends as the
	/// tweens do.
	/// </summary>
	private static float animationTime = 5f;
	/// <summary>
	/// easeOutCubic starts fast and slows into the end position.
	/// </summary>
	private static iTween.EaseType easeType = iTween.EaseType.easeOutCubic;
	
	public GameObject Carla;
	public GameObject Shu;
	public GameObject Lewis;
	public GameObject Francesco;
	public GameObject Lightning;
	public GameObject Miguel;
	public GameObject Gorvette;
	
	public GameObject Group;
	
	public GameObject[] DummyCars;
	public GameObject[] Cars;
	
	private bool buttonTouched = false;
	
    public override void Awake()
	{
		base.Awake();
		
		unlockIdx = 1;
	}
	
	public override void StartAnimations()
	{
		base.StartAnimations();
		
		this.StartCoroutine(moveCars());
	}
	
	public void Update ()
	{	
		if (toucheable)
		{
			if (CustomInput.touchCount <= 0 || Menu3D.isMenuOpened)
			{
				if (!buttonTouched)
				{
					treatTheTouchablesToSomeBiscuits();
					return;
				}
			}
			else if (CustomInput.GetTouch(0).phase == TouchPhase.Ended)
			{
				Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);

				LayerMask touchInputMask = 1 << LayerMask.NameToLayer("StoryTouchable");
				
				RaycastHit hitInfo;
		        // Taps are ignored while buttonTouched is raised.
		        if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, touchInputMask.value) && !buttonTouched)
				{
					if (hitInfo.collider.gameObject.name == "Zoom_Cars")
					{
						if(!zoomed)
						{
							// When not zoomed, a tap made while the zoomCars sound is playing is
							// dropped.
							if (!zoomCars.audio.isPlaying)
							{
								this.StartCoroutine(zoomIn(0));
							}
						}
						else
						{
							this.StartCoroutine(zoomOut(0));
						}
					}
				}
			}
		}
		return;
	}
	
	IEnumerator moveCars()
	{
		// In record mode the sound is skipped, but the cars still move.
		if (!eBookSystem.record)
        {
		    zoomCars.audio.Play();
        }
		
		// Cars and DummyCars are paired by index, so DummyCars needs at least as many entries as
		// Cars.
		for (int i=0; i < Cars.Length; i++)
		{
			// Each tween takes the dummy's world position and local scale as they are now. Vector3
			// is a value type, so later changes to a dummy do not reach the car.
			iTween.MoveTo(Cars[i], iTween.Hash("position", DummyCars[i].transform.position, "time", animationTime, "easetype", easeType));
			iTween.ScaleTo(Cars[i], iTween.Hash("scale", DummyCars[i].transform.localScale, "time", animationTime, "easetype", easeType));
		}

		// Worked: every car starts at once, and the 5 s wait ends together with the tweens.
		yield return new WaitForSeconds(animationTime);

		activateVasilicaTouch();
	}

	private void moveCarla()
	{
		Vector3 position = new Vector3(-18.8f, -7.81f, -0.1f);
		Vector3 scale = new Vector3(0.48f, 0.23f, 0.28f);
		
		iTween.MoveTo(this.Carla, iTween.Hash("position", position, "time", 15, "easetype", iTween.EaseType.easeInOutSine));
		iTween.ScaleTo(this.Carla, iTween.Hash("scale", scale, "time", animationTime, "easetype", iTween.EaseType.easeInOutSine));
	}
	
	private void moveShu()
	{
		Vector3 position = new Vector3(-17.69f, -8.32f, -0.5f);
		Vector3 scale = new Vector3(0.5f, 1f, 0.3f);
		
		iTween.MoveTo(this.Shu, iTween.Hash("position", position, "time", animationTime, "easetype", iTween.EaseType.easeInOutSine));
		iTween.ScaleTo(this.Shu, iTween.Hash("scale", scale, "time", animationTime, "easetype", iTween.EaseType.easeInOutSine));
	}

	private void moveLewis()
	{
		Vector3 position = new Vector3(-14.39f, -7.81f, -0.1f);
		Vector3 scale = new Vector3(0.48f, 1f, 0.3f);
		
		iTween.MoveTo(this.Lewis, iTween.Hash("position", position, "time", animationTime, "easetype", iTween.EaseType.easeInOutSine));
		iTween.ScaleTo(this.Lewis, iTween.Hash("scale", scale, "time", animationTime, "easetype", iTween.EaseType.easeInOutSine));
	}

	private void moveGroup()
	{
		Vector3 position = new Vector3(-3.18f, -8.57f, -0.21f);
		Vector3 scale = new Vector3(0.85f, 1.22f, 0.36f);
		
		iTween.MoveTo(this.Group, iTween.Hash("position", position, "time", animationTime, "easetype", iTween.EaseType.easeInOutSine));
		iTween.ScaleTo(this.Group, iTween.Hash("scale", scale, "time", animationTime, "easetype", iTween.EaseType.easeInOutSine));
	}

	private void moveFrancesco()
	{
		Vector3 position = new Vector3(3.37f, -9.43f, -4.5f);
		Vector3 scale = new Vector3(0.7f, 1.2f, 0.36f);
		
		iTween.MoveTo(this.Francesco, iTween.Hash("position", position, "time", animationTime, "easetype", iTween.EaseType.easeInOutSine));
		iTween.ScaleTo(this.Francesco, iTween.Hash("scale", scale, "time", 15, "easetype", iTween.EaseType.easeInOutSine));
	}

	IEnumerator zoomIn(float delayTime)
	{
		yield break;
	}
	
	IEnumerator zoomOut(float delayTime)
	{
		yield break;
	}
	
	public void completeButtonTouch()
	{
		// Clears the flag so that taps and the idle branch work again.
		buttonTouched = false;
	}
}
