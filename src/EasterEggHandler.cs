using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.Collections.Generic;
using Soomla.Store;

public class EasterEggHandler : MonoBehaviour {

	public GameObject[] hotSpotLocations; //list of all locations where hotspot can be placed
	/// <summary>
	/// Sentinels saved in PlayerPrefs in place of real indices, which are 0 or more. -2 means
	/// today's egg is claimed; -1 means pick a new spot.
	/// </summary>
	enum EggStatus { CLAIMED = -2, READY_FOR_NEW = -1 };
	public GameObject[] easterEggPrefabs;
	public GameObject timeRemaining;
	public GameObject scrollContents;
	
	private GameObject[] pagesGO;
	private GameObject easterEggButton;
	private GameObject chosenHotSpotPage; 
	private GameObject chosenHotSpot; //stores random GameObject from container page

	private int neverClaimed;
	private const int numPackPages = 5;
	private const int numFixedPages = 4;
	private bool useTestingTimer;

	EasterEggButtonContents ebc;

	AchievementHandler ah;

	
	public void Awake() {
	

		ah = (AchievementHandler)FindObjectOfType (typeof(AchievementHandler));

		//instantiate hotSpot
		if(hotSpotLocations.Length == 0) {
			GM.error("hotSpotLocations array is empty");
		}
		if(easterEggPrefabs.Length == 0) {
			GM.error("easterEggPrefabs array is empty");
		}
		//instatiate hotspot pages and store them abstractly
		pagesGO = new GameObject[numPackPages + numFixedPages]; //five packs less some that don't need eggging
		useTestingTimer = false;
		
		// Only the first prefab is used. One button instance is reused and moved to each new spot.
		easterEggButton = Instantiate(easterEggPrefabs[0]);
		easterEggButton.SetActive(false);
		ebc = easterEggButton.GetComponent<EasterEggButtonContents>();
		// The listener is added once here, so calling initialiseEggs again does not stack claim
		// handlers.
		ebc.button.onClick.AddListener(claimEasterEggHint);

	}
	
	public void Start() {
		initialiseEggs();
	}
	
	public void initialiseEggs()  {
		
		//check for first awareness if player has ever got an egg
		neverClaimed = PlayerPrefs.GetInt("egg_neverClaimed", 1);//assume true if variable doesn't exist awareness if player has ever got an egg
		
		//fetch last saved values 
		int savedPageIndex = PlayerPrefs.GetInt("egg_pageIndex", -1); //whichs scollview container was chosen
		int savedHotSpotIndex = PlayerPrefs.GetInt("egg_hotSpotIndex", -1); //which button within chosen container
		
		//collect all scroll pages
		initialisePages();
		
		//initialise time countdown
		if(useTestingTimer){
			Countdown.initialise("eggs", 1, Countdown.StartTime.now);
		}else{
			Countdown.initialise("eggs", 1441, Countdown.StartTime.midnight);
		}
		
		
		//reset egg position if timer elapsed
		if(Countdown.isElapsed("eggs")) {
			//analytics event -  have opened level, never claimed egg?, Timer up -
			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("Never claimed", PlayerPrefs.GetInt("egg_neverClaimed", 0));
			Analytics.CustomEvent("Eggs", data);
			//if time is elapsed, finish hotspot existence. will be recreated when called eg new level reopened
			if(useTestingTimer) {
				Countdown.reset("eggs", Countdown.StartTime.now);
			}else{
			
				Countdown.reset("eggs", Countdown.StartTime.midnight);
			}
			savedPageIndex = (int)EggStatus.READY_FOR_NEW;
			savedHotSpotIndex = (int)EggStatus.READY_FOR_NEW;
			//will save index of the chosen page and index of the hotspot within that page, eg page(scrollpage 0) < button(1) > or could be also a container for better grouping
			placeEasterEgg(savedPageIndex, savedHotSpotIndex);
		} else if(savedHotSpotIndex > (int)EggStatus.CLAIMED) {
			//if condition is true, it means that hotSpot is saved and new content is available, so create hotSpot
			//don't create anything if level claimed
			placeEasterEgg(savedPageIndex, savedHotSpotIndex);
		}

	}

