using UnityEngine;

/// <summary>
/// Shows the text of keyText, in the loaded language, in the TextMesh on the same object. A text
/// of several lines can be shown from line indexOfMultilineText on.
/// </summary>
public class LocalizableText : MonoBehaviour
{
	public string keyText;
	public int indexOfMultilineText = 0;
	public bool deactivateOnNotFound = false;
	
	void Start()
	{
		updateText();
	}
	
	public void updateText()
	{
		updateText(int.MaxValue);
	}
	
	/// <summary>
	/// Shows the lines from indexOfMultilineText to lastLine. A key the language lacks leaves the
	/// text as it is, and hides the object when deactivateOnNotFound is set.
	/// </summary>
	public void updateText(int lastLine)
	{
		string text;
		if (!LocalizationManager.TryGetText(keyText, out text))
		{
			if (deactivateOnNotFound)
				gameObject.active = false;
			return;
		}
		
		string[] lines = text.Split('|');
		string shown = string.Empty;
		for (int i = indexOfMultilineText; i < lines.Length && i <= lastLine; i++)
		{
			if (i > indexOfMultilineText)
				shown += "\n";
			shown += lines[i];
		}
		
		TextMesh textMesh = GetComponent<TextMesh>();
		textMesh.text = shown;
		gameObject.active = true;
	}
}
