// Stand-in for PluginOSControl, the native plug-in that asks the phone's system, written from this project's calls:
// the language is the engine's system language, the device is an Android one, and the mail composer is logged.
using UnityEngine;

public class PluginOSControl
{
	public static SystemLanguage GetOSLanguage()
	{
		return Application.systemLanguage;
	}

	public static bool IsVersion5iOSOrLater()
	{
		return false;
	}

	public static bool CanSendMail()
	{
		return true;
	}

	public static void OpenEmailComposeView(string attachmentUrl, string subject, string recipients, string body)
	{
		Engine.Log("[mail] subject=" + subject + " attachment=" + attachmentUrl);
	}
}
