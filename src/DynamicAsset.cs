using UnityEngine;

/// <summary>
/// Loads the SD or HD version of an object's texture or font through ResourcesEx, and sizes the
/// characters of its TextMesh for the resolution. Initialize can be called before Start when the
/// object must be drawn at once.
/// </summary>
public class DynamicAsset : MonoBehaviour
{
	public string pathResourceSD;
	public string pathResourceHD;
	
	public float textCharSizeSD = 1f;
	public float textCharSizeHD = 1f;
	
	/// <summary>
	/// The path of the asset loaded for the current resolution, as ResourcesEx names it.
	/// </summary>
	[System.NonSerialized]
	public string loadPath;
	
	void Start()
	{
		Initialize();
	}
	
	public void Initialize()
	{
		bool isHD = Globals.resType.ToUpper() == "HD";
		
		TextMesh textMesh = GetComponent<TextMesh>();
		if (textMesh != null)
		{
			textMesh.characterSize = isHD ? textCharSizeHD : textCharSizeSD;
		}
		
		string path = isHD ? pathResourceHD : pathResourceSD;
		if (string.IsNullOrEmpty(path))
			return;
		
		loadPath = path.Trim().ToLower();
		// While the asset's bundle is still downloading, Load returns null and calls back later.
		Object asset = ResourcesEx.Load(loadPath, AssetLoaded);
		if (asset != null)
			AssetLoaded(asset);
	}
	
	private void AssetLoaded(Object asset)
	{
		if (this == null || asset == null)
			return;
		
		if (asset is Font)
		{
			Font font = (Font)asset;
			GetComponent<TextMesh>().font = font;
			renderer.material = font.material;
		}
		else if (asset is Texture)
		{
			renderer.material.mainTexture = (Texture)asset;
		}
	}
}
