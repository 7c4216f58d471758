/*
 * Connects every child GuiButton of the window, inactive ones included, so a finished touch on any
 * of them sends OnButtonPressed to that button's own object. Each frame it passes the first touch
 * to the buttons and treats Escape as a tap on closeButton. When autoCheckTouch is off, Update
 * does neither and the caller must pass touches to CheckTouch.
 */
using UnityEngine;

public class AgeGateInputHandler : MonoBehaviour
{
    public Camera renderCamera;
    public GuiButton closeButton;
    public bool autoCheckTouch = true;

    protected GuiButton[] guiButtons;

    void Start()
    {
        this.guiButtons = this.GetComponentsInChildren<GuiButton>(true);

        for (int i = 0; i < this.guiButtons.Length; i++)
        {
            this.guiButtons[i].targetCollider = this.guiButtons[i].collider as BoxCollider;
            this.guiButtons[i].guiCamera = this.renderCamera;
            this.guiButtons[i].EventTouchEnded = this.OnWindowButtonPressed;
        }
    }

    public void DisableAllButtons()
    {
        for (int i = 0; i < this.guiButtons.Length; i++)
        {
            this.guiButtons[i].IsEnabled = false;
        }
    }

    private void OnWindowButtonPressed(GuiButton sender)
    {
        sender.SendMessage("OnButtonPressed", SendMessageOptions.DontRequireReceiver);
    }

    public void CheckTouch(CustomInput.TouchInfo touch) {
		for(int i = 0; i < this.guiButtons.Length; ++i)
		{
			// Stops at the first button that reports the touch as handled.
			if (this.guiButtons[i].CheckTouch(touch)) {
			break;
			}
		}
	}

    void Update()
    {
        if (!this.autoCheckTouch)
        {
            return;
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Calls the close button's handler directly; after Start that handler is
            // OnWindowButtonPressed.
            this.closeButton.EventTouchEnded(this.closeButton);
        }

        if (CustomInput.touchCount > 0)
        {
            CustomInput.TouchInfo touch = CustomInput.GetTouch(0);

            this.CheckTouch(touch);
        }
    }
}
