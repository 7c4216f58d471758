// Stand-in for the Unity engine's image encoding: PNG with StbImageWriteSharp, decoding with StbImageSharp.
// Unity's rows run from the bottom; image files' from the top.
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	/// <summary>
	/// Encodes a texture as PNG or JPG and loads an image into one; Load returns false and leaves
	/// the texture unchanged when decoding throws or gives nothing.
	/// </summary>
	public static class ImageCodec
	{
		internal static byte[] Rgba(Texture2D t)
		{
			int w = t.width, h = t.height;
			Color32[] px = t.GetPixels32();
			byte[] data = new byte[w * h * 4];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					Color32 c = px[(h - 1 - y) * w + x];
					int i = (y * w + x) * 4;
					data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
				}
			return data;
		}
		internal static byte[] EncodePng(Texture2D t)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				new ImageWriter().WritePng(Rgba(t), t.width, t.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}
		public static byte[] EncodeJpg(Texture2D t, int quality)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				new ImageWriter().WriteJpg(Rgba(t), t.width, t.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
				return ms.ToArray();
			}
		}
		internal static bool Load(Texture2D t, byte[] data)
		{
			ImageResult img;
			try
			{
				img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (System.Exception)
			{
				return false;
			}
			if (img == null) return false;
			Color[] px = new Color[img.Width * img.Height];
			for (int y = 0; y < img.Height; y++)
				for (int x = 0; x < img.Width; x++)
				{
					int i = (y * img.Width + x) * 4;
					px[(img.Height - 1 - y) * img.Width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
				}
			t.SetSize(img.Width, img.Height, px);
			return true;
		}
	}
}
