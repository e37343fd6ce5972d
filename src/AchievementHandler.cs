/*
 * Drives a six-category achievement screen and its pop-up notification. Awake builds one shield
 * per category from a prefab. It loads each shield's progress value from PlayerPrefs or live game
 * counts, and sets its rank thresholds and grid position. Game code calls
 * incrementAchievementValue, which maps the new value to a rank band through rankValueToBandIndex
 * and saves it locally and to cloud storage; when the band changes it grants cloud achievements
 * and slides in a notification. The Achiever shield is derived as the lowest band of the other
 * five, while openPanel, closePanel and each shield's buttons drive DOTween animations of the
 * modal and shields.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.Advertisements;
public class AchievementHandler : MonoBehaviour
{
	/// <summary>
	/// Single instance kept across scene loads; set by the first Awake to run.
	/// </summary>
	public static AchievementHandler Instance;

	public GameObject modalCanvas;
	public GameObject popupBox;
	public GameObject shieldPrefab;
	public GameObject panelMask;
	/// <summary>
	/// Set when a notification is shown and cleared by openPanel; drives the glowing achievement
	/// button on the main menu.
	/// </summary>
	public bool flagNewAchievement = false;
	/// <summary>
	/// titleImages and iconImages are indexed by category id 0 to 5, while rankImages is indexed by
	/// band index up to 7.
	/// </summary>
	public Sprite[] titleImages;
	public Sprite[] iconImages;
	public Sprite[] rankImages;
	public GameObject notificationPanel;
	public GameObject notificationRank;
	public GameObject notificationIcon;
	/// <summary>
	/// Optional labels for the testing screen; updateTestingValue skips any that are left
	/// unassigned.
	/// </summary>
	public GameObject testingButtonSolver;
	public GameObject testingButtonKnotter;
	public GameObject testingButtonHinter;
	public GameObject testingButtonSeeker;
	public GameObject testingButtonLogger;
	public GameObject testingButtonAchiever;

	public enum CategoryEnum {Solver, Knotter, Hinter, Seeker, Logger, Achiever};
	/// <summary>
	/// Category shares the enum's order and the shield index; Rank is indexed by band, with the
	/// empty entry at 0 standing for a value below the first real rank.
	/// </summary>
	public readonly string[] Category = {"SOLVER", "KNOTTER", "HINTER", "SEEKER", "LOGGER", "ACHIEVER"};
	public readonly string[] Rank = {"", "AMATEUR", "NOVICE", "TRAINEE", "APPRENTICE", "JOURNEYMAN", "MASTER", "CHAMPION"};

	private RectTransform achievementPanelRect;
	private float timeToAnimateToCentre = 0.5f; // altered for total time before mask appears
	private float timeToAnimateBackToShield = 0.3f; // altered for total time before mask disappears
	/// <summary>
	/// Seconds the notification stays fully shown before sliding back out.
	/// </summary>
	private float notificationHangTime = 3.0f;
	/// <summary>
	/// Parallel arrays indexed by shield id; their sizes read the constant declared below, which C#
	/// allows for const fields.
	/// </summary>
	private GameObject[] shields = new GameObject[numShields];
	private AchievementContents[] shieldAc = new AchievementContents[numShields];
	private const int numShields = 6;
	private const int numRanks = 8;
	private bool testing = false;
	/// <summary>
	/// False while a notification is animating, so popUpNotificationPanel drops any rank change
	/// that arrives during that window.
	/// </summary>
	private bool notificationReady = true;

	private static AchievementHandler achievementPanel;

	void Start()
	{
	}

	void Awake () {
		if (Instance) {
			Destroy (gameObject);
		} else {
			Instance = this;
			DontDestroyOnLoad(gameObject);	
		}

		// Order matters here: shields must exist before their values are set, and values must be
		// set before the testing labels read them.
		panelMask.SetActive (false);
		instantiateShields ();
		initialiseShieldValues();
		achievementPanelRect = popupBox.GetComponent<RectTransform> ();
        setGlowingAchievementButtonState();
		modalCanvas.SetActive (false);

		updateAllTestingScreenValues ();
	}

	private bool isGameAtMainMenu()
	{
		// Returns false when no MenuHandler is in the scene, so openPanel does nothing there.
		bool result = false;
		MenuHandler menuHandler = FindObjectOfType(typeof(MenuHandler)) as MenuHandler;
		if (menuHandler != null) {
			result = menuHandler.mainMenu.gameObject.activeSelf;
		}

		return result;
	}

	private void instantiateShields() {
		// Shields are made siblings of the mask so that expandToCentre can reorder them above it.
		GameObject parent = panelMask.transform.parent.gameObject;
		for (int i = 0; i < numShields; i++) {
			shields [i] = Instantiate (shieldPrefab);
			shields [i].transform.SetParent (parent.transform, false);
			shieldAc [i] = shields [i].GetComponent<AchievementContents> ();
			shieldAc [i].AchievementID = i;
			setBannerTitle(shieldAc[i], i);
			Button expandButton = shieldAc [i].shieldButton.GetComponent<Button> ();
			Button returnButton = shieldAc [i].returnButton.GetComponent<Button> ();
			// local closure trick to allow passing int into event listener
			string numStr = i.ToString();
			// A for-loop variable is one variable shared by all the lambdas, so without the
			// per-pass numStr copy every listener would see i after the loop ends, which is 6.
			expandButton.onClick.AddListener (() => expandToCentre(numStr));
			returnButton.onClick.AddListener (() => returnToShield(numStr));
			shields[i].gameObject.name = "shield" + Category[i];
		}
	}

	/// <summary>
	/// Each non-Achiever shield takes the larger of its stored value and a live count, so progress
	/// is never set below what was saved. The offsets place the shields in a three-by-two grid: x
	/// at -220, 0 and 220, y at 90 for the top row and -90 for the bottom.
	/// </summary>
	public void initialiseShieldValues() {
		// Eight ascending thresholds, one per Rank entry; rankValueToBandIndex relies on this
		// count and order.
		int[] solveBands = {0,10,50,150,300,500,700,900};
		shieldAc [0].rankBands = solveBands;
		shieldAc [0].xOffsetToCentre = -220;
		shieldAc [0].yOffsetToCentre = 90;
		int solveVal = System.Math.Max (PlayerPrefs.GetInt ("Achievement Solver", 0), totalLevelsComplete ());
		shieldAc [0].rankValue = solveVal;

		int[] knotterBands = {0,3,5,8,12,16,21,27};
		shieldAc [1].rankBands = knotterBands;
		shieldAc [1].xOffsetToCentre = 000;
		shieldAc [1].yOffsetToCentre = 90;
		int knotterVal = System.Math.Max (PlayerPrefs.GetInt ("Achievement Knotter", 0), GM.instance.numPacksComplete());
		shieldAc[1].rankValue = knotterVal;

		int[] hintBands = {0,10,25,50,100,175,300,500};
		shieldAc [2].rankBands = hintBands;
		shieldAc [2].xOffsetToCentre = 220;
		shieldAc [2].yOffsetToCentre = 90;
		int hintVal = System.Math.Max(PlayerPrefs.GetInt ("Achievement Hinter", 0), PlayerPrefs.GetInt ("Award Hints", 0));
		shieldAc [2].rankValue = hintVal;

		int[] seekBands = {0,1,5,10,20,40,70,100};
		shieldAc [3].rankBands = seekBands;
		shieldAc [3].xOffsetToCentre = -220;
		shieldAc [3].yOffsetToCentre = -90;
		int seekerVal =  System.Math.Max (PlayerPrefs.GetInt ("Achievement Seeker", 0), PlayerPrefs.GetInt ("Award Eggs", 0));
		shieldAc [3].rankValue = seekerVal;

		int[] loggerBands = {0,500,1000,2000,5000,10000,20000,30000};
		shieldAc [4].rankBands = loggerBands;
		shieldAc [4].xOffsetToCentre = 000;
		shieldAc [4].yOffsetToCentre = -90;
		int loggerVal = System.Math.Max (PlayerPrefs.GetInt ("Achievement Logger", 0), GM.instance.totalNumbersEntered());
		shieldAc [4].rankValue = loggerVal;

		// Achiever bands equal their own index, so its rankValue is the band index itself; it must
		// be set last because it reads the other five shields' values.
		int[] achieverBands = {0,1,2,3,4,5,6,7};
		shieldAc [5].rankBands = achieverBands;
		shieldAc [5].xOffsetToCentre = 220;
		shieldAc [5].yOffsetToCentre = -90;
		int achieverVal = totalAchievementsComplete();
		shieldAc [5].rankValue = achieverVal;

		// All halos start hidden; unseen only becomes true after a rank change while the game
		// runs.
		for (int i = 0; i < numShields; i++) {
			shieldAc [i].unseen = false;
			shieldAc [i].halo.SetActive (shieldAc [i].unseen);
		}
	}

	private int totalAchievementsComplete() {
		// lowest shield determines
		int min = rankValueToBandIndex (shieldAc [0], shieldAc [0].rankValue);
		// The loop covers shields 0 to 4 and leaves out the Achiever itself. Example: band indices
		// 3, 1, 4, 2 and 5 give 1.
		for (int i = 1; i < numShields - 1; i++) {
			int thisVal = rankValueToBandIndex (shieldAc [i], shieldAc [i].rankValue);
			min = Mathf.Min (min, thisVal);
		}
		return min;
	}

	private int totalLevelsComplete() {
		int sum = 0;
		// Sums completed levels across every pack to get the live Solver count.
		foreach (Pack p in GM.instance.packs) {
			sum += p.getNumLevelsCompleted ();
		}
		return sum;
	}

	private void updateShields() {
		for (int i = 0; i < numShields; i++) {
			int bandIndex = rankValueToBandIndex (shieldAc [i], shieldAc [i].rankValue);
			// Shields still in band 0 are hidden, so a category appears only once its value
			// reaches its second threshold.
			if (bandIndex == 0) {
				shields [i].SetActive (false);
				continue;
			}
			shields [i].SetActive (true);
			setStars (shieldAc [i], bandIndex);
			setNumberTextValue (shieldAc [i], bandIndex);
			setBannerRankTitle(shieldAc[i], bandIndex);
			setShieldIcon (shieldAc [i], i);
			shieldAc [i].sparkleIcon.SetActive (false);
			shieldAc [i].halo.SetActive (shieldAc [i].unseen);

			shieldAc [i].rankExplainedPanel.SetActive(false);
			shieldAc [i].nextRankExplainedPanel.SetActive(false);
		}
	}

	/// <summary>
	/// Grants every rank from 1 up to the current band for each category. Example: Hinter at 60 is
	/// band 3 and sends AMATEUR, NOVICE and TRAINEE HINTER.
	/// </summary>
	public void sendAllAchievements() {
		for (int catIter = 0; catIter < shieldAc.Length; catIter++) {
			int val = shieldAc [catIter].rankValue;
			int index = rankValueToBandIndex (shieldAc [catIter], val);
			for (int rankIter = 1; rankIter <= index; rankIter++) {
				string achievementText = Rank [rankIter] + " " + Category [catIter];
				GM.print ("Initial achievement " + achievementText);
				CloudAchievement.giveCloudAchievement (achievementText);
			}
		}
	}
		
	/// <summary>
	/// Adds 1 to a category, or a larger step in testing mode, and handles any band change.
	/// Example: Knotter at 4 is band 1; adding 1 gives 5, band 2, so the shield is flagged unseen,
	/// NOVICE KNOTTER pops up and ranks 1 and 2 are granted.
	/// </summary>
	public void incrementAchievementValue(int id) {
		int[] inc = {9, 2, 9, 2, 400, 1};
		int incAmount = testing ? inc [id] : 1;
		int originalValue = shieldAc [id].rankValue;
		int originalBandNum = rankValueToBandIndex (shieldAc [id], originalValue);
		int newValue = incAmount + shieldAc [id].rankValue;
		int newBandIndex = rankValueToBandIndex (shieldAc [id], newValue);
		shieldAc [id].rankValue = newValue;
		// The value is stored even when no band changes, so counts between thresholds persist.
		storeValueInPref (id, newValue);
		if (originalBandNum != newBandIndex) {
			string descriptor = Rank [newBandIndex] + " " + Category [id];
			shieldAc [id].unseen = true;
			shieldAc [id].halo.SetActive (shieldAc [id].unseen);
			popUpNotificationPanel (id, descriptor);
			// All ranks up to the new one are granted, not just the newest, so a skipped band is
			// still awarded.
			for (int iter = 1; iter <= newBandIndex; iter++) {
				string achievementText = Rank [iter] + " " + Category [id];
				CloudAchievement.giveCloudAchievement (achievementText);
			}
		}
		// the achiever category (index=5) has its value determined by the other shields
		int originalTotal = shieldAc [5].rankValue;
		// The halo lights only when the minimum band across the other shields moves; no
		// notification is shown for this category.
		int totalAchievement = totalAchievementsComplete();
		if (originalTotal != totalAchievement) {
			shieldAc [5].unseen = true;
			shieldAc [5].halo.SetActive (true);
			for (int iter = 1; iter <= totalAchievement; iter++) {
				string achievementText = Rank [iter] + " " + Category [5];
				CloudAchievement.giveCloudAchievement (achievementText);
			}
		}
		shieldAc [5].rankValue = totalAchievement;
		storeValueInPref (5, totalAchievement);
		updateAllTestingScreenValues ();
	}

	/// <summary>
	/// Writes the same key to PlayerPrefs and cloud storage, matching the keys
	/// initialiseShieldValues reads back; ids outside 0 to 5 write nothing.
	/// </summary>
	public void storeValueInPref(int id, int value) {
		switch (id) {
		case 0:
			PlayerPrefs.SetInt ("Achievement Solver", value);
			NPBinding.CloudServices.SetLong ("Achievement Solver", value);
			break;
		case 1:
			PlayerPrefs.SetInt ("Achievement Knotter", value);
			NPBinding.CloudServices.SetLong("Achievement Knotter", value);
			break;
		case 2:
			PlayerPrefs.SetInt ("Achievement Hinter", value);
			NPBinding.CloudServices.SetLong("Achievement Hinter", value);
			break;
		case 3:
			PlayerPrefs.SetInt ("Achievement Seeker", value);
			NPBinding.CloudServices.SetLong("Achievement Seeker", value);
			break;
		case 4:
			PlayerPrefs.SetInt ("Achievement Logger", value);
			NPBinding.CloudServices.SetLong("Achievement Logger", value);
			break;
		case 5:
			PlayerPrefs.SetInt ("Achievement Achiever", value);
			NPBinding.CloudServices.SetLong("Achievement Achiever", value);
			break;
		default:
			break;
		}
	}

	public void updateAllTestingScreenValues() {
		for (int i = 0; i < numShields; i++) {
			int val = shieldAc [i].rankValue;
			int index = rankValueToBandIndex (shieldAc [i], val);
			// Clamped to the top band so a maxed-out shield shows its own last threshold as the
			// next value instead of reading past the array.
			index = Mathf.Min (numRanks - 1, index + 1);
			int nextVal = shieldAc [i].rankBands [index];
			updateTestingValue (i, shieldAc[i].rankValue, nextVal);
		}
	}

	public void updateTestingValue(int id, int value, int nextBandVal) {
		Text textComponent = null;
		switch (id) {
		case 0:
			if (testingButtonSolver) {
				textComponent = testingButtonSolver.GetComponent<Text> ();
			}
			break;
		case 1:
			if (testingButtonKnotter) {
				textComponent = testingButtonKnotter.GetComponent<Text> ();
			}
			break;
		case 2:
			if (testingButtonHinter) {
				textComponent = testingButtonHinter.GetComponent<Text> ();
			}
			break;
		case 3:
			if (testingButtonSeeker) {
				textComponent = testingButtonSeeker.GetComponent<Text> ();
			}
			break;
		case 4:
			if (testingButtonLogger) {
				textComponent = testingButtonLogger.GetComponent<Text> ();
			}
			break;
		case 5:
			if (testingButtonAchiever) {
				textComponent = testingButtonAchiever.GetComponent<Text> ();
			}
			break;
		default:
			break;
		}
		if (textComponent == null) {
			return;
		}
		// Shows the current value in magenta above the next threshold in blue, using Unity rich
		// text.
		textComponent.text = "<color=magenta>" + value.ToString () + "</color>" + 
			"\n<color=blue>" + nextBandVal.ToString () + "</color>";
	}

	/// <summary>
	/// Scans all eight thresholds and keeps the last one not above value, which for ascending bands
	/// is the highest rank reached. Example: Solver bands with value 60 pass 0, 10 and 50, giving
	/// 2; any value below 0 gives 0.
	/// </summary>
	private int rankValueToBandIndex(AchievementContents ac, int value) {
		int result = 0;
		for (int iter = 0; iter < numRanks; iter++) {
			if (value >= ac.rankBands [iter]) {
				result = iter;
			}
		}
		return result;
	}

	private void setStars(AchievementContents ac, int index) {
		for (int i = 0; i < numRanks; i++) {
			ac.starsArray [i].SetActive (false);
		}
		// Only the star object for the current band stays visible; starsArray needs at least
		// numRanks entries.
		ac.starsArray [index].SetActive (true);
	}

	private void setNumberTextValue(AchievementContents ac, int index) {
		Text textComponent = ac.rankNumberText.GetComponent<Text> ();
		textComponent.fontSize = 72;
		// Shows the threshold of the current band, not the raw value; four-digit thresholds such
		// as Logger's 1000 get the smaller size.
		textComponent.fontSize = ac.rankBands [index] < 1000 ? 72 : 60;
		textComponent.text = ac.rankBands[index].ToString();
	}

	private void setBannerRankTitle(AchievementContents ac, int index) {
		// Band 0 has no rank image; updateShields never reaches this with 0 because it hides those
		// shields first.
		if (index == 0) {
			return;
		}
		Image imageComponent = ac.rankImage.GetComponent<Image> ();
		imageComponent.sprite = rankImages [index];
	}
	private void setShieldIcon(AchievementContents ac, int index) {
		Image imageComponent = ac.iconImage.GetComponent<Image> ();
		imageComponent.sprite = iconImages [index];
	}

	private void setBannerTitle(AchievementContents ac, int index) {
		Image imageComponent = ac.titleImage.GetComponent<Image> ();
		imageComponent.sprite = titleImages [index];
	}

	// public for the anchor listener
	public void expandToCentre(string num) {
		int id;
		if (!int.TryParse (num, out id)) {
			return;
		}
		// Both buttons stay hidden during the tween so it cannot be started twice; only the return
		// button comes back on completion.
		shieldAc [id].shieldButton.SetActive (false);
		shieldAc [id].returnButton.SetActive (false);
		RectTransform rt = shieldAc [id].transform.gameObject.GetComponent<RectTransform> ();
		float x = shieldAc [id].xOffsetToCentre;
		float y = shieldAc [id].yOffsetToCentre;
		// Starts at the grid slot at scale 0.4, matching resetShieldPositions, and grows to 0.75
		// at the panel centre.
		rt.anchoredPosition = new Vector2 (x, y);
		rt.localScale = new Vector2 (0.4f, 0.4f);
		rt.DOAnchorPos (Vector2.zero, timeToAnimateToCentre).SetEase (Ease.OutBack);
		rt.DOScale (0.75f, timeToAnimateToCentre).SetEase (Ease.OutBack).OnComplete (() => {
			shieldAc [id].shieldButton.SetActive (false);
			shieldAc [id].returnButton.SetActive (true);
		});
		panelMask.SetActive (true);
		// Moving the mask and then the shield to last sibling draws the mask over the other
		// shields and this shield over the mask.
		panelMask.transform.SetAsLastSibling ();
		shields [id].transform.SetAsLastSibling ();

		shieldAc[id].rankExplainedPanel.SetActive(true);
		shieldAc[id].nextRankExplainedPanel.SetActive(true);
		shieldAc [id].sparkleIcon.SetActive (true);
		showExplanations(id);
	}

	// public for the anchor listener
	public void returnToShield(string num) {
		int id;
		if (!int.TryParse (num, out id)) {
			return;
		}
		shieldAc [id].shieldButton.SetActive (false);
		shieldAc [id].returnButton.SetActive (false);
		RectTransform rt = shieldAc [id].transform.gameObject.GetComponent<RectTransform> ();
		float x = shieldAc [id].xOffsetToCentre;
		float y = shieldAc [id].yOffsetToCentre;
		// Mirror of expandToCentre: from the centre at 0.75 back to the grid slot at 0.4, using
		// the shorter return time.
		rt.anchoredPosition = Vector2.zero;
		rt.localScale = new Vector2 (0.75f, 0.75f);
		rt.DOAnchorPos (new Vector2 (x, y), timeToAnimateBackToShield).SetEase (Ease.OutQuad);
		rt.DOScale (0.4f, timeToAnimateBackToShield).SetEase (Ease.OutQuad).OnComplete (() => {
			shieldAc [id].shieldButton.SetActive (true);
			shieldAc [id].returnButton.SetActive (false);
		});
		shieldAc [id].sparkleIcon.SetActive (false);
		panelMask.SetActive (false);
		// Closing an expanded shield counts as viewing it, so its halo goes off.
		shieldAc [id].unseen = false;
		shieldAc [id].halo.SetActive (shieldAc [id].unseen);
		animateExplanationPanelsBackwards(id);
	}

	private void resetShieldPositions() {
		// Snaps every shield to its grid slot in its resting state without animation, undoing any
		// expansion left open.
		for (int i = 0; i < numShields; i++) {
			RectTransform rt = shieldAc [i].transform.gameObject.GetComponent<RectTransform> ();
			float x = shieldAc [i].xOffsetToCentre;
			float y = shieldAc [i].yOffsetToCentre;
			rt.anchoredPosition = new Vector2 (x, y);
			rt.localScale = new Vector2 (0.4f, 0.4f);
			shieldAc [i].shieldButton.SetActive (true);
			shieldAc [i].returnButton.SetActive (false);
			shieldAc [i].sparkleIcon.SetActive (false);
			panelMask.SetActive (false);
		}
	}
	private void showExplanations(int i) {
		Text rankText = shieldAc [i].rankExplained.GetComponent<Text> ();
		Text nextRankText = shieldAc [i].nextRankExplained.GetComponent<Text> ();
		// get next int value to change text that shows for each shield
		int currRankInt = rankValueToBandIndex (shieldAc [i], shieldAc [i].rankValue);
		// Clamped so the top band uses its own threshold as the next one.
		int nextRankInt = Mathf.Min (numRanks - 1, currRankInt + 1);

		int currVal = shieldAc [i].rankBands [currRankInt];
		int nextVal = shieldAc [i].rankBands [nextRankInt];
		float rankWidth = 100;
		float nextRankWidth = 100;
		// Remaining count to the next rank. Example: Solver at 60 is band 2, currVal 50 and
		// nextVal 150, so the texts read 50 LEVELS and 90 MORE LEVELS.
		int min = nextVal - shieldAc [i].rankValue;
		switch (shieldAc [i].AchievementID) {
		case 0: // Solver
			// Panel widths are fixed per category and text rather than measured from the text.
			rankWidth = 540;
			nextRankWidth = 500;
			rankText.text = "AWARDED FOR COMPLETING " + currVal + " LEVEL" + (currVal == 1 ? "" : "S"); 
			nextRankText.text = "NEXT RANK AFTER " + min + " MORE LEVEL" + (min == 1 ? "" : "S"); 
			break;
		case 1: // Knotter
			rankWidth = 500;
			nextRankWidth = 490;
			rankText.text = "AWARDED FOR COMPLETING " + currVal + " PACK" + (currVal == 1 ? "" : "S"); 
			nextRankText.text = "NEXT RANK AFTER " + min + " MORE PACK" + (min == 1 ? "" : "S"); 
			break;
		case 2: // Hinter
			rankWidth = 420;
			nextRankWidth = 480;
			rankText.text = "AWARDED FOR USING " + currVal + " HINT" + (currVal == 1 ? "" : "S"); 
			nextRankText.text = "NEXT RANK AFTER " + min +" MORE HINT" + (min == 1 ? "" : "S"); 
			break;
		case 3: // Seeker
			rankWidth = 550;
			nextRankWidth = 500;
			rankText.text = "AWARDED FOR FINDING " + currVal + " SECRET HINT" + (currVal == 1 ? "" : "S"); 
			nextRankText.text = "NEXT RANK AFTER " + min +" MORE HINT" + (min == 1 ? "" : "S"); 
			break;
		case 4: // Logger
			rankWidth = 550;
			nextRankWidth = 550;
			rankText.text = "AWARDED FOR ENTERING " + currVal + " NUMBER" + (currVal == 1 ? "" : "S"); 
			nextRankText.text = "NEXT RANK AFTER " + min + " MORE NUMBER" + (min == 1 ? "" : "S"); 
			break;
		case 5: // Achiever
			rankWidth = 590;
			nextRankWidth = 320;
			rankText.text = "GAINED " + currVal + " STAR" + (currVal == 1 ? "" : "S") + " IN ALL OTHER ACHIEVEMENTS";
			nextRankText.text = "NEXT RANK AT " + nextVal + " STARS";
			break;
		default:
			rankText.text = "";
			nextRankText.text = "";
			break;
		}

		// At the top band min is zero or negative, so the next-rank text is replaced.
		if (currRankInt == numRanks - 1) {
			nextRankWidth = 360; // the words "maximum reached" take less space
			nextRankText.text = "MAXIMUM RANK ACHIEVED";
		}
		RectTransform RT1 = shieldAc[i].rankExplainedPanel.transform.GetComponent<RectTransform> ();
		RT1.sizeDelta = new Vector2 (rankWidth, RT1.sizeDelta.y);
		// Both panels pop in from zero scale over the same time as the shield expansion.
		RT1.localScale = Vector2.zero;
		RT1.DOScale (1f, timeToAnimateToCentre).SetEase (Ease.OutBack);

		RectTransform RT2 = shieldAc[i].nextRankExplainedPanel.transform.GetComponent<RectTransform> ();
		RT2.sizeDelta = new Vector2 (nextRankWidth, RT1.sizeDelta.y);
		RT2.localScale = Vector2.zero;
		RT2.DOScale (1f, timeToAnimateToCentre).SetEase (Ease.OutBack);
	}

	private void animateExplanationPanelsBackwards(int i) {
		RectTransform rt1 = shieldAc [i].rankExplainedPanel.transform.GetComponent<RectTransform>();
		rt1.localScale = new Vector2 (1f, 1f);
		rt1.DOScale (0f, timeToAnimateBackToShield).SetEase (Ease.Linear);
		RectTransform rt2 = shieldAc [i].nextRankExplainedPanel.transform.GetComponent<RectTransform>();
		rt2.localScale = new Vector2 (1f, 1f);
		// Panels are deactivated only after the shrink finishes, so they stay visible while
		// animating.
		rt2.DOScale (0f, timeToAnimateBackToShield).SetEase (Ease.Linear).OnComplete (() => {
			shieldAc[i].rankExplainedPanel.SetActive(false);
			shieldAc[i].nextRankExplainedPanel.SetActive(false);
		});
	}

	private void markAllAsSeen() {
		for (int i = 0; i < numShields; i++) {
			shieldAc [i].unseen = false;
			shieldAc [i].halo.SetActive (shieldAc [i].unseen);
		}
	}

	public void openPanel()
	{
		// Does nothing unless the main menu is active. Shields are refreshed and reset before the
		// modal shows, opening clears the new-achievement glow, and the panel scales up from zero
		// after a 0.2 second delay.
		if (!isGameAtMainMenu ()) {
			return;
		}
		updateShields ();
		resetShieldPositions ();
		panelMask.SetActive (false);	
		achievementPanelRect.anchoredPosition = new Vector2 (0, 0);
		achievementPanelRect.localScale = Vector3.zero;
		flagNewAchievement = false;
		setGlowingAchievementButtonState ();
		modalCanvas.SetActive (true);
		achievementPanelRect.DOScale (1, 0.55f).SetEase (Ease.OutBack).SetDelay(0.2f);
	}

	public void closePanel()
	{
		achievementPanelRect.DOScale (0.1f, 0.25f).SetEase (Ease.Linear);
		// The modal is deactivated only when the scale-to-zero tween completes, while shields are
		// reset and all halos cleared at once.
		achievementPanelRect.DOScale (0f, 0.25f).SetEase (Ease.Linear).OnComplete(()=>{
			modalCanvas.SetActive(false);
		});
		resetShieldPositions ();
		markAllAsSeen ();
	}

	public void setGlowingAchievementButtonState()
	{
		// Does nothing when no MenuHandler or glow object is found.
		MenuHandler menuHandler = FindObjectOfType(typeof(MenuHandler)) as MenuHandler;
		if (menuHandler != null) {
			GameObject achievementButt = menuHandler.glowyAchievementGO;
			if (achievementButt != null) {
				achievementButt.SetActive (flagNewAchievement);
			}
		}
	}

	public void resetNotificationPanelPos() {
		// Puts the notification back at its hidden offset of -85 and allows the next one;
		// popUpNotificationPanel ends at the same offset.
		RectTransform rt = notificationPanel.GetComponent<RectTransform> ();
		rt.anchoredPosition = new Vector2 (0, -85f);
		notificationReady = true;
	}

	// attached to the game functionality
	public void popUpNotificationPanel(int id, string rankString) {
		if (!notificationReady) {
			return;
		}
		Image imageComponent = notificationIcon.GetComponent<Image> ();
		imageComponent.sprite = iconImages [id];
		Text textComponent = notificationRank.GetComponent<Text> ();
		textComponent.text = rankString;
		RectTransform rt = notificationPanel.GetComponent<RectTransform> ();
		Sequence seq = DOTween.Sequence();
		// Slides in over 0.5s, waits notificationHangTime, then slides out over 0.5s, about four
		// seconds in all, after which notifications are allowed again.
		seq.Append (rt.DOAnchorPos(Vector2.zero, 0.5f).SetEase(Ease.OutQuad));
		seq.Append (rt.DOAnchorPos(new Vector2 (0, -85), 0.5f).SetEase(Ease.InQuad).SetDelay(notificationHangTime).OnComplete(()=>{
			notificationReady = true;
		}));
		seq.Play ();
		// Set right after the sequence starts; the glow flag stays on until openPanel clears it.
		notificationReady = false;
		flagNewAchievement = true;
		setGlowingAchievementButtonState ();
	}
}
