using System;
using Xunit;

namespace Tests
{
	public class PartsTests
	{
		// On a small screen the info window's fourth tab shows the banners, their pictures from the Banners bundle, and
		// the ad, which changes every second; a tap pauses the ads, so the ad stays, and another tap goes on, also after
		// another tab and back.
		[Fact]
		public void TheAdChangesEverySecondAndATapPausesIt()
		{
			using (Game game = new Game("--screen", "800x600"))
			{
				InfoTests.OpenInfo(game);
				string seen = game.Run("tap ButtonOtherApps\nwait 0.6\nfind Banner1\nfind AdsBanner\nwait 1\nfind AdsBanner\nwait 1\nfind AdsBanner");
				Assert.Contains("Banners/Banner1 active=True pos=(-20.0, -11.7, -0.5) enabled=True color=RGBA(1.000, 1.000, 1.000, 1.000) texture=Banner1", seen);
				Assert.Matches("texture=banner0\\s.*\\s.*texture=banner1\\s.*\\s.*texture=banner2", seen);

				seen = game.Run("tap 100 100\nwait 2\nfind AdsBanner\ntap 100 100\nwait 1\nfind AdsBanner");
				Assert.Matches("texture=banner2\\s.*\\s.*texture=banner0", seen);
				Assert.DoesNotContain("[exception]", seen);

				seen = game.Run("tap ButtonHelp\nwait 1\ntap ButtonOtherApps\nwait 1\ntap 100 100\nwait 1\nfind AdsBanner");
				Assert.Contains("texture=banner1", seen);
			}
		}

		// Nothing in the scripts starts the menu's video player, so the test's own call plays a video, as a caller would
		// once it has set playEnd: the player's screen is hidden, a resume before the video does not end it, the resume
		// after the full-screen movie ends it, and a later one does not end it again.
		[Fact]
		public void TheVideoEndsOnTheResumeAfterItPlays()
		{
			using (Game game = new Game())
			{
				string seen = game.Run(Steps.ToFirstPage + "find VideoPlayer\nfind VideoPlayer/Screen");
				Assert.Contains("[find] Menu Container/VideoPlayer active=True", seen);
				Assert.Contains("[find] VideoPlayer/Screen not found", seen);

				Type type = game.Type("Game", "VideoPlayer");
				object player = type.GetMethod("GetInstance").Invoke(null, null);
				int ends = 0;
				type.GetField("playEnd").SetValue(player, (Action)delegate { ends++; });
				game.Run("pause\nresume");
				Assert.Equal(0, ends);

				type.GetMethod("PlayVideo").Invoke(player, null);
				Assert.Contains("[movie] Video/intro.mp4", game.Output.ToString());
				seen = game.Run("frames 1");
				Assert.Equal(1, ends);
				seen += game.Run("pause\nresume");
				Assert.Equal(1, ends);
				Assert.DoesNotContain("[exception]", seen);
			}
		}
	}
}
