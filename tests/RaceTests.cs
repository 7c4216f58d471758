using System;
using System.Collections;
using System.Reflection;
using Xunit;

namespace Tests
{
	public class RaceTests
	{
		// The garage's race button, Tokyo and a difficulty: race_tko loads with its grid, and its start lights come down;
		// then the commands. The random numbers are seeded (the test's own call) just before, so the grid and the detour's
		// roll are the same whatever the book drew.
		static string Race(Game game, string difficulty, int seed, string commands)
		{
			string seen = game.Run(Cars.ToGarageWithRace + "tap RaceButton\nwait 1\ntap RaceTrackSelect\nwait 1");
			game.Type("UnityEngine", "UnityEngine.Random").GetMethod("InitState").Invoke(null, new object[] { seed });
			return seen + game.Run("tap " + difficulty + "\nwait 3\n" + commands);
		}
		// Tokyo is a round track: tilted this far right, the car keeps to it lap after lap.
		const string Steer = "tilt 0.284 0 -1\n";

		// The first live script of a type in the game, and a member of an object.
		static object Script(Game game, string type)
		{
			MethodInfo find = game.Type("UnityEngine", "UnityEngine.Object").GetMethod("FindObjectOfType", new Type[] { typeof(Type) });
			return find.Invoke(null, new object[] { game.Type("Game", type) });
		}
		static object Get(object target, string member)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (f != null) return f.GetValue(target);
				PropertyInfo p = t.GetProperty(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (p != null) return p.GetValue(target);
			}
			throw new MissingMemberException(member);
		}
		static float TimeScale(Game game) { return (float)game.Type("UnityEngine", "UnityEngine.Time").GetField("timeScale").GetValue(null); }

		// The place that the start line's finish order gives the player, the cup the end menu shows for it, and that the
		// finished cars have done their three laps.
		static int CheckPlace(Game game, string seen)
		{
			IList finished = (IList)Get(Script(game, "StartDetector"), "finishCars");
			object player = Get(Script(game, "GameManager"), "playerCar");
			int place = finished.IndexOf(player) + 1;
			Assert.True(place > 0);
			foreach (object car in finished) Assert.Equal(4, Get(car, "lapCount"));
			Assert.Contains("GuiEndRaceMenu(Clone)/gui_racePos active=True pos=(20.0, 3040.0, -5.0) text=\"" + place + "7\"", seen);
			string[] cups = { "gui_end_victory_cup", "gui_end_silver_cup", "gui_end_defeat_cup" };
			for (int i = 0; i < cups.Length; i++)
				Assert.Contains(i == place - 1 ? "[find] GuiEndRaceMenu(Clone)/" + cups[i] + " active=True" : "[find] " + cups[i] + " not found", seen);
			Assert.Contains("text_endrace active=True pos=(0.0, 2980.0, -5.0) text=\"" + (place == 1 ? "You win!" : "Try again!") + "\"", seen);
			return place;
		}
		const string EndMenu = "find GuiEndRaceMenu(Clone)/gui_racePos\nfind gui_end_victory_cup\nfind gui_end_silver_cup\nfind gui_end_defeat_cup\nfind text_endrace\n";

		// Three laps steered by tilt: the lights count down and start the cars; at the third crossing of the line the
		// finish message slides in, then "tap to continue" waits for a touch; the end menu shows the place of the start
		// line's order with its cup; Back leaves for the page the race was opened from, with the menu.
		[Fact]
		public void RaceRunsToTheEndMenuWithThePlaceAndCupOfTheFinishOrder()
		{
			using (Game game = new Game())
			{
				string seen = Race(game, "DifficultyNormal", 1, Steer + "wait 47\nfind FinishMessage(Clone)\nwait 8\ntap 500 400\nwait 2\n" + EndMenu);
				Assert.Contains("[scene] loaded race_tko", seen);
				Assert.Contains("[audio] play countdown_beep on StartLights(Clone)", seen);
				Assert.Contains("[audio] play countdown_finalbeep on StartLights(Clone)", seen);
				Assert.Contains("[find] FinishMessage(Clone) active=True pos=(61.6, 3040.0, -2.0)", seen);
				Assert.Equal(1, CheckPlace(game, seen));
				Assert.Equal(-1, game.Type("Game", "GameManager").GetMethod("GetPlayerRacePosition").Invoke(Script(game, "GameManager"), null));

				seen = game.Run("key Escape\nwait 3");
				Assert.Contains("[scene] loaded Scene8_1", seen);
				Assert.Contains("[scene] loaded app_menu (additive)", seen);
				Assert.DoesNotContain("[exception]", Cars.WithoutMenuAlarm(seen));
			}
		}

