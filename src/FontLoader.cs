using UnityEngine;

public class FontLoader : MonoBehaviour {
	public Font font;
	public int fontSize;
	// Use this for initialization
	void Start () {
		gameObject.GetComponent<TextMesh>().font = font;
		gameObject.GetComponent<TextMesh>().fontSize = this.fontSize;
		// The renderer must use the font's own material or the glyphs do not show.
		renderer.material = font.material;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
