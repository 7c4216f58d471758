using System;
using Xunit;

namespace Tests
{
	public class InfoTests
	{
		// Screen points on the info window's panes (1024x768), which Menu3D maps into each area's render camera: the
		// credits' link; the newsletter's checkbox, e-mail box, submit button and privacy link.
		const string CreditsLink = "512 347.6";
		const string Checkbox = "742 347.6";
		const string MailBox = "832 272.6";
		const string Submit = "832 197.6";
		const string Privacy = "832 122.6";
		const string DialogText = "find DialogWindow(Clone)/Text\n";
		static readonly string[] Digits = { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine" };

		// The digits that the age gate's last request (a `find TxtInputRequest` line) asks for, in words.
		static string Asked(string seen)
		{
			int at = seen.IndexOf("text=\"", seen.LastIndexOf("[find] AgeGateWindow(Clone)/TxtInputRequest")) + 6;
			string digits = "";
			foreach (string word in seen.Substring(at, seen.IndexOf('"', at) - at).Split(new string[] { ", " }, StringSplitOptions.None))
				digits += Array.IndexOf(Digits, word);
			return digits;
		}

		static string Press(string digits)
		{
			string taps = "";
			foreach (char d in digits) taps += "tap Number_" + d + "\n";
			return taps + "wait 1.5\n";
		}

		static string[] SignUps(Game game)
		{
			object server = game.Field("Newsletter");
			return (string[])server.GetType().GetProperty("Emails").GetValue(server);
		}

		// From a fresh start: the info button's age gate, with its request.
		static string AskAge(Game game)
		{
			game.Run(Steps.ToFirstPage);
			return game.Run(Steps.OpenMenu + "tap button_info\nwait 0.5\nfind TxtInputRequest");
		}

		// Opens the info window through the age gate.
		internal static string OpenInfo(Game game)
		{
			string seen = AskAge(game);
			return seen + game.Run(Press(Asked(seen)) + "find Subscribe");
		}

		// The info button asks the age gate; the right digits open the info window, where an e-mail typed into the box
		// is sent to the newsletter server; sending the same address again only says it is signed up already.
		[Fact]
		public void InfoButtonLeadsThroughTheAgeGateToANewsletterSignUp()
		{
			using (Game game = new Game())
			{
				string seen = OpenInfo(game);
				Assert.Contains("Valid user input", seen);
				Assert.Contains("[find] Menu Container/Submenu_Info_Android_HD(Clone)/Submenu_Window/Subscribe active=True", seen);

				seen = game.Run("tap " + MailBox + "\ntype kid@example.com\nwait 0.5\ntap " + Submit + "\nwait 2\n" + DialogText);
				Assert.Contains("[keyboard] open", seen);
				Assert.Contains("[www] POST https://newsletter.example/WebService/DD/MobileApp/MobileApp.asmx -> 200", seen);
				Assert.Contains("text=\"Thank you!\\nYou are signed up.\"", seen);
				Assert.Equal(new string[] { "kid@example.com" }, SignUps(game));

				seen = game.Run("tap BtnOk\nwait 0.5\ntap " + Submit + "\nwait 1\n" + DialogText);
				Assert.Contains("text=\"This address is\\nalready signed up.\"", seen);
				Assert.DoesNotContain("[www] POST", seen);
				Assert.DoesNotContain("[exception]", seen);
			}
		}

		// A wrong answer clears the digits and asks for new ones; closing then gives up without the info window, and the
		// back key closes the age gate without asking to quit.
		[Fact]
		public void WrongAnswerAsksAgainAndClosingGivesUp()
		{
			using (Game game = new Game())
			{
				string seen = AskAge(game);
				string asked = Asked(seen);
				string wrong = asked.Substring(2) + asked.Substring(0, 2);
				seen = game.Run(Press(wrong) + "find TxtInputRequest\nfind TxtInput");
				Assert.Contains("Invalid user input: " + wrong, seen);
				Assert.NotEqual(asked, Asked(seen));
				Assert.Contains("[find] AgeGateWindow(Clone)/TxtInput active=True pos=(0.0, 3.0, -31.0) text=\"\"", seen);

				seen = game.Run("tap CloseButton\nwait 1\nfind AgeGateWindow(Clone)\nfind Subscribe");
				Assert.Contains("input result: InvalidInput", seen);
				Assert.Contains("[find] AgeGateWindow(Clone) not found", seen);
				Assert.Contains("[find] Subscribe not found", seen);

				seen = game.Run("tap button_info\nwait 0.5\nkey Escape\nwait 1\nfind AgeGateWindow(Clone)\nfind BtnCancel");
				Assert.Contains("input result: NoInput", seen);
				Assert.Contains("[find] AgeGateWindow(Clone) not found", seen);
				Assert.Contains("[find] BtnCancel not found", seen);
				Assert.DoesNotContain("[exception]", seen);
			}
		}

		// With the newsletter server down the sign-up fails, and trying the same address again sends it again; an address
		// that is not one is refused before anything is sent.
		[Fact]
		public void SignUpFailsWhileTheServerIsDown()
		{
			using (Game game = new Game())
			{
				OpenInfo(game);
				object server = game.Field("Newsletter");
				server.GetType().GetMethod("Stop").Invoke(server, null);
				string seen = game.Run("tap " + MailBox + "\ntype kid.example.com\nwait 0.5\ntap " + Submit + "\nwait 1\n" + DialogText + "tap BtnOk\nwait 0.5");
				Assert.Contains("text=\"Please enter a valid\\ne-mail address.\"", seen);
				Assert.DoesNotContain("[www]", seen);

				seen = game.Run("tap " + MailBox + "\ntype kid@example.com\nwait 0.5\ntap " + Submit + "\nwait 2\n" + DialogText + "tap BtnOk\nwait 0.5\ntap " + Submit + "\nwait 2\n" + DialogText);
				Assert.Contains("[www] POST https://newsletter.example/WebService/DD/MobileApp/MobileApp.asmx -> failed", seen);
				Assert.DoesNotContain("already signed up", seen);
				Assert.Equal(2, Steps.Count(seen, "text=\"The sign-up failed.\\nPlease try again later.\""));
				Assert.DoesNotContain("[exception]", seen);
			}
		}

		// Help scrolls by drag; a credits link, or the privacy text, asks first and opens its page only on continue; the
		// unticked checkbox takes the submit button away.
		[Fact]
		public void HelpScrollsAndLinksAskBeforeOpening()
		{
			using (Game game = new Game())
			{
				OpenInfo(game);
				string seen = game.Run("find GuiAreaHelp\ndrag Help 0 50\nfind GuiAreaHelp");
				Assert.Contains("[find] Menu Container/InfoDlgCN/GuiAreaHelp active=True pos=(1000.0, -1.7, 0.0)", seen);
				Assert.Contains("[find] Menu Container/InfoDlgCN/GuiAreaHelp active=True pos=(1000.0, 158.3, 0.0)", seen);

				seen = game.Run("tap " + CreditsLink + "\nwait 1\nfind BtnContinueText\ntap BtnContinue\nwait 1\ntap " + CreditsLink + "\nwait 1\nfind BtnCancelText\ntap BtnCancel\nwait 1");
				Assert.Contains("text=\"Cancel\"", seen);
				Assert.Contains("text=\"Continue\"", seen);
				Assert.Equal(1, Steps.Count(seen, "[url]"));
				Assert.Contains("[url] https://www.example.com/", seen);

				seen = game.Run("tap " + Privacy + "\nwait 1\ntap BtnCancel\nwait 1\ntap " + MailBox + "\ntype kid@example.com\nwait 0.5\nfind gui_help_subscribe_submit\ntap " + Checkbox + "\nwait 0.5\nfind gui_help_subscribe_submit\nfind gui_help_subscribe_disabled");
				Assert.Contains("[url] https://www.example.com/privacy", seen);
				Assert.Contains("[find] Menu Container/InfoDlgCN/GuiAreaSubscribe/gui_help_subscribe_submit active=True", seen);
				Assert.Contains("[find] gui_help_subscribe_submit not found", seen);
				Assert.Contains("[find] Menu Container/InfoDlgCN/GuiAreaSubscribe/gui_help_subscribe_disabled active=True", seen);
				Assert.DoesNotContain("[exception]", seen);
			}
		}

		// On a screen under 1024 pixels wide the info window shows one pane at a time, chosen by its tabs, and a fourth
		// tab of banners whose links ask first too; in a language other than English too, with the banners' pictures.
		[Fact]
		public void SmallScreenInfoHasTabsAndBanners()
		{
			using (Game game = new Game("--screen", "480x320", "--language", "Spanish"))
			{
				OpenInfo(game);
				string window = "[find] Menu Container/Submenu_Info_Android_SD(Clone)/Submenu_Window/";
				string seen = game.Run("find Help\nfind Credits");
				Assert.Contains(window + "Help active=True", seen);
				Assert.Contains("[find] Credits not found", seen);

				seen = game.Run("tap ButtonCredits\nfind Credits\nfind Help\ntap ButtonOtherApps\nwait 2\nfind Banner1\ntap Banner2\nwait 1\ntap BtnCancel\nwait 1");
				Assert.Contains(window + "Credits active=True", seen);
				Assert.Contains("Banners/Banner1 active=True pos=(-20.0, -11.7, -0.5) enabled=True color=RGBA(1.000, 1.000, 1.000, 1.000) texture=Banner1", seen);
				Assert.Contains("[find] Help not found", seen);
				Assert.Contains("[url] https://www.example.com/app2", seen);
				Assert.DoesNotContain("[exception]", seen);
			}
		}
	}
}
