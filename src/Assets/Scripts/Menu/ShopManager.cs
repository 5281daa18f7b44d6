/*
 * Buys shop items with stars: an already unlocked item succeeds for free, otherwise it unlocks
 * only if the stars suffice, e.g. 30 stars buying a 25-star item leaves 5.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopManager : Singleton<ShopManager>
{
    public static bool PurchaseItem(PurchaseableItem item)
    {
        if (PrefsManager.ItemUnlocked(item.shopID))
            return true;

        if(SpendStars(item.starsCost))
        {
            PrefsManager.UnlockItem(item.shopID);
            return true;
        }

        return false;
    }

    public static bool SpendStars(int count)
    {
        if (PrefsManager.totalStars < count)
            return false;

        PrefsManager.totalStars -= count;

        return true;
    }
}
