/*
 * Tests of the main menu, each starting from the state Game's constructor leaves: scenes started
 * and What's New closed, with the first-start gifts of 10 hints and one pack key. Assertions read
 * Soomla balances, preferences, the cloud store in NPBinding, and the log and links that Host
 * collects. Some tests flip test switches or reload "main" to see what was saved.
 */
using System;
using System.Data;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Soomla.Store;
using Xunit;

// The main menu (scene "main")
public class MenuJobs : Game {

	[Fact]
	public void StartShowsEveryPackOnPages () {
		Assert.Equal(19, GM.instance.packs.Count);
		Assert.Equal(5 + 4, find("Scroller/Content").transform.childCount);
		Assert.Equal("0 / 13", text("Reef Knot/Play/Done"));
		Assert.Equal("3x3 - 4x4 grids", text("Reef Knot/Play/Grid"));
		Assert.True(find("Figure Eight/Buy"));
		Assert.False(find("Figure Eight/Play"));
		Assert.True(find("Turk's Head/Soon"));
		Assert.Equal("1", text("Top Bar/Keys"));
		Assert.Equal("10", text("Top Bar/Hints"));
		tap("Figure Eight/difficultyButton_level_2");
		Assert.Equal("MEDIUM", text("Figure Eight/difficultyButton_level_2/Speech Bubble/Difficulty"));
	}

	[Fact]
	public void FirstStartShowsWhatsNewOnceWithGifts () {
		// Started again, What's New shows with the gifts in place; after OK and a reload it stays
		// closed and the balances stay at 10 hints and one key.
		Scenes.start();
		Assert.StartsWith("<b>What's New", dialog);
		Assert.Equal(10, balance("Hints"));
		Assert.Equal(1, balance("Pack Keys"));
		tap("OK");
		reloadMain();
		Assert.Equal("", dialog);
		Assert.Equal(10, balance("Hints"));
		Assert.Equal(1, balance("Pack Keys"));
	}

	[Fact]
	public void OpenPackShowsItsLevelList () {
		GM.instance.packs[0].setLevelCompleted(0, true);
		tap("Reef Knot/Play");
		Assert.False(find("Main Menu"));
		Assert.Equal("Reef Knot", text("Banner/Title"));
		Assert.Equal("1/13", text("Banner/Done"));
		// Twelve levels per panel: the 13th level is Tile 12 on Panel 1, as tiles are named from 0
		// but numbered from 1.
		Assert.Equal(12, find("Levels/Content/Panel 0").transform.childCount);
		Assert.Equal("13", text("Panel 1/Tile 12/Number"));
		Assert.True(find("Panel 0/Tile 0/Finished"));
		Assert.False(find("Panel 0/Tile 1/Finished"));
	}

	[Fact]
	public void UnlockPackWithKey () {
		tap("Figure Eight/Buy");
		Assert.EndsWith("Spend a key to unlock this pack?", dialog);
		// The one starting key is spent, 1 to 0, and the unlock is saved under the pack's buy
		// code, both locally and in the cloud.
		tap("OK");
		Assert.Equal(0, balance("Pack Keys"));
		Assert.Equal("unlocked", PlayerPrefs.GetString("com.obvavex.numberknot.pack4"));
		Assert.Equal("unlocked", NPBinding.CloudServices.GetString("com.obvavex.numberknot.pack4"));
		Assert.True(find("Figure Eight/Play"));
		// With no key left, the next pack is refused; Turk's Head shows Soon, so its Buy only says
		// it is coming.
		tap("Sheet Bend/Buy");
		Assert.StartsWith("You have no keys!", dialog);
		tap("OK");
		tap("Turk's Head/Buy");
		Assert.Equal("This pack coming soon!", dialog);
	}

	[Fact]
	public void BackFromLevelListAndEscape () {
		tap("Reef Knot/Play");
		tap("Sub Menu/Back");
		Assert.True(find("Main Menu"));
		Assert.Null(GM.instance.currentPack);
		tap("Reef Knot/Play");
		// Escape on the level list goes back to the menu; a second Escape on the menu sets
		// Host.quit.
		command("key Escape");
		Assert.True(find("Main Menu"));
		Assert.False(Host.quit);
		command("key Escape");
		Assert.True(Host.quit);
	}

	[Fact]
	public void CompletedPackEarnsKey () {
		// Every level of pack 1, Bowline, is done, and the reload grants a key, 1 to 2.
		completeAllLevels(1);
		reloadMain();
		Assert.EndsWith("You've gained a key for solving every level!", dialog);
		Assert.Equal(2, balance("Pack Keys"));
		Assert.Equal(1, PlayerPrefs.GetInt("Achievement Knotter"));
		Assert.True(find("Bowline/Completed"));
	}

