// Stand-in for AdsDownloader, the ad service's client, written from this project's calls (compiled into the Game
// assembly, as it returns the project's AdsBanner): it hands out blank banner textures in turn, and keeps handing out
// the same banner while paused.
using UnityEngine;

public class AdsDownloader
{
	const int BannerCount = 3;

	private static AdsDownloader instance;

	private int bannerIndex = -1;
	private bool paused;

	public static AdsDownloader Instance
	{
		get
		{
			if (instance == null) instance = new AdsDownloader();
			return instance;
		}
	}

	public bool isPaused
	{
		get { return paused; }
	}

	public void Pause()
	{
		paused = true;
	}

	public void Resume()
	{
		paused = false;
	}

	// A new texture each time, as the caller destroys the one it replaces.
	public AdsBanner getNextBanner()
	{
		if (!paused || bannerIndex < 0) bannerIndex = (bannerIndex + 1) % BannerCount;
		AdsBanner banner = new AdsBanner();
		Texture2D texture = new Texture2D(320, 50);
		texture.name = "banner" + bannerIndex;
		banner.texBanner = texture;
		return banner;
	}
}
