using System.Collections.Generic;
using Soomla.Store;

// The Soomla store's items: hints, pack keys, no adverts, and a good per key pack
public class StoreAssets : IStoreAssets {

	public static LifetimeVG NO_ADVERTS = new LifetimeVG("No Adverts", "Removes the adverts between levels",
		"com.obvavex.numberknot.noadverts", new PurchaseWithMarket("com.obvavex.numberknot.noadverts", 1.99));

	public VirtualCurrency[] GetCurrencies()
	{
		return new VirtualCurrency[] {
			new VirtualCurrency("Hints", "Fills in a number", "Hints"),
			new VirtualCurrency("Pack Keys", "Unlocks a pack", "Pack Keys")
		};
	}

	public VirtualCurrencyPack[] GetCurrencyPacks()
	{
		return new VirtualCurrencyPack[] {
			new VirtualCurrencyPack("50 Hints", "A pack of 50 hints", "com.obvavex.numberknot.hintspack", 50, "Hints",
				new PurchaseWithMarket("com.obvavex.numberknot.hintspack", 0.99)),
			new VirtualCurrencyPack("3 Keys", "A pack of 3 keys", "com.obvavex.numberknot.keysmall", 3, "Pack Keys",
				new PurchaseWithMarket("com.obvavex.numberknot.keysmall", 0.99))
		};
	}

	// one good per pack that needs a key (GM has loaded the packs already)
	public VirtualGood[] GetGoods()
	{
		List<VirtualGood> goods = new List<VirtualGood>();
		goods.Add(NO_ADVERTS);
		foreach (Pack p in GM.instance.packs) {
			if (p.buyCode != "free" && p.buyCode != "soon")
				goods.Add(new LifetimeVG(p.title, p.description, p.buyCode, new PurchaseWithVirtualItem("Pack Keys", 1)));
		}
		return goods.ToArray();
	}
}
