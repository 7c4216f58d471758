/*
 * Runs a number-entry age check: Start draws distinct digits, shows them as words in
 * txtInputRequest and keeps their digits as expectedTxtInput. Each digit press appends to
 * txtInput, and once it holds numToGenerate characters a delayed coroutine compares it with the
 * expected string. A match records ValidInput and slides the window out; that animation then sends
 * DestroyWindow, which reports lastDialogResult through EventWindowClosed. A mismatch records
 * InvalidInput, shakes the window and draws a new request when the shake ends. One live window is
 * tracked through the static instance, which CreateWindow reuses or builds from a Resources
 * prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AgeGateController : MonoBehaviour
{
    public enum AgeGateResult
    {
        ValidInput = 0,
        InvalidInput = 1,
        NoInput = 2
    }

    private static AgeGateController instance;

    /// <summary>
    /// Replaced, not added to, by CreateWindow; DestroyWindow invokes it with lastDialogResult and
    /// then clears it.
    /// </summary>
    public Action<AgeGateResult> EventWindowClosed;

    /// <summary>
    /// Static so the result can still be read after the window object is destroyed. Awake resets it
    /// to NoInput, and closing after a wrong attempt leaves InvalidInput.
    /// </summary>
    public static AgeGateController.AgeGateResult lastDialogResult = AgeGateController.AgeGateResult.NoInput;

    [NonSerialized]
    public AgeGateInputHandler inputHandler;
    /// <summary>
    /// Must not exceed textsBucket.Length, because each draw in GenerateNewInputRequest removes one
    /// entry from the pool.
    /// </summary>
    public int numToGenerate = 3;

    [NonSerialized]
    public string[] textsBucket = new string[] { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine" };

    public TextMesh txtInput;
    protected string expectedTxtInput;
    /// <summary>
    /// True from the start of the delay until ValidateUserInput returns, so further presses in that
    /// time start no second check.
    /// </summary>
    protected bool isValidatingUserInput;
    public TextMesh txtInputRequest;

    protected List<KeyValuePair<string, int>> availableTexts;
    /// <summary>
    /// Set for the length of ShakeWindow; OnNumericButtonPressed ignores presses while it is true.
    /// </summary>
    protected bool isWindowShaking;
    /// <summary>
    /// Resting position taken at the first shake. Later shakes restore it first, since a shake
    /// stopped midway leaves the window displaced.
    /// </summary>
    protected Vector3 windowCachedPos;
    protected bool isWindowPosCached;

    [NonSerialized]
    public Transform cachedTransform;

    void Awake()
    {
        // Runs inside Instantiate, so CreateWindow can use instance and inputHandler as soon as
        // the prefab is created.
        instance = this;
        AgeGateController.lastDialogResult = AgeGateController.AgeGateResult.NoInput;
        this.cachedTransform = this.transform;
        this.availableTexts = new List<KeyValuePair<string, int>>(this.textsBucket.Length);

        this.inputHandler = this.GetComponent<AgeGateInputHandler>();
    }

    void Start()
    {
        this.GenerateNewInputRequest();
    }

    /// <summary>
    /// Gets the singleton instance of the dialog window
    /// </summary>
    /// <value>The instance.</value>
    public static AgeGateController Instance
    {
        get
        {
            return AgeGateController.instance;
        }
    }

    #region Window and Events methods
    /// <summary>
    /// Creates a windows instance. This method loads a new prefab with all dialog window values
    /// assigned in the editor
    /// </summary>        
    public static AgeGateController CreateWindow(string prefabPath, Camera renderCamera, Action<AgeGateResult> ageGateClosed, bool autoCheckTouchInput = true)
    {
        if (AgeGateController.Instance == null)
        {
            Debug.Log("[AgeGateController] Loading window prefab from: " + prefabPath);
            GameObject newWindow = UnityEngine.Object.Instantiate(Resources.Load(prefabPath)) as GameObject;
            AgeGateController.instance = newWindow.GetComponent<AgeGateController>();
        }

        // On a newly built window these assignments come before its Start methods, so
        // AgeGateInputHandler.Start copies this camera into every button.
        AgeGateController.Instance.inputHandler.renderCamera = renderCamera;
        AgeGateController.Instance.inputHandler.autoCheckTouch = autoCheckTouchInput;
        // Replaces any callback that a reused window already held.
        AgeGateController.Instance.EventWindowClosed = ageGateClosed;
        return AgeGateController.Instance;
    }
    #endregion

    #region Age Gate request and numeric generator
    public void GenerateNewInputRequest()
    {
        this.txtInputRequest.text = string.Empty;
        this.expectedTxtInput = string.Empty;
        this.txtInput.text = string.Empty;
        
        // The pool is rebuilt on every call, so all ten words can be drawn again after a failed
        // attempt.
        this.availableTexts.Clear();

        for (int i = 0; i < this.textsBucket.Length; i++)
        {
            this.availableTexts.Add(new KeyValuePair<string, int>(this.textsBucket[i], i));
        }

        // Draws without replacement, so no digit repeats within a request. Example: draws of Four,
        // Zero and Seven give the request "Four, Zero, Seven" and the expected string "407".
        for (int i = 0; i < this.numToGenerate; i++)
        {
            int newIndex = UnityEngine.Random.Range(0, this.availableTexts.Count);
            this.expectedTxtInput += this.availableTexts[newIndex].Value;
            this.txtInputRequest.text += this.availableTexts[newIndex].Key;
            this.availableTexts.RemoveAt(newIndex);

            // The separator goes between words only, not after the last one.
            if (i < this.numToGenerate - 1)
            {
                this.txtInputRequest.text += ", ";
            }
        }
    }
    #endregion

    #region User Input Methods (OnNumericButtonPressed, ValidateUserInput, OnCloseButtonPressed)
    /// <summary>
    /// Raises the digits button touch ended event.
    /// </summary>
    /// <param name="userNum">User digit</param>
    public void OnNumericButtonPressed(int userNum)
    {
        if (this.isWindowShaking)
        {
            return;
        }

        // Caps the entry at numToGenerate digits; with 3, a fourth press adds nothing.
        if (this.txtInput.text.Length < this.numToGenerate)
        {
            this.txtInput.text += userNum;
        }

        // Check if the user passed its input and validate the value
        if (!this.isValidatingUserInput && this.txtInput.text.Length >= this.numToGenerate)
        {
            Debug.Log("[AgeGateController] Preparing to validate user input...");
            // The full entry stays visible for 0.35 s before it is checked and, if wrong, cleared.
            this.StartCoroutine("ValidateUserInputWithDelay", 0.35f);
        }
    }

    public IEnumerator ValidateUserInputWithDelay(float afterDelay)
    {
        this.isValidatingUserInput = true;
        // WaitForSeconds counts scaled time, so multiplying by timeScale keeps the real pause near
        // afterDelay. At time scale 2 it waits 0.7 scaled seconds, which is 0.35 real ones.
        yield return new WaitForSeconds(afterDelay * Time.timeScale);
        this.ValidateUserInput();
        this.isValidatingUserInput = false;
    }

    /// <summary>
    /// Parses user input to validate its data.
    /// </summary>
    public void ValidateUserInput()
    {
        // The expected string lists the drawn digits in order, so the same digits in another order
        // fail.
        if (this.txtInput.text == this.expectedTxtInput)
        {
            AgeGateController.lastDialogResult = AgeGateResult.ValidInput;
            Debug.Log("[AgeGateController] Valid user input: " + this.txtInput.text);

            this.OnCloseButttonPressed(this.gameObject);
        }
        else
        {
            AgeGateController.lastDialogResult = AgeGateResult.InvalidInput;
            // Stopping a running shake first leaves one shake moving the window; ShakeWindow puts
            // the window back at the cached position when it starts.
            this.StopCoroutine("ShakeWindow");
            // When the shake ends it sends GenerateNewInputRequest, which clears the entry and
            // draws new digits.
            this.StartCoroutine("ShakeWindow", "GenerateNewInputRequest");

            Debug.Log("[AgeGateController] Invalid user input: " + this.txtInput.text);
        }
    }

    /// <summary>
    /// Closes the dialog window
    /// </summary>
    /// <param name="sender"></param>
    public void OnCloseButttonPressed(GameObject sender)
    {
        Debug.Log("[AgeGateController] Closing AgeGate Dialog with input result: " + AgeGateController.lastDialogResult);
        // Disabled before the 0.2 s slide so no press reaches the window while it leaves.
        this.inputHandler.DisableAllButtons();
        // Slides to y = -300 in 0.2 s; when it arrives, AnimateTransform sends DestroyWindow to
        // this object.
        AnimateTransform.AnimateFromCurrentPos(this.gameObject, new Vector3(  this.cachedTransform.position.x, -300.0f, this.cachedTransform.position.z), 0.2f, this.gameObject, "DestroyWindow");
        
        // Fades the direct child named BackgroundWindow to alpha 0 over the same 0.2 s.
        AnimateMaterialColor.AnimAlphaFromCurrent(this.cachedTransform.Find("BackgroundWindow").gameObject, 0.0f, 0.2f);
    }

    /// <summary>
    /// Method called from Open/Close animation that destroys the dialog window
    /// </summary>
    public void DestroyWindow()
    {
        if (this.EventWindowClosed != null)
        {
            this.EventWindowClosed(AgeGateController.lastDialogResult);
        }

        // Clearing instance lets the next CreateWindow build a fresh window from the prefab.
        this.EventWindowClosed = null;
        AgeGateController.instance = null;
        GameObject.Destroy(this.gameObject);
    }
    #endregion  

    #region Misc methods (ShakeWindow)

    /// <summary>
    /// Coroutine that uses ping-pong animation to make the dialog window stay shaking.
    /// </summary>
    /// <param name="onShakeFinished">Execute a method when shake animation finishes. Use null to ignore value</param>
    public IEnumerator ShakeWindow(string onShakeFinished)
    {
        float shakeAmount = 15.0f;
        float duration = 0.5f; // the total time of the shake effect
        float shakeSpeed = 16.0f;
        // Real time keeps the shake length the same whatever the time scale.
        float startTime = Time.realtimeSinceStartup;   // establish a start time
        // 15 × 16 = 240 units per second, so one 15-unit sweep takes 0.0625 s and the 0.5 s shake
        // makes about eight sweeps.
        float shakeFinalSpeed = shakeAmount * shakeSpeed;

        if (this.isWindowPosCached)
        {
            cachedTransform.position = this.windowCachedPos;
        }
        else
        {
            this.windowCachedPos = cachedTransform.position;
            this.isWindowPosCached = true;
        }
        
        this.isWindowShaking = true;
        while ((Time.realtimeSinceStartup - startTime) <= duration)
        {
            float timeElapsed = Time.realtimeSinceStartup - startTime;

            // x is set outright to a value between 0 and 15, not offset from the cached x; y and z
            // stay as they are.
            this.cachedTransform.position = new Vector3(Mathf.PingPong(timeElapsed * shakeFinalSpeed, shakeAmount), this.cachedTransform.position.y, this.cachedTransform.position.z);

            yield return null;
        }
        this.isWindowShaking = false;

        this.cachedTransform.position = this.windowCachedPos;

        // With null, the shake ends without sending anything.
        if (onShakeFinished != null)
        {
            this.SendMessage(onShakeFinished);
        }
    }
    #endregion
}
