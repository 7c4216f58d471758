using System;
using Xunit;

namespace Tests
{
	public class PurchaseTests
	{
		// Turning from Scene8_1 while the book is locked asks to buy it; the store refuses, so the book stays locked and
		// the page stays, and only the menu that is there now answers the refusal. Cancel asks nothing of the store.
		[Fact]
		public void RefusedPurchaseKeepsTheBookLocked()
		{
			using (Game game = new Game())
			{
				game.Run(Steps.ToFirstPage + Steps.Restart);
				string seen = game.Run(Steps.JumpTo8_1 + Steps.TurnTo9_1 + "find DialogWindow(Clone)/Text\nfind BtnCancelText\nfind BtnContinueText\ntap BtnCancel\nwait 2");
				Assert.Contains("[scene] loaded Scene8_1", seen);
				Assert.Contains("text=\"Buy the whole book to read on?\"", seen);
				Assert.Contains("BtnCancelText active=True pos=(-8.0, -4.0, -26.7) text=\"Cancel\"", seen);
				Assert.Contains("BtnContinueText active=True pos=(8.0, -4.0, -26.7) text=\"OK\"", seen);
				Assert.DoesNotContain("[store]", seen);

				seen = game.Run(Steps.TurnTo9_1 + "tap BtnContinue\nwait 2\nscene\nprefs");
				Assert.Contains("[store] onPurchaseItem 001", seen);
				Assert.Contains("[store] purchaseFailed 001", seen);
				Assert.Equal(1, Steps.Count(seen, "purchaseFailed = 001"));
				Assert.Contains("[scene] Scene8_1", seen);
				Assert.DoesNotContain("[scene] loaded", seen);
				Assert.DoesNotContain("Lock", seen);
				Assert.DoesNotContain("[exception]", seen);
			}
		}

		// A locked chapter's page, a locked car and each locked track ask the store for their own item; all stay locked.
		[Fact]
		public void LockedItemsAskTheStoreForTheirCodes()
		{
			using (Game game = new Game())
			{
				game.Run(Steps.ToFirstPage + Steps.JumpTo8_1);
				string seen = game.Run(Steps.OpenMenu + "tap button_pages\nwait 1\ntap Chapter2\ntap PagesPicture\nwait 1\n"
					+ "tap button_mycar\nwait 1\ntap MyCarRightButton\nfind MySelectTitle\ntap MyCarSelectButton\nwait 1\n"
					+ "tap button_race\nwait 1\ntap TrackRightButton\nfind TrackSelectText\ntap RaceTrackSelectButton\nwait 1\n"
					+ "tap TrackRightButton\ntap RaceTrackSelectButton\nwait 1\ntap TrackRightButton\ntap RaceTrackSelectButton\nwait 1\nscene\nprefs");
				foreach (string code in new string[] { "001", "002", "003", "004", "005" })
					Assert.Contains("[store] purchaseFailed " + code, seen);
				Assert.Contains("MySelectTitle active=True pos=(1.1, -20.7, -0.5) text=\"购买\"", seen);
				Assert.Contains("TrackSelectText active=True pos=(-1.1, -20.7, -0.5) text=\"购买\"", seen);
				Assert.Contains("[scene] Scene8_1", seen);
				Assert.DoesNotContain("Lock", seen);
				Assert.DoesNotContain("[exception]", seen);
			}
		}

		// When the test makes the store answer paid, the book unlocks and the turn goes on to Scene9_1; the pages window
		// then turns to chapter 2's pages without asking the store.
		[Fact]
		public void PaidPurchaseUnlocksTheBook()
		{
			using (Game game = new Game())
			{
				// Start again first: the menu is left and built again before the purchase.
				game.Run(Steps.ToFirstPage + Steps.Restart);
				string seen = Steps.BuyTheBook(game) + game.Run("prefs\nscene");
				Assert.Contains("[store] purchaseSuccessful 001", seen);
				Assert.Contains("[prefs] LockBook=0", seen);
				Assert.Contains("[scene] loaded Scene9_1", seen);
				Assert.Contains("[scene] Scene9_1", seen);

				seen = game.Run(Steps.OpenMenu + "tap button_pages\nwait 1\ntap Chapter2\ntap Thumbnail2\ntap PagesPicture\nwait 1\nfind Menu Container");
				Assert.Contains("cpt2 has read", seen);
				Assert.Contains("[find] Menu Container active=True pos=(0.0, -52.0, 0.0)", seen);
				Assert.DoesNotContain("[store]", seen);
			}
		}

		// Paid, a car and a track show unlocked at once in the menu.
		[Fact]
		public void PaidCarAndTrackShowUnlocked()
		{
			using (Game game = new Game())
			{
				game.Run(Steps.ToFirstPage + Steps.JumpTo8_1);
				Steps.StoreAnswersPaid(game);
				string seen = game.Run(Steps.OpenMenu + "tap button_mycar\nwait 1\ntap MyCarRightButton\ntap MyCarSelectButton\nwait 1\nfind MySelectTitle\n"
					+ "tap button_race\nwait 1\ntap TrackRightButton\ntap RaceTrackSelectButton\nwait 1\nfind TrackSelectText\nprefs");
				Assert.Contains("[store] purchaseSuccessful 002", seen);
				Assert.Contains("[store] purchaseSuccessful 003", seen);
				Assert.Contains("MySelectTitle active=True pos=(1.1, -20.7, -0.5) text=\"选择\"", seen);
				Assert.Contains("TrackSelectText active=True pos=(-1.1, -20.7, -0.5) text=\"选择\"", seen);
				Assert.Contains("[prefs] LockCar=0", seen);
				Assert.Contains("[prefs] LockPorto=0", seen);
				Assert.DoesNotContain("LockBook", seen);
				Assert.DoesNotContain("[exception]", seen);
			}
		}
	}
}