		// On hard the opponents are faster and the player comes in behind one: no gold, so the lose text. Restart opens
		// the race menu's track page over the race; cancelling it brings the end menu back as it was.
		[Fact]
		public void PlaceBehindTheWinnerLosesAndRestartCancelledBringsTheEndMenuBack()
		{
			using (Game game = new Game())
			{
				string seen = Race(game, "DifficultyHard", 3, Steer + "wait 80\ntap 500 400\nwait 2\n" + EndMenu);
				int place = CheckPlace(game, seen);
				Assert.True(place > 1);

				seen = game.Run("tap btn_restart\nwait 1\nfind RaceTrackTitle\nfind GuiEndRaceMenu(Clone)\ntap CancelMenu\nwait 1\n" + EndMenu);
				Assert.Contains("RaceTrack/RaceTrackTitle active=True pos=(0.0, 5095.0, 0.0) text=\"Tokyo\"", seen);
				Assert.Contains("[find] GuiEndRaceMenu(Clone) not found", seen);
				Assert.Equal(place, CheckPlace(game, seen));
				Assert.DoesNotContain("[exception]", Cars.WithoutMenuAlarm(seen));
			}
		}

		// The pause button, Back and the app's pause each stop the race (the cars stand still) under the pause menu; its
		// resume button and a second Back (Back is taken every other press) go on at full speed.
		[Fact]
		public void PauseByButtonBackOrAppPauseAndResume()
		{
			using (Game game = new Game())
			{
				string seen = Race(game, "DifficultyNormal", 1, Steer + "wait 8\ntap gui_pause\nwait 1\nfind btn_resume\nfind PlayerCar\nwait 2\nfind PlayerCar");
				Assert.Contains("[find] GuiPauseMenu(Clone)/btn_resume active=True", seen);
				string[] lines = seen.Split('\n');
				Assert.Equal(Array.Find(lines, l => l.StartsWith("[find] PlayerCar")), Array.FindLast(lines, l => l.StartsWith("[find] PlayerCar")));
				Assert.Equal(0.00001f, TimeScale(game));

				seen = game.Run("tap btn_resume\nwait 1\nfind btn_resume");
				Assert.Contains("[find] btn_resume not found", seen);
				Assert.Equal(1f, TimeScale(game));

				seen = game.Run("key Escape\nwait 1\nfind btn_resume");
				Assert.Contains("[find] GuiPauseMenu(Clone)/btn_resume active=True", seen);
				seen = game.Run("key Escape\nkey Escape\nwait 1\nfind btn_resume");
				Assert.Contains("[find] btn_resume not found", seen);
				Assert.Equal(1f, TimeScale(game));

				seen = game.Run("pause\nwait 1\nfind btn_resume\nresume\nwait 1");
				Assert.Contains("[find] GuiPauseMenu(Clone)/btn_resume active=True", seen);
				Assert.Equal(0.00001f, TimeScale(game));
				seen = game.Run("tap btn_resume\nwait 1");
				Assert.Equal(1f, TimeScale(game));
				Assert.DoesNotContain("[exception]", seen);
			}
		}

		// From the pause menu, Restart goes through the race menu (track, car, difficulty) to a new race, without the
		// tutorial that the first race showed; Exit leaves for the page the race was opened from with the menu, at full
		// speed.
		[Fact]
		public void PauseMenuRestartsTheRaceOrExits()
		{
			using (Game game = new Game())
			{
				string seen = Race(game, "DifficultyNormal", 1, "find GuiTutorialIpad(Clone)\nwait 6\ntap gui_pause\nwait 1\ntap btn_restart\nwait 1\n"
					+ "tap RaceTrackSelect\nwait 1\ntap RaceLeft\ntap RaceCarSelect\nwait 1\ntap DifficultyEasy\nwait 3\nfind GuiTutorialIpad(Clone)");
				Assert.Equal(2, Steps.Count(seen, "[scene] loaded race_tko"));
				Assert.Contains("[find] GuiTutorialIpad(Clone) active=True", seen);
				Assert.Contains("[find] GuiTutorialIpad(Clone) not found", seen);
				Assert.Equal(0, game.Static("Globals", "selectedRaceDifficulty"));
				Assert.Equal(1f, TimeScale(game));

				seen = game.Run("wait 6\ntap gui_pause\nwait 1\ntap btn_exit\nwait 3");
				Assert.Contains("[scene] loaded Scene8_1", seen);
				Assert.Contains("[scene] loaded app_menu (additive)", seen);
				Assert.Equal(1f, TimeScale(game));
				Assert.DoesNotContain("[exception]", Cars.WithoutMenuAlarm(seen));
			}
		}

