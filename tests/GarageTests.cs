using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	// The way into the car game, shared by the garage, favourites and race-menu tests.
	public static class Cars
	{
		// The log without the exception that the first commit's Menu3D.AlarmAssetsUndownloaded throws where there is no
		// menu (the garage's first favourite save while the FavoriteCars bundle downloads); the job goes on after it.
		public static string WithoutMenuAlarm(string seen)
		{
			return Regex.Replace(seen, @"\[exception\] NullReferenceException[^\n]*\n   at Menu3D\.AlarmAssetsUndownloaded[^\n]*\n", "");
		}

		// From a fresh start to Scene8_1, whose reading opens the race (UnlockIdx 6): a tap sets off its fireworks, then
		// its activity button opens the garage with the second car, without the story while the book is locked.
		public static readonly string ToChapterEnd = Steps.ToFirstPage + Steps.Swipes(13, 2);
		public static readonly string ToGarageWithRace = ToChapterEnd + "wait 9\ntap 700 500\nwait 4\ntap activityButton\nwait 8\n";

		// From a fresh start to Scene4_2, whose activity button opens the garage with the first car and its story text; a
		// tap takes the text away, and the car makes its intro turn.
		const string OpenGarage = "wait 5\ntap activityButton\nwait 4\n";
		public const string Activity = OpenGarage + "tap 500 400\nwait 4\n";
		public static readonly string ToStory = Steps.ToFirstPage + Steps.Swipes(6, 2) + OpenGarage;
		public static readonly string ToGarage = Steps.ToFirstPage + Steps.Swipes(6, 2) + Activity;

		// A tap on the garage's parts strip: the item at x in the strip (HD: 110 pixels an item, items begin at 30) after
		// the strip has scrolled by `scrolled` pixels.
		public static string Part(int x, int scrolled) { return "tap " + (30 + x - scrolled + 55) + " 64\nwait 1\n"; }
		// Taps on the strip's right arrow: 25 pixels each.
		public static string Scroll(int taps)
		{
			string s = "";
			for (int i = 0; i < taps; i++) s += "tap 1004 72\n";
			return s;
		}

		// A saved car: (id, type) of each part, in slot order, after the version (or the part count of an old save).
		public static List<int[]> Config(string file, out int first, out int carId)
		{
			List<int[]> parts = new List<int[]>();
			using (BinaryReader r = new BinaryReader(File.OpenRead(file)))
			{
				first = r.ReadInt32();
				int count = r.ReadInt32();
				carId = r.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					int id = r.ReadInt32(), type = r.ReadInt32();
					r.ReadInt32(); r.ReadInt32(); r.ReadString(); r.ReadInt32();
					parts.Add(new int[] { id, type });
				}
			}
			return parts;
		}

		public static string Ids(List<int[]> parts)
		{
			string s = "";
			foreach (int[] p in parts) s += p[0] + ":" + p[1] + " ";
			return s.Trim();
		}

		// A PNG's width and height.
		public static string PngSize(string file)
		{
			byte[] b = File.ReadAllBytes(file);
			Assert.Equal(0x89, b[0]);
			Assert.Equal((byte)'P', b[1]);
			return ((b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19]) + "x" + ((b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23]);
		}
	}

	public class GarageTests
	{
		// The story text shows until a tap; parts of three types chosen in the strip are on the car; Exit saves the config and a thumbnail and goes on to the
		// story's next page with the menu; the next visit builds the car with the same parts.
		[Fact]
		public void ChosenPartsAreSavedOnExitAndComeBack()
		{
			using (Game game = new Game())
			{
				string seen = game.Run(Cars.ToStory + "find Text Paragraph/Text\nfind ExitButton\ntap 500 400\nwait 4\nfind mesh\n" + Cars.Part(110, 0) + Cars.Part(580, 0) + Cars.Scroll(4)
					+ Cars.Part(940, 100) + "find mesh\nfind engine_front_1(Clone)\ntap ExitButton\nwait 3");
				Assert.Contains("[scene] loaded myCar", seen);
				Assert.Contains("StoryText/Text Paragraph/Text active=True pos=(0.0, 100.0, -2.0) text=\"Page 4_3, line 1.", seen);
				Assert.Contains("[find] ExitButton not found", seen);
				Assert.Contains("texture=car_1_diffuse_1", seen);
				Assert.Contains("[audio] play change_headlights on CustomCarManager", seen);
				Assert.Contains("[find] PlayerCar/mesh active=True pos=(0.0, 0.0, 0.0) enabled=True color=RGBA(1.000, 1.000, 1.000, 1.000) texture=car_1_diffuse_3", seen);
				Assert.Contains("[find] PlayerCar/engine_front_1/engine_front_1(Clone) active=True", seen);
				Assert.Contains("[scene] loaded Scene5_1", seen);
				Assert.Contains("[scene] loaded app_menu (additive)", seen);
				Assert.Equal("Scene5_1", game.Static("Globals", "lastSceneName"));
				Assert.DoesNotContain("[exception]", seen);
				int version, carId;
				List<int[]> parts = Cars.Config(Path.Combine(game.Data, "customcars", "customCar1"), out version, out carId);
				Assert.Equal(1000, version);
				Assert.Equal(1, carId);
				Assert.Equal("2:0 7:1 10:2 18:4 23:5", Cars.Ids(parts));
				Assert.Equal("431x246", Cars.PngSize(Path.Combine(game.Data, "customcars", "thumb_customCar1.png")));

				seen = game.Run("swipe 300 0\nwait 2\n" + Cars.Activity + "find mesh\nfind engine_front_1(Clone)");
				Assert.Contains("texture=car_1_diffuse_3", seen);
				Assert.Contains("[find] PlayerCar/engine_front_1/engine_front_1(Clone) active=True", seen);
			}
		}

		// Choosing a part again unchooses it: the engine is taken off, the headlights go back to the default; Reset
		// takes every part back to its default and removes the rest, as the saved config shows.
		[Fact]
		public void UnchoosingAndResetGoBackToTheDefaults()
		{
			using (Game game = new Game())
			{
				string seen = game.Run(Cars.ToGarage + Cars.Part(330, 0) + Cars.Part(690, 0) + Cars.Part(690, 0) + Cars.Scroll(12)
					+ Cars.Part(1050, 300) + "find engine_front_2(Clone)\n" + Cars.Part(1050, 300) + "find engine_front_2(Clone)\n"
					+ Cars.Part(1160, 300) + "tap ResetButton\nwait 1\nfind mesh\nfind engine_front_3(Clone)\ntap ExitButton\nwait 3");
				Assert.Contains("[find] PlayerCar/engine_front_2/engine_front_2(Clone) active=True", seen);
				Assert.Contains("[find] engine_front_2(Clone) not found", seen);
				Assert.Contains("[find] engine_front_3(Clone) not found", seen);
				Assert.Contains("texture=car_1_diffuse_1", seen);
				Assert.DoesNotContain("[exception]", seen);
				int version, carId;
				Assert.Equal("0:0 5:1 18:4 23:5", Cars.Ids(Cars.Config(Path.Combine(game.Data, "customcars", "customCar1"), out version, out carId)));
			}
		}

		// A save of the old format (no version; the part count first, the types one lower) is read with its types and ids
		// moved up and the default headlights, and is written back in the current format. It holds no spoiler: one chosen
		// from the strip's end goes on the car.
		[Fact]
		public void OldFormatSaveIsReadAndWrittenBackInTheCurrentFormat()
		{
			using (Game game = new Game())
			{
				string dir = Path.Combine(game.Data, "customcars");
				Directory.CreateDirectory(dir);
				using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(dir, "customCar1"))))
				{
					w.Write(3); w.Write(1);
					object[][] parts = { new object[] { 3, 0, 1, 4, "color_4", -1 }, new object[] { 6, 1, 2, 1, "engine_front_2_diffuse_1", -1 },
						new object[] { 1, 4, 1, 2, "wheel_1_diffuse_2", -1 } };
					foreach (object[] p in parts)
					{
						w.Write((int)p[0]); w.Write((int)p[1]); w.Write((int)p[2]); w.Write((int)p[3]); w.Write((string)p[4]); w.Write((int)p[5]);
					}
				}
				string seen = game.Run(Cars.ToGarage + "find mesh\nfind engine_front_2(Clone)\n" + Cars.Scroll(60) + "tap 600 64\nwait 1\nfind airleron_2(Clone)\ntap ExitButton\nwait 3");
				Assert.Contains("texture=car_1_diffuse_4", seen);
				Assert.Contains("[find] PlayerCar/engine_front_2/engine_front_2(Clone) active=True", seen);
				Assert.Contains("[find] PlayerCar/airleron_2/airleron_2(Clone) active=True", seen);
				Assert.DoesNotContain("[exception]", seen);
				int version, carId;
				List<int[]> saved = Cars.Config(Path.Combine(dir, "customCar1"), out version, out carId);
				Assert.Equal(1000, version);
				Assert.Equal("3:0 5:1 11:2 20:4 6:5", Cars.Ids(saved));
			}
		}
	}
}
