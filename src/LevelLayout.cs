/*
 * Lays out a level's tile grid and number pad to fit the canvas panel. Awake reads the current
 * pack's grid size and derives the spacing and a square tile size. addPanel then instantiates one
 * tile per progress value, wires each click to LevelHandler, configures the GridLayoutGroup, and
 * sizes the number pad from the width left beside the grid. A DOTween tween slides the grid in by
 * animating its left padding to the border. reset kills the tweens, destroys the tiles and
 * re-sends Awake and Start to rebuild everything.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using Soomla.Store;

public class LevelLayout : MonoBehaviour {
	public GameObject canvasPanel;
	public GameObject panelParent;
	public GameObject numberPad;
	public GameObject linkLineToggleGO;
	public Text hintsTotal;
	/// <summary>
	/// Gap in pixels, indexed by the larger grid dimension, so that dimension must stay within 0 to
	/// 12.
	/// </summary>
	int[] tileSpacing = new int[] { 0,0,0,8,8,7,6,5,4,3,3,3,3 };
	public GameObject buttonLockedPrefab;
	public GameObject buttonNormalPrefab;
	public GameObject buttonOffPrefab;
	[HideInInspector] public List<TileContents> tileList;
	int border = 20;
	int tileSize;
	LevelHandler handler;
	int spacing;
	int currentWidth;
	int currentHeight;
	GridLayoutGroup glg;
	/// <summary>
	/// Starting left padding for the slide-in; the tween in addPanel moves it to border, and reset
	/// restores it.
	/// </summary>
	float paddingLeft = -600;
	
	void Awake ()
	{
		currentWidth = GM.instance.currentPack.getCurrentWidth();
		currentHeight = GM.instance.currentPack.getCurrentHeight();
		
		spacing = tileSpacing [Mathf.Max (currentHeight, currentWidth)];
		
		RectTransform rect = canvasPanel.GetComponent<RectTransform>();
		
		//calculate rect height of puzzle panel, given tile grid needs and padding ratios
		float hS = spacing * (currentHeight - 1);
		float wS = spacing * (currentWidth - 1);
		
		// Space left for tiles after the gaps and a border on each side. The width is then capped
		// at 60% of the panel so the number pad keeps the rest.
		float pH = rect.rect.height - hS - (2 * border);
		float pW = rect.rect.width - wS - (2 * border);
		pW = Mathf.Min(pW, rect.rect.width * 0.6f);
		
		//find larger dimension and use to determine tile size
		float divY = pH/ currentHeight;
		float divX = pW/ currentWidth;
		
		// For example, a 5x5 grid on a 1000x600 panel gives spacing 8 and gaps of 32, so
		// pH=600-32-40=528 and pW=min(928,600)=600. That gives divY=105.6 and divX=120, so
		// tileSize=105.
		tileSize = (int) Mathf.Min (divY, divX);
		// Small grids get a fixed cap: 150 pixels for three rows and 120 for four.
		if(currentHeight ==3)
		{
			tileSize = Mathf.Min(tileSize,150);
		}
		if(currentHeight ==4)
		{
			tileSize = Mathf.Min(tileSize,120);
		}
		
		handler = GetComponent<LevelHandler>();
		
		tileList = new List<TileContents>();
		
		addPanel(GM.instance.currentLevel);
	}
	
	void addPanel(int levelNum)
	{
		int[] values = GM.instance.currentPack.getProgressValues(levelNum);
		int i = 0;
		
		// Link and dot images are sized for a 100x100 tile, so tileSize/100 rescales them; a 105
		// tile gives a scale of 1.05.
		Vector3 pivotScale = new Vector3(tileSize,tileSize,tileSize)/100;// = local scale of a 100x100 element
		foreach(int val in values)
		{

			GameObject b;
			
			
			Pack.TileType tileType= GM.instance.currentPack.getTileType(levelNum, i);
			
			// Locked and blank tiles get their own prefabs; every other tile type uses the normal
			// button.
			switch (tileType) {
				
				case Pack.TileType.LOCKED: b = Instantiate(buttonLockedPrefab);
					break;
				case Pack.TileType.BLANK: b = Instantiate(buttonOffPrefab);
					break;
				default : b = Instantiate(buttonNormalPrefab);
					break;
			}
			
			TileContents tileContents = b.GetComponentInChildren<TileContents>();
			if(tileContents != null) {
				tileContents.levelId = levelNum;
				tileContents.tileId = i;
				
			
				tileContents.linkIn.transform.localScale= pivotScale;
				tileContents.linkOut.transform.localScale= pivotScale;
				tileContents.dot.transform.localScale= pivotScale;
				
				if (tileType != Pack.TileType.BLANK)
				{
					tileContents.textLabel.fontSize = fontSizeFromTileSize (false, tileSize);
					
					// A value of zero leaves the label empty.
					if(val != 0) tileContents.textLabel.text = val.ToString();

				}
			}
			
			
			tileList.Add(tileContents);
			if(tileContents.thisTile != null && handler != null) {
				// tileContents is declared inside the loop, so each lambda captures its own tile.
				tileContents.thisTile.onClick.AddListener(() => { handler.tileSelection(tileContents); });
			}
			
			// The post-increment names the tile by its index and advances i, which becomes the
			// next tile's tileId.
			b.name = "Tile "+ i++;
			b.transform.SetParent(panelParent.transform);
			b.transform.localScale = Vector3.one;
		}
		
		glg = panelParent.GetComponent<GridLayoutGroup>();
		// Cell size and spacing reuse the tileSize and spacing computed in Awake, so the grid
		// matches the sizing math.
		glg.constraintCount = currentHeight;
		glg.padding.left = border;
		glg.spacing = new Vector2(spacing,spacing);
		glg.cellSize = new Vector2(tileSize,tileSize);
		
		
		//size number pad dynamically
		RectTransform npRect = canvasPanel.GetComponent<RectTransform>();
		GridLayoutGroup npGLG = numberPad.GetComponent<GridLayoutGroup>();
		
		// Width used by the grid plus both borders: n tiles and n-1 gaps. For the 5x5 example this
		// is 40 + 5*113 - 8 = 597.
		float goRight = (2 * border) + (currentWidth * (tileSize + spacing) - spacing);
		
		//calculating spacing
		float npSpace = ((npRect.rect.width - goRight -15f )/3)/15; //3 buttons across, each with 2 spaces outside of them
		// npSpace takes the width left beside the grid, divides it by 3 and then by 15. A
		// 1000-wide panel gives (1000-597-15)/3/15, about 8.6 pixels.
		npGLG.spacing = new Vector2(npSpace,npSpace);
		
		//calculate area available for NP
		float numPadHeight = npRect.rect.height - (70f +115f) - (3 * npGLG.spacing.y);
		// Height reserves 185 pixels plus three row gaps for four rows. Width reserves two column
		// gaps for three columns.
		float numPadWidth =  npRect.rect.width - goRight - (2 * npGLG.spacing.x) -15f;
		
		// Buttons are square and take the smaller of the two fits.
		float buttonSize = Mathf.Min(numPadWidth/3, numPadHeight/4);
		
		npGLG.cellSize = new Vector2(buttonSize, buttonSize);
		
		Text[] numPadText = numberPad.GetComponentsInChildren<Text>();
		foreach(Text t in numPadText) {
			t.fontSize = fontSizeFromTileSize(true, buttonSize);
		}
		
		hintsTotal.text = StoreInventory.GetItemBalance ("Hints").ToString ();
		
		// Tweens paddingLeft to border over half a second. animate applies each step and marks the
		// layout for rebuild, because editing the padding object's fields does not by itself mark
		// the layout dirty.
		DOTween.To (() => paddingLeft, x => paddingLeft = x, border, 0.5f).SetEase(Ease.OutSine).OnUpdate(animate);
		
	}
	
	int fontSizeFromTileSize(bool isKeypad, float tileSize) {
		float ratio;
		
		// Levels whose maximum value is 100 or more use half the tile size for text. Keypad text
		// and smaller values use 0.65, so a 105 tile gets font size 68.
		if(isKeypad || GM.instance.currentPack.getMaxValue(GM.instance.currentLevel) < 100) {
			ratio = 0.65f;
		} else {
			ratio = 0.5f;
		}
		
		return (int)(tileSize * ratio);
	}
	
	void animate () {
		glg.padding.left = (int)paddingLeft;
		LayoutRebuilder.MarkLayoutForRebuild(panelParent.transform as RectTransform);
	}
	public void reset()
	{
		// KillAll stops every DOTween tween in the scene, not only this slide.
		DOTween.KillAll ();
		paddingLeft = -600;
		glg.padding.left = (int)paddingLeft;
		
		foreach (TileContents t in tileList) {
			Destroy (t.gameObject);
		}
		tileList.Clear();
		glg.padding.left = -600;
		// SendMessage re-runs Awake and then Start on this object's components, rebuilding the
		// grid for the current pack and level.
		SendMessage ("Awake");
		SendMessage ("Start");
	}
}