	/// <summary>
	/// Pages are stored in child order, so saved page indices depend on that order staying fixed.
	/// </summary>
	public void initialisePages() {
	
		int i = 0 ;
		foreach (Transform child in scrollContents.transform) {
			
			//create array of packs - where each pack is the upside down version
			pagesGO[i] = child.gameObject;
			i++;
		}
	}
	
	/// <summary>
	/// Chooses a page for the egg spot and creates its container.
	/// </summary>
	/// <returns>The chosen page index.</returns>
	/// <param name="existingPageIndex">Existing page index.</param> 
	public int chooseAndCreatePage(int existingPageIndex) {
		//generate new ID if clock has passed 12am, or use old one
		int pageIndex;
		
		if(existingPageIndex == (int)EggStatus.READY_FOR_NEW) { 
			// The int Range excludes its max, giving 0 to Length-1.
			pageIndex = Random.Range(0, pagesGO.Length); //because of zero index count, only length of array
		}else{
			pageIndex = existingPageIndex;
		}
		
		// Until the first claim, the egg always goes on page 0, overriding both saved and random
		// choices.
		if(neverClaimed == 1) {
			pageIndex = 0;
		}
		
		// hotSpotLocations is indexed by page, so it needs an entry for every page index that can
		// be picked.
		chosenHotSpotPage = Instantiate(hotSpotLocations[pageIndex]);
		
		GameObject container = new GameObject("hotSpotPage_container");
		container.layer = LayerMask.NameToLayer("UI");
		RectTransform re = container.AddComponent<RectTransform>();
		
		//check if page is pack page (requires anchoring)
		if(pageIndex < numPackPages) {
			container.transform.SetParent(pagesGO[pageIndex].transform.GetChild(0).transform, false); //false tells it to slot in at exactly same world pos
		}else{
			container.transform.SetParent(pagesGO[pageIndex].transform, false);
		}
		// First sibling draws behind the page's other UI children.
		container.transform.SetAsFirstSibling();
		
		re.anchorMin = new Vector2(0.5f,0.5f);
		re.anchorMax = new Vector2(0.5f,0.5f);	
		re.pivot = new Vector2(0.5f,0.5f);
		re.anchoredPosition = new Vector2(0f,0f);

		chosenHotSpotPage.transform.SetParent(container.transform, false);
		chosenHotSpotPage.transform.SetAsFirstSibling();
		
		// Centring happens after parenting, so the hotspot page sits on the container's centre.
		zeroOutTransform (chosenHotSpotPage);
		
		return pageIndex; 
	}

	
	/// <summary>
	/// Gets the page position offset.
	/// </summary>
	/// <returns>The page position offset.</returns>
	/// <param name="centrePack">Centre pack.</param>
	/// <param name="firstPack">First pack.</param>
	public Vector2 getPagePositionOffset(Transform centrePack, Transform firstPack) {
		
		//function finds vector from zero vector uppermost pack to the currently focused pack
		//needed because centre of pack is zero vector and pivot point and buttonwont line up with centre of page when anchored
		
		Vector2 from = centrePack.position; //target
		Vector2 to = firstPack.position; //startvector 
		
		Vector2 posOffset = new Vector2(from.x - to.x, from.y - to.y);
		return posOffset;
	}
	
