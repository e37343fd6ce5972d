// Stand-in for Soomla Store (Soomla.Store): the items a game declares, their balances (kept in
// PlayerPrefs), virtual purchases, and market purchases. Billing is not reached: a market purchase
// is answered unpaid and gives nothing, unless a test's own call sets billingPaidForTests.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
	public abstract class PurchaseType { }

	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem;
		public PurchaseWithMarket(string productId, double price) { MarketItem = new MarketItem(productId, price); }
	}

	public class PurchaseWithVirtualItem : PurchaseType
	{
		public string TargetItemId;
		public int Amount;
		public PurchaseWithVirtualItem(string targetID, int amount) { TargetItemId = targetID; Amount = amount; }
	}

	public class MarketItem
	{
		public string ProductId;
		public double Price;
		public string MarketPriceAndCurrency;
		public MarketItem(string productId, double price) { ProductId = productId; Price = price; }
	}

	public abstract class VirtualItem
	{
		public string Name, Description, ID;
		protected VirtualItem(string name, string description, string itemId) { Name = name; Description = description; ID = itemId; }
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
	}

	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;
		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId) { PurchaseType = purchaseType; }
	}

	// buying it gives an amount of a currency
	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public int CurrencyAmount;
		public string CurrencyItemId;
		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyID, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType) { CurrencyAmount = currencyAmount; CurrencyItemId = currencyID; }
	}

	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	// owned once bought
	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public interface IStoreAssets
	{
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
	}

	public static class StoreEvents
	{
		public static Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged = delegate { };
		public static Action<VirtualGood, int, int> OnGoodBalanceChanged = delegate { };
		public static Action<List<MarketItem>> OnMarketItemsRefreshFinished = delegate { };
	}

	public static class SoomlaStore
	{
		internal static Dictionary<string, VirtualItem> items = new Dictionary<string, VirtualItem>();
		public static bool Initialized { get; private set; }
		public static bool billingPaidForTests;

		static SoomlaStore()
		{
			Host.resetting += () =>
			{
				items.Clear();
				Initialized = billingPaidForTests = false;
				StoreEvents.OnCurrencyBalanceChanged = delegate { };
				StoreEvents.OnGoodBalanceChanged = delegate { };
				StoreEvents.OnMarketItemsRefreshFinished = delegate { };
			};
		}

		public static bool Initialize(IStoreAssets assets)
		{
			items.Clear();
			foreach (VirtualItem i in assets.GetCurrencies()) items[i.ID] = i;
			foreach (VirtualItem i in assets.GetGoods()) items[i.ID] = i;
			foreach (VirtualItem i in assets.GetCurrencyPacks()) items[i.ID] = i;
			Initialized = true;
			return true;
		}

		// the declared market items with their declared prices
		public static void RefreshMarketItemsDetails()
		{
			List<MarketItem> market = new List<MarketItem>();
			foreach (VirtualItem i in items.Values)
				if (i is PurchasableVirtualItem p && p.PurchaseType is PurchaseWithMarket m)
				{
					m.MarketItem.MarketPriceAndCurrency = "$" + m.MarketItem.Price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
					market.Add(m.MarketItem);
				}
			StoreEvents.OnMarketItemsRefreshFinished(market);
		}

		/// <summary>
		/// Only logs here, where Soomla asks the market's billing service to restore earlier
		/// purchases.
		/// </summary>
		public static void RestoreTransactions() { Debug.Log("Store: no transactions to restore"); }
	}

	public static class StoreInventory
	{
		/// <summary>
		/// An item never declared reads as 0 here, where Soomla's StoreInventory throws
		/// VirtualItemNotFoundException for an unknown ID.
		/// </summary>
		public static int GetItemBalance(string itemId) { return PlayerPrefs.GetInt("balance " + itemId, 0); }

		public static void GiveItem(string itemId, int amount) { change(itemId, amount); }
		public static void TakeItem(string itemId, int amount) { change(itemId, -Math.Min(amount, GetItemBalance(itemId))); }

		public static bool CanAfford(string itemId)
		{
			if (!SoomlaStore.items.TryGetValue(itemId, out VirtualItem item) || !(item is PurchasableVirtualItem p)) return false;
			return !(p.PurchaseType is PurchaseWithVirtualItem v) || GetItemBalance(v.TargetItemId) >= v.Amount;
		}

		public static void BuyItem(string itemId)
		{
			// Here an unknown item, and below too small a balance, are logged and the call
			// returns, where Soomla throws VirtualItemNotFoundException and
			// InsufficientFundsException.
			if (!SoomlaStore.items.TryGetValue(itemId, out VirtualItem item) || !(item is PurchasableVirtualItem p)) { Debug.LogError("Store: no item " + itemId); return; }
			if (p.PurchaseType is PurchaseWithVirtualItem v)
			{
				if (GetItemBalance(v.TargetItemId) < v.Amount) { Debug.LogError("Store: not enough " + v.TargetItemId + " for " + itemId); return; }
				change(v.TargetItemId, -v.Amount);
			}
			else if (!SoomlaStore.billingPaidForTests)
			{
				Debug.Log("Store: billing unavailable, " + itemId + " not paid");
				return;
			}
			change(itemId, 1);
		}

		static void change(string itemId, int amount)
		{
			if (!SoomlaStore.items.TryGetValue(itemId, out VirtualItem item)) { Debug.LogError("Store: no item " + itemId); return; }
			if (item is VirtualCurrencyPack pack) { change(pack.CurrencyItemId, amount * pack.CurrencyAmount); return; }
			int balance = GetItemBalance(itemId) + amount;
			PlayerPrefs.SetInt("balance " + itemId, balance);
			if (item is VirtualCurrency c) StoreEvents.OnCurrencyBalanceChanged(c, balance, amount);
			else StoreEvents.OnGoodBalanceChanged((VirtualGood)item, balance, amount);
		}
	}
}
