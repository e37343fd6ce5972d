/*
 * These xUnit tests drive the game through helpers inherited from Game, such as openLevel, enter,
 * tap, reloadMain, command and Host.run. They then check what ends up in PlayerPrefs, cloud
 * storage, the store inventory and on-screen labels. Each test sets prefs or inventory, performs
 * player actions, and advances frames with Host.run wherever a timed or deferred effect has to
 * land. A pack's progress save holds one comma-separated string of nine tile values per level,
 * joined by '^'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Soomla.Store;
using Xunit;

// The rules the jobs rest on
public class Rules : Game {

	[Fact]
	public void LevelIsCompleteOnlyWithTheWholeChain () {
		openLevel("Reef Knot", 0);
		solve(6);
		// Six correct numbers leave the level unfinished; only the final 7 completes the chain.
		Assert.False(pack.isLevelCompleted(0));
		Assert.True(find("Max Value"));
		Assert.False(find("Level/Canvas Panel/Next"));
		enter(tileOf(7), 7);
		// Completion is asserted only after one frame has run.
		Host.run(1);
		Assert.True(pack.isLevelCompleted(0));
		// a completed level takes no more numbers
		enter(tileOf(7), 5);
		Assert.Equal("7", tile(tileOf(7)).textLabel.text);
	}

	[Fact]
	public void PackSavesAreReadBackInTheirFormats () {
		openLevel("Reef Knot", 0);
		enter(8, 2);
		string[] levels = PlayerPrefs.GetString("Reef Knot progress").Split('^');
		// Reef Knot has 13 levels, so the save splits into 13 entries.
		Assert.Equal(13, levels.Length);
		// Blank fields are empty tiles, so this is the givens plus the 2 just entered at tile 8.
		Assert.Equal(",,8,,9,1,4,,2", levels[0]);
		Assert.Equal(levels[0], NPBinding.CloudServices.GetString("Reef Knot progress").Split('^')[0]);
		levels[0] = "3,,8,,9,1,4,,2";
		PlayerPrefs.SetString("Reef Knot progress", string.Join("^", levels));
		// The completed save is "completed" followed by one flag per level, 13 in all; here only
		// level 1 is set.
		PlayerPrefs.SetString("Reef Knot completed", "completed^0^1" + string.Concat(Enumerable.Repeat("^0", 11)));
		GM.instance.loadPrefs();
		Assert.Equal(3, pack.getProgressValues(0)[0]);
		Assert.True(pack.isLevelCompleted(1));
		// The givens 8, 9, 1 and 4 are not counted, leaving the loaded 3 and the entered 2.
		Assert.Equal(2, GM.instance.totalNumbersEntered());
		// a save that does not fit the pack leaves the givens
		PlayerPrefs.SetString("Reef Knot progress", "1,2,3");
		GM.instance.loadPrefs();
		Assert.Equal(new[] { 0, 0, 8, 0, 9, 1, 4, 0, 0 }, pack.getProgressValues(0));
	}

	[Fact]
	public void CloudMergeKeepsLocalWorkAndAddsTheOther () {
		openLevel("Reef Knot", 0);
		enter(8, 2);
		tap("Level/Canvas Panel/Back");
		string[] cloud = PlayerPrefs.GetString("Reef Knot progress").Split('^');
		cloud[0] = ",,,,,,,,";
		cloud[1] = "7,,6,,9,5,8,,1";
		// The cloud copy has level 0 empty and level 1 filled.
		command("cloud Reef Knot progress " + string.Join("^", cloud));
		// The local 2 survives the empty cloud level, and the cloud's 7 fills the untouched level
		// 1.
		Assert.Equal(2, GM.instance.packs[0].getProgressValues(0)[8]);
		Assert.Equal(7, GM.instance.packs[0].getProgressValues(1)[0]);
		GM.instance.packs[0].setLevelCompleted(0, true);
		command("cloud Reef Knot completed completed^0^1" + string.Concat(Enumerable.Repeat("^0", 11)));
		// Local completion of level 0 and cloud completion of level 1 are combined.
		Assert.StartsWith("completed^1^1^0", PlayerPrefs.GetString("Reef Knot completed"));
		Assert.Equal("2/13", text("Banner/Done"));
	}

	[Fact]
	public void AchievementRanksAndTheAchieverTotal () {
		PlayerPrefs.SetInt("Achievement Solver", 9);
		PlayerPrefs.SetInt("Achievement Knotter", 3);
		PlayerPrefs.SetInt("Achievement Hinter", 10);
		PlayerPrefs.SetInt("Achievement Seeker", 1);
		PlayerPrefs.SetInt("Achievement Logger", 500);
		AchievementHandler ah = AchievementHandler.Instance;
		ah.initialiseShieldValues();
		// Initialising leaves the Achiever count at 0 even though the other values are preset.
		Assert.Equal(0, PlayerPrefs.GetInt("Achievement Achiever"));
		// Solver goes from 9 to 10, which raises a rank notification, bumps Achiever to 1 and
		// pushes 10 to the cloud.
		ah.incrementAchievementValue(0);
		Host.run(1);
		Assert.Equal("AMATEUR SOLVER", text("Notification/Rank"));
		Assert.Equal(1, PlayerPrefs.GetInt("Achievement Achiever"));
		Assert.Equal(10, NPBinding.CloudServices.GetLong("Achievement Solver"));
		tap("Top Bar/Achievements");
		Assert.Equal("1", text("shieldACHIEVER/Number"));
		Assert.Equal("10", text("shieldSOLVER/Number"));
		Assert.Equal("500", text("shieldLOGGER/Number"));
	}

	[Fact]
	public void CountdownIntervalsAndPause () {
		Countdown.initialise("test", 1);
		Assert.False(Countdown.isElapsed("test"));
		// With a 1-minute countdown, a start 90 seconds ago has elapsed, while 30 seconds ago
		// leaves 0.5 minutes.
		PlayerPrefs.SetString("test", DateTime.Now.AddSeconds(-90).ToString());
		Assert.True(Countdown.isElapsed("test"));
		PlayerPrefs.SetString("test", DateTime.Now.AddSeconds(-30).ToString());
		Countdown.setPause("test", true);
		Assert.True(Countdown.isPaused("test"));
		Assert.Equal(0.5, Countdown.getRemainingTime("test"), 1);
		Countdown.setPause("test", false);
		Assert.Equal(0.5, Countdown.getRemainingTime("test"), 1);
		// Counted from midnight, a 1441-minute countdown leaves 1441 minus the minutes already
		// past today.
		Countdown.initialise("midnight", 1441, Countdown.StartTime.midnight);
		Assert.Equal(1441 - DateTime.Now.TimeOfDay.TotalMinutes, Countdown.getRemainingTime("midnight"), 0);
		List<int> ticks = new List<int>();
		Countdown.initialiseTimer(1, 3, ticks.Add);
		// Four frames deliver exactly the three requested ticks.
		Host.run(4);
		Assert.Equal(new[] { 1, 2, 3 }, ticks);
		// stopping one timer by its id leaves the others running
		List<int> kept = new List<int>();
		Countdown.initialiseTimer(1, 2, kept.Add);
		// initialiseTimer returns an id, and stopTimer uses it to cancel only that timer.
		Countdown.stopTimer(Countdown.initialiseTimer(1, 2, ticks.Add));
		Host.run(3);
		Assert.Equal(new[] { 1, 2, 3 }, ticks);
		Assert.Equal(new[] { 1, 2 }, kept);
	}

	[Fact]
	public void KeysTopUpOnlyWhenNoneOwedAndFullKeysGiveHints () {
		tap("Figure Eight/Buy");
		tap("OK");
		reloadMain();
		// Buying the pack spends the keys, and reloading does not refill them.
		Assert.Equal(0, balance("Pack Keys"));
		StoreInventory.GiveItem("Pack Keys", 4);
		completeAllLevels(1);
		reloadMain();
		Assert.EndsWith("You've gained 5 hints for solving every level!", dialog);
		Assert.Equal(15, balance("Hints"));
		// Because 4 keys are still owed, no top-up happens, and the 5 reward hints bring the
		// balance to 15.
		Assert.Equal(4, balance("Pack Keys"));
	}

	[Fact]
	public void RateQuestionAfterTheFirstAndFifthPack () {
		completeAllLevels(0);
		tap("Reef Knot/Play");
		tap("Sub Menu/Back");
		Assert.Equal("Would you like to rate the game?", dialog);
		tap("CANCEL");
		tap("Reef Knot/Play");
		tap("Sub Menu/Back");
		// Declining is not followed by a second prompt until five packs are complete.
		Assert.Equal("", dialog);
		for (int p = 1; p < 5; p++) completeAllLevels(p);
		tap("Reef Knot/Play");
		tap("Sub Menu/Back");
		Assert.Equal("Would you like to rate the game?", dialog);
		Assert.Equal(2, PlayerPrefs.GetInt("Rate request"));
	}

	[Fact]
	public void HintMovesTheNumberAndPicksAWrongTileAtRandom () {
		PlayerPrefs.SetInt("seenHintExplanation", 1);
		openLevel("Reef Knot", 0);
		enter(tileOf(3), 2);
		tap("Grid/Tile " + tileOf(2));
		tap("Hint");
		// The hint moves the misplaced 2 onto its own tile and clears the tile where 3 belongs.
		Assert.Equal("2", tile(tileOf(2)).textLabel.text);
		Assert.Equal("", tile(tileOf(3)).textLabel.text);
		// a tile already right: the hint goes to another tile that is not
		tap("Hint");
		Assert.Equal(8, balance("Hints"));
		int[] progress = pack.getProgressValues(0);
		// Six tiles are right and six are filled: the four givens plus two hinted numbers.
		Assert.Equal(6, Enumerable.Range(1, 9).Count(n => progress[tileOf(n)] == n));
		Assert.Equal(6, progress.Count(v => v != 0));
		// no hints, no hint
		StoreInventory.TakeItem("Hints", 8);
		// Tapping the background clears the selection before the final hint is tried with no hints
		// left.
		tap("Background");
		tap("Hint");
		Assert.Equal(6, pack.getProgressValues(0).Count(v => v != 0));
	}

	[Fact]
	public void EggKeepsItsPlaceUntilClaimedForTheDay () {
		reloadMain();
		// The egg sits four parents below the Reef Knot entry.
		Assert.Equal("Reef Knot", find("Easter Egg(Clone)").transform.parent.parent.parent.parent.name);
		tap("Easter Egg(Clone)");
		tap("OK");
		reloadMain();
		Assert.False(find("Easter Egg(Clone)"));
		// Claiming it stores -2 as the page index, so the egg no longer appears.
		Assert.Equal(-2, PlayerPrefs.GetInt("egg_pageIndex"));
	}

	[Fact]
	public void ReleaseTwoUpdateForAnExistingPlayer () {
		StoreInventory.GiveItem("com.obvavex.numberknot.pack18", 1);
		GM.instance.packs[17].setProgressValues(0, "5,4");
		PlayerPrefs.SetInt("whats new", 1);
		reloadMain();
		Assert.StartsWith("<b>What's New", dialog);
		Assert.Equal(1, balance(noAdverts));
		Assert.Equal(35, balance("Hints"));
		// The update resets progress, leaving no entered numbers.
		Assert.Equal(0, GM.instance.totalNumbersEntered());
		Assert.Equal(2, PlayerPrefs.GetInt("whats new"));
	}
}
