/*
 * Runs the installer scene. Awake picks a supported language, builds the install UI and starts the
 * download at once, as if the confirm button had been touched. The download chain fetches an asset
 * list through ResourcesEx, loads its name mapping, then loads the StartupScene and Banners
 * bundles in turn, and then switches to the Launch scene. A failure at any step goes to
 * OnDownloadError, which shows the button again as a reconnect option. The ResourcesEx progress
 * events write the progress and downloadFile fields, and Update copies them into the progress bar
 * and text each frame until hadError is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;

enum InstallerState
{
    PromptDownload,
    Downloading,
    Error
}

public class Installer:MonoBehaviour
{

	/// <summary>
	/// Found by object name in Awake; it shows the "Downloading:" status, the finished note and the
	/// error note.
	/// </summary>
	GUIText txtDownloading;
	
	[NonSerialized]
	public string baseUrl = "http://test.downloads.example/temp/Build_06092011/";
	[NonSerialized]
	public string resourceList = "Resources/resources.lst";
	
	public string installFontBasePath ;
	public Font sdFont;
	public Font hdFont;

	private Font installFont;
	
	private GameObject installMsg;
	private TextMesh installMsgTxt;
	
	private GuiButton confirmBtn;
	
	private TextMesh progressTxt;
	private GameObject progressBar;
	private AnimationState progressBarAnim;
	
	/// <summary>
	/// Set only at the end of DownloadOrLoadFromCache; once it is true, Update switches to the
	/// start scene.
	/// </summary>
	private bool finishedDownload;
	private bool videoEnd;

	/// <summary>
	/// Fraction from 0 to 1. Update multiplies it by 100 for the text and clamps it to 0..1 for the
	/// bar's animation time.
	/// </summary>
	private float progress;
	private bool hadError;
	
	public TextAsset text;
	
	
	private List<string> resList; 
	/// <summary>
	/// Index into resList that Update shows in the "Downloading:" text; Update reads it only while
	/// resList is non-empty.
	/// </summary>
	private int currentAssetIdx;
	
	private WWW loader;
	
	
	public string videoName;
	
	private string leftLength;
	
	
	private bool beenDownloaded;
	
	private string downloadFile;
	private string format;
	
	/// <summary>
	/// These handlers are kept in fields so that OnDestroy can remove the same delegate instances
	/// from the static ResourcesEx events. Without that, the events would keep calling into a
	/// destroyed installer.
	/// </summary>
	private Action<string> downloadBegin;
	private Action<string,float> downloadProgressing;
	
	void Awake()
	{
	    ResourcesEx resourceSystem=ResourcesEx.Instance;
        JNIProxy.init();
        JNIProxy.Print("installer awake");

        SystemLanguage currentSystemLanguage = Application.systemLanguage;
		
		// Any language outside this set falls back to Chinese. A stored "Language" preference,
		// when present, still overrides this default in the next call.
		if(currentSystemLanguage != SystemLanguage.English
			&& currentSystemLanguage != SystemLanguage.Spanish
			&& currentSystemLanguage != SystemLanguage.French
			&& currentSystemLanguage != SystemLanguage.Italian
			&& currentSystemLanguage != SystemLanguage.Swedish
		    && currentSystemLanguage != SystemLanguage.German
			&& currentSystemLanguage != SystemLanguage.Chinese)
		{
			currentSystemLanguage = SystemLanguage.Chinese;
		}
		
		LocalizationManager.LoadLanguage((SystemLanguage)PlayerPrefs.GetInt("Language",(int)currentSystemLanguage));
		
		txtDownloading = GameObject.Find ("TxtDownloading").guiText;
		
		
		resList = new List<string>();
		
		GameManager.SetupResourceSize(false);
    
    	iPhoneSettings.screenCanDarken = false;
		
		// Update fills this localized format with the current file name as {0} and the percentage
		// as {1}.
		format = LocalizationManager.GetText("DOWNLOAD_FORMAT");
		
		// SetupInstaller must run first, because ConfirmButtonTouched uses the button, message,
		// progress text and bar that SetupInstaller looks up. Calling it with null starts the
		// download without waiting for a touch.
		SetupInstaller();
		ConfirmButtonTouched(null);
		
		downloadBegin =
		    delegate(string s)
		    {
		        JNIProxy.Print("Begin download"+s);
		    };
	    downloadProgressing = 
		    delegate(string s,float p)
		    {
		        // Progress is recorded only while the Installer scene is loaded. Updates that
		        // arrive while any other scene is loaded are only logged.
		        if(Application.loadedLevelName=="Installer")
		        {
		            downloadFile = s;
		            progress = p;
		        }
		        JNIProxy.Print("File:"+s+" Percentage:"+p);
		    };
		ResourcesEx.onDownloadBegin += downloadBegin;
		ResourcesEx.onDownloadProgressing += downloadProgressing;
        Time.timeScale = 1;

    }
	
	void OnDestroy()
	{
		ResourcesEx.onDownloadBegin -= downloadBegin;
		ResourcesEx.onDownloadProgressing -= downloadProgressing;
	}
	
	public void SetupInstaller()
	{
		// The font resource name is the base path with Globals.resType appended, so each
		// resolution type loads its own font.
		string fontPath = installFontBasePath + Globals.resType;
		
		installFont = Resources.Load(fontPath) as Font;
	
		
		installMsg = GameObject.Find("Skin/InstallMsg");
		installMsgTxt = installMsg.GetComponent<TextMesh>();
		installMsgTxt.font = installFont;
		installMsg.renderer.material = installFont.material;
		
		installMsgTxt.text = LocalizationManager.GetText("INSTALL_ALLOW_DOWNLOAD");

		// SD resources double the character size. The button text and the progress text below get
		// the same treatment.
		if( Globals.resType.ToLower() == "sd")
			installMsgTxt.characterSize *= 2;
		
		TextMesh btnTxt = GameObject.Find("Skin/BtnOk/BtnTxt").GetComponent<TextMesh>();
		btnTxt.color = Color.black;
		btnTxt.font = installMsgTxt.font;
		btnTxt.renderer.material = btnTxt.font.material;
		
		if( Globals.resType.ToLower() == "sd")
			btnTxt.characterSize *= 2;
					
		confirmBtn = GameObject.Find ("Skin/BtnOk").GetComponent<GuiButton>();
		confirmBtn.EventTouchEnded = ConfirmButtonTouched;



		progressBar = GameObject.Find("Skin/ProgressBar");
		// The "idle" animation is used as a gauge. ClampForever holds the end pose, and once
		// ConfirmButtonTouched sets its speed to 0, the normalizedTime that Update sets picks the
		// frame directly.
		progressBarAnim = progressBar.animation["idle"];
		progressBarAnim.wrapMode = WrapMode.ClampForever;
		progressBar.SetActiveRecursively(false);
		
		
		progressTxt = GameObject.Find ("Skin/ProgressVal").GetComponent<TextMesh>();
		progressTxt.color = Color.black;
		progressTxt.font = installMsgTxt.font;
		progressTxt.renderer.material = btnTxt.font.material;
		
		progressTxt.text = "0.0%";
	
		if( Globals.resType.ToLower() == "sd")
			progressTxt.characterSize *= 2;
		
		
		// Kept hidden until ConfirmButtonTouched starts a download.
		progressTxt.gameObject.active = false;
	}
	
	private void OnVideoEnd(MobileMovieTexture sender)
	{
		videoEnd = true;
	}
	
	
	/// <summary>
	/// Runs once from Awake and again whenever the reconnect button is touched. It hides the
	/// button, starts the download chain, and shows the bar frozen at zero so that only progress
	/// moves it.
	/// </summary>
	public void ConfirmButtonTouched(GuiButton sender)
	{
		confirmBtn.gameObject.SetActiveRecursively(false);
		installMsgTxt.text = LocalizationManager.GetText("INSTALL_PROGRESS");
		
		StartCoroutine(StartDownloadAssetbundle());
		
		progressTxt.gameObject.active = true;
		progressBar.SetActiveRecursively(true);
		progressBar.animation.Play("idle");
		progressBarAnim.speed = 0f;
		progressBarAnim.normalizedTime = 0;
		
		beenDownloaded = true;
	}
	
	/// <summary>
	/// Static so that InstallerLauncher can go straight here when the assets are already present.
	/// It loads the DialogWindow prefab through ResourcesEx before switching scenes.
	/// </summary>
	public static void LoadStartScene()
	{
	    ResourcesEx.Load("Menu/Prefabs/DialogWindow");
	    Application.LoadLevel("Launch");
	}
	
	/// <summary>
	/// After this, Update returns immediately, which freezes the progress display and stops touch
	/// handling.
	/// </summary>
	private void EnableErrorState()
	{
		hadError = true;
		txtDownloading.text = "Error while downloading!";
		installMsgTxt.text = LocalizationManager.GetText("INSTALL_FAILED");
	}

	
    /// <summary>
    /// The coroutine only starts the callback chain and ends at once. The nesting sets the order:
    /// asset list saved to the mapping path, mapping loaded, StartupScene bundle, Banners bundle,
    /// scene switch. Bundle failures pass an empty message to OnDownloadError.
    /// </summary>
    private IEnumerator StartDownloadAssetbundle()
    {
        
        ResourcesEx.DownloadFileAsync( ResourcesEx.httpAddress+"assetList.txt",ResourcesEx.assetBundleNameMapFilePath, ()=>
        {
            ResourcesEx.LoadAssetBundleNameMapping();
            ResourcesEx.TryLoadAssetBundle("StartupScene",()=>
            {
                ResourcesEx.TryLoadAssetBundle("Banners",()=>
                {
                    LoadStartScene();
                },()=>OnDownloadError(String.Empty));
            },()=>OnDownloadError(String.Empty));
        },msg=>OnDownloadError(msg) );
        
        yield break;
    }
	
	/// <summary>
	/// Reads a list whose first line is the entry count, then downloads each entry under
	/// persistentDataPath. After each completed file it stores that file's index in PlayerPrefs, so
	/// a later run resumes after it. It yields every 50 list lines and once per file so the UI
	/// keeps updating.
	/// </summary>
	private IEnumerator DownloadOrLoadFromCache() {
		FileStream fs = null;
		
		HttpWebResponse response = null;
		
		BufferedStream streamBuff = null;
		long downloadSize = 0;
		byte[] buffer = new byte[20 * 1024];
		
		long totalDownloaded = 0;
		
		finishedDownload = false;
		
		try
		{
			HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(new Uri(baseUrl + resourceList));
				
			response = (HttpWebResponse)request.GetResponse();
			
			if(response == null)
			{
				EnableErrorState();
			}
			
			downloadSize = response.ContentLength;
			
		}catch(Exception)
		{
			EnableErrorState();
			yield break;
		}
		
		int numBytes = 0;
		StreamReader strReader = new StreamReader(response.GetResponseStream());
		int numResources = int.Parse(strReader.ReadLine().Trim());
		
		
		downloadSize = numResources;
		
		
		for(int i = 0; i < numResources; i++)
		{
			try
			{
				resList.Add(strReader.ReadLine().Trim());
				totalDownloaded ++;
			}
			catch(Exception)
			{
				strReader.Close();
				response.Close();
				EnableErrorState();
				yield break;
			}
			
			if(totalDownloaded % 50 == 0)
				yield return null;
			
		}
		strReader.Close();
		response.Close();
		
		yield return null;
		
		int lastAssetIdx = 0;
		
		// The stored index is used only if the Resources folder exists; the default of -1 gives a
		// start of 0. For example, a stored 4 resumes at entry 5. Without the folder, the stored
		// index is reset and the download starts from entry 0.
		if (Directory.Exists(Application.persistentDataPath + "/Resources"))
		{
			lastAssetIdx = PlayerPrefs.GetInt("LastDownloadedAssetIdx", -1) + 1;
		}
		else
		{
			PlayerPrefs.SetInt("LastDownloadedAssetIdx", -1);
		}
		// For example, with lastAssetIdx 5 and 20 entries, this is Clamp(4, 0, 20) / 20 = 0.2.
		progress = (float)Mathf.Clamp(lastAssetIdx - 1, 0, resList.Count) / resList.Count;
		
		yield return null;
		
		for(int i = lastAssetIdx; i < resList.Count; i++)
		{
			currentAssetIdx = i;
			
			progress = (float)i / (float)resList.Count;
		
			yield return null;
			
			try
			{
				// An entry that resolves outside the data folder throws an IOException here, and
				// the catch below turns it into the error state.
				string assetPath = ResolveAssetPath(Application.persistentDataPath, resList[i]);
				string assetDir = Path.GetDirectoryName(assetPath);
					
				if(!Directory.Exists(assetDir))
				{
					Directory.CreateDirectory(assetDir);	
				}
			
				// File.Create truncates any existing file, so a file left partly written by an
				// earlier attempt is rewritten from the start.
				fs = File.Create(assetPath);
				
				HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(new Uri(baseUrl + resList[i]));
				
				response = (HttpWebResponse)request.GetResponse();
				
				streamBuff = new BufferedStream(response.GetResponseStream());

				numBytes = 0;
			
							
				// Copies in 20 KB chunks until Read returns 0 at the end of the stream.
				while( (numBytes=streamBuff.Read(buffer,0,buffer.Length)) > 0)
				{
					fs.Write(buffer, 0, numBytes);
				}
				
				streamBuff.Close();
				response.Close();
				
				fs.Close();
			}
			catch(Exception)
			{
				if(streamBuff != null)
					streamBuff.Close();
				if(response != null)
					response.Close();
				if(fs != null)
					fs.Close();
				EnableErrorState();
				yield break;
			}	
			// The index is saved only after the file has been fully written and closed.
			PlayerPrefs.SetInt("LastDownloadedAssetIdx", i);		
		}
		
		
		if(!hadError)
		{
			// InstallerLauncher checks this flag to skip the installer on later launches.
			PlayerPrefs.SetInt("AllAssetsDownloaded", 1);
			
			progress = 1;
			
			resList.Clear();
			resList.TrimExcess();
		}
		yield return null;	
		
		System.GC.Collect();
		GC.WaitForPendingFinalizers();
			
		finishedDownload = true;
	}
	
	/// <summary>
	/// Both paths are normalised with GetFullPath, and the root is given a trailing separator
	/// before the prefix check. For example, the root "/data" becomes "/data/", so "../x" and a
	/// sibling path such as "/data2/x" are both rejected.
	/// </summary>
	private static string ResolveAssetPath(string basePath, string relativePath)
	{
		string root = Path.GetFullPath(basePath);
		if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
			root += Path.DirectorySeparatorChar;
		string fullPath = Path.GetFullPath(basePath + "/" + relativePath);
		if (!fullPath.StartsWith(root, StringComparison.Ordinal))
			throw new IOException("Resource path outside data folder: " + relativePath);
		return fullPath;
	}
	
	private void OnProgressChange(string msg)
	{
	}
	
	/// <summary>
	/// Shows the last segment of a "::"-separated message, wrapped at 80 characters; for example,
	/// "Net::Timeout" shows "Timeout". An empty message has no segments, so the message itself is
	/// shown. The confirm button comes back labelled RECONNECT, and touching it restarts the chain
	/// through ConfirmButtonTouched.
	/// </summary>
	private void OnDownloadError(string message)
	{
		string[] stringSep= new string[]{"::"};
		
	    string[] errorMessage=message.Split(stringSep,StringSplitOptions.RemoveEmptyEntries);   
		
		confirmBtn.gameObject.SetActiveRecursively(true);
		confirmBtn.GetComponentInChildren<TextMesh>().text = LocalizationManager.GetText("RECONNECT");
		installMsgTxt.text = FeedLine(errorMessage.Length > 0 ? errorMessage[errorMessage.Length-1] : message,80);
		progressTxt.gameObject.active = false;
		progressBar.SetActiveRecursively(false);
	}

	
	void Update()
	{
		if(hadError)
			return;
		
		// Only the first touch is passed to the confirm button.
		if(CustomInput.touchCount > 0)
		{
			confirmBtn.CheckTouch(CustomInput.GetTouch(0));
		}
		
		if(!finishedDownload)
		{
			float percentage = progress * 100;
			
			progressBarAnim.normalizedTime = Mathf.Clamp01(progress);
			progressTxt.text = String.Format(format,downloadFile,percentage);
			
			if(resList.Count > 0)
			{
				txtDownloading.text = "Downloading: " + resList[currentAssetIdx];
			}
			
		}
		else
		{
			JNIProxy.Print("Switch Scene");
			txtDownloading.text = "Finished downloading!";
			LoadStartScene();
		}
		
	}
	
	/// <summary>
	/// Cuts the input into fixed-width chunks joined by newlines. For example, 170 characters at 80
	/// per line give chunks of 80, 80 and 10. At exactly 160 characters the last chunk is empty, so
	/// the output ends with a newline.
	/// </summary>
	public static string FeedLine(string input,int numPerLine)
	{
		int numberOfLines = input.Length/numPerLine;
			
		string[] split = new string[numberOfLines+1];
		
		for(int i = 0; i < numberOfLines; i ++)
		{
			split[i] = input.Substring(i*numPerLine,numPerLine);
		}
		
		split[numberOfLines] = input.Substring(numberOfLines*numPerLine);
		
		string output = String.Empty;
		
		for(int i = 0; i < numberOfLines; i ++)
		{
			output += split[i] + '\n';
		}
		
		output += split[numberOfLines];
		
		return output ;
	}
	/// <summary>
	/// Picks the largest unit that is at least 1. For example, 1536 bytes gives kb = 1.5 and prints
	/// as "1.50 KB" when the culture's default precision is two decimals.
	/// </summary>
	public string Adjust(float numberOfBytes)
	{
		float kb = numberOfBytes / 1024;
		float mb = kb / 1024;
		float gb = mb / 1024;
		

		if(gb >= 1)
		{
			return string.Format("{0:f} {1}",gb,"GB");
		}
		else if(mb >= 1)
		{
			return string.Format("{0:f} {1}",mb,"MB");
		}
		else if(kb >= 1)
		{
			return string.Format("{0:f} {1}",kb,"KB");
		}
		else
		{
			return string.Format("{0:f} {1}",numberOfBytes,"B");
		}
	}
}
