/*
 * Builds in code the objects of two scenes, registers each builder with Host under its scene name,
 * and loads the menu scene. Each builder creates objects, adds components and fills their public
 * fields with the children it makes, so the components find their parts by field, not by search.
 * Objects the game clones later, such as pack buttons, level tiles, pages and shields, are built
 * without a parent and handed to Host.prefab. Buttons get their onClick listeners here, pointed at
 * methods of components made in the same builder. The helpers at the end make every node with a
 * RectTransform and let a node start inactive.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

// The host's part: builds in code what Unity's scenes "main" and "levels" would hold, with their
// fields and buttons wired, as the scene files would.
public static class Scenes {

	// a fresh engine with "main" loaded and a second of frames run
	public static void start () {
		Host.reset();
		Host.register("main", buildMain);
		Host.register("levels", buildLevels);
		// Both builders are registered before this load, because LoadScene and register are keyed
		// by the same scene-name string ("main", "levels").
		SceneManager.LoadScene("main");
		Host.run(1);
	}

	/// <summary>
	/// Builds the menu scene. All seven menu components sit on one Menu object, and the scene's
	/// buttons are wired to their methods. The dialogue, achievement and gate objects are built
	/// before the menu, so their components exist when the menu's buttons are wired to them.
	/// </summary>
	static void buildMain () {
		// GM's Awake keeps only the first instance it sees. On a later load of main, this new GM
		// destroys its own object and the one kept by DontDestroyOnLoad stays.
		new GameObject("GM").AddComponent<GM>();
		new GameObject("Main Camera").AddComponent<Camera>();
		buildDialogue();
		buildAchievements();
		// The gate is returned rather than found later, because the store buttons below pass its
		// methods straight to onClick.
		ParentalGate gate = buildParentalGate();

		GameObject menu = node("Menu", null);
		MenuHandler mh = menu.AddComponent<MenuHandler>();
		MenuLayout ml = menu.AddComponent<MenuLayout>();
		DifficultyButtonHandler dbh = menu.AddComponent<DifficultyButtonHandler>();
		SubmenuLayout sl = menu.AddComponent<SubmenuLayout>();
		SubmenuHandler sh = menu.AddComponent<SubmenuHandler>();
		StorePageHandler sph = menu.AddComponent<StorePageHandler>();
		EasterEggHandler eeh = menu.AddComponent<EasterEggHandler>();
		CloudAchievement ca = node("Cloud Achievement", null).AddComponent<CloudAchievement>();
		node("Cloud Save", null).AddComponent<CloudSave>();
		node("FPS Display", null).AddComponent<FPSDisplay>();

		// A chained assignment: MenuHandler and SubmenuHandler hold the same Canvas, so switching
		// menus from either one acts on the same objects.
		mh.mainMenu = sh.mainMenuCanvas = node("Main Menu", menu.transform).AddComponent<Canvas>();
		// The sub menu starts inactive (the false argument), so only the main menu shows when the
		// scene loads.
		mh.subMenu = sh.submenuCanvas = node("Sub Menu", menu.transform, false).AddComponent<Canvas>();

		// top bar: keys, hints, achievements, game services, pages
		Transform top = node("Top Bar", mh.mainMenu.transform).transform;
		button("Keys Info", top, mh.explainKeysPopup);
		ml.packKeysTotal = text("Keys", top);
		ml.keysNone = image("Keys None", top).gameObject;
		ml.keysImage = image("Keys Pulse", top);
		// keysPulse and keysImage are the same GameObject, reached through two fields: one as an
		// Image, one as a GameObject.
		ml.keysPulse = ml.keysImage.gameObject;
		button("Hints Info", top, mh.explainHintsPopup);
		ml.hintsTotal = text("Hints", top);
		button("Gain Hints", top, mh.gainHints);
		mh.achievementButton = button("Achievements", top);
		// The glow starts inactive, as a child of the achievement button, so hiding the button
		// hides the glow too.
		mh.glowyAchievementGO = image("Glow", mh.achievementButton.transform, false).gameObject;
		// The lambda calls ca only when tapped; ca was made above, so the reference is already
		// set.
		mh.gameServicesButton = button("Game Services", top, () => ca.gameCentreLoginToggle());
		ca.gameServicesOff = image("Services Off", mh.gameServicesButton.transform).gameObject;
		button("Packs Page", top, () => ml.scrollToPage(0, true));
		// Index 5 is the Store page when five pack pages (0 to 4) come first. That matches the
		// nine hot-spot pages below: five pack pages plus Store, Games, Awards and About.
		button("Store Page", top, () => ml.scrollToPage(5, true));

		// the paged menu: MenuLayout adds the pack pages before the four fixed pages
		GameObject scroller = screen(node("Scroller", mh.mainMenu.transform));
		PagedScroll ps = scroller.AddComponent<PagedScroll>();
		// The cast holds because node always creates the object with a RectTransform. PagedScroll
		// moves this child's anchoredPosition to page.
		ps.content = (RectTransform)screen(node("Content", scroller.transform)).transform;
		ml.scrollerPanel = scroller;
		ml.packsPerPage = 4;
		// The page template is built unparented and passed to Host.prefab. The four fixed pages
		// below are made directly under the content instead.
		ml.contentPanel = Host.prefab(page("Page", null));
		ml.buttonPrefab = packButtonPrefab();
		dbh.buttonPrefab = difficultyPrefab();
		// The fixed pages are added in this order, so Store comes first among them and About last.
		Transform store = page("Store", ps.content).transform;
		page("Games", ps.content);
		page("Awards", ps.content);
		page("About", ps.content);

		// the store page
		button("No Adverts", store, gate.askParentalGateForRemoveAdPurchase);
		// The three price texts take the fields smallKeyPrice, mediumKeyPrice and largeKeyPrice,
		// in button order. GM.onMarketItemsRefreshFinished passes each market item to
		// StorePageHandler.updateItemPrice.
		sph.smallKeyPrice = text("No Adverts Price", store);
		button("Hints Pack", store, gate.askParentalGateForHintPurchase);
		sph.mediumKeyPrice = text("Hints Pack Price", store);
		button("Key Pack", store, sph.buyTier3);
		sph.largeKeyPrice = text("Key Pack Price", store);
		button("Restore", store, sph.restorePurchases);
		button("Rate Us", store, sph.rateUs);
		sph.hidatoButton = button("Hidato", store, sph.launchHidato, "BUY");
		// Passing "BUY" gives the button a Label Text child. This line keeps that Text so the
		// handler can change the label later.
		sph.hidatoButtonLabel = sph.hidatoButton.GetComponentInChildren<Text>();
		button("Fit The Blocks", store, sph.fitTheBlocks);
		// a scene button may send the gate its question through GameObject.SendMessage
		button("Parents", store, () => gate.SendMessage("showParentalGateQuestion"));

		// the level list
		Transform sub = mh.subMenu.transform;
		sl.banner = node("Banner", sub);
		text("Title", sl.banner.transform);
		text("Description", sl.banner.transform);
		text("Done", sl.banner.transform);
		// The level list pages the same way as the main menu: a screen-sized scroller with a
		// screen-sized Content child moved by PagedScroll.
		GameObject levels = screen(node("Levels", sub));
		PagedScroll lps = levels.AddComponent<PagedScroll>();
		lps.content = (RectTransform)screen(node("Content", levels.transform)).transform;
		sl.scrollParent = levels;
		// The level-list page template: a grid with constraintCount 4, 10-pixel spacing and
		// 20-pixel padding on each side, made into a prefab with no parent.
		GameObject panel = page("Panel", null);
		GridLayoutGroup grid = panel.AddComponent<GridLayoutGroup>();
		grid.constraintCount = 4;
		grid.spacing = new Vector2(10, 10);
		grid.padding = new RectOffset(20, 20, 20, 20);
		sl.contentPanelPrefab = Host.prefab(panel);
		sl.buttonPrefab = levelTilePrefab();
		button("Back", sub, sh.backButtonHandler);

		// the egg: one hot-spot page for each of the nine menu pages, three spots each
		eeh.scrollContents = ps.content.gameObject;
		// The nine hot-spot templates are indexed like the menu pages, so hotSpotLocations[i]
		// belongs to page i. Each holds Spot 0 to Spot 2.
		eeh.hotSpotLocations = new GameObject[9];
		for (int i = 0; i < 9; i++) {
			GameObject spots = node("Hot Spots " + i, null);
			for (int s = 0; s < 3; s++) node("Spot " + s, spots.transform);
			eeh.hotSpotLocations[i] = Host.prefab(spots);
		}
		// The egg button is built unparented and becomes the only entry of easterEggPrefabs.
		Button eggButton = button("Easter Egg", null);
		GameObject egg = eggButton.gameObject;
		EasterEggButtonContents ebc = egg.AddComponent<EasterEggButtonContents>();
		ebc.button = eggButton;
		ebc.knotImage = image("Knot", egg.transform).gameObject;
		ebc.firstTimeKnotImage = image("First Knot", egg.transform).gameObject;
		ebc.sparkleImage = image("Sparkle", egg.transform);
		eeh.easterEggPrefabs = new GameObject[] { Host.prefab(egg) };
	}

	/// <summary>
	/// The modal panel starts inactive. OK, YES and CANCEL share one horizontal bar and get labels
	/// but no listeners here, so any tap action has to be added at run time.
	/// </summary>
	static void buildDialogue () {
		Dialogue d = node("Dialogue", null).AddComponent<Dialogue>();
		d.modalPanelObject = node("Dialog", d.transform, false);
		d.popupBox = node("Popup", d.modalPanelObject.transform);
		d.question = text("Question", d.popupBox.transform);
		GameObject bar = node("Buttons", d.popupBox.transform);
		d.hlg = bar.AddComponent<HorizontalLayoutGroup>();
		d.okButton = button("OK", bar.transform, null, "OK");
		d.yesButton = button("YES", bar.transform, null, "YES");
		d.cancelButton = button("CANCEL", bar.transform, null, "CANCEL");
	}

	// its canvas, shields and notification sit under its own object, which survives scene loads
	static void buildAchievements () {
		// The handler's canvas and notification are children of root, while the shield is built
		// apart as a prefab.
		GameObject root = node("Achievement Handler", null);
		AchievementHandler ah = root.AddComponent<AchievementHandler>();
		ah.modalCanvas = node("Achievements", root.transform);
		ah.popupBox = node("Achievements Panel", ah.modalCanvas.transform);
		button("Close", ah.popupBox.transform, () => ah.closePanel());
		ah.panelMask = image("Mask", ah.popupBox.transform).gameObject;
		// Each call makes named sprites: for example, sprites("Title", 6) gives "Title 0" to
		// "Title 5", and the rank list has 8.
		ah.titleImages = sprites("Title", 6);
		ah.iconImages = sprites("Icon", 6);
		ah.rankImages = sprites("Rank", 8);
		ah.notificationPanel = node("Notification", root.transform);
		ah.notificationRank = text("Rank", ah.notificationPanel.transform).gameObject;
		ah.notificationIcon = image("Icon", ah.notificationPanel.transform).gameObject;

		GameObject shield = node("Shield", null);
		AchievementContents ac = shield.AddComponent<AchievementContents>();
		ac.shieldButton = button("Shield Button", shield.transform).gameObject;
		ac.returnButton = button("Return Button", shield.transform).gameObject;
		ac.halo = image("Halo", shield.transform).gameObject;
		ac.sparkleIcon = image("Sparkle", shield.transform).gameObject;
		ac.starsArray = new GameObject[8];
		// Eight star images, Stars 0 to Stars 7, are kept in starsArray by index.
		for (int i = 0; i < 8; i++) ac.starsArray[i] = image("Stars " + i, shield.transform).gameObject;
		ac.rankNumberText = text("Number", shield.transform).gameObject;
		ac.rankImage = image("Rank", shield.transform).gameObject;
		ac.iconImage = image("Icon", shield.transform).gameObject;
		ac.titleImage = image("Title", shield.transform).gameObject;
		ac.rankExplainedPanel = node("Awarded Panel", shield.transform);
		ac.rankExplained = text("Awarded", ac.rankExplainedPanel.transform).gameObject;
		ac.nextRankExplainedPanel = node("Next Rank Panel", shield.transform);
		ac.nextRankExplained = text("Next Rank", ac.nextRankExplainedPanel.transform).gameObject;
		ah.shieldPrefab = Host.prefab(shield);
	}

	static ParentalGate buildParentalGate () {
		ParentalGate gate = node("Parental Gate", null).AddComponent<ParentalGate>();
		gate.modalCanvas = node("Gate", gate.transform);
		gate.PGpanelRect = (RectTransform)node("Gate Panel", gate.modalCanvas.transform).transform;
		gate.question = text("Question", gate.PGpanelRect);
		gate.buttonText = new Text[5];
		for (int i = 0; i < 5; i++) {
			// A copy per pass is needed: the lambda captures answer, not i, so buttons 0 to 4 send
			// 0 to 4. Capturing i would make every button send 5, the loop's final value.
			int answer = i;
			// The empty label still creates a Label Text child, because only a null label skips
			// it. Passing null would leave GetComponentInChildren with nothing to return here.
			gate.buttonText[i] = button("Answer " + i, gate.PGpanelRect, () => gate.acceptAnswer(answer), "").GetComponentInChildren<Text>();
		}
		return gate;
	}

	/// <summary>
	/// Builds three alternative buttons in one prefab: Buy shows, while Play and Soon start
	/// inactive. The completed icon is also hidden until a pack is done.
	/// </summary>
	static GameObject packButtonPrefab () {
		GameObject pack = node("Pack Button", null);
		ButtonContents bc = pack.AddComponent<ButtonContents>();
		bc.swatchColorGO = image("Swatch", pack.transform).gameObject;
		Transform buy = button("Buy", pack.transform).transform;
		bc.buyButtonGO = buy.gameObject;
		bc.buyNameLabel = text("Name", buy);
		bc.buyGridLabel = text("Grid", buy);
		bc.buyNumLevelsLabel = text("Levels", buy);
		bc.keyIcon = image("Key", buy);
		Transform play = button("Play", pack.transform).transform;
		play.gameObject.SetActive(false);
		bc.playButtonGO = play.gameObject;
		bc.playNameLabel = text("Name", play);
		bc.playDetailsLabel = text("Done", play);
		bc.playGridLabel = text("Grid", play);
		bc.soonButtonGO = button("Soon", pack.transform, null, "COMING SOON").gameObject;
		bc.soonButtonGO.SetActive(false);
		bc.completedIcon = image("Completed", pack.transform, false).gameObject;
		return Host.prefab(pack);
	}

	/// <summary>
	/// The four difficulty levels each get a named sprite and a colour. The colours run from green
	/// (easy) to red (severe).
	/// </summary>
	static GameObject difficultyPrefab () {
		Button b = button("Difficulty", null);
		GameObject go = b.gameObject;
		DifficultyButtonContents dbc = go.AddComponent<DifficultyButtonContents>();
		dbc.button = b;
		dbc.difficultyIcon = image("Icon", go.transform).gameObject;
		dbc.speechBubble = image("Speech Bubble", go.transform, false).gameObject;
		dbc.difficultyTxt = text("Difficulty", dbc.speechBubble.transform);
		dbc.difficultySprite_easy = new Sprite { name = "easy" };
		dbc.difficultySprite_medium = new Sprite { name = "medium" };
		dbc.difficultySprite_hard = new Sprite { name = "hard" };
		dbc.difficultySprite_severe = new Sprite { name = "severe" };
		dbc.difficultyColor_easy = new Color(0.3f, 0.7f, 0.3f);
		dbc.difficultyColor_medium = new Color(0.9f, 0.7f, 0.2f);
		dbc.difficultyColor_hard = new Color(0.9f, 0.4f, 0.1f);
		dbc.difficultyColor_severe = new Color(0.8f, 0.1f, 0.1f);
		return Host.prefab(go);
	}

	/// <summary>
	/// The normal and timed icons are kept both as Images and as GameObjects. The time text is a
	/// child of the timed icon, so it hides with it.
	/// </summary>
	static GameObject levelTilePrefab () {
		Button b = button("Level Tile", null);
		GameObject go = b.gameObject;
		SubmenuTileContents tc = go.AddComponent<SubmenuTileContents>();
		tc.thisTile = b;
		tc.textLabel = text("Number", go.transform);
		tc.finishedIcon = image("Finished", go.transform, false).gameObject;
		tc.normalImage = image("Normal", go.transform);
		tc.normalIcon = tc.normalImage.gameObject;
		tc.timedImage = image("Timed", go.transform);
		tc.timedIcon = tc.timedImage.gameObject;
		tc.timedText = text("Time", tc.timedIcon.transform);
		return Host.prefab(go);
	}

	/// <summary>
	/// Builds the level scene. LevelLayout, LevelHandler and Hints must share the Level object,
	/// because Hints reaches the other two through GetComponent on its own object.
	/// </summary>
	static void buildLevels () {
		GameObject level = node("Level", null);
		LevelLayout ll = level.AddComponent<LevelLayout>();
		LevelHandler lh = level.AddComponent<LevelHandler>();
		level.AddComponent<Hints>();

		Transform canvas = screen(node("Canvas Panel", level.transform)).transform;
		ll.canvasPanel = canvas.gameObject;
		button("Background", canvas, lh.backgroundClicked);
		ll.panelParent = node("Grid", canvas);
		ll.panelParent.AddComponent<GridLayoutGroup>();
		ll.numberPad = node("Number Pad", canvas);
		ll.numberPad.AddComponent<GridLayoutGroup>();
		for (int i = 0; i < 10; i++) {
			// The same per-pass copy as in the gate: pad key n, for 0 to 9, sends n to
			// numberPadEntry and shows n as its label.
			int n = i;
			button(n.ToString(), ll.numberPad.transform, () => lh.numberPadEntry(n), n.ToString());
		}
		lh.trashBinGO = button("Bin", canvas, lh.clearEntry).gameObject;
		// A chained assignment: the layout's toggle and the handler's link image are the same
		// Links button object.
		ll.linkLineToggleGO = lh.linkLineImage = button("Links", canvas, lh.toggleLinks).gameObject;
		lh.linksNone = new Sprite { name = "links none" };
		lh.linksLine = new Sprite { name = "links line" };
		lh.linksBlobs = new Sprite { name = "links and dots" };
		button("Reset", canvas, lh.resetGameGrid);
		lh.hintButtonGO = button("Hint", canvas, lh.handleHint).gameObject;
		// The hints count sits under the Hint button. Hints.refreshNumHints writes the store
		// balance of "Hints" into this text.
		ll.hintsTotal = text("Hints", lh.hintButtonGO.transform);
		lh.hintAdButtonGO = button("Hint Advert", canvas, Adverts.tryRewardedAdvert).gameObject;
		// SetPackColor reads GM.instance.currentPack every frame, so a pack must be open whenever
		// this scene runs.
		image("Icon", lh.hintAdButtonGO.transform).gameObject.AddComponent<SetPackColor>();
		lh.maxValueBoxGO = node("Max Value", canvas);
		lh.maxValue = text("Value", lh.maxValueBoxGO.transform);
		lh.timerBox = image("Timer", canvas).gameObject;
		lh.countdownTime = text("Time", lh.timerBox.transform);
		lh.pieSegments = node("Pie", lh.timerBox.transform);
		lh.nextButton = button("Next", canvas, lh.nextLevel).gameObject;
		lh.lastLevelGO = node("Last Level", canvas);
		text("Message", lh.lastLevelGO.transform, "Pack complete!");
		lh.hidatoButtonGO = button("Hidato", canvas, lh.handleHidato).gameObject;
		// Back loads main by the same name it was registered under in start.
		button("Back", canvas, () => SceneManager.LoadScene("main"));

		// Normal and locked tiles are playable (a Button and a label). Off tiles get neither.
		ll.buttonNormalPrefab = tilePrefab("Tile", true);
		ll.buttonLockedPrefab = tilePrefab("Locked Tile", true);
		ll.buttonOffPrefab = tilePrefab("Off Tile", false);
	}

	// off tiles (cells outside the puzzle) have no button and no number
	static GameObject tilePrefab (string name, bool playable) {
		// The Image is added before the Button. The three link and dot images start hidden.
		GameObject go = node(name, null);
		go.AddComponent<Image>();
		TileContents tc = go.AddComponent<TileContents>();
		if (playable) {
			tc.thisTile = go.AddComponent<Button>();
			// For off tiles, thisTile and textLabel stay null. Hints only touches tiles of type
			// NORMAL.
			tc.textLabel = text("Label", go.transform);
		}
		tc.linkIn = image("Link In", go.transform, false);
		tc.linkOut = image("Link Out", go.transform, false);
		tc.dot = image("Dot", go.transform, false);
		return Host.prefab(go);
	}

	// small builders
	static GameObject node (string name, Transform parent, bool active = true) {
		// Creating the object with RectTransform gives every UI node one at birth, which the casts
		// elsewhere rely on.
		GameObject go = new GameObject(name, typeof(RectTransform));
		// SetParent with false keeps the node's local values. A null parent leaves the node at the
		// scene root.
		if (parent) go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	static GameObject page (string name, Transform parent) {
		GameObject go = node(name, parent);
		go.AddComponent<LayoutElement>();
		return go;
	}

	/// <summary>
	/// Sizes a node to a full 1024 by 768 screen. Scrollers and their content use this size.
	/// </summary>
	static GameObject screen (GameObject go) {
		((RectTransform)go.transform).sizeDelta = new Vector2(1024, 768);
		return go;
	}

	static Text text (string name, Transform parent, string value = "") {
		Text t = node(name, parent).AddComponent<Text>();
		t.text = value;
		return t;
	}

	static Image image (string name, Transform parent, bool active = true) {
		return node(name, parent, active).AddComponent<Image>();
	}

	/// <summary>
	/// The Image is added before the Button. A null onTap adds no listener, and a null label adds
	/// no Text child, while "" still adds an empty one.
	/// </summary>
	static Button button (string name, Transform parent, UnityAction onTap = null, string label = null) {
		GameObject go = node(name, parent);
		go.AddComponent<Image>();
		Button b = go.AddComponent<Button>();
		if (onTap != null) b.onClick.AddListener(onTap);
		if (label != null) text("Label", go.transform, label);
		return b;
	}

	/// <summary>
	/// Builds count sprites named with an index suffix. For example, sprites("Icon", 6) gives "Icon
	/// 0" to "Icon 5".
	/// </summary>
	static Sprite[] sprites (string name, int count) {
		Sprite[] list = new Sprite[count];
		for (int i = 0; i < count; i++) list[i] = new Sprite { name = name + " " + i };
		return list;
	}
}