		// Turned round at the start and driven back along the track, the car gets the wrong-way message; further on it is
		// put back on the track, facing on, as a ghost, and the message goes.
		[Fact]
		public void WrongWayShowsTheMessageThenPutsTheCarBack()
		{
			using (Game game = new Game())
			{
				string seen = Race(game, "DifficultyNormal", 1, "tilt -1 0 -1\nwait 4.5\ntilt 0 0 -1\nwait 0.5\nfind WrongWayMsg(Clone)\nwait 2\nfind WrongWayMsg(Clone)");
				Assert.Contains("[find] WrongWayMsg(Clone) active=True", seen);
				Assert.Contains("[find] WrongWayMsg(Clone) not found", seen);
				object player = Get(Script(game, "GameManager"), "playerCar");
				Assert.Equal(true, Get(player, "isGhost"));
				Assert.Equal(false, Get(player, "wrongWayTriggered"));
				Assert.DoesNotContain("[exception]", Cars.WithoutMenuAlarm(seen));
			}
		}

		// The nitro button does nothing until the bar is full; the full bar is announced, and a touch then fires the
		// nitro (its sounds and flames), which empties the bar.
		[Fact]
		public void NitroFiresOnlyWhenTheBarIsFull()
		{
			using (Game game = new Game())
			{
				string seen = Race(game, "DifficultyNormal", 1, Steer + "wait 3\ntap gui_nitro\nwait 1");
				Assert.DoesNotContain("nos_start", seen);
				seen = game.Run("wait 6\ntap gui_nitro\nwait 0.5\nfind PlayerCar/Nitro\nwait 3\nfind PlayerCar/Nitro");
				Assert.Contains("[audio] play nitro_reloaded on PlayerCar", seen);
				Assert.Contains("[audio] play nos_start on PlayerCar", seen);
				Assert.Contains("[find] PlayerCar/Nitro active=True", seen);
				Assert.Contains("[audio] play nos_end on PlayerCar", seen);
				Assert.Contains("[find] PlayerCar/Nitro not found", seen);
				Assert.True((float)Get(Get(Script(game, "GameManager"), "playerCar"), "NitroPercentageFill") < 1f);
				Assert.DoesNotContain("[exception]", Cars.WithoutMenuAlarm(seen));
			}
		}

		// The detour's roll: taken (seed 2), its waypoints are in the paths, its dust road shows and the posts across it go;
		// not taken (seed 1), the detour is gone and its posts stay.
		[Fact]
		public void DetourIsSplicedIntoThePathsOrClosed()
		{
			for (int seed = 1; seed <= 2; seed++)
			{
				using (Game game = new Game())
				{
					string seen = Race(game, "DifficultyNormal", seed, "find DetourRoad\nfind DetourGate\nfind Detour0/wp10");
					bool taken = seed == 2;
					Assert.Contains(taken ? "[find] track_tko/DetourRoad active=True" : "[find] DetourRoad not found", seen);
					Assert.Contains(taken ? "[find] DetourGate not found" : "[find] track_tko/DetourGate active=True", seen);
					Assert.Contains(taken ? "[find] track_tko/Detour0/wp10 active=True" : "[find] Detour0/wp10 not found", seen);
					int detoured = 0;
					foreach (object path in (IList)Get(Get(Script(game, "GameManager"), "playerCar"), "waypointPaths"))
						foreach (object waypoint in (IList)Get(path, "waypoints"))
							if (((string)Get(Get(waypoint, "parent"), "name")).StartsWith("Detour")) detoured++;
					Assert.Equal(taken ? 6 : 0, detoured);
				}
			}
		}
	}
}
