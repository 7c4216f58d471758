using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

namespace Tests
{
	public class FavoritesTests
	{
		// FAVORITES in the garage saves the car to the first free slot: the low and high resolution photos, the slot's
		// PlayerPrefs entry and config; the favourites scene shows the photo; back goes on to the story's next page. On a
		// later start the menu's My Car window opens the favourite, and its My Car button the garage.
		[Fact]
		public void SavingAFavouriteFillsAFreeSlot()
		{
			using (Game game = new Game())
			{
				string seen = game.Run(Cars.ToGarage + Cars.Part(110, 0) + "tap FavoritesButton\nwait 5\nprefs\nfind photo\ntap BackButton\nwait 2");
				Assert.Contains("[audio] play photo_flash on CustomCarManager", seen);
				Assert.Contains("[scene] loaded favoriteCars", seen);
				Assert.Contains("[prefs] FavoriteIndex1=1", seen);
				Assert.DoesNotContain("FavoriteIndex2", seen);
				Assert.Contains("[find] FavoriteFrame(Clone)/photo active=True", seen);
				Assert.Contains("texture=favorites_highres_customCar1.png", seen);
				Assert.Contains("[scene] loaded Scene5_1", seen);
				Assert.Equal("Scene5_1", game.Static("Globals", "lastSceneName"));
				Assert.DoesNotContain("[exception]", Cars.WithoutMenuAlarm(seen));
				string dir = Path.Combine(game.Data, "customcars");
				Assert.Equal("431x246", Cars.PngSize(Path.Combine(dir, "favorites_customCar1.png")));
				Assert.Equal("1083x807", Cars.PngSize(Path.Combine(dir, "favorites_highres_customCar1.png")));
				int version, slot;
				List<int[]> parts = Cars.Config(Path.Combine(dir, "favorite_customCar1"), out version, out slot);
				Assert.Equal(1, slot);
				Assert.Equal("2:0 5:1 18:4 23:5", Cars.Ids(parts));

				game.Run("quit");
				using (Game again = new Game(new string[0], game.Data))
				{
					seen = again.Run(Steps.ToFirstPage + Steps.OpenMenu + "tap button_mycar\nwait 1\ntap MyCarLeftButton\ntap MyCarSelectButton\nwait 5\ntap MyCarButton\nwait 5");
					Assert.Contains("[scene] loaded favoriteCars", seen);
					Assert.Contains("[scene] loaded myCar", seen);
				}
			}
		}

		// With two favourites a swipe moves to the other one; mail encodes its photo as a JPEG beside the PNG and opens the
		// mail composer with it.
		[Fact]
		public void MailSendsTheShownFavouriteAsJpeg()
		{
			using (Game game = new Game())
			{
				string seen = game.Run(Cars.ToGarage + "tap FavoritesButton\nwait 5\ntap MyCarButton\nwait 5\ntap FavoritesButton\nwait 5\n"
					+ "prefs\nswipe -200 0\nwait 1\ntap MailButton\nwait 2");
				Assert.Contains("[prefs] FavoriteIndex2=1", seen);
				Assert.Contains("[log] Starting jpg encoding of file " + game.Data + "/customcars/favorites_highres_customCar1.png", seen);
				Assert.Contains("[mail] subject=My favourite car attachment=file://" + game.Data + "/customcars/favorites_highres_customCar1.jpg", seen);
				Assert.DoesNotContain("[exception]", Cars.WithoutMenuAlarm(seen));
				byte[] jpg = File.ReadAllBytes(Path.Combine(game.Data, "customcars", "favorites_highres_customCar1.jpg"));
				Assert.Equal(0xFF, jpg[0]);
				Assert.Equal(0xD8, jpg[1]);
				Assert.False(File.Exists(Path.Combine(game.Data, "customcars", "favorites_highres_customCar2.jpg")));
			}
		}

		// Stepping from a slot that the list no longer holds (a copy whose lock flag has changed since, as car 2 after a
		// bought unlock and a rebuild) stays on the list: back goes to the last slot, and the favourites' steps from it or
		// from a normal car land on a favourite.
		[Fact]
		public void SteppingFromASlotNotOnTheListStaysOnIt()
		{
			using (Game game = new Game())
			{
				MethodInfo setInt = game.Type("UnityEngine", "UnityEngine.PlayerPrefs").GetMethod("SetInt");
				setInt.Invoke(null, new object[] { "FavoriteIndex1", 1 });
				setInt.Invoke(null, new object[] { "FavoriteIndex3", 3 });
				Type container = game.Type("Game", "CarSlotInfosContainer"), info = game.Type("Game", "CarSlotInfo");
				object slots = Activator.CreateInstance(container);
				container.GetMethod("rebuildFromPlayerPrefs").Invoke(slots, null);
				object unlockedCar2 = Activator.CreateInstance(info, 2, 2, false, false);
				object firstCar = container.GetProperty("Item").GetValue(slots, new object[] { 0 });
				Func<string, object, string> step = delegate(string method, object from)
				{
					object to = container.GetMethod(method).Invoke(slots, new object[] { from });
					return info.GetProperty("carSlotIndex").GetValue(to) + (true.Equals(info.GetProperty("isFavorite").GetValue(to)) ? " favourite" : "");
				};
				Assert.Equal("3 favourite", step("getPreviousCar", unlockedCar2));
				Assert.Equal("3 favourite", step("getPreviousFavoriteCar", unlockedCar2));
				Assert.Equal("1 favourite", step("getNextFavoriteCar", unlockedCar2));
				Assert.Equal("1 favourite", step("getNextFavoriteCar", firstCar));
			}
		}

		// With all five slots full, FAVORITES opens the picker on the car's own slot; the arrow moves to another slot and
		// Save replaces that favourite.
		[Fact]
		public void WithFiveFavouritesThePickerChoosesTheSlotToReplace()
		{
			using (Game game = new Game())
			{
				string script = Cars.ToGarage;
				for (int i = 0; i < 5; i++) script += "tap FavoritesButton\nwait 5\ntap MyCarButton\nwait 5\n";
				string seen = game.Run(script + Cars.Part(220, 0) + "tap FavoritesButton\nwait 1\nfind FavoritesTitle\nfind MsgWindow\n"
					+ "tap FavoritesRightButton\nwait 1\nfind FavoritesTitle\ntap FavoritesSaveButton\nwait 5\nprefs");
				Assert.Contains("FavoritesTitle active=True pos=(0.0, 5110.0, 1.0) text=\"Favourite 5\"", seen);
				Assert.Contains("[find] MsgWindow active=True", seen);
				Assert.Contains("FavoritesTitle active=True pos=(0.0, 5110.0, 1.0) text=\"Favourite 1\"", seen);
				Assert.Contains("[prefs] FavoriteIndex5=1", seen);
				Assert.Contains("[scene] loaded favoriteCars", seen);
				Assert.DoesNotContain("[exception]", Cars.WithoutMenuAlarm(seen));
				string dir = Path.Combine(game.Data, "customcars");
				int version, slot;
				Assert.Equal("3:0 5:1 18:4 23:5", Cars.Ids(Cars.Config(Path.Combine(dir, "favorite_customCar1"), out version, out slot)));
				Assert.Equal("0:0 5:1 18:4 23:5", Cars.Ids(Cars.Config(Path.Combine(dir, "favorite_customCar5"), out version, out slot)));
			}
		}
	}
}
