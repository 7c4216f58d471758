using System;
using System.IO;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		// A first start: the installer downloads the content list (over a longer one that an earlier version left) and the
		// first bundles, Launch sets the language and fades to the cover, whose narration plays before the first page opens
		// with the menu on top.
		[Fact]
		public void FirstStartDownloadsTheContentAndOpensTheFirstPageWithTheMenu()
		{
			string data = Game.NewData();
			Directory.CreateDirectory(data);
			string old = "";
			for (int i = 0; i < 800; i++) old += "Story/Old/Textures/page_" + i + "_hd:OldStoryScene\n";
			File.WriteAllText(Path.Combine(data, "assetList.txt"), old);
			using (Game game = new Game(new string[] { "--language", "French" }, data))
			{
				string seen = game.Run(Steps.ToFirstPage + "scene\nprefs");
				Assert.Contains("StartupScene.assetbundle -> 200", seen);
				Assert.Contains("[scene] loaded Launch", seen);
				Assert.Contains("[audio] play engine_roar on EngineRoar", seen);
				Assert.Contains("[audio] play Cover on Locutor", seen);
				Assert.Contains("[scene] loaded Scene1_1", seen);
				Assert.Contains("[scene] loaded app_menu (additive)", seen);
				Assert.Contains("[scene] Scene1_1", seen);
				Assert.Contains("[root] Menu Container", seen);
				Assert.Contains("[prefs] Language=14", seen);
				Assert.DoesNotContain("[exception]", seen);
				Assert.DoesNotContain("OldStoryScene", File.ReadAllText(Path.Combine(game.Data, "assetList.txt")));
			}
		}

		// The content server is down: the installer brings its button back as RECONNECT with the error; once the server is
		// back, a tap on it downloads the content and goes on to Launch.
		[Fact]
		public void FailedDownloadShowsReconnectAndATapRetries()
		{
			using (Game game = new Game())
			{
				game.ContentRefusing(true);
				string seen = game.Run("wait 1\nfind BtnTxt\nfind InstallMsg");
				Assert.Contains("assetList.txt -> 503", seen);
				Assert.Contains("[find] Skin/BtnOk/BtnTxt active=True", seen);
				Assert.Contains("text=\"Retry\"", seen);
				Assert.Contains("[find] Skin/InstallMsg active=True pos=(0.0, 2.0, 0.0) text=\"503 Service Unavailable\"", seen);
				Assert.False(File.Exists(Path.Combine(game.Data, "assetList.txt")));

				game.ContentRefusing(false);
				seen = game.Run("tap BtnOk\nwait 1");
				Assert.Contains("assetList.txt -> 200", seen);
				Assert.Contains("[scene] loaded Launch", seen);
				Assert.True(File.Exists(Path.Combine(game.Data, "assetList.txt")));
			}
		}
	}
}
