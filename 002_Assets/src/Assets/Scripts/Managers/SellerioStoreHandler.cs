/*
 * Wraps the Soomla store for two items, more levels and ad removal. A balance above zero counts as
 * owned, Purchase starts a store purchase, and Give grants one unit for free.
 */
using Soomla.Store;

public static class SellerioStoreHandler
{
    public const string MoreLevelsItemId = "sellerio_more_levels";
    public const string RemoveAdsItemId = "sellerio_remove_ads";

    public static bool IsMoreLevelsPurchased()
    {
        return StoreInventory.GetItemBalance(MoreLevelsItemId) > 0;
    }

    public static bool IsRemoveAdsPurchased()
    {
        return StoreInventory.GetItemBalance(RemoveAdsItemId) > 0;
    }

    public static void PurchaseMoreLevels()
    {
        StoreInventory.BuyItem(MoreLevelsItemId);
    }

    public static void PurchaseRemoveAds()
    {
        StoreInventory.BuyItem(RemoveAdsItemId);
    }

    /// <summary> Grants the item without a purchase (a redeemed promo code). </summary>
    public static void GiveMoreLevels()
    {
        // Granting only when the item is not owned keeps the balance at one across repeated calls.
        if (!IsMoreLevelsPurchased())
            StoreInventory.GiveItem(MoreLevelsItemId, 1);
    }

    public static void GiveRemoveAds()
    {
        if (!IsRemoveAdsPurchased())
            StoreInventory.GiveItem(RemoveAdsItemId, 1);
    }
}
