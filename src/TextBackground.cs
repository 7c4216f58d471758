/*
 * Unless isOnMyCar, Start moves this object to a fixed spot and sets its z scale from the text's
 * line count, clamped to 4 to 6: 4 lines give 0.7 and 6 give 1.1.
 */
using UnityEngine;

public class TextBackground : MonoBehaviour {
	public bool isOnMyCar = false;
	public string sceneText = string.Empty;

	void Start (){		
		if(!isOnMyCar) {
			transform.position = new Vector3(0.0f,11.8f,3.0f);
			transform.localScale = new Vector3(6.0f,1,0.7f-(4-Mathf.Clamp(LocalizationManager.GetTextLines(sceneText),4,6))*0.2f);
		}
	}
}
