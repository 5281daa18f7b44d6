/*
 * Slideable shop button for a plane with two visual states: locked shows the locked object, the
 * lock marker and the star cost, while unlocked shows the other object and hides the marker,
 * leaving the cost text unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopPlaneBuyButton : SlideableWidget
{
    [Header("Plane Button")]
    public GameObject lockedMarker;
    public GameObject stateLockedObject;
    public GameObject stateUnlockedObject;
    public Text costText;
    
    public void SetStateLocked(int cost)
    {
        stateLockedObject.SetActive(true);
        stateUnlockedObject.SetActive(false);
        lockedMarker.SetActive(true);
        SetCost(cost);
    }

    public void SetStateUnlocked()
    {
        stateLockedObject.SetActive(false);
        stateUnlockedObject.SetActive(true);
        lockedMarker.SetActive(false);
    }

    public void SetCost(int cost)
    {
        costText.text = cost.ToString();
    }
}
