using System;
using System.IO;
using Xunit;

namespace Tests
{
	public class RecordingTests
	{
		const string RecordMode = Steps.OpenMenu + "tap button_read\nwait 1\ntap RecordMode\nwait 1\n";

		// The recording's length in seconds: the recorder writes 16-bit mono samples at 16 kHz after a 44-byte header.
		static double Seconds(string file)
		{
			return (new FileInfo(file).Length - 44) / 32000.0;
		}

		// Recording mode reloads the page and counts down while the recorder records it; a tap on the countdown stops
		// it, which leaves the file and marks the page; closing the bar turns the recordings on, and the reloaded page
		// plays its recording, which the pages window marks too.
		[Fact]
		public void RecordsAPageAndPlaysItBack()
		{
			using (Game game = new Game())
			{
				game.Run(Steps.ToFirstPage);
				string seen = game.Run(RecordMode + "find RecordingLabel\nwait 3\nfind RecordingLabel\ntap RecordingLabel\nwait 3\nprefs\nfind RecordScene");
				Assert.Contains("[scene] loaded Scene1_1", seen);
				Assert.Contains("text=\"Get ready...\"", seen);
				Assert.Contains("text=\"Recording 00:57\"", seen);
				Assert.Contains("[prefs] HasRecord0_1=1", seen);
				Assert.Contains("[find] Submenu_Recording/RecordScene active=True", seen);
				string file = Path.Combine(game.Data, "Scene1_1_rec.wav");
				Assert.True(File.Exists(file));
				Assert.InRange(Seconds(file), 2.0, 3.0);

				seen = game.Run("tap RecordCloseMenu\nwait 3\nprefs\nfind Submenu_Recording");
				Assert.Contains("[prefs] UseRecording=1", seen);
				Assert.Contains("[scene] loaded Scene1_1", seen);
				Assert.Contains("[audio] play Scene1_1_rec on Locution", seen);
				Assert.DoesNotContain("[audio] play Scene1_1 on locutor", seen);
				Assert.Contains("[find] Submenu_Recording not found", seen);

				seen = game.Run(Steps.OpenMenu + "tap button_pages\nwait 1\nfind Thumbnail2\nfind Thumbnail3");
				Assert.Contains("Thumbnails1/Thumbnail2 active=True pos=(-22.5, -21.7, -1.0) enabled=True color=RGBA(1.000, 1.000, 1.000, 1.000) texture=page_thumb_off_record_HD", seen);
				Assert.DoesNotContain("Thumbnail3 active=True pos=(-18.3, -21.7, -1.0) enabled=True color=RGBA(1.000, 1.000, 1.000, 1.000) texture=page_thumb_off_record_HD", seen);
				Assert.DoesNotContain("[exception]", seen);
			}
		}

		// With the recordings on, a page that has none plays nothing: neither its narration nor a recording.
		[Fact]
		public void PageWithoutARecordingStaysSilent()
		{
			using (Game game = new Game())
			{
				game.Run(Steps.ToFirstPage);
				string seen = game.Run(Steps.OpenMenu + "tap button_read\nwait 1\ntap UseRecordingOn\nwait 4\nprefs");
				Assert.Contains("[prefs] UseRecording=1", seen);
				Assert.Contains("[scene] loaded Scene1_1", seen);
				Assert.Contains("Recording file not found at path " + Path.Combine(game.Data, "Scene1_1_rec.wav"), seen);
				Assert.DoesNotContain("[audio] play Scene1_1", seen);
				Assert.DoesNotContain("[exception]", seen);
			}
		}

		// A tap on the countdown before the recording has started is ignored; the first page has no previous page to record;
		// the next-page button turns the page with the bar still there, where the record button records that page; the
		// previous-page button turns back to the first page, whose recording does not play into the next take.
		[Fact]
		public void NextButtonRecordsTheNextPage()
		{
			using (Game game = new Game())
			{
				game.Run(Steps.ToFirstPage);
				string seen = game.Run(RecordMode + "tap RecordingLabel\nwait 2\nfind RecordingLabel\ntap RecordingLabel\nwait 3\nfind RecordPrevScene");
				Assert.Contains("text=\"Recording 00:58\"", seen);
				Assert.Contains("[find] RecordPrevScene not found", seen);

				seen = game.Run("tap RecordNextScene\nwait 4\nfind RecordPrevScene\ntap RecordScene\nwait 3\ntap RecordingLabel\nwait 3\nprefs");
				Assert.Contains("[scene] loaded Scene1_2", seen);
				Assert.Contains("[find] Submenu_Recording/RecordPrevScene active=True", seen);
				Assert.Contains("[prefs] HasRecord0_2=1", seen);
				Assert.True(File.Exists(Path.Combine(game.Data, "Scene1_2_rec.wav")));

				seen = game.Run("tap RecordPrevScene\nwait 4");
				Assert.Contains("[scene] loaded Scene1_1", seen);
				Assert.DoesNotContain("play Scene1_1_rec", seen);
			}
		}
	}
}