	[Fact]
	public void InfoPopupsAndHintsForAdvert () {
		tap("Keys Info");
		Assert.StartsWith("<b><size=36>Keys", dialog);
		tap("OK");
		tap("Hints Info");
		Assert.StartsWith("<b><size=36>Hints", dialog);
		tap("OK");
		tap("Gain Hints");
		Assert.Equal("Watch an advert to gain 3 hints?", dialog);
		// The advert finishes by default, so 3 hints are added, 10 to 13. With readyForTests off,
		// IsReady is false and the no-advert message appears.
		tap("OK");
		Assert.Equal(13, balance("Hints"));
		Assert.Equal("13", text("Top Bar/Hints"));
		Advertisement.readyForTests = false;
		tap("Gain Hints");
		Assert.StartsWith("<b>No advert to show", dialog);
	}

	[Fact]
	public void MenuPagesScroll () {
		// Four seconds let the scroll settle; the store page lies five 1024-wide pages along, at
		// -5120.
		tap("Store Page", 4);
		Assert.Contains("Menu/Main Menu/Scroller/Content at x -5120.0\n", Commands.show(""));
		tap("Packs Page", 4);
		Assert.Contains("Menu/Main Menu/Scroller/Content at x 0.0\n", Commands.show(""));
		// back from the 13th level, the level list is at its second panel
		openLevel("Reef Knot", 12);
		tap("Level/Canvas Panel/Back");
		Assert.Contains("Menu/Sub Menu/Levels/Content at x -1024.0\n", Commands.show(""));
		tap("Sub Menu/Back");
		// back from a level of pack 5, the menu is at that pack's page at once
		StoreInventory.GiveItem("com.obvavex.numberknot.pack5", 1);
		tap("Sheet Bend/Buy");
		tap("Panel 0/Tile 0");
		tap("Level/Canvas Panel/Back");
		tap("Sub Menu/Back");
		Assert.Contains("Menu/Main Menu/Scroller/Content at x -1024.0\n", Commands.show(""));
	}

	[Fact]
	public void DailyEasterEgg () {
		GameObject egg = find("Easter Egg(Clone)");
		Assert.Equal("Reef Knot", egg.transform.parent.parent.parent.parent.name);
		// Found under Reef Knot's entry, the egg gives one hint, 10 to 11, and is removed.
		tap("Easter Egg(Clone)");
		Assert.StartsWith("<b>Congratulations!", dialog);
		Assert.Equal(11, balance("Hints"));
		Assert.Equal(1, PlayerPrefs.GetInt("Achievement Seeker"));
		Assert.False(find("Easter Egg(Clone)"));
		// after midnight, a new egg
		PlayerPrefs.SetString("eggs", DateTime.Now.AddDays(-2).ToString());
		reloadMain();
		Assert.True(find("Easter Egg(Clone)"));
	}

	[Fact]
	public void AchievementsPanel () {
		tap("Easter Egg(Clone)");
		tap("OK");
		Assert.Equal("AMATEUR SEEKER", text("Notification/Rank"));
		Assert.True(find("Top Bar/Achievements/Glow"));
		tap("Top Bar/Achievements");
		Assert.True(find("Achievement Handler/Achievements"));
		Assert.False(find("Top Bar/Achievements/Glow"));
		Assert.False(find("shieldSOLVER"));
		Assert.True(find("shieldSEEKER/Stars 1"));
		Assert.Equal("1", text("shieldSEEKER/Number"));
		tap("shieldSEEKER/Shield Button");
		Assert.Equal("AWARDED FOR FINDING 1 SECRET HINT", text("shieldSEEKER/Awarded Panel/Awarded"));
		Assert.Equal("NEXT RANK AFTER 4 MORE HINTS", text("shieldSEEKER/Next Rank Panel/Next Rank"));
		tap("shieldSEEKER/Return Button");
		Assert.False(find("shieldSEEKER/Awarded Panel"));
		tap("Close");
		Assert.False(find("Achievement Handler/Achievements"));
		// not away from the main menu
		tap("Reef Knot/Play");
		// Called directly while the level list is open, openPanel shows nothing.
		AchievementHandler.Instance.openPanel();
		Assert.False(find("Achievement Handler/Achievements"));
	}

	[Fact]
	public void GameServicesLoginSendsAchievements () {
		tap("Easter Egg(Clone)");
		tap("OK");
		Assert.Empty(NPBinding.GameServices.reported);
		tap("Game Services");
		// Two seconds allow for sign-in; the rank earned from the egg is then reported by name.
		Host.run(2);
		Assert.True(NPBinding.GameServices.LocalUser.IsAuthenticated);
		Assert.False(find("Services Off"));
		Assert.Contains("AMATEUR SEEKER", NPBinding.GameServices.reported);
		tap("Game Services");
		Assert.StartsWith("<b>Logged Out", dialog);
		Assert.True(find("Services Off"));
	}

