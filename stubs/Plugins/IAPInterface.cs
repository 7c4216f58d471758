// Stand-in for the app store's Java plug-in that ThreeIAP reaches through AndroidJavaClass, written from ThreeIAP's
// calls and registered under the Java class name that ThreeIAP uses. Every purchase is answered as not paid: on a later
// frame, as the Java side's UnitySendMessage would, purchaseFailed with the item code goes to the object that holds the
// ThreeIAPManager. Only a test's own call to AnswerPaidInTests makes it answer purchaseSuccessful. The other calls are
// logged.
using UnityEngine;

public class IAPInterface
{
	public const string JavaClassName = "com.norneno.Car2.IAPInterface";

	private static IAPInterface instance;
	private static bool answerPaid;

	// The host calls this at start-up; the store then answers "not paid" again.
	public static void Register()
	{
		instance = new IAPInterface();
		answerPaid = false;
		AndroidJavaObject.JavaClasses[JavaClassName] = instance;
	}

	// For tests only: nothing in the host, its options or settings calls this.
	public static void AnswerPaidInTests(bool paid)
	{
		answerPaid = paid;
	}

	public static IAPInterface getInstance()
	{
		return instance;
	}

	public void onPurchaseItem(string sku)
	{
		Engine.Log("[store] onPurchaseItem " + sku);
		GameObject messenger = new GameObject("IAPInterface answer");
		Object.DontDestroyOnLoad(messenger);
		Answer answer = messenger.AddComponent<Answer>();
		answer.method = answerPaid ? "purchaseSuccessful" : "purchaseFailed";
		answer.value = sku;
	}

	public void OnMoreGames() { Engine.Log("[store] OnMoreGames"); }
	public void onExitGame() { Engine.Log("[store] onExitGame"); }
	public void init() { Engine.Log("[store] init"); }
	public void onRedeem() { Engine.Log("[store] onRedeem"); }
	public void onRestore() { Engine.Log("[store] onRestore"); }
	public void onRestoreSucessful() { Engine.Log("[store] onRestoreSucessful"); }
	public void onRestoreFailture() { Engine.Log("[store] onRestoreFailture"); }

	public bool isSoundOpen() { return true; }
	public bool handleBackButtonPress() { return false; }
	public bool useThirdMusicController() { return false; }
	public bool handleInfoButton() { return false; }

	// Carries one answer to the next frame, then to the active object that holds a ThreeIAPManager.
	class Answer : MonoBehaviour
	{
		public string method;
		public string value;

		void Update()
		{
			Destroy(gameObject);
			foreach (MonoBehaviour mb in FindObjectsOfType<MonoBehaviour>())
			{
				if (mb.GetType().Name != "ThreeIAPManager") continue;
				Engine.Log("[store] " + method + " " + value);
				mb.gameObject.SendMessage(method, value);
				return;
			}
			Debug.LogError("The store's answer " + method + " found no ThreeIAPManager.");
		}
	}
}
