/*
 * Builds level-tile pages for GM.instance.currentPack. launch clears the old pages and starts a
 * coroutine that waits one frame, then takes the grid columns, padding and spacing from the
 * prefab's GridLayoutGroup. It derives a square tile size that fits both directions of the
 * viewport, creates one panel per numLevelsPerPanel levels, fills the banner and scrolls to the
 * page of the current level. updateSubMenu later recolours the tiles by walking panels and tiles
 * in creation order. It reads the colours set by layout, so it depends on layout having run.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class SubmenuLayout : MonoBehaviour {

	public GameObject buttonPrefab;
	public GameObject scrollParent, contentPanelPrefab, banner;
	RectTransform scrollContent;
	
	public int numLevelsPerPanel = 12;
	int tileSize;
	SubmenuHandler handler;
	int numPanels, numColumnsPerPanel, numRowsPerPanel;
	Vector2 spacing;
	float newWidth;
	
	PagedScroll pagedScroll;
	
	Color buttonNormalCol, buttonCompletedCol;
	
	// Use this for initialization
	public void launch () {
		Camera.main.backgroundColor = GM.instance.getTheme (GM.themeColours.DarkText);
		pagedScroll = scrollParent.GetComponent<PagedScroll>();
		scrollContent = pagedScroll.content;
		
		// remove the existing pages
		foreach (Transform child in scrollContent.transform) {
			// Destroy takes effect at the end of the frame, and layout waits a frame, so the old
			// pages are gone before new ones are counted.
			Destroy(child.gameObject);
		} // end level panels destroy
		
		StartCoroutine (layout ());
	}
	
	IEnumerator layout () {
		
		// One frame of waiting lets rect sizes settle before they are read.
		yield return 0;  // first scroller setup after start finishes
		
		RectTransform newRect = scrollParent.GetComponent<RectTransform> ();
		newWidth = newRect.rect.width;
		
		RectOffset padding = new RectOffset (0, 0, 0, 0);
		if (contentPanelPrefab) {
			GridLayoutGroup glg = contentPanelPrefab.GetComponent<GridLayoutGroup> ();
			padding = glg.padding;
			spacing = glg.spacing;
			numColumnsPerPanel = glg.constraintCount;
		}
		
		// get the num panels and the cell sizes
		numPanels = (int)Mathf.Ceil (GM.instance.currentPack.numLevels / (float)numLevelsPerPanel);
		numRowsPerPanel = (int)Mathf.Ceil (numLevelsPerPanel / (float)numColumnsPerPanel);
		
		float totalTileSpacingH = (numRowsPerPanel - 1) * spacing.y;
		float totalTileSizeH = scrollContent.rect.height - totalTileSpacingH - padding.vertical; 
		// For example, a height of 600, row spacing of 10, 3 rows and vertical padding of 20 give
		// (600 - 20 - 20) / 3 = 186.
		int tileSizeH = (int)(totalTileSizeH / numRowsPerPanel);
		
		float totalTileSpacingW = (numColumnsPerPanel - 1) * spacing.x;
		float totalTileSizeW = newWidth - totalTileSpacingW - padding.horizontal; 
		int tileSizeW = (int)(totalTileSizeW / numColumnsPerPanel);
		
		// The smaller of the two sizes is used, so the square tiles fit both across and down.
		tileSize = Mathf.Min(tileSizeW, tileSizeH); 
		
		// get the theme colours for the buttons
		buttonNormalCol = GM.instance.getTheme (GM.themeColours.ButtonLocked);
		buttonCompletedCol = GM.instance.getTheme (GM.themeColours.Primary);
		
		// set up the event hooks
		handler = GetComponent<SubmenuHandler>();
		
		int startLevel = 0;
		for(int i = 0; i < numPanels; i++){
			// create a numbered panel and add it as a child
			addPanel(i, startLevel);
			startLevel += numLevelsPerPanel;
		}	// end of panel creation for loop
		
		Text[] bannerText = banner.GetComponentsInChildren<Text>();
		
		if (bannerText != null && bannerText.Length >= 3) {
			bannerText[0].text = GM.instance.currentPack.title;
			bannerText[1].text = GM.instance.currentPack.description;
			bannerText[2].text = GM.instance.currentPack.getNumLevelsCompleted() + "/" + GM.instance.currentPack.numLevels;
		}

		pagedScroll.childrenCount = numPanels;

		float newScrollPos = 0;
		if (numPanels > 1 && GM.instance.currentLevel >= 0) {
			// Integer division gives the page: level 14 with 12 per panel is page 1, so the offset
			// is one width.
			newScrollPos = newWidth * (GM.instance.currentLevel / numLevelsPerPanel);
		}
		pagedScroll.scrollTo(newScrollPos, newWidth * (numPanels - 1));
		
	}
	
	 void addPanel (int panelNum, int startLevel)
	{
		// add singles tile per iteration
		GameObject newPanel = Instantiate(contentPanelPrefab);
		newPanel.name = ("Panel " + panelNum);
		// The last panel stops at the pack's level count and may hold fewer tiles.
		for (int i = startLevel; i < startLevel + numLevelsPerPanel && i < GM.instance.currentPack.numLevels; i++) {
			
			bool completed = GM.instance.currentPack.isLevelCompleted(i);
			GameObject buttonGO = Instantiate(buttonPrefab);
			
			SubmenuTileContents tileContents = buttonGO.GetComponentInChildren<SubmenuTileContents>();
			if (tileContents != null && tileContents.textLabel != null) {
				// tileSize / 2 is integer division, so a 186 tile gets a font size of 93.
				tileContents.textLabel.fontSize = Mathf.RoundToInt(tileSize / 2);
				tileContents.levelId = i;
				
				// set the displayed number using the level counter
				tileContents.textLabel.text = (i + 1).ToString();
				
				tileContents.finishedIcon.SetActive(completed);
				tileContents.timedIcon.SetActive(GM.instance.currentPack.isTimed);
				tileContents.normalIcon.SetActive(!GM.instance.currentPack.isTimed);
				if (GM.instance.currentPack.isTimed) {
					Image img = tileContents.timedImage;
					img.color = completed ? buttonCompletedCol : buttonNormalCol;
				}
				else {
					Image img = tileContents.normalImage;
					img.color = completed ? buttonCompletedCol : buttonNormalCol;
				} 
			}
			if (tileContents.thisTile != null && handler != null)
				tileContents.thisTile.onClick.AddListener (() => handler.tileSelection(tileContents));
			
			buttonGO.name = "Tile " + i;
			buttonGO.transform.SetParent(newPanel.transform);
			buttonGO.transform.localScale = Vector3.one;
			
			// add it so the Content Panel is the parent and also the parent of all tiles
			newPanel.transform.SetParent(scrollContent);
			
		} // end single tile loop
		
		// set the cell size of the panel
		GridLayoutGroup glg = newPanel.GetComponent<GridLayoutGroup>();
		// Every cell uses the shared square tileSize worked out in layout.
		glg.cellSize = new Vector2(tileSize, tileSize);
		
		LayoutElement layoutElement = newPanel.GetComponent<LayoutElement>();
		if (layoutElement) {
			layoutElement.minWidth = newWidth;
		}
		newPanel.transform.localScale = Vector3.one;
	}
	
	
	public void updateSubMenu ()
	{
		// get the level from the pack instead of navigating the tiles
		int _index = 0;
		foreach (Transform child in scrollContent.transform){
			
			foreach (Transform grandchild in child.transform){
	
				// The index counts tiles across all panels, which addPanel creates in level order,
				// so the nth tile matches level n.
				if (_index < GM.instance.currentPack.numLevels){
					bool completed = GM.instance.currentPack.isLevelCompleted(_index);
					SubmenuTileContents tileContent = grandchild.GetComponentInChildren<SubmenuTileContents>();
					tileContent.finishedIcon.SetActive(completed);
					if (GM.instance.currentPack.isTimed) {
						Image img = tileContent.timedImage;
						img.color = completed ? buttonCompletedCol : buttonNormalCol;
					}
					else {
						Image img = tileContent.normalImage;
						img.color = completed ? buttonCompletedCol : buttonNormalCol;
					} 
					_index++;
				}
			}
		}
		// update the banner too
		Text[] bannerText = banner.GetComponentsInChildren<Text>();
		if (bannerText != null && bannerText.Length >= 3) 
			bannerText[2].text = GM.instance.currentPack.getNumLevelsCompleted() + "/" + GM.instance.currentPack.numLevels;
	}
}
