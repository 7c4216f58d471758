/*
 * Static bridge from the game to an Android Java object that handles purchases, restores, redeem
 * codes, more games, exit, and sound and button queries. The object is fetched once in the static
 * constructor. Every method checks for Android first and otherwise returns at once, so on other
 * platforms the unset object is never touched.
 */
using UnityEngine;


public class ThreeIAP
{
    private static AndroidJavaObject _plugin;    
    /// <summary>
    /// Runs once before first use. The Java class's static getInstance supplies the object, and the
    /// class wrapper is disposed right after.
    /// </summary>
    static ThreeIAP()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.norneno.Car2.IAPInterface") )
        {
            _plugin = pluginClass.CallStatic<AndroidJavaObject>("getInstance");
        }
    }

    public static void purchaseProduct(string sku)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        // The product id is passed unchanged to the Java side.
        _plugin.Call("onPurchaseItem", sku);
    }

    public static void getMoreGame()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        _plugin.Call("OnMoreGames");
    }

    public static void exitMore()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        _plugin.Call("onExitGame");
    }

    public static void init()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        _plugin.Call("init");
    }

    public static void redemCode()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        _plugin.Call("onRedeem");
    }

    public static void restore()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        _plugin.Call("onRestore");
    }

    public static void restoreSuccess(bool flag)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        if (flag)
        {
            _plugin.Call("onRestoreSucessful");
        }
        else
        {
            _plugin.Call("onRestoreFailture");
        }
    }
    public static bool isSound()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            // Off Android, sound is reported as on.
            return true;
        }
        return _plugin.Call<bool>("isSoundOpen");
    }

    public static bool handleBackButtonPress()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            // Off Android, the back button, the music controller and the info button are reported
            // as not handled.
            return false;
        }
        return _plugin.Call<bool>("handleBackButtonPress");
    }
    public static bool useThirdMusicController()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return false;
        }
        return _plugin.Call<bool>("useThirdMusicController");
    }
    public static bool handleInfoButton()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return false;
        }
        return _plugin.Call<bool>("handleInfoButton");
    }
}
