using UnityEngine;

/// <summary>
/// Hands the first touch to its buttons each frame and reports, through EventTouchEnded, the
/// button on which a touch ended. Buttons earlier in the array are checked first, and the first
/// one under the touch takes it, so a button over a larger one must come before it.
/// </summary>
public class GuiManager : MonoBehaviour
{
	public GuiButton[] guiButtons;
	public Camera guiCamera;
	
	public GuiButton.OnTouchEnded EventTouchEnded;
	
	void Start()
	{
		UpdateButtonBounds();
	}
	
	void Update()
	{
		if (CustomInput.touchCount == 0)
			return;
		
		CustomInput.TouchInfo touch = CustomInput.GetTouch(0);
		for (int i = 0; i < guiButtons.Length; i++)
		{
			if (guiButtons[i] == null)
				continue;
			
			if (guiCamera != null)
				guiButtons[i].guiCamera = guiCamera;
			guiButtons[i].EventTouchEnded = OnButtonTouchEnded;
			if (guiButtons[i].CheckTouch(touch))
				break;
		}
	}
	
	private void OnButtonTouchEnded(GuiButton sender)
	{
		if (EventTouchEnded != null)
			EventTouchEnded(sender);
	}
	
	public void UpdateButtonBounds()
	{
		for (int i = 0; i < guiButtons.Length; i++)
		{
			if (guiButtons[i] == null)
				continue;
			
			if (guiCamera != null)
				guiButtons[i].guiCamera = guiCamera;
			guiButtons[i].UpdateBounds();
		}
	}
	
	public void ResetButtonStates()
	{
		for (int i = 0; i < guiButtons.Length; i++)
		{
			if (guiButtons[i] != null)
				guiButtons[i].ResetState();
		}
	}
}
