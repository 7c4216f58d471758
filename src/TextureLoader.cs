/*
 * On Start, loads the texture at texturePath through ResourcesEx and sets it as this renderer's
 * main material texture.
 */
using UnityEngine;

public class TextureLoader : MonoBehaviour {
	public string texturePath;
	private Texture tx;
	void Start()
	{
		Material mat = GetComponent<Renderer>().material;

		tx = (Texture2D)(ResourcesEx.Load( texturePath ));

		mat.mainTexture = tx;
	}
}
