/*
 * Each test reaches a level through menu taps from the fresh main menu that Game's constructor
 * leaves, then checks tile labels, theme colour names, saved preferences and store balances. Most
 * use level 0 of Reef Knot, whose grid has nine tiles with a locked 1 at tile 5. tileOf reads the
 * open level's solution, so the tests name tiles by the number they should hold.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;
using Xunit;

// A level (scene "levels", loaded over "main")
public class LevelJobs : Game {

	[Fact]
	public void OpenLevelShowsGridAndRestoresProgress () {
		openLevel("Reef Knot", 0);
		Assert.Equal(9, find("Level/Canvas Panel/Grid").transform.childCount);
		Assert.Equal("1", tile(5).textLabel.text);
		Assert.Equal("ButtonLocked", colour(5));
		Assert.Equal("", tile(8).textLabel.text);
		Assert.Equal("9", text("Max Value/Value"));
		Assert.Equal("10", text("Hint/Hints"));
		Assert.False(find("Level/Canvas Panel/Timer"));
		// Entered, left and reopened: the 2 comes back from the pack's saved progress.
		enter(8, 2);
		tap("Level/Canvas Panel/Back");
		tap("Panel 0/Tile 0");
		Assert.Equal("2", tile(8).textLabel.text);
		// blanks have no button; a timed pack shows its timer and no hints
		tap("Level/Canvas Panel/Back");
		tap("Sub Menu/Back");
		openLevel("Bowline", 2);
		Assert.Null(tile(2).thisTile);
		tap("Level/Canvas Panel/Back");
		tap("Sub Menu/Back");
		StoreInventory.GiveItem("com.obvavex.numberknot.pack6", 1);
		tap("Half Hitch/Buy");
		tap("Panel 0/Tile 0");
		Assert.True(find("Level/Canvas Panel/Timer"));
		Assert.False(find("Level/Canvas Panel/Hint"));
	}

	[Fact]
	public void PlayNumbersLinksAndReset () {
		openLevel("Reef Knot", 7);
		enter(tileOf(12), 12);
		Assert.Equal("12", tile(tileOf(12)).textLabel.text);
		Assert.Equal(2, PlayerPrefs.GetInt("Achievement Logger"));
		// 11 is given: a link and dots join 11 and 12
		Assert.True(tile(tileOf(11)).linkOut.IsActive());
		Assert.True(tile(tileOf(12)).linkIn.IsActive());
		Assert.True(tile(tileOf(12)).dot.IsActive());
		// the same number twice: both wrong; the bin clears it
		enter(tileOf(2), 12);
		// Tapping the background first deselects, so the duplicate's colour shows rather than the
		// selection colour.
		tap("Background");
		Assert.Equal("ButtonWrong", colour(tileOf(12)));
		Assert.Equal("ButtonWrong", colour(tileOf(2)));
		tap("Grid/Tile " + tileOf(2));
		tap("Bin");
		Assert.Equal("", tile(tileOf(2)).textLabel.text);
		Assert.Equal("ButtonBackground", colour(tileOf(12)));
		// link styles: lines without dots, then neither, then both again; remembered
		tap("Links");
		Assert.True(tile(tileOf(12)).linkIn.IsActive());
		tap("Links");
		Assert.False(tile(tileOf(12)).linkIn.IsActive());
		Assert.Equal(3, PlayerPrefs.GetInt("link style"));
		tap("Links");
		Assert.True(tile(tileOf(12)).linkIn.IsActive());
		// the background deselects
		tap("Grid/Tile " + tileOf(3));
		Assert.Equal("ButtonSelected", colour(tileOf(3)));
		tap("Background");
		Assert.Equal("ButtonBackground", colour(tileOf(3)));
		tap("Reset");
		Assert.Equal("Start again?", dialog);
		tap("OK");
		Assert.Equal("", tile(tileOf(12)).textLabel.text);
		Assert.Equal("11", tile(tileOf(11)).textLabel.text);
	}

	[Fact]
	public void CompleteLevelThenNext () {
		openLevel("Reef Knot", 0);
		solve();
		Assert.True(pack.isLevelCompleted(0));
		// Pack.saveCompleted writes "completed" and then "^1" or "^0" for each level, and
		// Pack.save sends the same string to the cloud, so both stores match.
		Assert.StartsWith("completed^1^0^", PlayerPrefs.GetString("Reef Knot completed"));
		Assert.Equal(PlayerPrefs.GetString("Reef Knot completed"), NPBinding.CloudServices.GetString("Reef Knot completed"));
		Assert.Equal(1, PlayerPrefs.GetInt("Achievement Solver"));
		Assert.False(find("Max Value"));
		tap("Next");
		Assert.Equal(1, GM.instance.currentLevel);
		Assert.True(find("Max Value"));
		Assert.Equal("1", tile(tileOf(1)).textLabel.text);
		// the last level of a pack ends on its panel
		tap("Level/Canvas Panel/Back");
		tap("Sub Menu/Back");
		openLevel("Bowline", 2);
		solve();
		Assert.True(find("Last Level"));
		Assert.False(find("Level/Canvas Panel/Next"));
	}

	[Fact]
	public void HintFillsSelectedTile () {
		openLevel("Reef Knot", 0);
		tap("Hint");
		Assert.StartsWith("<b>Hints Explained!", dialog);
		tap("OK");
		Assert.Equal(10, balance("Hints"));
		// With the tile of 2 selected and empty, the hint fills that tile rather than a random
		// wrong one, locks its button and takes one hint, 10 to 9.
		tap("Grid/Tile " + tileOf(2));
		tap("Hint");
		Assert.Equal("2", tile(tileOf(2)).textLabel.text);
		Assert.False(tile(tileOf(2)).thisTile.enabled);
		Assert.Equal(9, balance("Hints"));
		Assert.Equal("9", text("Hint/Hints"));
		Assert.Equal(1, PlayerPrefs.GetInt("Award Hints"));
		Assert.Equal(1, PlayerPrefs.GetInt("Achievement Hinter"));
		tap("Hint Advert");
		Assert.Equal("Watch an advert to gain 3 hints?", dialog);
	}

	/// <summary>
	/// Taps a fixed key sequence, 0.05 seconds apart, then one digit that picks the cheat.
	/// </summary>
	static void cheat (int n) {
		foreach (string key in "1 3 9 7 Bin 2 6 8 4 Links".Split(' ')) tap(key.Length == 1 ? "Number Pad/" + key : key, 0.05f);
		tap("Number Pad/" + n);
	}

	[Fact]
	public void CheatCodes () {
		// The digits as asserted below: 3 adds 500 hints (10 to 510), 4 raises keys from 1 to 6, 5
		// gives no adverts and 7 takes it away, 1 completes the level and 2 the pack, and 6 quits
		// with the pack's completion save gone.
		openLevel("Reef Knot", 0);
		cheat(3);
		Assert.Equal(510, balance("Hints"));
		cheat(4);
		Assert.Equal(6, balance("Pack Keys"));
		cheat(5);
		Assert.Equal(1, balance(noAdverts));
		cheat(7);
		Assert.Equal(0, balance(noAdverts));
		cheat(1);
		Assert.True(pack.isLevelCompleted(0));
		cheat(2);
		Assert.True(pack.isPackComplete());
		cheat(6);
		Assert.True(Host.quit);
		Assert.False(PlayerPrefs.HasKey("Reef Knot completed"));
	}

	[Fact]
	public void HidatoBooks () {
		openLevel("Reef Knot", 0);
		solve();
		tap("Level/Canvas Panel/Hidato");
		Assert.EndsWith("Go to Amazon and buy a Hidato Fun puzzle book?", dialog);
		tap("OK");
		Assert.Equal(new[] { "http://puzzle-books.example/links/ga.php" }, Host.urls);
	}

	[Fact]
	public void BackFromLevelReopensItsPack () {
		openLevel("Reef Knot", 12);
		tap("Level/Canvas Panel/Back");
		Assert.False(find("Level/Canvas Panel"));
		Assert.Equal("Reef Knot", text("Banner/Title"));
		// Level 12 is on the second panel of twelve (12 / 12 = 1), so the list sits one 1024-wide
		// page to the left; the check is made to one decimal place.
		Assert.Equal(-1024f, ((RectTransform)find("Levels/Content").transform).anchoredPosition.x, 1);
	}

	[Fact]
	public void DragFindsTileUnderPointer () {
		// its tile 0 lies outside the puzzle and has no button
		openLevel("Reef Knot", 8);
		Vector2 centre = tile(4).transform.position;
		// A point 30 to the right of tile 4's centre and 30 lower in y still falls in tile 4, so
		// the gizmo's cube is centred on that tile.
		command("drag " + (centre.x + 30) + " " + (centre.y - 30));
		Assert.Equal(centre.x, Gizmos.lastCube.center.x, 1);
		Assert.Equal(centre.y, Gizmos.lastCube.center.y, 1);
	}
}
