using System;
using System.IO;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		// The content server is down: the installer brings its button back as RECONNECT with the error; once the server is
		// back, a tap on it downloads the content and goes on to Launch.
		[Fact]
		public void FailedDownloadShowsReconnectAndATapRetries()
		{
			using (Game game = new Game())
			{
				object content = game.Field("Content");
				content.GetType().GetField("Refusing").SetValue(content, true);
				string seen = game.Run("wait 1\nfind BtnTxt\nfind InstallMsg");
				Assert.Contains("assetList.txt -> 503", seen);
				Assert.Contains("[find] Skin/BtnOk/BtnTxt active=True", seen);
				Assert.Contains("text=\"Retry\"", seen);
				Assert.Contains("[find] Skin/InstallMsg active=True pos=(0.0, 2.0, 0.0) text=\"503 Service Unavailable\"", seen);
				Assert.False(File.Exists(Path.Combine(game.Data, "assetList.txt")));

				content.GetType().GetField("Refusing").SetValue(content, false);
				seen = game.Run("tap BtnOk\nwait 1");
				Assert.Contains("assetList.txt -> 200", seen);
				Assert.Contains("[scene] loaded Launch", seen);
				Assert.True(File.Exists(Path.Combine(game.Data, "assetList.txt")));
			}
		}
	}
}
