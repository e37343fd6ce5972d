/*
 * Runs play on one number-path puzzle level. Digits from the on-screen pad go into the selected
 * tile and are saved to the current pack's progress, then the board is rebuilt from that progress.
 * Two arrays mirror the board: values maps each tile index to its entered number (0 for empty),
 * and numbers maps each number to the tile that holds it, or to EMPTY or WRONG. setAllTileColours
 * or setNumbers must rebuild numbers before setAllLinks or setCompleteness read it. Once each
 * number from 1 to the maximum sits next to the one before it, the level is marked complete and a
 * looping DOTween replay of the path starts.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using VoxelBusters.NativePlugins;

using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Random = System.Random;
using UnityEngine.Analytics;

using Soomla.Store;

public class LevelHandler : MonoBehaviour
{
	// the tile references
	private TileContents currentTile;

	// and the colours
	private ColorBlock coloursOn;
	private ColorBlock coloursOff;
	private ColorBlock coloursWrong;
	private ColorBlock coloursLocked;
	private int levelSizeX;
	private int levelSizeY;
	public GameObject nextButton;
	public GameObject lastLevelGO;
	public GameObject maxValueBoxGO;
	public GameObject hintButtonGO;
	public GameObject hintAdButtonGO;
	public GameObject hidatoButtonGO;
	public Text maxValue;
	public Sprite linksNone;
	public Sprite linksLine;
	public Sprite linksBlobs;
	public GameObject linkLineImage;
	public GameObject trashBinGO;
	public GameObject timerBox;
	public GameObject pieSegments;
	public Text countdownTime;



	/// <summary>
	/// Indexed by number from 1 to width*height, so slot 0 is spare; each entry is the tile index
	/// holding that number, EMPTY when none does, or WRONG when two or more tiles hold it.
	/// </summary>
	private int[] numbers;
	private List<TileContents> tiles;
	/// <summary>
	/// Indexed by tile, holding the number entered there, with 0 for an empty tile; setNumbers and
	/// setAllTileColours replace it with the pack's progress array.
	/// </summary>
	private int[] values;
	private Vector3 scaleShort;
	private Vector3 scaleLong;
	private Vector3 dotScaleSmall;
	private Vector3 dotScaleLarge;
	private Hints hintHandler;
	/// <summary>
	/// Starts at 1 so that toggleLinks can step 1, 2, 3 and wrap, and so the value stored in
	/// PlayerPrefs maps straight back to the enum.
	/// </summary>
	private enum linkAndDotState {LINE_AND_DOT = 1, LINE_NO_DOT = 2, NEITHER = 3};
	private linkAndDotState linkDotShowStatus;
	private Dialogue dialoguePanel;
	/// <summary>
	/// Counts how many steps of cheatString have been matched in a row; any press that does not
	/// match sets it back to 0.
	/// </summary>
	private int cheatPos;
	private string[] cheatString = {"1", "3", "9", "7", "bin", "2", "6", "8", "4", "link"};
	/// <summary>
	/// While true, the next non-zero digit replaces the tile's text instead of being appended to
	/// it.
	/// </summary>
	private bool startNewNumber = true;
	private AchievementHandler ah;
	private bool targetFound;
	private TileContents targetTile;
	private Rect gizmoRect;
	bool netConnection = true;

	/// <summary>
	/// Holds the looping end-of-level replay so nextLevel and clearAllEntries can kill it.
	/// </summary>
	private Sequence seq;

	/// <summary>
	/// Negative so these markers can never clash with a tile index stored in numbers.
	/// </summary>
	private enum TileState {EMPTY = -1, WRONG = -2}

	/// <summary>
	/// Point sizes for the maximum-value label; the smaller size is used once the maximum has three
	/// digits.
	/// </summary>
	public enum fontSize {TWO_DIGITS = 54, THREE_DIGITS = 40}

	void OnEnable()
	{
		NetworkConnectivity.NetworkConnectivityChangedEvent += OnConnectivityChanged;
	}

	void  OnDisable()
	{
		NetworkConnectivity.NetworkConnectivityChangedEvent -= OnConnectivityChanged;
	}

	/// <summary>
	/// Read by setCompleteness: the extra completion button is only shown and animated while this
	/// is true, and it starts as true until the first event arrives.
	/// </summary>
	void OnConnectivityChanged(bool _isConnected)
	{
		netConnection = _isConnected;
	}

	/// <summary>
	/// Indexes tiles[0] for the link and dot scales, so LevelLayout's tileList must already be
	/// filled by this point. setAllTileColours runs before setAllLinks because it rebuilds numbers,
	/// which the link pass reads.
	/// </summary>
	private void Awake()
	{
		DOTween.Init ();

		ah = FindObjectOfType(typeof(AchievementHandler)) as AchievementHandler;

		coloursOn = ColorBlock.defaultColorBlock;
		coloursOn.normalColor= GM.instance.getTheme(GM.themeColours.ButtonSelected, true);
		coloursOn.highlightedColor= coloursOn.normalColor;

		coloursOff = ColorBlock.defaultColorBlock;
		coloursOff.normalColor= GM.instance.getTheme(GM.themeColours.ButtonBackground, true);

		coloursWrong = ColorBlock.defaultColorBlock;
		coloursWrong.normalColor= GM.instance.getTheme(GM.themeColours.ButtonWrong, true);

		coloursLocked = ColorBlock.defaultColorBlock;
		coloursLocked.normalColor= GM.instance.getTheme(GM.themeColours.ButtonLocked, true);

		levelSizeX = GM.instance.currentPack.getCurrentWidth();
		levelSizeY = GM.instance.currentPack.getCurrentHeight();

		numbers = new int[1 + (levelSizeX * levelSizeY)];

		tiles = GetComponent<LevelLayout>().tileList;

		values = new int[levelSizeX * levelSizeY];

		scaleLong = tiles[0].linkIn.transform.localScale;
		// Orthogonal links are drawn at 75% of the diagonal length so their ends meet the
		// neighbouring dots.
		scaleShort = new Vector3(scaleLong.x, scaleLong.y * 0.75f, scaleLong.z);
		dotScaleSmall = tiles[0].dot.transform.localScale;
		// Dots at the ends of a chain are shown 11 times larger in LINE_AND_DOT mode; see
		// setDotSize.
		dotScaleLarge = new Vector3(dotScaleSmall.x * 11f, dotScaleSmall.y * 11f, dotScaleSmall.z);

		hintHandler = GetComponent<Hints>();
		dialoguePanel = Dialogue.Instance();

		int mv =GM.instance.currentPack.getMaxValue(GM.instance.currentLevel);
		maxValue.text = mv .ToString();
		maxValue.fontSize = (int)fontSize.TWO_DIGITS;
		if (mv > 99)
		{
			maxValue.fontSize = (int)fontSize.THREE_DIGITS;
		}

		hintHandler.refreshNumHints();

		maxValueBoxGO.SetActive(true);
		lastLevelGO.SetActive(false);
		nextButton.SetActive(false);
		hidatoButtonGO.SetActive(false);

		SetPackColor adbutt = hintAdButtonGO.transform.GetChild(0).GetComponent<SetPackColor>();
		bool adReady = Advertisement.IsReady("rewardedVideo");
		// The ad hint button stays visible but is dimmed to 30% alpha when no rewarded video is
		// ready.
		adbutt.alpha = adReady ? 1f : 0.3f;

		// Timed packs show the countdown box in place of both hint buttons.
		hintButtonGO.SetActive(!GM.instance.currentPack.isTimed);
		hintAdButtonGO.SetActive(!GM.instance.currentPack.isTimed);
		timerBox.SetActive(GM.instance.currentPack.isTimed);


		linkDotShowStatus = (linkAndDotState)PlayerPrefs.GetInt("link style", (int)linkAndDotState.LINE_AND_DOT);
		toggleLinkButtonIcon((int)linkDotShowStatus);
		setAllTileColours();
		setAllLinks();
		setCompleteness();
	}

	/// <summary>
	/// The first digit after a tile is selected replaces its text, and later digits are appended
	/// while the total stays within the level maximum. With maximum 25, pressing 2, 3, 4 gives "2",
	/// then "23", then "4", because 234 is over 25. A leading 0 leaves the text unchanged and keeps
	/// startNewNumber set. After the full cheat sequence, the next digit runs applyCheat and is
	/// then also handled as an ordinary entry.
	/// </summary>
	public void numberPadEntry(int number)
	{
		// Cheat sequence: 1, 3, 9, 7, bin, 2, 6, 8, 4, link, then a number picks the cheat
		if (cheatPos == cheatString.Length)
		{
			applyCheat(number);
			cheatPos = 0;
		}
		else
		{
			if (cheatString[cheatPos] == number.ToString())
				cheatPos++;
			else
				cheatPos = 0;
		}

		// abort if the level is complete
		if (GM.instance.currentPack.isLevelCompleted (GM.instance.currentLevel))
			return;

		string text = null;
		if(currentTile) text = currentTile.textLabel.text;
		if ( text != null)
		{
			int testValue = 0;
			// testValue is the old text with the new digit appended; if that does not parse,
			// TryParse leaves it at 0.
			Int32.TryParse(text + number, out testValue);
			// Only allow entry of one digit until the number is complete
			if (!startNewNumber && testValue <= GM.instance.currentPack.getMaxValue(GM.instance.currentLevel))
			{
				text += number;
			}
			else if (number != 0)
			{
				// remove old number before adding a new one
				int tileID = GM.instance.currentPack.getTile(currentTile);
				// getTile returns the tile's current number, so this frees that number's slot in
				// numbers before the tile takes a new number.
				numbers[tileID] = (int) TileState.EMPTY;
				text = number.ToString();
			}

			currentTile.textLabel.text = text;
			// save any changes made to the progress array in GM
			GM.instance.currentPack.setTile(currentTile);

			if (testValue != 0)
			{
				startNewNumber = false;
			}

			// setLink redraws only the links touching this tile and calls setCompleteness when the
			// new number is in range and not a duplicate.
			setLink(currentTile);
			ah.incrementAchievementValue(4);
		}
	}

	/// <summary>
	/// Cases 1 and 2 fill the level or the whole pack from the stored solutions. Cases 3, 4, 5 and
	/// 7 add or remove store items. Case 6 wipes all PlayerPrefs and quits. Any other number does
	/// nothing.
	/// </summary>
	private void applyCheat(int number)
	{
		GM.print("Cheat " + number);
		switch (number)
		{
			case 1:
				completeLevel();
				break;
			case 2:
				completePack();
				break;
			case 3:
				StoreInventory.GiveItem("Hints", 500);
				break;
			case 4:
				StoreInventory.GiveItem("Pack Keys", 5);
				break;
			case 5:
				StoreInventory.GiveItem("com.obvavex.numberknot.noadverts", 1);
				break;
			case 6:
				PlayerPrefs.Save();
				PlayerPrefs.DeleteAll();
				PlayerPrefs.Save();
				Application.Quit ();
				break;
			case 7:
				StoreInventory.TakeItem("com.obvavex.numberknot.noadverts", 1);
				break;
		}
	}

	/// <summary>
	/// Also acts as the "bin" step of the cheat sequence, so a clear press that does not match
	/// resets the sequence.
	/// </summary>
	public void clearEntry()
	{
		// Cheat sequence step
		if (cheatPos < cheatString.Length && cheatString[cheatPos] == "bin")
			cheatPos++;
		else
			cheatPos = 0;

		// do nothing if the level is complete
		if (GM.instance.currentPack.isLevelCompleted (GM.instance.currentLevel))
			return;

		if (currentTile != null && currentTile.textLabel != null)
		{
			pulseTrashIcon();
			currentTile.textLabel.text = string.Empty;
			// save any changes made to the progress array in GM
			GM.instance.currentPack.setTile(currentTile);

			setAllTileColours();
			setAllLinks();
			setCompleteness();
		}
	}

	/// <summary>
	/// Scales the icon up to 1.2 in 0.1 s, then back to 1 after a further 0.1 s delay.
	/// </summary>
	public void pulseTrashIcon()
	{
		Sequence pulseSeq = DOTween.Sequence ();
		pulseSeq.Append(trashBinGO.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), .1f).SetEase(Ease.OutBack));
		pulseSeq.Append(trashBinGO.transform.DOScale(new Vector3(1f, 1f, 1f), .1f).SetEase(Ease.OutBack).SetDelay(0.1f));
		pulseSeq.Play ();
	}

	public void pulseLinkIcon()
	{
		Sequence pulseSeq = DOTween.Sequence ();
		pulseSeq.Append(linkLineImage.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), .1f).SetEase(Ease.OutBack));
		pulseSeq.Append(linkLineImage.transform.DOScale(new Vector3(1f, 1f, 1f), .1f).SetEase(Ease.OutBack).SetDelay(0.1f));
		pulseSeq.Play ();
	}

	/// <summary>
	/// Cycles the style LINE_AND_DOT, LINE_NO_DOT, NEITHER and back again, and saves it so Awake
	/// restores it on the next level. It also counts as the "link" cheat step.
	/// </summary>
	public void toggleLinks()
		{
			// Cheat sequence step
			if (cheatPos < cheatString.Length && cheatString[cheatPos] == "link")
				cheatPos++;
			else
				cheatPos = 0;

			// do nothing if the level is complete
			if (GM.instance.currentPack.isLevelCompleted (GM.instance.currentLevel))
				return;

		linkDotShowStatus = linkDotShowStatus + 1;
		if (linkDotShowStatus > linkAndDotState.NEITHER) linkDotShowStatus = linkAndDotState.LINE_AND_DOT;
		PlayerPrefs.SetInt("link style", (int)linkDotShowStatus);
		toggleLinkButtonIcon ((int)linkDotShowStatus);
		pulseLinkIcon();

		setAllLinks();
	}

	public void toggleLinkButtonIcon(int buttonStatus)
	{
		Image img = linkLineImage.GetComponent<Image>();
		if(buttonStatus == (int)linkAndDotState.LINE_AND_DOT) img.sprite = linksBlobs;
		if(buttonStatus == (int)linkAndDotState.LINE_NO_DOT) img.sprite = linksLine;
		if(buttonStatus == (int)linkAndDotState.NEITHER) img.sprite = linksNone;
	}

	/// <summary>
	/// The ending loop is killed before the level index changes, so no further callbacks touch this
	/// level's tiles after the layout is reset.
	/// </summary>
	public void nextLevel()
	{
		//stops timer or destroys timer object
		Countdown.stopTimer(-1);
		if(seq!=null)
		{
			seq.Kill();
			seq = null;
		}
		GM.instance.currentLevel++;
		Adverts.showAdvert();
		LevelLayout ll = GetComponent<LevelLayout>();
		ll.reset();
	}

	public void backgroundClicked()
	{
		// do nothing if the level is complete
		if (GM.instance.currentPack.isLevelCompleted (GM.instance.currentLevel))
			return;

		deselectTile();

		// also tidy up to be safe
		setAllTileColours();
		setAllLinks();
	}
		

	public void resetGameGrid()
	{
		// clearAllEntries runs only if the player picks OK.
		dialoguePanel.Choice("Start again?", clearAllEntries, true, 320, 160, "OK", "CANCEL", -1);
	}

	/// <summary>
	/// QUESTION and BLANK tiles keep their contents; every other tile is emptied, saved and
	/// re-enabled. QUESTION tiles are force-coloured as locked.
	/// </summary>
	public void clearAllEntries()
	{
		if (seq != null)
		{
			seq.Kill();
			seq = null;
		}
		deselectTile();

		if (currentTile)
		{
			currentTile.textLabel.text = string.Empty;
		}

		for (int i = 0; i < levelSizeX * levelSizeY; i++)
		{	
			// and also set the enabled states of the tile objects
			Pack.TileType t = GM.instance.currentPack.getTileType(GM.instance.currentLevel, i);
			if ((t != Pack.TileType.QUESTION) && (t != Pack.TileType.BLANK))
			{

				tiles[i].textLabel.text = string.Empty;
				// save any changes made to the progress array in GM
				GM.instance.currentPack.setTile(tiles[i]);

				setTileColour(tiles[i], coloursOff);
				tiles[i].thisTile.enabled = true;
			}
			if (t == Pack.TileType.QUESTION)
				{
				setTileColour(tiles[i], coloursLocked, true);
				}
		}		

		setAllTileColours();
		setAllLinks();
		setCompleteness();
	}

	/// <summary>
	/// Each solution entry i is the tile index for number i + 1, so an entry of "5" at i = 0 puts
	/// "1" on tile 5. The redraw that follows then finds the level complete and starts the ending
	/// animation.
	/// </summary>
	private void completeLevel()
	{
		// Cheat to set up a completed level

		for (int i = 0; i < GM.instance.currentPack.getMaxValue(GM.instance.currentLevel); i++)
		{
			int myValue;

			// solutions are stored as ONE LINE of tile indices, one per number
			// e.g. not as n  x n grid
			//      0 1 2 3
			//      4 5 6 7 etc

			Int32.TryParse(GM.instance.currentPack.solution[GM.instance.currentLevel][i], out myValue);

			tiles[myValue].textLabel.text = (i + 1).ToString();
			// save any changes made to the progress array in GM
			GM.instance.currentPack.setTile(tiles[myValue]);
		}
	
		// now (as normal) redraw the board
		setAllTileColours();
		setAllLinks();
		setCompleteness();
	}

	/// <summary>
	/// Sets currentLevel before each level is written, so the width and height getters, which take
	/// no level argument, are called after it changes. It leaves currentLevel on the pack's last
	/// level.
	/// </summary>
	public void completePack()
	{
		// Iterate through all levels of the pack setting them as complete

		// get a local reference to the solutions, so we can speed things up a bit
		string[][] s = GM.instance.currentPack.solution;
		for (int myLevel = 0; myLevel < GM.instance.currentPack.numLevels; myLevel++)
		{
			GM.instance.currentLevel = myLevel;
			int myWidth = GM.instance.currentPack.getCurrentWidth();
			int myHeight = GM.instance.currentPack.getCurrentHeight ();
			// Unfilled cells stay null, and string.Join writes them as empty fields, so solution
			// tiles 0 and 2 give "1,,2".
			string[] f = new string[myWidth * myHeight];
			for (int i = 0; i < s[myLevel].Length; i++)
			{
				int pos = int.Parse(s[myLevel][i]);
				f[pos] =  (i + 1).ToString();
			}
			string str = string.Join(",", f);
			GM.instance.currentPack.setProgressValues(myLevel, str);
			GM.instance.currentPack.setLevelCompleted (myLevel, true);
		}

		LevelLayout ll = GetComponent<LevelLayout>();
		ll.reset();
	}

	public void handleHint()
	{
		// no hints required if the level is complete
		if (GM.instance.currentPack.isLevelCompleted (GM.instance.currentLevel))
			return;
		// do we have any hints?
		if (StoreInventory.GetItemBalance("Hints") > 0)
		{
			// On the first use the explanation is shown and no hint is run; later presses go
			// straight to the hint handler.
			if (PlayerPrefs.GetInt ("seenHintExplanation", 0) == 0)
			{
				//need to show the user what happens when they call hint
				dialoguePanel.Info("<b>Hints Explained!</b>" + "<size=20>\n\n</size>" +
				                   "Use a hint to correct your selected square." + "<size=16>\n\n</size>" +
				                   "If no square is selected, one will be picked at random." + "<size=16>\n\n</size>" +
				                   "Hints work towards our solution, so your solution may change.", true, 580, 430, "OK", null, -1);
				PlayerPrefs.SetInt ("seenHintExplanation", 1);
			}
			else
			{
				hintHandler.executeHint(currentTile, tiles, values);
			}
		}
	}

	public void handleHidato()
	{
		dialoguePanel.Choice("<b>Hidato Fun Books!</b>" + "<size=20>\n\n</size>" +
		                     "Go to Amazon and buy a Hidato Fun puzzle book?", launchHidato, false, 440, 280, "OK", "CANCEL", -1);
	}

	public void launchHidato()
	{
		Application.OpenURL("http://puzzle-books.example/links/ga.php");
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawCube(gizmoRect.center, gizmoRect.size);
	}

	public void releaseTile()
	{
		targetFound = false;
		targetTile = null;
	}

	/// <summary>
	/// Stores the first tile whose world-space rectangle contains the point in targetTile and
	/// gizmoRect. The rectangle is centred on the tile position and sized like tile 0.
	/// </summary>
	public void dragTile(Vector2 currentPt)
	{
		if (targetFound) return;
		// do nothing if the level is complete
		if (GM.instance.currentPack.isLevelCompleted (GM.instance.currentLevel))
			return;

		Vector2 tileSize = getTileSize();

		foreach (TileContents tile in tiles)
		{
			if (tile.thisTile == null) continue;
			Vector2 originPt = (Vector2)tile.thisTile.transform.position - tileSize / 2f;


			Rect target = new Rect(originPt, tileSize);

			if (target.Contains(currentPt))
			{
				gizmoRect = target;
				targetTile = tile;

				break;
			}
		}
	}

	private Vector2 getTileSize()
	{
		RectTransform rt = tiles[0].transform as RectTransform;
		Vector3[] corners = new Vector3[4];
		rt.GetWorldCorners(corners);
		// GetWorldCorners orders the corners from bottom-left, so corner 2 minus corner 0 gives
		// the width and height.
		return corners[2] - corners[0];

	}

	/// <summary>
	/// The old selection is recoloured off when it is empty or holds a unique in-range number, and
	/// wrong otherwise. startNewNumber is reset so the next digit replaces the text, and the full
	/// redraw afterwards reapplies every colour.
	/// </summary>
	public void tileSelection(TileContents tileContents)
	{
		// do nothing if the level is complete
		if (GM.instance.currentPack.isLevelCompleted (GM.instance.currentLevel))
			return;

		if (currentTile != null)
		{
			int x = values[currentTile.tileId];
			if ((x == 0) || (numberInRange(x) && numbers[x] != (int)TileState.WRONG))
			{
				setTileColour(currentTile, coloursOff);
			}
			else
			{
				setTileColour(currentTile, coloursWrong);
			}
		}

		setTileColour(tileContents, coloursOn);

		currentTile = tileContents;
		startNewNumber = true;
		setAllTileColours();
		setAllLinks();
	}

	public void deselectTile()
	{
		if (currentTile)
		{
			setTileColour(currentTile, coloursOff);
			currentTile = null;
		}
	}

	/// <summary>
	/// Clears only the links touching this tile and then relinks it to the tiles holding num - 1
	/// and num + 1. It stops after clearing when the number is out of range, or when another tile
	/// already holds it according to values.
	/// </summary>
	private void setLink(TileContents tile)
	{
		int num = GM.instance.currentPack.getTile(tile);
		clearLink(tile);

		if (!numberInRange(num)) return;
		if (isInGrid(num, tile.tileId))	return;

		// checks isInGrid to avoid wrong links
		values[tile.tileId] = num;
		numbers[num] = tile.tileId;

		if (numberInRange(num - 1)) makeLink(numbers[num - 1], numbers[num]);
		if (numberInRange(num + 1)) makeLink(numbers[num], numbers[num + 1]);

		setAllDotSize();

		setCompleteness();
	}

	/// <summary>
	/// Rebuilds numbers from the saved progress without changing any colours. A number found on a
	/// second tile becomes WRONG, and values outside 1..cells are ignored.
	/// </summary>
	private void setNumbers()
	{
		for (int i = 1; i <= (levelSizeX * levelSizeY); i++)
		{
			numbers[i] = (int)TileState.EMPTY;
		}

		values = GM.instance.currentPack.getProgressValues(GM.instance.currentLevel);

		// Get the progress from the array and set the numbers and entries of the LevelHandler
		for (int i = 0; i < levelSizeX * levelSizeY; i++)
		{
			int value = values[i];

			// If the value of the progress array is greater than 0...
			if (value >= 1 && value <= levelSizeX * levelSizeY)
			{
				int val = numbers[value];

				// If the number in levelHandler has not been changed yet
				if (val == (int) TileState.EMPTY)
				{
					// Put this index value into the level handler numbers array
					numbers[value] = i;
				}
				// Alternatively, if a number is in there, then the grid has been filled
				// incorrectly, as it should contain only one of each number i.e. 
				// 1, 1, 3 (wrong), 2, 3, 1
				else
				{
					numbers[value] = (int)TileState.WRONG;
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds numbers from progress and colours every tile. When tiles 0 and 1 both hold 1, tile
	/// 0 first stores numbers[1] = 0. Tile 1 then hits the default case, which colours both tiles
	/// wrong and sets WRONG, so a third copy only colours itself. Values outside 1..cells are
	/// coloured wrong, and 0 is coloured off.
	/// </summary>
	public void setAllTileColours()
	{
		// Initialising variables and finding all the tiles, setting them to
		// off or on colour
		for (int i = 1; i <= (levelSizeX * levelSizeY); i++)
		{
			numbers[i] = (int)TileState.EMPTY;
		}

		// Get the progress from the array and set the numbers and entries of the LevelHandler
		values = GM.instance.currentPack.getProgressValues(GM.instance.currentLevel);

		// Get the progress from the array and set the numbers and entries of the LevelHandler
		for (int i = 0; i < levelSizeX * levelSizeY; i++)
		{
			int value = values[i];

			if (value >= 1 && value <= levelSizeX * levelSizeY)
			{
				switch (numbers[value])
				{
					case (int)TileState.EMPTY:
						// Put this index value into the level handler numbers array
						numbers[value] = i;
						Pack.TileType t = GM.instance.currentPack.getTileType(GM.instance.currentLevel, i);
						// QUESTION tiles, and tiles whose button is disabled, get the locked
						// colour; force lets tiles without a button take it on their Image.
						setTileColour(tiles[i], t == Pack.TileType.QUESTION || (tiles[i].thisTile != null && !tiles[i].thisTile.enabled) ? coloursLocked : coloursOff, true);
						break;
					case (int)TileState.WRONG:
						setTileColour(tiles[i], coloursWrong);
						break;
					default:
						setTileColour(tiles[i], coloursWrong);
						setTileColour(tiles[numbers[value]], coloursWrong);
						numbers[value] = (int)TileState.WRONG;
						break;
				}
			}
			else if(value == 0)
			{
				// The value is empty
				setTileColour(tiles[i], coloursOff);
			}
			else
			{
				setTileColour(tiles[i], coloursWrong);
			}
		}
		// The selected tile is coloured last so the highlight wins over the error colours.
		setTileColour(currentTile, coloursOn);
	}

	/// <summary>
	/// A link's rotation points back to the neighbour it joins, so getAdjacent finds that neighbour
	/// and hides its matching half. The neighbour's dot is hidden too unless it still has its other
	/// link.
	/// </summary>
	private void clearLink(TileContents tile)
	{
		int index;
		int myId = tile.tileId;
		// Clear input link
		if (tiles[myId].linkIn.IsActive())
		{
			// Rounding absorbs float error in eulerAngles, so the angle matches one of
			// getAdjacent's exact cases.
			if (getAdjacent(myId, out index, Mathf.RoundToInt(tile.linkIn.transform.eulerAngles.z)))
			{
				tiles[index].linkOut.gameObject.SetActive(false);

				if (!tiles[index].linkIn.IsActive())
				{
					tiles[index].dot.gameObject.SetActive(false);
				}
			}
		}

		// Clear output link
		if (tiles[myId].linkOut.IsActive())
		{
			if (getAdjacent(myId, out index, Mathf.RoundToInt(tile.linkOut.transform.eulerAngles.z)))
			{
				tiles[index].linkIn.gameObject.SetActive(false);

				if (!tiles[index].linkOut.IsActive())
				{
					tiles[index].dot.gameObject.SetActive(false);
				}
			}
		}

		tile.linkIn.gameObject.SetActive(false);
		tile.linkOut.gameObject.SetActive(false);
		tile.dot.gameObject.SetActive(false);
	}

	/// <summary>
	/// Also resets label scales that the ending animation may have left mid-pulse.
	/// </summary>
	private void hideAllLinks()
	{
		for (int i = 0; i < levelSizeX * levelSizeY; i++)
		{
			if (GM.instance.currentPack.getTileType(GM.instance.currentLevel, i) != Pack.TileType.BLANK)
			{
				tiles[i].linkIn.gameObject.SetActive(false);
				tiles[i].linkOut.gameObject.SetActive(false);
				tiles[i].dot.gameObject.SetActive(false);
				tiles[i].textLabel.transform.localScale = Vector3.one;
			}
		}
	}

	public void setAllLinks()
	{
		// First - Clear ALL links (set inactive) apart from blank cells
		hideAllLinks();

		// Then - draw all links
		for (int i = 1; i < (levelSizeX * levelSizeY); i++)
		{
			makeLink(numbers[i], numbers[i + 1]);
		}

		setAllDotSize();
	}

	/// <summary>
	/// ColorBlock is a struct compared field by field, so this matches tiles currently set to
	/// coloursWrong.
	/// </summary>
	private void setAllWrongLinks()
	{
		for (int i = 0; i < (levelSizeX * levelSizeY); i++)
		{
			if(tiles[i].thisTile && getTileColour(tiles[i]) == coloursWrong)
			{
				setLink(tiles[i]);
			}
		}

	}

	private void setAllDotSize()
	{
		for (int i = 1; i <= levelSizeX * levelSizeY; i++)
		{
			setDotSize(numbers[i]);
		}
	}

	/// <summary>
	/// Looks for the number on any tile other than tileId, using values as it stood at the last
	/// rebuild.
	/// </summary>
	private bool isInGrid(int num, int tileId)
	{
		for (int i = 0; i < levelSizeX * levelSizeY; i++)
		{
			if (values[i] == num && i != tileId)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Numbers 1..max count as complete only if each consecutive pair sits on adjacent tiles. An
	/// EMPTY or WRONG entry fails the range check in isAdjacent, and a maximum of 1 runs no checks,
	/// so it is complete at once.
	/// </summary>
	public void setCompleteness()
	{
		setNumbers();

		int temp;
		bool complete = true;
		for (int i = 1; (i < GM.instance.currentPack.getMaxValue(GM.instance.currentLevel)) && complete; i++)
		{
			complete = isAdjacent(numbers[i], numbers[i + 1], out temp);
		}

		maxValueBoxGO.SetActive(!complete);

		// Analytics and the achievement fire only when a level goes from incomplete to complete; a
		// complete flag that was already saved skips them.
		if(complete && !GM.instance.currentPack.isLevelCompleted(GM.instance.currentLevel))
		{
			Dictionary<string, object> analyticsParameters = new Dictionary<string, object>
			{
				{ GM.instance.currentPack.title, GM.instance.currentLevel }
			};

			Analytics.CustomEvent("Level complete", analyticsParameters);

			ah.incrementAchievementValue(0);
		}
		// Written on every call, so removing a number from a finished board can set the flag back
		// to false.
		GM.instance.currentPack.setLevelCompleted(GM.instance.currentLevel, complete);
		// Levels before the last swap hints or timer for the next button; the last level shows
		// lastLevelGO instead.
		if (GM.instance.currentLevel + 1 < GM.instance.currentPack.numLevels)
		{
			if (GM.instance.currentPack.isTimed)
			{
				timerBox.SetActive(!complete);
				nextButton.SetActive(complete);
				hidatoButtonGO.SetActive(complete);
			}
			else
			{
				nextButton.SetActive(complete);
				if(netConnection)
				{				
					hidatoButtonGO.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
					hidatoButtonGO.SetActive(complete);
					hidatoButtonGO.transform.DOScale(new Vector3(1f, 1f, 1f), .5f).SetEase(Ease.OutBack);
				}
				hintButtonGO.SetActive(!complete);
				hintAdButtonGO.SetActive(!complete);
			}
		}
		if (GM.instance.currentLevel + 1 == GM.instance.currentPack.numLevels)
		{
			if(GM.instance.currentPack.isTimed)
			{
				timerBox.SetActive(!complete);
				lastLevelGO.SetActive(complete);
			}
			else
			{
				lastLevelGO.SetActive(complete);
				hintButtonGO.SetActive(!complete);
				hintAdButtonGO.SetActive(!complete);
			}
		}
		if (complete)
		{
			//stop timer or destroy timer component
			Countdown.stopTimer(-1);
			endingAnimation();
		}
	}

	/// <summary>
	/// Finishes any running hint tween, then waits 1 s before the replay starts. The first callback
	/// runs setAllLinks to set every link's angle and scale, then hides them all. Each number's
	/// showLinks callback can then turn on links that already point the right way.
	/// </summary>
	private void endingAnimation()
	{
		if(Hints.seq!=null)
			{
				Hints.seq.Complete(true);
			}
		deselectTile ();
		//dotween make and play animation here
		seq = DOTween.Sequence();
		seq.AppendInterval (1);
		//delete all links
		seq.AppendCallback(()=> 
		                   {setAllLinks();
			setAllTileColours();
			hideAllLinks();
			showLinks(1);
		});
		int z = GM.instance.currentPack.getMaxValue(GM.instance.currentLevel);
		for(int i=1;i<=z;i++)
		{
			// Read when the sequence is built, so the label pulses target the tiles that held each
			// number at completion.
			int index = numbers[i];
			// A per-iteration copy, because a lambda capturing i would see its value after the
			// loop ends.
			int tileIndex = i;
			seq.AppendCallback(() => showLinks(tileIndex));
			seq.Append(tiles[index].textLabel.transform.DOScale(new Vector3(0.9f, 0.9f, 1f), 0.02f).SetEase(Ease.OutBack));
			seq.Append(tiles[index].textLabel.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.07f).SetEase(Ease.OutBack));
			seq.Append(tiles[index].textLabel.transform.DOScale(Vector3.one, 0.05f).SetEase(Ease.OutBack));
		}
        // Loops forever until seq.Kill is called in nextLevel or clearAllEntries.
        seq.SetLoops(-1);
		seq.Play();
	}

	/// <summary>
	/// Takes a number, not a tile, and turns on the link from the previous number's tile into this
	/// one, plus this tile's dot and highlight. It does not set any angles.
	/// </summary>
	private void showLinks(int tileIndex)
	{
		int num = numbers[tileIndex];
		if (tileIndex > 1)
		{
			int prevNum = numbers[tileIndex - 1];
			tiles[prevNum].linkOut.gameObject.SetActive(true);
			tiles[num].linkIn.gameObject.SetActive(true);
		}
		tiles[num].dot.gameObject.SetActive(true);
		setTileColour(tiles[num], coloursOn, true);
	}

	// displays a link between two tiles and returns whether or not two values are adjacent
	private bool makeLink(int a, int b)
	{
		int angle = 0;
		bool result = isAdjacent(a, b, out angle);
		// determines whether a link is shown
		bool showStatus = (linkDotShowStatus != linkAndDotState.NEITHER);

		if (result)
		{
			tiles[a].linkOut.gameObject.SetActive(showStatus);
			tiles[a].linkOut.transform.eulerAngles = new Vector3(0f, 0f, angle);

			tiles[b].linkIn.gameObject.SetActive(showStatus);
			tiles[b].linkIn.transform.eulerAngles = new Vector3(0f, 0f, 180 + angle);

			tiles[a].dot.gameObject.SetActive(showStatus);
			tiles[b].dot.gameObject.SetActive(showStatus);

			// At this point scale the link length needed for the orthognal links
			// SHORT is 75% length of the diagonal links (so it meets up correctly)
			Vector3 scale = (angle == 0 || angle == 90 || angle == 180 || angle == 270) ? scaleShort : scaleLong;

			tiles[a].linkOut.transform.localScale = scale;
			tiles[b].linkIn.transform.localScale = scale;
		}

		return result;
	}

	/// <summary>
	/// Takes a tile index. A dot is large only at a chain end, where exactly one link is active,
	/// and only in LINE_AND_DOT mode; in every other case it is small.
	/// </summary>
	private void setDotSize(int a)
	{
		if (tileInRange(a))
		{
			if ((tiles[a].linkOut.gameObject.activeSelf && !tiles[a].linkIn.gameObject.activeSelf) ||
			    (!tiles[a].linkOut.gameObject.activeSelf && tiles[a].linkIn.gameObject.activeSelf))
			{
				if(linkDotShowStatus == linkAndDotState.LINE_AND_DOT)
				{
					tiles[a].dot.transform.localScale = dotScaleLarge;
				}
				else
				{
					tiles[a].dot.transform.localScale = dotScaleSmall;
				}
			}
			else
			{
				tiles[a].dot.transform.localScale = dotScaleSmall;
			}
		}
	}

	/// <summary>
	/// Treats levelSizeY as the row stride. The angle says where b lies from a: 0 left, 90 up, 180
	/// right, 270 down, with diagonals between. With stride 5, tiles 7 and 8 give 180. Tiles 4 and
	/// 5 are rejected, since their columns 4 and 0 differ by more than 1.
	/// </summary>
	private bool isAdjacent(int a, int b, out int angle)
	{
		angle = -1;

		if (!tileInRange(a) || !tileInRange(b))
		{
			return false;
		}

		if ((Mathf.Abs((a % levelSizeY) - (b % levelSizeY)) > 1))
		{
			// numbers in adjacent rows
			return false;
		}

		int diff = b - a;

		if (diff == -1) angle = 0;
		if (diff == -levelSizeY - 1) angle = 45;
		if (diff == -levelSizeY) angle = 90;
		if (diff == -levelSizeY + 1) angle = 135;
		if (diff == 1) angle = 180;
		if (diff == levelSizeY + 1) angle = 225;
		if (diff == levelSizeY) angle = 270;
		if (diff == levelSizeY - 1) angle = 315;


		return (angle == -1) ? false : true;
	}


	/// <summary>
	/// Reverses isAdjacent: given a tile and a link angle, it returns the neighbour that angle
	/// points to. With stride 5, tile 8 at 90 degrees gives tile 3.
	/// </summary>
	private bool getAdjacent(int a, out int b, int angle)
	{
		b = -1;
		switch (angle)
		{
			case 0:
				b = a - 1;
				break;
			case 45:
				b = a - levelSizeY - 1;
				break;
			case 90:
				b = a - levelSizeY;
				break;
			case 135:
				b = a - levelSizeY + 1;
				break;
			case 180:
				b = a + 1;
				break;
			case 225:
				b = a + levelSizeY + 1;
				break;
			case 270:
				b = a + levelSizeY;
				break;
			case 315:
				b = a + levelSizeY - 1;
				break;
			default:
				GM.error("angle not found - " + angle);
				break;
		}

		return tileInRange(b);
	}

	private bool tileInRange(int n)
	{
		return (n >= 0 && n < (levelSizeX * levelSizeY));
	}

	private bool numberInRange(int n)
	{
		return (n >= 1 && n <= (levelSizeX * levelSizeY));
	}

	/// <summary>
	/// With force, a tile without a button gets the block's normal colour on its Image instead.
	/// </summary>
	public static void setTileColour(TileContents t, ColorBlock colour, bool force = false)
	{
		if (t != null && t.thisTile != null)
		{
			t.thisTile.colors = colour;
		}
		else if(force)
		{
			Image i = t.GetComponent<Image>();
			i.color = colour.normalColor;
		}
	}

	public static ColorBlock getTileColour(TileContents t)
	{
		return t.thisTile.colors;
	}
}