	/// <summary>
	/// Loops through hotSpotContainer to find chosen hot spot
	/// 
	/// </summary>
	/// <returns>Index of the chosen child in the inner container</returns>
	public int chooseHotSpotWithinContainer(int existingIndex) {
		
		int hotSpotIndex;
		
		//interate through child game objects and find chosen hotspot
		GameObject[] hotSpots = new GameObject[chosenHotSpotPage.transform.childCount];
		
		int i = 0;
		foreach (Transform child in chosenHotSpotPage.transform) 
		{
			hotSpots[i] = child.gameObject;
			i++;
		}
		
		//should be random if not given an index
		if(existingIndex == (int)EggStatus.READY_FOR_NEW){
			hotSpotIndex = Random.Range(0, hotSpots.Length);
		}else{ //use old index if has one
			hotSpotIndex = existingIndex;
		}
		
		//if player has never claimed level, use index of 0 - (easier to expand one case)
		if(neverClaimed == 1) {
			hotSpotIndex = 0;
		}
		
		chosenHotSpot = hotSpots[hotSpotIndex];
		
		return hotSpotIndex; //need later to store preference
	}
	
	
	/// <summary>
	/// If a saveFound, pass the pageIndex and hotSpotIndex to place egg, 
	/// </summary>
	/// <param name="pageIndex">Existing page index.</param>
	/// <param name="hotSpotIndex">Existing hot spot index.</param>
	public void placeEasterEgg(int pageIndex, int hotSpotIndex) {   
		
		//guard against already claimed
		if(hotSpotIndex == (int)EggStatus.CLAIMED || pageIndex == (int)EggStatus.CLAIMED)
			return;
		
		//call function to create a valid page and stacked container
		int choice = chooseAndCreatePage(pageIndex); 
		int buttonIndex = chooseHotSpotWithinContainer(hotSpotIndex);
		
		//save chosen index
		PlayerPrefs.SetInt("egg_pageIndex", choice); 
		PlayerPrefs.SetInt("egg_hotSpotIndex", buttonIndex); 
		//assign button
		easterEggButton.transform.SetParent(chosenHotSpot.transform, false);
		// Last sibling draws the egg on top of the hotspot's other children.
		easterEggButton.transform.SetAsLastSibling();
		zeroOutTransform(easterEggButton);
		
		ebc.firstTimeKnotImage.SetActive((neverClaimed == 1));
		ebc.knotImage.SetActive((neverClaimed != 1));
		
		easterEggButton.SetActive(true);
		
	}

	/// <summary>
	/// Centres anchors and pivot with zero offset. obj must have a RectTransform.
	/// </summary>
	public void zeroOutTransform(GameObject obj) {
		//anchor
		RectTransform re = obj.GetComponent<RectTransform>();
		re.anchorMin = new Vector2(0.5f,0.5f);
		re.anchorMax = new Vector2(0.5f,0.5f);	
		re.pivot = new Vector2(0.5f,0.5f);
		re.anchoredPosition = new Vector2(0f,0f);
	}
	
	
	//functionality
	void claimEasterEggHint() {
		
		Dialogue dialog = Dialogue.Instance();
		dialog.Info("<b>Congratulations!</b>"+ "<size=20>\n\n</size>" +"You've found a free hint."+
		            "\n\nCheck back tomorrow, maybe in a different place.."
		            ,true, 430, 320,"OK",null, -1); 

		StoreInventory.GiveItem("Hints", 1);

		
		// From the next placement on, the page-0/hotspot-0 override no longer applies.
		PlayerPrefs.SetInt("egg_neverClaimed", 0);
		// CLAIMED blocks any placement until the countdown elapses and resets both indices.
		PlayerPrefs.SetInt("egg_pageIndex", (int)EggStatus.CLAIMED); //nothing saved in place of removed slot
		PlayerPrefs.SetInt("egg_hotSpotIndex", (int)EggStatus.CLAIMED); //nothing saved in place of removed slot
		
		
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("Claimed", 1);
		Analytics.CustomEvent("Eggs", data);


		//SOOMLA achievement
		int awardEggsVal = PlayerPrefs.GetInt("Award Eggs", 0)+1;
		PlayerPrefs.SetInt("Award Eggs", awardEggsVal);
		ah.incrementAchievementValue(3);



		// Stays hidden until placeEasterEgg runs again.
		easterEggButton.SetActive(false);
		
	}
}
