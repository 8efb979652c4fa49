// Stand-in for the Soomla store plug-in (not available): there is no market, so every purchase goes unpaid and no
// item is ever owned, except through RecordPurchaseForTests, a call meant for tests only.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
    public class PurchasableVirtualItem
    {
        public readonly string ItemId;

        public PurchasableVirtualItem(string itemId)
        {
            ItemId = itemId;
        }
    }

    public static class StoreEvents
    {
        public static Action OnSoomlaStoreInitialized = delegate { };
        public static Action<PurchasableVirtualItem, string> OnItemPurchased = delegate { };
    }

    public static class SoomlaStore
    {
        public static bool Initialized { get; private set; }

        public static void Initialize()
        {
            if (Initialized)
                return;
            Initialized = true;
            StoreEvents.OnSoomlaStoreInitialized();
        }

        /// <summary>For tests only: records the item as bought and raises OnItemPurchased, as a paid purchase would.</summary>
        public static void RecordPurchaseForTests(string itemId)
        {
            StoreInventory.balances[itemId] = StoreInventory.GetItemBalance(itemId) + 1;
            StoreEvents.OnItemPurchased(new PurchasableVirtualItem(itemId), string.Empty);
        }
    }

    public static class StoreInventory
    {
        internal static readonly Dictionary<string, int> balances = new Dictionary<string, int>();

        public static int GetItemBalance(string itemId)
        {
            int balance;
            return balances.TryGetValue(itemId, out balance) ? balance : 0;
        }

        public static void BuyItem(string itemId)
        {
            // This raises no OnItemPurchased and changes no balance, where Soomla would start a
            // market purchase.
            Debug.Log("Store: purchase of " + itemId + " not completed (no market)");
        }

        public static void GiveItem(string itemId, int amount)
        {
            balances[itemId] = GetItemBalance(itemId) + amount;
        }
    }
}
