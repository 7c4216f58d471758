// Stand-in for JPGEncoder, a community JPEG encoder script, written from this project's calls: it encodes the
// texture's pixels with StbImageWriteSharp (through the engine's ImageCodec) when it is made, so isDone is set at once.
using UnityEngine;

public class JPGEncoder
{
	public bool isDone;

	private byte[] bytes;

	public JPGEncoder(Texture2D texture, float quality)
	{
		bytes = ImageCodec.EncodeJpg(texture, Mathf.Clamp(Mathf.RoundToInt(quality), 1, 100));
		isDone = true;
	}

	public byte[] GetBytes()
	{
		return bytes;
	}
}
