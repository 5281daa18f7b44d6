/*
 * A slideable widget with a marker GameObject that subclasses switch on or off through
 * SetMarkerActive.
 */
using UnityEngine.UI;
using UnityEngine;

public class MarkableWidget : SlideableWidget
{
	[Header("Markable")]
	public GameObject marker;

	public void SetMarkerActive(bool active)
	{
		marker.SetActive(active);
	}
}
