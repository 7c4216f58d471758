/*
 * Unless isOnMyCar, Start moves this text by verticalOffset - 0.65*(5-n) for n localized lines,
 * then 0.5 lower per line over four. By default, 3 lines go 1.2 down and 6 lines go 0.25 down.
 */
using UnityEngine;

public class TextParagraph : MonoBehaviour {
	public bool isOnMyCar = false;
	public float verticalOffset = 0.1f;
	public string sceneText = string.Empty;

	public void Start (){		
		if(!isOnMyCar) {
		int numberOfLines = LocalizationManager.GetTextLines (sceneText);
			transform.position = new Vector3(transform.position.x,transform.position.y+verticalOffset-0.65f*(5-numberOfLines),transform.position.z);
			if(numberOfLines > 4) transform.position = new Vector3(transform.position.x,transform.position.y-0.5f*(numberOfLines-4),transform.position.z);
		}
	}
}
