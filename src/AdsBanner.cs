/*
 * Holds one advert banner: a texture paired with a URL string.
 */
using UnityEngine;

public struct AdsBanner
{
	public Texture texBanner;
	public string url;
}
