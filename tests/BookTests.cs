using System;
using System.IO;
using System.Text;
using Xunit;

namespace Tests
{
	public class BookTests
	{
		// A game whose player set these reading options in an earlier session (as the menu's toggles store them).
		internal static Game WithPrefs(params string[] intPrefs)
		{
			string data = Game.NewData();
			Directory.CreateDirectory(data);
			StringBuilder prefs = new StringBuilder();
			for (int i = 0; i < intPrefs.Length; i += 2) prefs.Append("i\t" + intPrefs[i] + "\t" + intPrefs[i + 1] + "\n");
			File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"), prefs.ToString());
			return new Game(new string[0], data);
		}

		// Swipes turn the pages forward with their narration, a swipe back returns; the page reached writes its unlock
		// index, which a page turned back to (lower index) leaves as it is. A second swipe during the flip is ignored.
		[Fact]
		public void SwipesTurnThePagesForwardAndBackAndRecordProgress()
		{
			using (Game game = new Game())
			{
				string seen = game.Run(Steps.ToFirstPage + Steps.Swipes(6, 2) + "prefs");
				Assert.Contains("[scene] loaded Scene1_2", seen);
				Assert.Contains("[audio] play Scene1_2 on Locution", seen);
				Assert.Contains("[scene] loaded Scene4_2", seen);
				Assert.Contains("[audio] play Scene4_2 on Locution", seen);
				Assert.Contains("[prefs] UnlockIdx=1", seen);
				Assert.Equal("Scene4_2", game.Static("Globals", "lastSceneName"));

				seen = game.Run("swipe 300 0\nswipe 300 0\nwait 3\nscene\nprefs");
				Assert.Equal(1, Steps.Count(seen, "[scene] loaded"));
				Assert.Contains("[scene] loaded Scene4_1", seen);
				Assert.Contains("[prefs] UnlockIdx=1", seen);
				Assert.Equal("Scene4_1", game.Static("Globals", "lastSceneName"));
				Assert.DoesNotContain("[exception]", seen);
			}
		}

		// Young reader: the arrows turn the pages and a swipe does not; a tap where the arrow was, during the flip, is
		// ignored; the swipe hint stays hidden.
		[Fact]
		public void YoungReaderTurnsByTheArrowsOnly()
		{
			using (Game game = WithPrefs("YoungReader", "1"))
			{
				string seen = game.Run(Steps.ToFirstPage + "swipe -300 0\nwait 2\ntap RightArrow\nframes 5\ntap 973 384\nwait 10\nfind HandSwipe\ntap LeftArrow\nwait 3");
				Assert.Equal(1, Steps.Count(seen, "[scene] loaded Scene1_2"));
				Assert.DoesNotContain("[scene] loaded Scene2_1", seen);
				Assert.Contains("[find] HandSwipe not found", seen);
				Assert.Matches("loaded Scene1_2(.|\\n)*loaded Scene1_1", seen);
			}
		}

		// Read-to-me on, the page's narration plays and the swipe hint comes after it; off, no narration, and the hint
		// shows as soon as touch opens.
		[Fact]
		public void TheSwipeHintFollowsTheNarrationOrTheTouchWhenReadToMeIsOff()
		{
			using (Game game = new Game())
			{
				string seen = game.Run(Steps.ToFirstPage + "swipe -300 0\nwait 3.8\nfind HandSwipe\nwait 1.5\nfind HandSwipe");
				Assert.Contains("[audio] play Scene1_2 on Locution", seen);
				Assert.Matches("HandSwipe not found(.|\\n)*HandSwipe active=True", seen);
			}
			using (Game game = WithPrefs("ReadToMe", "0"))
			{
				string seen = game.Run(Steps.ToFirstPage + "swipe -300 0\nwait 3.8\nfind HandSwipe");
				Assert.DoesNotContain("on Locution", seen);
				Assert.Contains("HandSwipe active=True", seen);
			}
		}

		// Auto-turn: each page turns by itself once its narration has ended and touch has opened; on the locked Scene8_1
		// the turn asks to buy the book once, and Cancel leaves the page without asking again.
		[Fact]
		public void AutoTurnTurnsThePagesByThemselves()
		{
			using (Game game = WithPrefs("AutoTurnPages", "1"))
			{
				string seen = game.Run(Steps.ToFirstPage + "wait 30\nprefs");
				Assert.Matches("loaded Scene1_2(.|\\n)*play Scene1_2 on Locution(.|\\n)*loaded Scene2_1(.|\\n)*loaded Scene2_2", seen);
				Assert.Contains("[prefs] AutoTurnPages=1", seen);
				Assert.DoesNotContain("[exception]", seen);

				seen = game.Run(Steps.JumpTo8_1 + "wait 15\nfind DialogWindow(Clone)/Text\ntap BtnCancel\nwait 3\nfind DialogWindow(Clone)");
				Assert.Contains("text=\"Buy the whole book to read on?\"", seen);
				Assert.Contains("[find] DialogWindow(Clone) not found", seen);
			}
		}

		// The pages after chapter 1 load through the StoryScene bundle (its download is in the last page's test): when its
		// download failed, the turn shows the "not downloaded" dialog and the page stays; Close closes it, and the book
		// turns again; once the server is back, the turn downloads the bundle and goes on.
		[Fact]
		public void PagesAfterChapterOneNeedTheStorySceneBundle()
		{
			using (Game game = new Game())
			{
				string seen = game.Run("wait 3");
				game.ContentRefusing(true);
				seen = game.Run("wait 22\n") + Steps.BuyTheBook(game) + game.Run(Steps.Swipes(1, 2) + "scene\nfind DialogWindow(Clone)/Text");
				Assert.Contains("StoryScene.assetbundle -> 503", seen);
				Assert.Contains("[scene] loaded Scene8_1", seen);
				Assert.DoesNotContain("[scene] loaded Scene9_1", seen);
				Assert.Contains("[scene] Scene8_1", seen);
				Assert.Contains("text=\"This part has not been downloaded yet.", seen);
				Assert.Equal("Scene9_1", game.Static("Globals", "lastSceneName"));

				seen = game.Run("tap BtnOk\nwait 1\nfind DialogWindow(Clone)\nswipe 300 0\nwait 3");
				Assert.Contains("[find] DialogWindow(Clone) not found", seen);
				Assert.Contains("[scene] loaded Scene7_2", seen);

				game.ContentRefusing(false);
				seen = game.Run(Steps.Swipes(2, 3));
				Assert.Contains("StoryScene.assetbundle -> 200", seen);
				Assert.Contains("[scene] loaded Scene9_1", seen);
			}
		}
	}
}
