using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Soomla.Store;
using Xunit;

// the engine's statics are shared: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as a new player would, through the example's scenes, and closes "What's New".
public abstract class Game {

	protected const string noAdverts = "com.obvavex.numberknot.noadverts";

	/// <summary>
	/// Each test begins by starting the scenes and closing the "What's New" dialog with OK.
	/// </summary>
	protected Game () {
		Host.echo = false;
		Scenes.start();
		tap("OK");
	}

	protected static void tap (string path, float seconds = 1) {
		// A missing or disabled button fails the test here, not at a later assert.
		Assert.True(Commands.tap(path), "cannot tap " + path);
		Host.run(seconds);
	}

	protected static void command (string line) { Commands.execute(line); }

	protected static GameObject find (string path) { return Commands.find(path); }

	/// <summary>
	/// Throws if the path is not found or has no Text.
	/// </summary>
	protected static string text (string path) { return find(path).GetComponent<Text>().text; }

	// the open dialog's question, "" when none is open
	protected static string dialog { get { return find("Dialogue/Dialog") ? text("Dialog/Popup/Question") : ""; } }

	protected static int balance (string item) { return StoreInventory.GetItemBalance(item); }

	protected static Pack pack { get { return GM.instance.currentPack; } }

	protected static void reloadMain () {
		SceneManager.LoadScene("main");
		Host.run(1);
	}

	protected static void openLevel (string packTitle, int level) {
		tap(packTitle + "/Play");
		// Twelve levels per panel: level 12, the 13th, is "Panel 1/Tile 12".
		tap("Panel " + level / 12 + "/Tile " + level);
	}

	protected static TileContents tile (int i) { return find("Grid/Tile " + i).GetComponent<TileContents>(); }

	protected static string colour (int i) {
		Color c = tile(i).thisTile.colors.normalColor;
		foreach (GM.themeColours t in Enum.GetValues(typeof(GM.themeColours)))
			if (GM.instance.getTheme(t, true) == c) return t.ToString();
		return c.ToString();
	}

	protected static void enter (int tileIndex, int number) {
		tap("Grid/Tile " + tileIndex, 0.1f);
		// Taps one digit at a time: 12 is "1" then "2".
		foreach (char digit in number.ToString()) tap("Number Pad/" + digit, 0.1f);
	}

	// the open level's solution, number n at tileOf(n)
	protected static int tileOf (int n) { return int.Parse(pack.solution[GM.instance.currentLevel][n - 1]); }

	// enters the open level's solution for the numbers not given, up to max
	protected static void solve (int upTo = int.MaxValue) {
		int max = pack.getMaxValue(GM.instance.currentLevel);
		// Math.Min lets solve(6) stop after the number 6.
		for (int n = 1; n <= Math.Min(max, upTo); n++)
			if (pack.getTileType(GM.instance.currentLevel, tileOf(n)) != Pack.TileType.QUESTION) enter(tileOf(n), n);
		Host.run(1);
	}

	protected static void completeAllLevels (int packId) {
		Pack p = GM.instance.packs[packId];
		for (int l = 0; l < p.numLevels; l++) p.setLevelCompleted(l, true);
	}
}
