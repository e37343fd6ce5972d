/*
 * Handles submenu navigation. The back path refreshes MenuLayout, clears the current pack and
 * level, swaps the canvases, resets the achievement button and eggs, and may ask for a rating.
 * Choosing a tile sets the current level and loads the levels scene additively.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class SubmenuHandler : MonoBehaviour {

	public Canvas submenuCanvas, mainMenuCanvas;
	StorePageHandler sph;
	Dialogue dialoguePanel;

	void Awake () {
		dialoguePanel = Dialogue.Instance ();
		sph = gameObject.GetComponent <StorePageHandler> ();
	}
	
	[System.Diagnostics.Conditional("UNITY_ANDROID")]
	void Update () {
		// Escape, which Unity also reports for the Android back key, leaves the submenu if it is
		// open and otherwise quits.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (submenuCanvas.gameObject.activeSelf) {
				backButtonHandler();
			} else {
				Application.Quit();
			}
		}
	} 

	// sets dot + and - for glowing achievements menu button
	public void updateAchievementButton (){
		AchievementHandler ah = FindObjectOfType(typeof(AchievementHandler)) as AchievementHandler;
		if (ah != null) {
			ah.setGlowingAchievementButtonState ();
			ah.resetNotificationPanelPos ();
		}
	}
	
	public void backButtonHandler() {
		MenuLayout ml = GetComponent<MenuLayout> ();
		ml.updateMenu ();
		// With no current pack, MenuLayout skips its scroll-to-pack step, and -1 makes
		// SubmenuLayout start at page 0.
		GM.instance.currentPack = null;
		GM.instance.currentLevel = -1;
		submenuCanvas.gameObject.SetActive(false);
		mainMenuCanvas.gameObject.SetActive(true);
		updateAchievementButton ();
		// set up eggs again in case of overwrite when leaving submenu
		EasterEggHandler eeh = GetComponent<EasterEggHandler>();
		eeh.initialiseEggs();
		
		// Two prompts at most: the first appears when exactly one pack is complete, and the second
		// appears at five only if the first was already shown.
		if (PlayerPrefs.GetInt ("Rated", 0) == 0 && PlayerPrefs.GetInt ("Rate request", 0) < 2) {		// did not set rate in the app and has not been asked twice 
			int totalCompleteProgress = GM.instance.numPacksComplete();
			if (totalCompleteProgress == 1) {
				if (PlayerPrefs.GetInt ("Rate request", 0) == 0) {		// have not yet asked
					PlayerPrefs.SetInt ("Rate request", 1);
					dialoguePanel.Choice ("Would you like to rate the game?", sph.rateUs, false, 380, 210, "OK", "CANCEL");
				}
			} else if (totalCompleteProgress == 5) {
				if (PlayerPrefs.GetInt ("Rate request") == 1) {			// have asked at 1 but not at 5
					PlayerPrefs.SetInt ("Rate request", 2);
					dialoguePanel.Choice ("Would you like to rate the game?", sph.rateUs, false, 350, 200, "OK", "CANCEL");
				}
			}
		}
	}
	
	public void tileSelection (SubmenuTileContents tileContents) {
		
		GM.print("Chosen level " + tileContents.levelId);
		GM.instance.currentLevel = tileContents.levelId;
		
		// Additive loading keeps the menu scene loaded under the levels scene.
		SceneManager.LoadScene("levels", LoadSceneMode.Additive);
	}
}
