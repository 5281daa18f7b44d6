/*
 * Slideable widget that hides itself when PrefsManager reports noAdsUnlocked. Otherwise it starts
 * with the listed behaviours disabled before the base OnEnable runs, and a click calls
 * IAPManager.PurchaseNoAds.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoAdsButton : SlideableWidget
{
    public MonoBehaviour[] beaviours;

    protected override void OnEnable()
    {
        if(PrefsManager.noAdsUnlocked)
        {
            gameObject.SetActive(false);
            return;
        }
        Deactivate();
        base.OnEnable();
    }

    public void OnButtonClicked()
    {
        IAPManager.PurchaseNoAds();
    }

    public void Deactivate()
    {
        foreach(var b in beaviours)
        {
            b.enabled = false;
        }
    }

    public void Activate()
    {
        foreach (var b in beaviours)
        {
            b.enabled = true;
        }
    }
}
