using System;
using Xunit;

namespace Tests
{
	// Commands the menu's tests share.
	static class Steps
	{
		// From a fresh start: the first page with the menu on top.
		public const string ToFirstPage = "wait 25\n";
		// From the first page: the app sent to the background and back, and Cancel on its dialog starts again from Launch,
		// which leaves the menu and builds it again.
		public const string Restart = "pause\nresume\nwait 1\ntap BtnCancel\nwait 1\n" + ToFirstPage;
		public const string OpenMenu = "tap LogoCyteraGrey\nwait 1\n";
		// The pages window: chapter 1's fifteenth page is Scene8_1.
		public const string JumpTo8_1 = OpenMenu + "tap button_pages\nwait 1\ntap Thumbnail15\ntap PagesPicture\nwait 4\n";
		// From Scene8_1 while the book is locked: the purchase dialog.
		public const string TurnTo9_1 = "swipe -300 0\nwait 2\n";

		// Pages turned forward, each swipe followed by a wait of so many seconds.
		public static string Swipes(int count, float wait)
		{
			string s = "";
			for (int i = 0; i < count; i++) s += "swipe -300 0\nwait " + wait + "\n";
			return s;
		}

		public static int Count(string seen, string what)
		{
			return seen.Split(new string[] { what }, StringSplitOptions.None).Length - 1;
		}

		// The test's own call: from now on the store answers paid.
		public static void StoreAnswersPaid(Game game)
		{
			game.Type("Plugins", "IAPInterface").GetMethod("AnswerPaidInTests").Invoke(null, new object[] { true });
		}

		// From the first page: to Scene8_1, where the test's own call makes the store answer paid and the player buys the
		// rest of the book through the purchase dialog.
		public static string BuyTheBook(Game game)
		{
			string seen = game.Run(JumpTo8_1);
			StoreAnswersPaid(game);
			return seen + game.Run(TurnTo9_1 + "tap BtnContinue\nwait 3\n");
		}
	}

	public class MenuTests
	{
		// The logo opens the menu; Read turns the narration off and reloads the page; the pages window shows chapter 1,
		// a thumbnail shows its page in the preview, and a tap on the preview turns forward to that page and closes the menu.
		[Fact]
		public void MenuTogglesAnOptionAndJumpsToAPage()
		{
			using (Game game = new Game())
			{
				game.Run(Steps.ToFirstPage);
				string seen = game.Run(Steps.OpenMenu + "tap button_read\nwait 1\ntap ReadOn\nwait 1\nprefs\ntap button_pages\nwait 1\ntap Thumbnail3\nfind PagesPicture");
				Assert.Contains("[prefs] ReadToMe=0", seen);
				Assert.Contains("[scene] loaded Scene1_1", seen);
				Assert.Contains("Submenu_Pages/Submenu_Window/PagesPicture active=True", seen);
				Assert.Contains("texture=01", seen);
				Assert.DoesNotContain("[exception]", seen);

				seen = game.Run("tap PagesPicture\nwait 0.7\nfind NextPage\nwait 2\nscene\nfind Menu Container");
				Assert.Contains("[scene] loaded Scene1_2", seen);
				Assert.Contains("[find] NextPage not found", seen);
				Assert.Contains("[find] Menu Container active=True pos=(0.0, -52.0, 0.0)", seen);
			}
		}

		// Taps wait until the menu has finished moving; Race and My Car stay grey, and open their locked windows, until
		// enough pages are read; the pages window shows its thumbnails every time it opens, and a jump to an earlier page
		// turns backward.
		[Fact]
		public void ButtonsFollowTheMenuState()
		{
			using (Game game = new Game())
			{
				game.Run(Steps.ToFirstPage);
				string seen = game.Run("tap LogoCyteraGrey\ntap button_read\nwait 1\nfind ReadOn\nfind button_race\nfind button_mycar\n"
					+ "tap button_race\nwait 1\nfind Submenu_RaceLocked\ntap button_mycar\nwait 1\nfind Submenu_RaceLocked\nfind Submenu_MyCarLocked");
				Assert.Contains("[find] ReadOn not found", seen);
				Assert.Contains("texture=racing_gray_hd", seen);
				Assert.Contains("texture=mycar_gray_hd", seen);
				Assert.Contains("[find] Menu Container/Submenu_RaceLocked active=True", seen);
				Assert.Contains("[find] Submenu_RaceLocked not found", seen);
				Assert.Contains("[find] Menu Container/Submenu_MyCarLocked active=True", seen);

				seen = game.Run("tap button_pages\nwait 1\ntap button_pages\nwait 1\ntap button_pages\nwait 1\ntap Thumbnail2\ntap PagesPicture\nwait 0.7\nfind NextPage");
				Assert.DoesNotContain("[host]", seen);
				Assert.Contains("[scene] loaded Scene1_1", seen);
				Assert.Contains("[find] Navigation/Pages/NextPage active=True", seen);
				Assert.DoesNotContain("[exception]", seen);
			}
		}

