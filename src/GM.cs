/*
 * Keeps one game-wide instance across scene loads and owns the list of packs, read from the
 * "packs" text resource. Awake loads the packs before starting the store, and the store's goods
 * are built from that list. Store events then update whichever menu or level components the
 * current scene has, found by type. The open pack and level fields let other code pick pack
 * colours and decide what to refresh.
 */
using UnityEngine;
using System.Collections.Generic;
using Soomla.Store;

// Game manager: the packs, the open pack and level, the colours, and the store's events
public class GM : MonoBehaviour {
	public static GM instance;

	public enum themeColours {Primary, DarkText, ButtonSelected, ButtonBackground, ButtonWrong, ButtonLocked}

	// in themeColours order
	public Color[] palette = {
		new Color(0.20f, 0.60f, 0.86f),	// Primary
		new Color(0.17f, 0.24f, 0.31f),	// DarkText
		new Color(0.45f, 0.80f, 0.95f),	// ButtonSelected
		new Color(0.96f, 0.96f, 0.96f),	// ButtonBackground
		new Color(0.93f, 0.42f, 0.42f),	// ButtonWrong
		new Color(0.74f, 0.76f, 0.78f)	// ButtonLocked
	};

	[System.Serializable]
	public class PackTheme {
		public Color packPrimaryCol;
	}

	// one per colourId
	public PackTheme[] packTheme = {
		new PackTheme { packPrimaryCol = new Color(0.36f, 0.73f, 0.89f) },
		new PackTheme { packPrimaryCol = new Color(0.55f, 0.82f, 0.42f) },
		new PackTheme { packPrimaryCol = new Color(0.98f, 0.75f, 0.30f) },
		new PackTheme { packPrimaryCol = new Color(0.95f, 0.55f, 0.45f) },
		new PackTheme { packPrimaryCol = new Color(0.70f, 0.55f, 0.88f) },
		new PackTheme { packPrimaryCol = new Color(0.40f, 0.80f, 0.75f) }
	};

	public List<Pack> packs;
	public Pack currentPack;
	public int currentLevel = -1;

	void Awake()
	{
		// Only the first GM survives. A later copy, such as from reloading main, destroys its own
		// object and returns before anything is loaded twice.
		if (instance) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		// the packs read their saves as they are made
		loadPacks(Resources.Load<TextAsset>("packs").text);

		// This must come after loading the packs, because StoreAssets.GetGoods walks
		// GM.instance.packs to make one good per keyed pack.
		SoomlaStore.Initialize(new StoreAssets());
		// minutes between interstitial adverts
		Countdown.initialise("adverts", 5);

		StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
		StoreEvents.OnMarketItemsRefreshFinished += onMarketItemsRefreshFinished;
	}

	// a "pack|..." line, then its levels
	void loadPacks(string text)
	{
		// Lines before the first header are dropped, because the first header replaces the list.
		// Example: "pack|A", "L1", "pack|B", "L2" adds A with [L1] when B's header arrives, then
		// adds B with [L2] after the loop. Their ids are 0 and 1.
		packs = new List<Pack>();
		string header = null;
		List<string> levels = new List<string>();
		foreach (string raw in text.Split('\n')) {
			// Trim also strips the carriage return that Windows line endings leave before each
			// newline.
			string line = raw.Trim();
			if (line.Length == 0)
				continue;
			if (line.StartsWith("pack|")) {
				if (header != null)
					packs.Add(new Pack(packs.Count, header, levels));
				header = line;
				levels = new List<string>();
			}
			else {
				levels.Add(line);
			}
		}
		if (header != null)
			packs.Add(new Pack(packs.Count, header, levels));
	}

	void onCurrencyBalanceChanged(VirtualCurrency currency, int balance, int amountAdded)
	{
		MenuLayout menu = FindObjectOfType<MenuLayout>();
		// The IDs compared here match the currency IDs in StoreAssets.GetCurrencies. Each
		// component found may be absent in the current scene, so each is checked before use.
		if (currency.ID == "Hints") {
			if (menu) menu.pulseHints();
			Hints hints = FindObjectOfType<Hints>();
			if (hints) hints.refreshNumHints();
		}
		else if (currency.ID == "Pack Keys") {
			if (menu) menu.pulsePackKey();
		}
	}

	void onMarketItemsRefreshFinished(List<MarketItem> items)
	{
		StorePageHandler store = FindObjectOfType<StorePageHandler>();
		if (!store)
			return;
		foreach (MarketItem item in items)
			store.updateItemPrice(item);
	}

	public static void error(string message)
	{
		Debug.LogError(message);
	}

	// the release number
	public static int getVersion()
	{
		return 2;
	}

	public Color getTheme(themeColours colour, bool packColours = false)
	{
		// Only ButtonSelected with packColours set and an open pack takes the pack colour. For
		// example, colourId 2 gives packTheme[2]; anything else indexes palette in enum order.
		if (colour == themeColours.ButtonSelected && packColours && currentPack != null)
			return packTheme[currentPack.colourId].packPrimaryCol;
		return palette[(int)colour];
	}

	public int numPacksComplete()
	{
		int count = 0;
		foreach (Pack p in packs)
			if (p.isPackComplete()) count++;
		return count;
	}

	// packs bought with a key
	public int numPacksUnlocked()
	{
		int count = 0;
		foreach (Pack p in packs)
			if (p.buyCode != "free" && p.buyCode != "soon" && StoreInventory.GetItemBalance(p.buyCode) > 0) count++;
		return count;
	}

	public int totalNumbersEntered()
	{
		int count = 0;
		foreach (Pack p in packs)
			count += p.numbersEntered();
		return count;
	}

	// re-read the saves (after a cloud merge) and refresh the menus
	public void loadPrefs()
	{
		foreach (Pack p in packs)
			p.loadPrefs();

		MenuLayout menu = FindObjectOfType<MenuLayout>();
		if (menu) menu.updateMenu();
		// The level list is refreshed only while a pack is open.
		if (currentPack != null) {
			SubmenuLayout sub = FindObjectOfType<SubmenuLayout>();
			if (sub) sub.updateSubMenu();
		}
	}
}
