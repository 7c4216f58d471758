/*
 * Receives purchase results as method calls with one string and re-raises each as a static event,
 * so listeners can subscribe without holding a reference to this component. Each handler logs
 * first and then invokes its event only when at least one listener is attached. With no listener,
 * the result is only logged.
 */
using UnityEngine;
using System;

public class ThreeIAPManager : MonoBehaviour
{

    public static event Action<string> purchaseFailedEvent;
    public static event Action<string> purchaseSuccessfulEvent;
    public static event Action<string> purchaseCancelEvent;
    public static event Action<string> purchaseRestoreEvent;
    public static event Action<string> purchaseReddemCodeEvent;

    /// <summary>
    /// The reason string reaches listeners unchanged, as do the arguments of the other handlers.
    /// </summary>
    public void purchaseFailed(string reason)
    {
        Debug.Log("purchaseFailed --------");
        if (purchaseFailedEvent != null)
        {
            Debug.Log("purchaseFailed");
            purchaseFailedEvent(reason);
        }
    }
    public void purchaseSuccessful(string item)
    {
        Debug.Log("purchaseSuccessful --------");
        print("purchaseSuccessful --------" + item);
        if (purchaseSuccessfulEvent != null)
        {
            Debug.Log("purchaseSuccessful");
            purchaseSuccessfulEvent(item);
        }
    }
    public void purchaseCancel(string error)
    {
        Debug.Log("purchaseCancel --------");
        print("purchaseCancel --------" + error);
        if (purchaseCancelEvent != null)
        {
            Debug.Log("purchaseCancel");
            purchaseCancelEvent(error);
        }
    }

    public void purchaseRestore(string result)
    {
        Debug.Log("purchaseRestore --------");
        if (purchaseRestoreEvent != null)
        {
            Debug.Log("purchaseRestore");
            purchaseRestoreEvent(result);
        }
    }

    public void purchaseReddemCode(string result)
    {
        Debug.Log("purchaseReddemCode --------");
        if (purchaseReddemCodeEvent != null)
        {
            Debug.Log("purchaseReddemCode");
            purchaseReddemCodeEvent(result);
        }
    }
}
