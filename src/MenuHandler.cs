/*
 * Drives the main menu's pack screen and the item grants around it. Awake caches the dialogue
 * panel and the achievement handler. Start first reopens the current pack if a level was in
 * progress, then applies one-time grants when the stored "whats new" value is below the release
 * version, and finally awards pack-completion rewards or tops up keys. startLevel either opens an
 * owned pack in the submenu or offers a key-spend unlock through a dialog whose callback runs
 * unlockPack. Item balances come from Soomla StoreInventory, and reward flags persist in
 * PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.Collections.Generic;
using Soomla.Store;

	
public class MenuHandler : MonoBehaviour {
	
	public Canvas subMenu;
	public Canvas mainMenu;
	public GameObject glowyAchievementGO;
	public Button achievementButton;
	public Button gameServicesButton;
	
	
	/// <summary>
	/// Key ceiling used by topupKeys, reduced by the keys still owed for opened but unfinished
	/// packs.
	/// </summary>
	const int maxKeys = 4;
	
	SubmenuLayout sml;
	
	Dialogue dialoguePanel;
	AchievementHandler ah;
	
	int releaseVersion;
	
	void Awake() {
		
		releaseVersion = GM.getVersion();

		dialoguePanel = Dialogue.Instance();
		
		ah = (AchievementHandler)FindObjectOfType(typeof(AchievementHandler));
		// The glow state, panel reset and button listener are set up only when an
		// AchievementHandler is found in the scene.
		if(ah != null) {
			ah.setGlowingAchievementButtonState();
			ah.resetNotificationPanelPos();
				
			achievementButton.onClick.AddListener(()=>{ ah.openPanel(); });
		}
	}
	
	public void Start()
	{
		sml = GetComponent<SubmenuLayout>();
		// A currentLevel of -1 means no level is open; otherwise the menu goes straight back to
		// that pack's submenu.
		if(GM.instance.currentPack != null && GM.instance.currentLevel != -1)
			startLevel(GM.instance.currentPack.id);
		
		GM.print("Release val "+PlayerPrefs.GetInt("whats new", 0));
		// Runs once per release, because the stored value is raised to releaseVersion before the
		// grants. Later launches therefore skip this block.
		if(PlayerPrefs.GetInt("whats new", 0) < releaseVersion)
		{
			// Only saves whose stored value is below 2 get the level fix on pack index 17.
			if(PlayerPrefs.GetInt("whats new", 0) < 2)  //fix coded ni pack 18 
			{
				GM.instance.packs[17].fixCarrickBendLevel18();
			}
			
			PlayerPrefs.SetInt("whats new", releaseVersion);
			updatedVersion();
			whatsNewText();
			
		}
		// If completion rewards already added keys, topupKeys ran inside that call and is not
		// repeated here.
		if (!giveKeysForCompletedLevels()) //if no kys alread given..
		{
			topupKeys ();
		}
	}
	
	
	public bool giveKeysForCompletedLevels() 
	{
		bool gaveKey = false;
		bool checkForKeys = false;
		
		foreach (Pack packsInfo in GM.instance.packs) {
			
			// Each completed pack is rewarded once. Its per-title flag is set after the analytics
			// event and the achievement increment.
			if(packsInfo.isPackComplete() &&
			   PlayerPrefs.GetInt("reward given for pack " + packsInfo.title, 0) == 0) {
				
				
				
				//analytics event
				Dictionary<string, object> packCompleteData = new Dictionary<string, object>();
				packCompleteData.Add(packsInfo.title, packsInfo.averageDifficulty);
				Analytics.CustomEvent("Pack complete", packCompleteData);
				
				
				//SOOMLA check Achievement progress
				ah.incrementAchievementValue(1);
				
				PlayerPrefs.SetInt("reward given for pack " + packsInfo.title, 1);
				checkForKeys = true;
			}
		}
		// One grant covers all newly completed packs: keys if topupKeys adds any, otherwise 5
		// hints.
		if(checkForKeys)
		{
			int numKeysAdded = topupKeys();
			if(numKeysAdded > 0) {
				gaveKey = true;
				dialoguePanel.Info("<b>Well done!</b>\n\nYou've gained a key for solving every level!", true, 430, 280, "OK", null, -1);
			} else {
				StoreInventory.GiveItem("Hints", 5);
				dialoguePanel.Info("<b>Well done!</b>\n\nYou've gained 5 hints for solving every level!", true, 430, 280, "OK", null, -1);
			}
		}
		return gaveKey;
	}
	
	int topupKeys() // return amount added!
	{
		// For example, with 2 unlocked and 4 complete, opened is 5, completed is 4 and owed is 1,
		// so 0 keys held gives 4-0-1=3 keys. The min and max keep owed at zero or above. A zero or
		// negative result gives nothing but is still returned.
		int opened = 3 + GM.instance.numPacksUnlocked();
		int completed = System.Math.Min(opened, GM.instance.numPacksComplete());
		int owed = System.Math.Max (0,opened - completed );
		int numKeys = StoreInventory.GetItemBalance("Pack Keys");
		
		int keysthisTime = maxKeys - numKeys - owed;
		GM.print ("opened:"+opened+" completed:"+completed+" numKeys:"+numKeys+" owed:"+keysthisTime);
		
		if(keysthisTime > 0) //only if owed, give it
		{
			GM.print ("keys owed "+keysthisTime);
			StoreInventory.GiveItem("Pack Keys", keysthisTime);
		}
		return keysthisTime;
	}
	
	/// <summary>
	/// One-time update grants. Anyone with an unlocked pack or a held key gets the no-adverts item,
	/// plus 25, 50 or 75 hints (at totals of 1, 10 and 15) if they hold under 75 hints. Everyone
	/// else with under 75 hints gets 10.
	/// </summary>
	void updatedVersion() {
		int opened = GM.instance.numPacksUnlocked();
		int numHints = StoreInventory.GetItemBalance("Hints");
		int numKeys = StoreInventory.GetItemBalance("Pack Keys");
		
		int allKeys = opened + numKeys;
		
		if(allKeys > 0) {
			StoreInventory.GiveItem("com.obvavex.numberknot.noadverts", 1);
			
			if(numHints < 75) {
				StoreInventory.GiveItem("Hints", 25);
				
				if(allKeys >= 10) {
					StoreInventory.GiveItem("Hints", 25);
				}
				if(allKeys >= 15) {
					StoreInventory.GiveItem("Hints", 25);
				}
			}
		} else if(numHints < 75) {
			StoreInventory.GiveItem("Hints", 10);
		}
		
		topupKeys();
		
		// Marks already-complete packs as rewarded, so giveKeysForCompletedLevels, which runs next
		// in Start, does not reward them again.
		foreach(Pack packsInfo in GM.instance.packs) {
			if(packsInfo.isPackComplete()) {
				PlayerPrefs.SetInt("reward given for pack " + packsInfo.title, 1);
			}
		}
	}
	
	
	
	void whatsNewText()
	{
		
		//added another 300 levels (30 packs)
		dialoguePanel.Info ("<b>What's New</b>" +
		                    "\n\nAnother 300 licenced Hidato puzzles!" +
		                    "<size=10>\n\n</size>" +
		                    "Hidato only have one solution" +
		                    "<size=10>\n\n</size>" +
		                    "Now more than 1500 levels!" +
		                    "<size=10>\n\n</size>",false, 580, 340, "OK", null, -1);
	}
	
	
	public void startLevel(int packNumber) {
		
		string inAppSKU = GM.instance.packs[packNumber].buyCode;
		
		// buyCode doubles as a status. "free" or a positive balance opens the pack and "soon"
		// shows a notice. Any other code offers a key unlock if affordable, and otherwise explains
		// how to earn keys.
		if(inAppSKU == "free" || StoreInventory.GetItemBalance(inAppSKU) > 0) {
			GM.instance.currentPack = GM.instance.packs[packNumber];
			
			GM.print("Open pack "+packNumber+" called "+GM.instance.currentPack.title
			         +" containing "+GM.instance.currentPack.numLevels+" levels.");
			
			subMenu.gameObject.SetActive(true);
			mainMenu.gameObject.SetActive(false);
			
			sml.launch();
		} else if(inAppSKU == "soon") {
			dialoguePanel.Info("This pack coming soon!", true, 300, 150, "OK", null, -1);
		} else if(StoreInventory.CanAfford(inAppSKU)) {
			
			int unlockDifficulty = GM.instance.packs[packNumber].averageDifficulty;
			// Casting averageDifficulty to DifficultyType prints the enum name, so 3 shows "Hard".
			// The same number is passed as the dialog's last argument.
			dialoguePanel.Choice("<b><size=40>" + GM.instance.packs[packNumber].title + "</size></b>" +
			                     "<size=15>\n\n</size>" +
			                     "       " + (DifficultyButtonHandler.DifficultyType)unlockDifficulty + " difficulty" + 
			                     "<size=20>\n\n</size>" +
			                     "Spend a key to unlock this pack?",
			                     () => { unlockPack(packNumber); }, true, 510, 300, "OK", "CANCEL", unlockDifficulty);
		} else {
			dialoguePanel.Info("You have no keys!" +
			                   "<size=20>\n\n</size>" +
			                   "Complete a pack to earn a key and unlock a new pack.", true, 470, 260, "OK", null, -1);
		}
	}
	
	void unlockPack(int packNumber) {
		GM.instance.currentLevel = -1;
		string inAppSKU = GM.instance.packs[packNumber].buyCode;
		// BuyItem spends the purchase through Soomla. The SKU is also recorded as "unlocked" in
		// PlayerPrefs and in cloud services.
		StoreInventory.BuyItem(inAppSKU);
		
		PlayerPrefs.SetString(inAppSKU, "unlocked");
		NPBinding.CloudServices.SetString (inAppSKU, "unlocked");

		packUnlock (packNumber);
	}
	
	//if in app sku already purchased eg restore purchase on commodity
	public void packUnlock (int packNumber){
		
		// Swaps the pack button from buy to play, then redraws its difficulty badge solid through
		// the DifficultyButtonHandler on this object.
		GM.instance.packs[packNumber].buttonContent.buyButtonGO.SetActive(false);
		GM.instance.packs[packNumber].buttonContent.playButtonGO.SetActive(true);
		
		DifficultyButtonHandler dbh = GetComponent<DifficultyButtonHandler>();
		DifficultyButtonContents dbc = GM.instance.packs[packNumber].buttonContent.GetComponentInChildren<DifficultyButtonContents>();
		
		//change button skin
		dbh.setDifficultyColor(dbc, true);
	}	

	public void explainKeysPopup() {
		dialoguePanel.Info ("<b><size=36>Keys</size></b>" +
		                    "<size=20>\n\n</size>" +
		                    "Earn keys by completing packs." +
		                    "\nSpend them to unlock new packs in any order." +
		                    "<size=20>\n\n</size>" +
		                    "Check the difficulty before unlocking!"
		                    +"\n\n",true, 640, 400, "OK", null, 0);
	}
	
	public void explainHintsPopup() {
		dialoguePanel.Info ("<b><size=36>Hints</size></b>" +
		                    "<size=20>\n\n</size>" +
		                    "Hints can help when you are stuck by filling in numbers." +
		                    "<size=20>\n\n</size>" +
		                    "Buy them from the Store, or earn them by watching an advert.",true, 560, 380, "OK", null, -1);
	}
	
	public void gainHints() {
		showAdForHintFromStore();
	}
	
	public void showAdForHintFromStore() {
		Adverts.tryRewardedAdvert();
	}
}
