using System;
using Xunit;

namespace Tests
{
	public class PagesTests
	{
		// Scene2_1 on a 5:3 screen: the page camera has the field of view of the nearest listed shape (16:10). A tap on a
		// car before touch opens does nothing; once its sequence has run, the tap plays the car's sound and its line, and
		// the car comes forward and goes back.
		[Fact]
		public void ATapOnAPageTargetPlaysItOnceTouchHasOpened()
		{
			using (Game game = new Game("--screen", "1280x768"))
			{
				string seen = game.Run(Steps.ToFirstPage + Steps.Swipes(2, 1) + "tap Car_Camino\nwait 2");
				Assert.Contains("[scene] loaded Scene2_1", seen);
				Type camera = game.Type("UnityEngine", "UnityEngine.Camera");
				Assert.Equal(15.8f, camera.GetField("fieldOfView").GetValue(camera.GetProperty("main").GetValue(null)));
				Assert.DoesNotContain("on Car_Camino", seen);

				seen = game.Run("wait 13\ntap Car_Camino\nframes 20\nfind Car_Camino\nwait 2\nfind Car_Camino");
				Assert.Contains("[audio] play Car_Camino on Car_Camino", seen);
				Assert.Contains("[audio] play Scene2_1 Camino on Locution", seen);
				Assert.Matches("Car_Camino active=True pos=\\(-8.0, -5.0, -9.0\\)(.|\\n)*Car_Camino active=True pos=\\(-8.0, -5.0, -0.2\\)", seen);
				Assert.DoesNotContain("[exception]", seen);
			}
		}

		// Scene8_1: a tap sets off a firework where it hit; once the fireworks are gone the activity button shows, and its
		// tap opens the garage with the second car, the story off while the book is locked: loading dialog, the menu gone,
		// the MyCar bundle, the level "myCar". Scene12_1's, when the MyCar bundle can't be downloaded, shows the "not
		// downloaded" dialog instead over the page and its menu, with no loading dialog; Close closes it, and the page's
		// zoom replays on a tap.
		[Fact]
		public void TheChapterEndFireworksAndActivityButton()
		{
			using (Game game = new Game())
			{
				string seen = game.Run(Cars.ToChapterEnd + "wait 9\ntap 700 500\nframes 1\nfind FireworksRed(Clone)\nfind FireworksGold(Clone)");
				Assert.Contains("[scene] loaded Scene8_1", seen);
				Assert.Matches("Fireworks(Red|Gold)\\(Clone\\) active=True pos=\\(6.2, 5.2, -0.5\\)", seen);

				seen = game.Run("wait 4\nfind activityButton\ntap activityButton\nwait 3\nscene");
				Assert.Contains("[find] SceneContainer/activityButton active=True", seen);
				Assert.Contains("MyCar.assetbundle -> 200", seen);
				Assert.Contains("[scene] loaded myCar", seen);
				Assert.Contains("[root] CustomCarManager", seen);
				Assert.DoesNotContain("[root] Menu Container", seen);
				object slots = game.Static("Menu3D", "myCarsSlotInfo");
				Assert.Same(slots.GetType().GetProperty("Item").GetValue(slots, new object[] { 1 }), game.Static("CustomCarManager", "selectedCar"));
				Assert.Equal(false, game.Static("CustomCarManager", "showStory"));
				Assert.DoesNotContain("[exception]", seen);
			}
			using (Game game = BookTests.WithPrefs("LockBook", "0"))
			{
				game.Run(Steps.ToFirstPage + Steps.JumpTo8_1 + Steps.Swipes(5, 3) + "wait 12\n");
				game.ContentRefusing(true);
				string seen = game.Run("tap activityButton\nwait 3\nfind DialogWindow(Clone)/Text\nfind DlgWindowContainer\nscene\n"
					+ "tap BtnOk\nwait 1\nfind DialogWindow(Clone)\ntap Car_Zoom_Francesco\nwait 2");
				Assert.Contains("MyCar.assetbundle -> 503", seen);
				Assert.Contains("text=\"This part has not been downloaded yet.", seen);
				Assert.Contains("[find] DlgWindowContainer not found", seen);
				Assert.Contains("[root] Menu Container", seen);
				Assert.Contains("[find] DialogWindow(Clone) not found", seen);
				Assert.Contains("play Car_Zoom_Francesco on Car_Zoom_Francesco", seen);
				Assert.DoesNotContain("[exception]", seen);
			}
		}

		// Scene6_1: a blowout replays only once the particles of the last one have burnt out.
		[Fact]
		public void ABlowoutReplaysOnlyOnceItsParticlesAreGone()
		{
			using (Game game = new Game())
			{
				string seen = game.Run(Steps.ToFirstPage + Steps.Swipes(10, 2) + "wait 12\ntap Blowout_1\nwait 1\ntap Blowout_1\nwait 4\ntap Blowout_1\nframes 1");
				Assert.Contains("[scene] loaded Scene6_1", seen);
				string taps = seen.Substring(seen.IndexOf("play engine on engine"));
				Assert.Equal(2, Steps.Count(taps, "play Blowout_1 on Blowout_1"));
			}
		}

		// Scene13_1: once its zoom has played, a tap on the cars plays it again, and again.
		[Fact]
		public void TheZoomReplaysOnEachTap()
		{
			using (Game game = BookTests.WithPrefs("LockBook", "0"))
			{
				string seen = game.Run(Steps.ToFirstPage + Steps.JumpTo8_1 + Steps.Swipes(6, 3) + "wait 20\ntap Zoom_Cars\nwait 8\ntap Zoom_Cars\nwait 1");
				Assert.Contains("[scene] loaded Scene13_1", seen);
				Assert.Equal(3, Steps.Count(seen, "play Zoom_Cars on Zoom_Cars"));
			}
		}

		// The last page: its activity button swaps the text for the end text, plays "Race A" then "Race B", and opens
		// the menu's race window. On the way, Scene21_1's dust run rolls its big tumbleweed after the small one.
		[Fact]
		public void TheLastPageLeadsToTheRace()
		{
			using (Game game = new Game())
			{
				string seen = game.Run(Steps.ToFirstPage) + Steps.BuyTheBook(game)
					+ game.Run(Steps.Swipes(19, 2) + "wait 5\nfind tumbleWeedBig\n" + Steps.Swipes(3, 2) + "wait 12\ntap activityButton\nwait 2\nfind Text\nwait 10\nfind Submenu_RaceTrack\nprefs");
				Assert.Contains("StoryScene.assetbundle -> 200", seen);
				Assert.Contains("[scene] loaded Scene9_1", seen);
				Assert.Contains("[scene] loaded Scene10_1", seen);
				Assert.Contains("[find] SceneContainer/tumbleWeedBig active=True", seen);
				Assert.Contains("[scene] loaded Scene24_1", seen);
				Assert.Contains("text=\"Page 25_2, line 1.", seen);
				Assert.Matches("play Race A on Locution(.|\\n)*play Race B on Locution", seen);
				Assert.Contains("[find] Menu Container/Submenu_RaceTrack active=True", seen);
				Assert.Equal(true, game.Type("Game", "Menu3D").GetField("raceFromStory").GetValue(game.Type("Game", "Menu3D").GetProperty("Instance").GetValue(null)));
				Assert.Contains("[prefs] UnlockIdx=6", seen);
			}
		}
	}
}