	[Fact]
	public void CloudSaveFromAnotherDevice () {
		// Each cloud command raises the store's external-change event as another device would, so
		// the game rereads its saves. The pack unlocks, Bowline's completion string marks all
		// three levels done, and the Solver count reaches preferences.
		command("cloud com.obvavex.numberknot.pack5 unlocked");
		Assert.True(find("Sheet Bend/Play"));
		Assert.Equal(1, balance("com.obvavex.numberknot.pack5"));
		command("cloud Bowline completed completed^1^1^1");
		Assert.Equal("3 / 3", text("Bowline/Play/Done"));
		Assert.True(find("Bowline/Completed"));
		command("cloud Achievement Solver 12");
		Assert.Equal(12, PlayerPrefs.GetInt("Achievement Solver"));
	}

	[Fact]
	public void StorePageBuysRestoresAndLinks () {
		Assert.Equal("$1.99", text("No Adverts Price"));
		Assert.Equal("$0.99", text("Hints Pack Price"));
		tap("No Adverts");
		// Without billingPaidForTests a market purchase gives nothing. With it, the three buys
		// give no adverts, 10 + 50 = 60 hints and 1 + 3 = 4 keys.
		Assert.Equal(0, balance(noAdverts));
		SoomlaStore.billingPaidForTests = true;
		tap("No Adverts");
		tap("Hints Pack");
		tap("Key Pack");
		Assert.Equal(1, balance(noAdverts));
		Assert.Equal(60, balance("Hints"));
		Assert.Equal(4, balance("Pack Keys"));
		reloadMain();
		Assert.Equal("BOUGHT", text("No Adverts Price"));
		tap("Restore");
		Assert.Equal(1, balance(noAdverts));
		// Off the network the store's link button reads OFFLINE, and Commands.tap refuses it as
		// missing or disabled.
		command("net off");
		Assert.Equal("OFFLINE", text("Store/Hidato/Label"));
		Assert.False(Commands.tap("Store/Hidato"));
		command("net on");
		Assert.Equal("BUY", text("Store/Hidato/Label"));
		tap("Store/Hidato");
		tap("Rate Us");
		tap("Fit The Blocks");
		Assert.Equal(new[] { "http://puzzles.example/links/gb.php", "market://details?id=com.obvavex.numberknot", "market://details?id=com.obvavex.ftb" }, Host.urls);
		Assert.Equal(1, PlayerPrefs.GetInt("Rated"));
	}

	[Fact]
	public void ParentalGateAnswersAndThreeWrongTries () {
		tap("Parents");
		Assert.True(find("Gate Panel"));
		tap("Answer " + rightAnswer());
		Assert.Equal("CORRECT", text("Gate Panel/Question"));
		Host.run(1);
		Assert.False(find("Gate Panel"));
		for (int i = 0; i < 3; i++) {
			tap("Parents");
			// (right + 1) % 5 is always another of the five buttons: with the answer on button 4
			// it picks 0.
			tap("Answer " + (rightAnswer() + 1) % 5);
			Assert.Equal("WRONG", text("Gate Panel/Question"));
			Host.run(1);
		}
		tap("Parents");
		Assert.StartsWith("Sorry, you've made three wrong attempts.", dialog);
	}

	// the button that holds the answer to the gate's sum
	static int rightAnswer () {
		// The question "a x b = ?" becomes "a * b", which DataTable.Compute evaluates; the button
		// whose label matches holds the answer, so "3 x 4 = ?" gives 12.
		string sum = text("Gate Panel/Question").Replace(" = ?", "").Replace("x", "*");
		string answer = Convert.ToString(new DataTable().Compute(sum, ""));
		return Enumerable.Range(0, 5).First(i => text("Gate Panel/Answer " + i + "/Label") == answer);
	}

	[Fact]
	public void InterstitialAdvertOnNextLevel () {
		openLevel("Reef Knot", 0);
		solve();
		// With "adverts" set ten minutes back, Next shows a video advert. Without setting it
		// again, the following Next shows none, and with no adverts owned none shows even after
		// ten minutes.
		PlayerPrefs.SetString("adverts", DateTime.Now.AddMinutes(-10).ToString());
		tap("Next");
		Assert.Single(Host.log, l => l == "Advert shown: video");
		solve();
		tap("Next");
		Assert.Single(Host.log, l => l == "Advert shown: video");
		solve();
		PlayerPrefs.SetString("adverts", DateTime.Now.AddMinutes(-10).ToString());
		StoreInventory.GiveItem(noAdverts, 1);
		tap("Next");
		Assert.Single(Host.log, l => l == "Advert shown: video");
	}

	[Fact]
	public void FpsDisplay () {
		// Host.labels holds the GUI labels drawn, one of which ends in " fps)".
		Assert.Contains(Host.labels, l => l.EndsWith(" fps)"));
	}
}
