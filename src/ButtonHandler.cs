/*
 * Relays a button press as a message to eventTarget. Numeric buttons send the digit taken from
 * their name; others send their own GameObject.
 */
using UnityEngine;

public class ButtonHandler : MonoBehaviour
{
	public int numValue;
	public GameObject eventTarget;
	public string eventName;
	public bool isNumericButton = true;

	void Awake()
	{
		if (this.isNumericButton)
		{
			// The name needs a number after the first underscore: Button_7 gives 7. int.Parse
			// throws otherwise.
			string[] split = this.name.Split('_');
			this.numValue = int.Parse(split[1]);

			Debug.Log("[ButtonHandler] " + this.name + " button with value: " + this.numValue);
		}
	}

    public void OnButtonPressed()
    {
		if (this.isNumericButton)
		{
           this.eventTarget.SendMessage(this.eventName, this.numValue, SendMessageOptions.DontRequireReceiver);
			
		}
		else
		{
            this.eventTarget.SendMessage(this.eventName, this.gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
