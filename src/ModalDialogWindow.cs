/*
 * Modal dialog windows are instantiated from the "Menu/Prefabs/DialogWindow" resource and kept on
 * a static stack. Creating a dialog disables the one below it, and destroying a dialog pops the
 * stack and re-enables the new top, so only the top dialog takes touches. Loading dialogs show
 * only text, sit on layer 31 and are drawn by their own orthographic camera, and they are counted
 * in numActiveLoadDialogs. OK dialogs and Cancel/Continue dialogs show buttons wired to the
 * caller's handlers. The factories rely on Awake having run by the time Instantiate returns,
 * because it caches the child parts they fill in.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
public class ModalDialogWindow : MonoBehaviour
{	
	#region DEFINES
	
	#endregion
	#region PUBLIC_VARS
	
	#endregion
	#region PRIVATE_VARS
	
	/// <summary>
	/// Set only by CreateLoadDialog; OnDestroy decrements numActiveLoadDialogs only when this flag
	/// is true.
	/// </summary>
	[System.NonSerialized]
	public bool isLoadingDialog = false;
	
	[System.NonSerialized]
	public TextMesh dialogText;
	
	[System.NonSerialized]
	public Transform xForm;
	
	[System.NonSerialized]
	public GuiButton btnOk;
	
	[System.NonSerialized]
	public TextMesh btnOkText;
	
	[System.NonSerialized]
	public GuiButton btnCancel;
	
	[System.NonSerialized]
	public TextMesh btnCancelText;
	
	[System.NonSerialized]
	public GuiButton btnContinue;
	
	[System.NonSerialized]
	public TextMesh btnContinueText;
	
	[System.NonSerialized]
	public List<GuiButton> btnList;
	
	/// <summary>
	/// Set false while another dialog is above this one on the stack, and Update then ignores all
	/// touches.
	/// </summary>
	[System.NonSerialized]
	public bool isEnabled = true;

	[System.NonSerialized]
	public Camera dialogCamera;
	
	[System.NonSerialized]
	public Transform parentContainer;

	/// <summary>
	/// Holds the open dialogs with the newest on top; the create methods push, and OnDestroy pops.
	/// </summary>
	public static Stack<ModalDialogWindow> modalWindowStack = new Stack<ModalDialogWindow>();
    private static int numActiveLoadDialogs = 0;

    #endregion
    #region STATIC_METHODS
    #endregion
	#region PUBLIC_FUNCTIONS
  
  	#endregion
	#region PRIVATE_FUNCTIONS
	
    /// <summary>
    /// Every named child must exist, because a failed Find returns null and the chained
    /// GetComponent then throws. All buttons and their labels start hidden, and each factory shows
    /// only the ones it uses.
    /// </summary>
    void Awake() 
	{
		btnList = new List<GuiButton>();
		xForm = transform;
		dialogText = xForm.Find("Text").GetComponent<TextMesh>();
		
		btnOk = xForm.Find("BtnOk").GetComponent<GuiButton>();
		btnOk.gameObject.SetActiveRecursively(false);
		btnOkText = xForm.Find("BtnOkText").GetComponent<TextMesh>();
		btnOkText.gameObject.active = false;
		
		btnCancel = xForm.Find("BtnCancel").GetComponent<GuiButton>();
		btnCancel.gameObject.SetActiveRecursively(false);
		btnCancelText = xForm.Find("BtnCancelText").GetComponent<TextMesh>();
		btnCancelText.gameObject.active = false;
		
		btnContinue = xForm.Find("BtnContinue").GetComponent<GuiButton>();
		btnContinue.gameObject.SetActiveRecursively(false);
		btnContinueText = xForm.Find("BtnContinueText").GetComponent<TextMesh>();
		btnContinueText.gameObject.active = false;
    }

	/// <summary>
	/// Calls Initialize on every DynamicAsset under this dialog, including its text.
	/// </summary>
	public void InitAllDynamicAssets()
	{
		DynamicAsset[] dynList = GetComponentsInChildren<DynamicAsset>();
		for (int i = 0; i < dynList.Length; i++) 
		{
			dynList[i].Initialize();
		}		
	}
	
	public void UpdateButtonsBounds()
	{
		for (int i = 0; i < btnList.Count; i++) 
		{
			btnList[i].UpdateBounds();
		}
	}
	
	void Update()
	{
		// Only the first touch is passed on, and only to the buttons in btnList that are enabled.
		if (CustomInput.touchCount == 0 || !isEnabled)
        {
           return;
        }

		for (int i = 0; i < btnList.Count; i++) 
		{
			if (btnList[i].isEnabled)
			{
				btnList[i].CheckTouch(CustomInput.GetTouch(0));
			}
		}
	}
	
	void OnDestroy()
    {
		if (isLoadingDialog)
			--numActiveLoadDialogs;

        // OnDestroy pops whatever is on top, so dialogs must be destroyed in the reverse order
        // they were created for the stack to stay matched.
        modalWindowStack.Pop();
		btnList.Clear();
		btnList.TrimExcess();
		
		if(modalWindowStack.Count > 0)
		{
			modalWindowStack.Peek().isEnabled = true;
		}
    }
	
	/// <summary>
	/// Sets the layer on the object itself first and then recurses depth-first into each child, so
	/// the whole hierarchy ends up on newLayer.
	/// </summary>
	public static void OverrideLayerRecur(Transform targetObj, int newLayer)
	{
		targetObj.gameObject.layer = newLayer;
		foreach(Transform kidX in targetObj)
		{
			OverrideLayerRecur(kidX, newLayer);
		}
	}
	
	// Loading dialogs do not animate their appearance/destruction.
	public static ModalDialogWindow CreateLoadDialog(string text)
    {
        // The count rises before the prefab loads, and OnDestroy lowers it again through
        // isLoadingDialog.
        ++numActiveLoadDialogs;

		ModalDialogWindow newDialog = ((GameObject)Instantiate(Resources.Load("Menu/Prefabs/DialogWindow"))).GetComponent<ModalDialogWindow>();
		
		if (modalWindowStack.Count > 0)
		{
			modalWindowStack.Peek().isEnabled = false;
		}
		modalWindowStack.Push(newDialog);
		
		newDialog.dialogText.text = text;
		
		newDialog.isLoadingDialog = true;
		
		if(Camera.main)
		{
			// Clears bit 31 so that only the dialog camera, whose mask is exactly layer 31, draws
			// the dialog. A main mask of -1 (all layers) becomes 0x7FFFFFFF.
			Camera.main.cullingMask &= ~((1 << 31));
		}
      
		// Create parent container for both this window xform and dialog camera
		GameObject dialogParent = new GameObject("DlgWindowContainer");
		dialogParent.transform.localPosition = Vector3.zero;
		newDialog.parentContainer = dialogParent.transform;
		
		// Set window as child under the parent container.
		newDialog.xForm.parent = dialogParent.transform;
		// These are fixed offsets for loading dialogs: the window shifts by (-38, -26), the text
		// moves to local y 49, and both text sizes grow by 2.
		newDialog.xForm.localPosition = new Vector3(-38.0f, -26.0f, 0.0f);
		Vector3 textPos = newDialog.dialogText.transform.localPosition;
		textPos.y = 49.0f;
		newDialog.dialogText.transform.localPosition = textPos;
		newDialog.dialogText.GetComponent<DynamicAsset>().textCharSizeHD += 2.0f;
		newDialog.dialogText.GetComponent<DynamicAsset>().textCharSizeSD += 2.0f;
		OverrideLayerRecur(newDialog.xForm, 31);
		
		// Create the camera render to cull everything else out and display the dialog window alone
		Transform camHolder = new GameObject("DlgCamera", typeof(Camera)).transform;
		Camera camRef = camHolder.camera;
		camHolder.parent = dialogParent.transform;
		camHolder.localPosition = new Vector3(0, 0, -4.0f);
		camRef.orthographic = true;
		camRef.orthographicSize = 160.0f;
		camRef.nearClipPlane = 1f;
		camRef.farClipPlane = 128f;
		// Depth 100 draws this camera after cameras with lower depth. Clearing only depth keeps
		// their image underneath the dialog.
		camRef.depth = 100f;
		
		camRef.clearFlags = CameraClearFlags.Depth;
		camRef.cullingMask = (1 << 31);
		
		newDialog.dialogCamera = camRef;
		
		return newDialog;
	}
	
	// Create (OK) window option style dialog
	public static ModalDialogWindow CreateDialog(Camera guiCamera, string text, GuiButton.OnTouchEnded confirmHandler)
	{
		ModalDialogWindow newDialog = ((GameObject)Instantiate(Resources.Load("Menu/Prefabs/DialogWindow"))).GetComponent<ModalDialogWindow>();
		// Here the window is its own container, while loading dialogs get a separate parent that
		// also holds their camera.
		newDialog.parentContainer = newDialog.transform;
		if (modalWindowStack.Count > 0)
		{
			modalWindowStack.Peek().isEnabled = false;
		}
		modalWindowStack.Push(newDialog);
		
		newDialog.dialogText.text = text;
      
        // A null camera falls back to Camera.main for both button hit tests and dialogCamera.
        if (guiCamera == null)
            guiCamera = Camera.main;
		
		newDialog.btnOk.gameObject.active = true;
		newDialog.btnOk.guiCamera = guiCamera;
		newDialog.btnOk.EventTouchEnded = confirmHandler;
		newDialog.btnOk.gameObject.active = true;
		newDialog.btnOkText.gameObject.active = true;
		// Only buttons added to btnList receive touches in Update.
		newDialog.btnList.Add(newDialog.btnOk);
		newDialog.dialogCamera = guiCamera;
		return newDialog;
    }
	
	// Create (Cancel - Continue) window option style dialog
	public static ModalDialogWindow CreateDialog(Camera guiCamera, string text, GuiButton.OnTouchEnded cancelHandler, GuiButton.OnTouchEnded continueHandler)
    {
		ModalDialogWindow newDialog = ((GameObject)Instantiate(Resources.Load("Menu/Prefabs/DialogWindow"))).GetComponent<ModalDialogWindow>();
		newDialog.parentContainer = newDialog.transform;
		if (modalWindowStack.Count > 0)
		{
			modalWindowStack.Peek().isEnabled = false;
		}
		modalWindowStack.Push(newDialog);
		
		newDialog.dialogText.text = text;
      	
        if (guiCamera == null)
            guiCamera = Camera.main;
		
		newDialog.btnCancel.gameObject.active = true;
		newDialog.btnContinue.gameObject.active = true;
		newDialog.btnCancel.guiCamera = guiCamera;
		newDialog.btnContinue.guiCamera = guiCamera;
		newDialog.btnCancel.EventTouchEnded = cancelHandler;
		newDialog.btnContinue.EventTouchEnded = continueHandler;
		newDialog.btnCancel.gameObject.active = true;
		newDialog.btnContinue.gameObject.active = true;
		newDialog.btnCancelText.gameObject.active = true;
		newDialog.btnContinueText.gameObject.active = true;
		// The Cancel and Continue buttons are registered in this order.
		newDialog.btnList.Add(newDialog.btnCancel);
		newDialog.btnList.Add(newDialog.btnContinue);
		newDialog.dialogCamera = guiCamera;
		return newDialog;
    }

    #endregion
	#region GETTER_SETTER
	
    public static int NumActiveLoadDialogs
    {
        get
        {
            return numActiveLoadDialogs;
        }
    }

    #endregion
}
