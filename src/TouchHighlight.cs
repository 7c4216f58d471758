/*
 * Shows a copy of touchPointer under each of up to five touches. Awake makes five hidden copies,
 * and Update moves copy i to touch i's world point, hiding it when that touch ends and hiding all
 * copies when no touches remain. Awake also keeps ThreeIAPManager across scene loads.
 */
using UnityEngine;

public class TouchHighlight : MonoBehaviour {

	public GameObject touchPointer;

	private GameObject[] toucheIDs;
	public GameObject ThreeIAPManager;

	void Awake () {
		toucheIDs = new GameObject[5];
		for(int i=0;i<toucheIDs.Length;i++)
		{
			toucheIDs[i] = Instantiate(touchPointer) as GameObject;
			toucheIDs[i].active = false;
		}
		DontDestroyOnLoad(ThreeIAPManager);
	}

	void Update () {
		if(CustomInput.touchCount > 0)
		{
			for(int i=0; i< Mathf.Clamp(CustomInput.touchCount,0,5);i++)
			{
				if(CustomInput.GetTouch(i).phase == TouchPhase.Ended)
				{
					toucheIDs[i].active = false;
				}
				else
				{
					if(toucheIDs[i].active == false) toucheIDs[i].active = true;
					toucheIDs[i].transform.position = camera.ScreenToWorldPoint(new Vector3(CustomInput.GetTouch(i).position.x,CustomInput.GetTouch(i).position.y,-2.0f-transform.position.z));
				}
								
			}
		}
		else
		{
			for(int j=0;j<toucheIDs.Length;j++) toucheIDs[j].active = false;
		}
	}
}
