/*
 * On Awake, turns off the image effects attached to this object when the active graphics tier is
 * not Tier3, unless the flag is cleared.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityStandardAssets.ImageEffects;

public class ScreenEffectsTierManager : MonoBehaviour
{
	public bool disableEffectsNotTopTierDevices = true;

	#region Engine functions
	/// <summary>
	/// Performs initialization
	/// </summary>
	void Awake ()
	{
		if (disableEffectsNotTopTierDevices) {
			if (Graphics.activeTier != GraphicsTier.Tier3) {
				// Only effects on this same GameObject are found, so effects on children or other
				// cameras stay enabled.
				var allAttached = this.GetComponents<PostEffectsBase> ();
				foreach (var curr in allAttached)
					curr.enabled = false;
			}
		}
	}
	#endregion
}
