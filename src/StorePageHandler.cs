/*
 * Runs store actions for the menu screens. It buys fixed store items through StoreInventory,
 * restores transactions, opens external store pages and shows market prices as they arrive. It
 * also enables or disables a button according to network connectivity, subscribing in OnEnable and
 * unsubscribing in OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Soomla.Store;

public class StorePageHandler : MonoBehaviour {
	
	public Text smallKeyPrice, mediumKeyPrice, largeKeyPrice;
	public Text hidatoButtonLabel;
	public Button hidatoButton;

	public void Awake ()
	{
		NPBinding.NetworkConnectivity.Initialise ();
	}
		
	public void Start ()
	{
		// Prices are refreshed only when the store is already initialised.
		if (SoomlaStore.Initialized) {
			SoomlaStore.RefreshMarketItemsDetails();
		}
	}
	
	void OnEnable ()
	{
		// This pairs with the removal in OnDisable, so a disabled object stops receiving changes.
		NetworkConnectivity.NetworkConnectivityChangedEvent += OnConnectivityChanged ;	
	}
	
	void OnDisable ()
	{
		NetworkConnectivity.NetworkConnectivityChangedEvent -= OnConnectivityChanged ;	
	}
	
	private void OnConnectivityChanged (bool _isConnected)
	{
		hidatoButtonLabel.text = _isConnected ? "BUY" : "OFFLINE";
		// The label states the connection state and the Button component is switched off while
		// offline.
		hidatoButton.enabled = _isConnected;
	}

	public void updateItemPrice (MarketItem item)
	{
		GM.print ("Price updated " + item.MarketPriceAndCurrency);
		if (item.ProductId == "com.obvavex.numberknot.noadverts") {
			// A zero balance shows the market price, and any other balance shows BOUGHT.
			if (StoreInventory.GetItemBalance("com.obvavex.numberknot.noadverts") == 0)
				smallKeyPrice.text = item.MarketPriceAndCurrency;
			else 
				smallKeyPrice.text = "BOUGHT";
		}
		if (item.ProductId == "com.obvavex.numberknot.hintspack") 
			mediumKeyPrice.text = item.MarketPriceAndCurrency;
	}
	
	public void buyTier1 ()
	{
		// The item is bought only while none is held.
		if (StoreInventory.GetItemBalance("com.obvavex.numberknot.noadverts") <= 0) {
			StoreInventory.BuyItem("com.obvavex.numberknot.noadverts");
		}
	}
	
	public void buyTier2 ()
	{
		StoreInventory.BuyItem("com.obvavex.numberknot.hintspack");
	}

	public void buyTier3 ()
	{
		// required for ADs purchase ("Watch Advert")
		print("buy Tier 3 button pressed - watch adverts");
		StoreInventory.BuyItem("com.obvavex.numberknot.keysmall");
	}
	
	public void restorePurchases ()
	{
		SoomlaStore.RestoreTransactions();
	}
	
	public void rateUs ()
	{
		// Setting this flag stops the rating prompts in SubmenuHandler.backButtonHandler.
		PlayerPrefs.SetInt ("Rated", 1);
		Application.OpenURL("market://details?id=com.obvavex.numberknot");
		print("RateUs button pressed");
	}
	
	public void launchHidato ()
	{
		Application.OpenURL("http://puzzles.example/links/gb.php");
	}
	
	public void fitTheBlocks () 
	{
		Application.OpenURL("market://details?id=com.obvavex.ftb");
		print("FitTheBlocks button pressed");
	} 

}
