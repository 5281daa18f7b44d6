/*
 * Shop button whose marker lights when some plane is still locked and costs no more than
 * PrefsManager.totalStars; the check runs when the button is enabled and each time it slides out.
 */
using UnityEngine;

public class ShopButton : MarkableWidget
{
	private bool IsAnyNewPlaneAvialable()
	{
		foreach(var plane in Singleton<GameManager>.self.avialablePlanes)
		{
			if(!PrefsManager.ItemUnlocked(plane.shopID) && PrefsManager.totalStars >= plane.starsCost)
			{
				return true;
			}
		}
		return false;
	}

	private void UpdateMarkerStatus()
	{
		SetMarkerActive(IsAnyNewPlaneAvialable());
	}

	void OnEnable()
	{
		UpdateMarkerStatus();
	}

    public override void SlideOut(bool fromInPosition = false)
    {
        base.SlideOut(fromInPosition);
		UpdateMarkerStatus();
    }
}