		// The music button stops the background music and starts it again, and keeps the choice.
		[Fact]
		public void MusicButtonStopsAndRestartsTheMusic()
		{
			using (Game game = new Game())
			{
				game.Run(Steps.ToFirstPage);
				string seen = game.Run(Steps.OpenMenu + "tap button_music\nwait 1\nprefs\nfind button_music");
				Assert.Contains("[prefs] MusicOn=0", seen);
				Assert.Contains("texture=musicOff_hd", seen);
				Assert.DoesNotContain("play background_music", seen);

				seen = game.Run("tap button_music\nwait 1\nprefs");
				Assert.Contains("[audio] play background_music on BackgroundMusic", seen);
				Assert.Contains("[prefs] MusicOn=1", seen);
			}
		}

		// The language of the first start (the system's) is the menu's: its flag, its dialogs' labels; a later start on a
		// system in another language keeps it. No button opens the language window (Menu3D.cs:2225 has no caller).
		[Fact]
		public void MenuKeepsTheLanguageOfTheFirstStart()
		{
			using (Game first = new Game("--language", "Japanese"))
			{
				first.Run(Steps.ToFirstPage);
				string seen = first.Run("find button_language\nkey Escape\nwait 1\nfind BtnContinueText\nprefs\nquit");
				Assert.Contains("texture=jp_hd", seen);
				Assert.Contains("text=\"キャンセル\"", seen);
				Assert.Contains("[prefs] Language=22", seen);
				using (Game again = new Game(new string[] { "--language", "French" }, first.Data))
				{
					seen = again.Run(Steps.ToFirstPage + "find button_language\nprefs");
					Assert.Contains("texture=jp_hd", seen);
					Assert.Contains("[prefs] Language=22", seen);
					Assert.DoesNotContain("[exception]", seen);
				}
			}
		}

		// The back key asks whether to leave: CANCEL closes the question and the menu answers again; OK quits.
		[Fact]
		public void BackKeyAsksBeforeQuitting()
		{
			using (Game game = new Game())
			{
				game.Run(Steps.ToFirstPage);
				string seen = game.Run("key Escape\nwait 1\nfind BtnCancelText\nfind BtnContinueText\ntap BtnContinue\nwait 1\nfind BtnCancelText\n" + Steps.OpenMenu + "find Menu Container");
				Assert.Contains("BtnCancelText active=True pos=(-8.0, -4.0, -23.7) text=\"OK\"", seen);
				Assert.Contains("BtnContinueText active=True pos=(8.0, -4.0, -23.7) text=\"Cancel\"", seen);
				Assert.Contains("[find] BtnCancelText not found", seen);
				Assert.Contains("[find] Menu Container active=True pos=(0.0, -1.7, 0.0)", seen);
				Assert.DoesNotContain("[quit]", seen);
			}
			using (Game game = new Game())
			{
				game.Run(Steps.ToFirstPage);
				Assert.Contains("[quit]", game.Run("key Escape\nwait 1\ntap BtnCancel\nwait 1"));
			}
		}

		// Coming back to the app asks whether to go on: continue closes the question; start again goes back to Launch.
		[Fact]
		public void PauseAsksToContinueOrStartAgain()
		{
			using (Game game = new Game())
			{
				game.Run(Steps.ToFirstPage);
				string seen = game.Run("pause\nresume\nwait 1\nfind DialogWindow(Clone)/Text\ntap BtnContinue\nwait 1\nfind DialogWindow(Clone)/Text\nscene");
				Assert.Contains("text=\"Welcome back!\\nStart again or carry on?\"", seen);
				Assert.Contains("[find] DialogWindow(Clone)/Text not found", seen);
				Assert.Contains("[scene] Scene1_1", seen);

				seen = game.Run("pause\nresume\nwait 1\ntap BtnCancel\nwait 1\nscene");
				Assert.Contains("[scene] loaded Launch", seen);
				Assert.DoesNotContain("[root] Menu Container", seen);
				Assert.DoesNotContain("[exception]", seen);
			}
		}
	}
}
