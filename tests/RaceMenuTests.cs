using System;
using System.IO;
using Xunit;

namespace Tests
{
	public class RaceMenuTests
	{
		// Once Scene8_1 is read, the menu's race button: the track (Tokyo), the car, then a difficulty load the track's race scene through the
		// Race bundle with the track and difficulty set.
		[Fact]
		public void MenuRaceButtonLoadsTheChosenTrackWithTheDifficulty()
		{
			using (Game game = new Game())
			{
				string seen = game.Run(Cars.ToChapterEnd + "tap LogoCyteraGrey\nwait 1\ntap button_race\nwait 1\ntap RaceTrackSelectButton\nwait 1\n"
					+ "tap RaceCarSelectButton\nwait 1\ntap DifficultyHard\nwait 3");
				Assert.Contains("[www] GET http://res.example/Car2_assetbundle/Race.assetbundle -> 200", seen);
				Assert.Contains("[scene] loaded race_tko", seen);
				Assert.Equal(0, game.Static("Globals", "raceIndex"));
				Assert.Equal(2, game.Static("Globals", "selectedRaceDifficulty"));
				Assert.DoesNotContain("[exception]", Cars.WithoutMenuAlarm(seen));
			}
		}

		// The garage's RACE: the track menu takes input only once it has slid in; a locked track asks the store (which
		// refuses, so it stays locked); Tokyo and a difficulty save the car and its thumbnail and load race_tko.
		[Fact]
		public void GarageRaceAsksTheStoreForALockedTrackAndRacesAnOpenOne()
		{
			using (Game game = new Game())
			{
				string seen = game.Run(Cars.ToGarageWithRace + "tap RaceButton\ntap TrackRight\nfind RaceTrackTitle\nwait 1\ntap TrackRight\n"
					+ "find RaceTrackTitle\ntap RaceTrackSelect\nwait 1\nfind RaceTrackSelectText\nfind DifficultyNormal\ntap TrackLeft\n"
					+ "find RaceTrackSelectText\ntap RaceTrackSelect\nwait 1\ntap DifficultyNormal\nwait 3\nprefs");
				Assert.Contains("RaceTrack/RaceTrackTitle active=True pos=(49.6, 5095.0, 0.0) text=\"Tokyo\"", seen);
				Assert.Contains("RaceTrack/RaceTrackTitle active=True pos=(0.0, 5095.0, 0.0) text=\"Porto Corsa\"", seen);
				Assert.Contains("[store] onPurchaseItem 003", seen);
				Assert.Contains("text=\"购买\"", seen);
				Assert.Contains("[find] DifficultyNormal not found", seen);
				Assert.Contains("text=\"选择\"", seen);
				Assert.Contains("[scene] loaded race_tko", seen);
				Assert.DoesNotContain("[prefs] LockPorto", seen);
				Assert.Equal(0, game.Static("Globals", "raceIndex"));
				Assert.Equal(1, game.Static("Globals", "selectedRaceDifficulty"));
				Assert.True(File.Exists(Path.Combine(game.Data, "customcars", "customCar2")));
				Assert.Equal("431x246", Cars.PngSize(Path.Combine(game.Data, "customcars", "thumb_customCar2.png")));
				Assert.DoesNotContain("[exception]", Cars.WithoutMenuAlarm(seen));
			}
		}

		// When the store answers paid (the test's own call), the bought track shows unlocked in the garage's race menu and
		// its race starts.
		[Fact]
		public void BoughtTrackOpensInTheGarageRaceMenu()
		{
			using (Game game = new Game())
			{
				string seen = game.Run(Cars.ToGarageWithRace);
				Steps.StoreAnswersPaid(game);
				seen = game.Run("tap RaceButton\nwait 1\ntap TrackRight\ntap RaceTrackSelect\nwait 1\nfind RaceTrackSelectText\nprefs\n"
					+ "tap RaceTrackSelect\nwait 1\ntap DifficultyHard\nwait 3");
				Assert.Contains("[store] purchaseSuccessful 003", seen);
				Assert.Contains("[prefs] LockPorto=0", seen);
				Assert.Contains("RaceTrackSelectText active=True pos=(0.0, 4915.0, -1.0) text=\"选择\"", seen);
				Assert.Contains("[scene] loaded race_ita", seen);
				Assert.Equal(1, game.Static("Globals", "raceIndex"));
				Assert.DoesNotContain("[exception]", Cars.WithoutMenuAlarm(seen));
			}
		}

		// The favourites' race menu has no locks: London goes straight to the difficulty and its race.
		[Fact]
		public void FavouritesRaceMenuRacesAnyTrack()
		{
			using (Game game = new Game())
			{
				string seen = game.Run(Cars.ToGarageWithRace + "tap FavoritesButton\nwait 5\ntap RaceButton\nwait 1\ntap TrackRight\ntap TrackRight\n"
					+ "find RaceTrackTitle\ntap RaceTrackSelect\nwait 1\ntap DifficultyEasy\nwait 3");
				Assert.Contains("text=\"London\"", seen);
				Assert.DoesNotContain("[store]", seen);
				Assert.Contains("[scene] loaded race_eng", seen);
				Assert.Equal(2, game.Static("Globals", "raceIndex"));
				Assert.Equal(0, game.Static("Globals", "selectedRaceDifficulty"));
				Assert.DoesNotContain("[exception]", Cars.WithoutMenuAlarm(seen));
			}
		}
	}
}
