using UnityEngine;

/// <summary>
/// State of the narration that the story text is highlighted along: whether highlighting runs, the
/// narration clip playing and the total length of the clips already played, so that
/// pastAudioTime + myAudio.time is the time into the page's narration.
/// </summary>
public class HighlightText : MonoBehaviour
{
	public static bool goBaby = false;
	public static int audioIndex = 0;
	public static float pastAudioTime = 0f;
	public static AudioSource myAudio;
}
