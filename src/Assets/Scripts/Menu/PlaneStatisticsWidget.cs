/*
 * Shows a plane's name and its fuel upgrade level as a row of fillable dot images.
 */
using UnityEngine;
using UnityEngine.UI;
using Plane = BRARIVEL.Plane;

public class PlaneStatisticsWidget : MonoBehaviour
{
	public Text planeNameText;
	public Image[] dots;

	private void SetFuelUpgradeLevel(float value)
	{
		for(int i = 0; i < dots.Length; i++)
		{
			Image img = dots[i];

			// Each dot gets value - i unless that reaches 2, in which case it gets 1; for 2.5 the
			// dots get 1, 1.5, 0.5, -0.5 and so on.
			if(value - (i + 1f) < 1f)
			{
				img.fillAmount = value - i;
			}
			else
			{
				img.fillAmount = 1f;
			}
		}
	}

	public void UpdatePlaneInfo(Plane plane)
	{
		planeNameText.text = plane.name;
		SetFuelUpgradeLevel(plane.fuelUpgradeLevel);
	}
}
