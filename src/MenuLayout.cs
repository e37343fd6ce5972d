/*
 * Builds the pack menu at start. It makes one page panel for every packsPerPage packs and fills a
 * button on each page from GM.instance.packs and from store balances. It then sizes each page to
 * the viewport and gives PagedScroll the page total. updateMenu later refreshes the completion
 * labels and icons by walking the same page and button hierarchy in pack order, so it relies on
 * the order that populateMenu builds. scrollToPage turns a page index into a horizontal offset,
 * and the key and hint counters are re-read from StoreInventory on each refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;
using DG.Tweening;

public class MenuLayout : MonoBehaviour {

	public GameObject buttonPrefab;
	public GameObject scrollerPanel;
	public GameObject contentPanel;
	public Text packKeysTotal, hintsTotal;
	public GameObject keysNone, keysPulse;
	public Image keysImage;
	
	/// <summary>
	/// pagedScroll and newRect are cached in Start, and scrollToPage reads newRect, so scrolling
	/// must not be requested before Start has run.
	/// </summary>
	PagedScroll pagedScroll;
	RectTransform newRect;
	/// <summary>
	/// Pages in the scroll content that are not built from packs; they are added to pageCount to
	/// give PagedScroll its total.
	/// </summary>
	const int numFixedPages = 4;
	/// <summary>
	/// For example, 20 packs at 9 per page start pages at counts 0, 9 and 18, giving 3 pack pages.
	/// </summary>
	public int packsPerPage = 9;
	
	void Start () {
		pagedScroll = scrollerPanel.GetComponent<PagedScroll>();
		newRect = scrollerPanel.GetComponent<RectTransform>();
		populateMenu();
	}
	
	void populateMenu()
	{
		int count = 0;
		int pageCount = 0;
		GameObject newPanel = null;
		MenuHandler handler = GetComponent<MenuHandler>();
		
		// populate the menu with the pack contents
		foreach (Pack _pack in GM.instance.packs){
			// setup a new menu panel to hold each pack
			if (count % packsPerPage == 0 ){
				// newPanel stays the current page until the next multiple of packsPerPage, so each
				// following button lands on it.
				newPanel = Instantiate(contentPanel);
				newPanel.transform.SetParent(pagedScroll.content, false);
				newPanel.name = ("Pack " + pageCount);
				// Placing page n at sibling index n keeps the pack pages ahead of any children
				// already in the content and in pack order, which the walk in updateMenu depends
				// on.
				newPanel.transform.SetSiblingIndex(pageCount);
				pageCount++;
			}
			GameObject buttonGO = Instantiate(buttonPrefab);
			ButtonContents button = buttonGO.GetComponent<ButtonContents>();
			buttonGO.name = _pack.title;
			button.buyNameLabel.text = _pack.title;
			button.buyGridLabel.text = _pack.description;
			button.buyNumLevelsLabel.text = _pack.numLevels.ToString();
			int balance = StoreInventory.GetItemBalance(_pack.buyCode);
			// The key icon shows only while the player holds none of the pack's buy item.
			button.keyIcon.enabled = ((balance < 1));
			button.playNameLabel.text = _pack.title;
			button.playDetailsLabel.text = _pack.getNumLevelsCompleted() + " / " + _pack.numLevels;
			button.playGridLabel.text = _pack.description;
			
			// colour the button's colours based on the pack
			Image img = button.swatchColorGO.GetComponent<Image>();
			img.color = GM.instance.packTheme[_pack.colourId].packPrimaryCol;
			
			// set up the button events
			Button buyButton = button.buyButtonGO.GetComponent<Button>();
			Button playButton = button.playButtonGO.GetComponent<Button>();
			// store for choosing the button state
			bool isAvailable = ((_pack.buyCode == "free") || (StoreInventory.GetItemBalance (_pack.buyCode) > 0));
			// set up the difficulty star meter
			// no buy button if coming soon is set
			if (_pack.description == "comingSoon"){
				isAvailable = false;
				button.soonButtonGO.SetActive(true);
			}
			else {
				button.buyButtonGO.SetActive (!isAvailable);
				button.playButtonGO.SetActive(isAvailable);
				DifficultyButtonHandler diff = GetComponent<DifficultyButtonHandler>();
				diff.createDifficultyButton (_pack.averageDifficulty, isAvailable, buttonGO.transform);
			}
			button.completedIcon.SetActive (_pack.isPackComplete());
			// The id is copied to a local so each listener keeps the value read at setup time.
			int id = _pack.id;
			_pack.buttonContent = button;
			// hook the pack buttons to gm methods
			if (handler != null)
				buyButton.onClick.AddListener(() => handler.startLevel(id));
			if (handler != null)
				playButton.onClick.AddListener(() => handler.startLevel(id));
			// add the new button to the current page panel
			buttonGO.transform.SetParent( newPanel.transform, false);
			count++;
		}
		updateKeysImage();
		hintsTotal.text = StoreInventory.GetItemBalance ("Hints").ToString();
		
		// Every content child that has a LayoutElement gets the viewport width as its minimum
		// width, so one page fills the visible area.
		for (int a = 0; a < pagedScroll.content.transform.childCount; ++a) {
			Transform child = pagedScroll.content.transform.GetChild (a);
			LayoutElement layoutElement = child.GetComponent<LayoutElement>();
			if (layoutElement) {
				layoutElement.minWidth = newRect.rect.width;
			}
		}
		
		pagedScroll.childrenCount = numFixedPages + pageCount;
		// optional scroll to page after pack complete
		if (GM.instance.currentPack != null){
			// Integer division picks the page: a pack id of 10 with 9 packs per page gives page 1.
			scrollToPage(GM.instance.currentPack.id / packsPerPage);
		}
	}

	public void scrollToPage(int pageNum = -1, bool scroll = false)
	{
		float width = newRect.rect.width;
		// The scroll range is one width per page after the first; 6 pages at width 400 give 2000.
		float fullWidth = width * (pagedScroll.childrenCount - 1);
		// Any pageNum of 0 or below, including the default -1, maps to offset 0.
		float newScrollPos = (pageNum > 0) ? width * pageNum : 0;
		if (scroll) {
			float scrollPos  = - pagedScroll.content.anchoredPosition.x;
			// Each page width of travel takes 0.75 seconds, so moving two pages takes 1.5 seconds.
			float scrollTime = 0.75f * Mathf.Abs(newScrollPos - scrollPos) / width;
			// The tween animates the local scrollPos and pushes every intermediate value to
			// PagedScroll.
			DOTween.To(()=> scrollPos, x=> scrollPos = x, newScrollPos, scrollTime).SetEase(Ease.OutSine).OnUpdate(()=> {
				pagedScroll.scrollTo(scrollPos, fullWidth);
			});
		}
		else {
			pagedScroll.scrollTo(newScrollPos, fullWidth);
		}
	}
	
	public void pulseHints ()
	{
		Sequence hintsSequence = DOTween.Sequence();
		// The counter grows to 1.35 times its size over 0.1 seconds, then returns to 1 after a
		// further 0.1 second delay.
		hintsSequence.Append(hintsTotal.transform.DOScale(new Vector3(1.35f, 1.35f, 1f), 0.1f).SetEase(Ease.OutBack));
		hintsSequence.Append(hintsTotal.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutBack).SetDelay(0.1f));
		hintsSequence.Play();
		
		hintsTotal.text = StoreInventory.GetItemBalance ("Hints").ToString();
	}
	
	public void pulsePackKey ()
	{
		Sequence packSequence = DOTween.Sequence();
		packSequence.Play();
		
		updateKeysImage();
	}

	public void updateKeysImage ()
	{
		int numKeys = StoreInventory.GetItemBalance ("Pack Keys");
		packKeysTotal.text = numKeys.ToString();
		// A balance of zero shows keysNone and a positive one shows keysPulse; a negative balance
		// shows neither.
		keysNone.SetActive (numKeys == 0);
		keysPulse.SetActive (numKeys > 0);
	}
	
	public void updateMenu ()
	{
		int _index = 0;
		// The nth button found across the pages is paired with packs[n]; the bound stops pairing
		// at the pack count, so children of the fixed pages after the pack pages are skipped.
		foreach (Transform child in pagedScroll.content.transform){

			foreach (Transform grandchild in child.transform){
				
				if (_index < GM.instance.packs.Count){
					Pack _pack = GM.instance.packs[_index];
					ButtonContents button = grandchild.GetComponentInChildren<ButtonContents>();
					button.playDetailsLabel.text = _pack.getNumLevelsCompleted() + " / " + _pack.numLevels;
					button.completedIcon.SetActive (_pack.isPackComplete());
					_index++;
				}
			}
		}
		updateKeysImage ();
		hintsTotal.text = StoreInventory.GetItemBalance ("Hints").ToString();
	}

}
