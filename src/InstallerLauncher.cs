/*
 * Skips the Installer scene when all assets were recorded as downloaded and the Resources folder
 * exists.
 */
using UnityEngine;
using System.IO;

public class InstallerLauncher : MonoBehaviour 
{
	void Awake () 
	{
        DontDestroyOnLoad(GameObject.Find("DetectLeaks"));
		if (PlayerPrefs.GetInt("AllAssetsDownloaded", 0) == 1 && Directory.Exists(Application.persistentDataPath + "/Resources"))
		{
			Installer.LoadStartScene();	
		}
		else
		{
			Application.LoadLevel("Installer");
		}
	}
}
