/*
 * Runs the plane shop. It keeps an index into GameManager's plane list, and each selection
 * rebuilds the MenuUI preview, then refreshes the name and fuel dots, the PLANE n/m label, the buy
 * button state and, for locked planes, darkened materials on the preview clone. Leaving through
 * play or return writes a selected plane to PrefsManager and restores the main-menu camera and
 * widgets. Buying goes through ShopManager: success refreshes the view, shows a city population
 * popup and raises OnPlanePurchased, while failure opens the IAP shop.
 */
using UnityEngine;
using UnityEngine.UI;
using Plane = BRARIVEL.Plane;

public class PlaneShop : MonoBehaviour
{
	[Header("References")]
	public Text selectionIndicatorText;
	public PlaneStatisticsWidget planeStatistics;
	public SlideableWidget returnButton;
	public ShopPlaneBuyButton buyButton;
	public Material planeLockedMaterial;
	public Transform populationPopupAnchor;

	public static System.Action<Plane> OnPlanePurchased;

	private int selectedPlaneIndex;
	private Plane selectedPlane;
	/// <summary>
	/// The plane shown when the shop opened, restored on return if the browsed plane is still
	/// locked.
	/// </summary>
	private Plane planeBeforeOpening;

	void OnEnable()
	{
		selectedPlaneIndex = GameManager.GetSelectedPlaneIndex();
		var plane = GameManager.GetPlaneWithIndex(selectedPlaneIndex);

		planeStatistics.UpdatePlaneInfo(plane);
		plane = Singleton<MenuUI>.self.SetPlanePreview(plane);
		UpdateSelectionIndicator();
		buyButton.SlideIn();
		returnButton.SlideIn();

		UpdateBuyButtonState(plane);

		UpdatePlaneMaterials(plane);

		selectedPlane = plane;
		planeBeforeOpening = plane;
	}

	private void UpdateSelectionIndicator()
	{
		// Index 0 with 5 planes gives PLANE 1/5.
		selectionIndicatorText.text = "PLANE " + (selectedPlaneIndex + 1) + "/" + GameManager.GetAvialablePlanesCount();
	}

	private void UpdateBuyButtonState(Plane plane)
	{
		if (PrefsManager.ItemUnlocked(plane.shopID))
		{
			buyButton.SetStateUnlocked();
		}
		else
		{
			buyButton.SetStateLocked(plane.starsCost);
		}
	}

	/// <summary>
	/// Called with the clone returned by SetPlanePreview; each color moves 85% of the way to black,
	/// so white becomes (0.15, 0.15, 0.15), and gloss and metallic are set to zero.
	/// </summary>
	private void UpdatePlaneMaterials(Plane plane)
	{
		bool locked = !PrefsManager.ItemUnlocked(plane.shopID);

		if (locked)
		{
			var renderers = plane.GetComponentsInChildren<MeshRenderer>();
			foreach (var r in renderers)
			{
				var materials = r.materials;
				for (int i = 0; i < materials.Length; i++)
				{
					Material newMat = materials[i];
					newMat.color = Color.Lerp(newMat.color, Color.black, 0.85f);
					newMat.SetFloat("_Glossiness", 0f);
					newMat.SetFloat("_Metallic", 0f);

					materials[i] = newMat;
				}

				r.materials = materials;
			}
		}
	}

	private void SelectPlaneWithIndex(int index)
	{
		var plane = GameManager.GetPlaneWithIndex(index);
		plane = Singleton<MenuUI>.self.SetPlanePreview(plane);
		planeStatistics.UpdatePlaneInfo(plane);
		UpdateSelectionIndicator();
		UpdatePlaneMaterials(plane);
		UpdateBuyButtonState(plane);

		selectedPlane = plane;
	}

	public void OnSelectNextPlaneButtonClicked()
	{
		// Clamped, not wrapped: pressing next on the last of 5 planes keeps index 4.
		selectedPlaneIndex = Mathf.Clamp(selectedPlaneIndex + 1, 0, GameManager.GetAvialablePlanesCount() - 1);
		SelectPlaneWithIndex(selectedPlaneIndex);
	}

	public void OnSelectPrevPlaneButtonClicked()
	{
		selectedPlaneIndex = Mathf.Clamp(selectedPlaneIndex - 1, 0, GameManager.GetAvialablePlanesCount() - 1);
		SelectPlaneWithIndex(selectedPlaneIndex);
	}

	private void ReturnToMainMenu()
	{
		print("ReturnToMainMenu");

		gameObject.SetActive(false);
		Singleton<MenuUI>.self.TranslateCameraToMainScreen();
		Singleton<MenuUI>.self.SetPlanePreview(GameManager.GetSelectedPlane());
		GameplayUI.self.ShowIncomeTimer();
		Singleton<MenuUI>.self.shopButton.SlideIn();
		Singleton<MenuUI>.self.playButton.SlideIn();
		Singleton<MenuUI>.self.logo.SlideIn();
		Singleton<MenuUI>.self.mainScreenCamera.gameObject.SetActive(true);
		Singleton<MenuUI>.self.shopScreenCamera.gameObject.SetActive(false);
		GameUI.ShoNoAdsButton();
	}

	public void OnPlayButtonClicked()
	{
		// Locked planes cannot be played, so the click does nothing.
		if(PrefsManager.ItemUnlocked(selectedPlane.shopID))
		{
			PrefsManager.selectedPlane = selectedPlane.shopID;
			ReturnToMainMenu();
			Singleton<MenuUI>.self.OnPlayButtonClicked();
		}
	}

	public void OnReturnButtonClicked()
	{
		if (PrefsManager.ItemUnlocked(selectedPlane.shopID))
		{
			PrefsManager.selectedPlane = selectedPlane.shopID;
		}
		else
		{
			PrefsManager.selectedPlane = planeBeforeOpening.shopID;
		}

		ReturnToMainMenu();
	}

	public void OnBuyButtonClicked()
	{
		if(ShopManager.PurchaseItem(selectedPlane))
		{
			SoundManager.PlaySoundRandomVariation("CoinWaveFinished");
			// Reselecting spawns a fresh clone, so the darkened materials are replaced and the buy
			// button shows the unlocked state.
			SelectPlaneWithIndex(selectedPlaneIndex);

			GameplayUI.CreateCityPopulationPopupAtPosition(populationPopupAnchor.position, Singleton<GameManager>.self.populationForUnlockedPlane, Singleton<MenuUI>.self.mainCamera);
			GameManager.UpdateCityPopulation(GameManager.GetTotalCityPopulation());

			if(OnPlanePurchased != null)
			{
				OnPlanePurchased(selectedPlane);
			}
		}
		else
		{
			IAPShop.Open();
		}
	}
}
