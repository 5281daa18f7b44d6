using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public static class PrefsManager
{
	#region
	/// <summary>
	/// Highest level reached
	/// </summary>
	const string topLevelReachedPath = "a0e3c39b54d1262e717d9a29c52cdec9";

	/// <summary>
	/// Selected plane prefab (as string)
	/// </summary>
	const string selectedPlanePath = "6e0bc42c644c0cbf6b469a11c28c8404";

	/// <summary>
	/// ID -> is this item unlocked?
	/// </summary>
	const string itemUnlockedPath = "d557f04c39fd68747edf5467eea1844c";

	/// <summary>
	/// ID -> is this achievement unlocked?
	/// </summary>
	const string achievementUnlockedPath = "M(IJSADIAKSMDIAMSD18912d8SDASI95";


	/// <summary>
	/// Incremented each game launch, used for displaying rate us dialog, and just generaly analytics
	/// </summary>
	const string applicationLaunchCountPath = "845a6104aeb30a253ed29ce91bc75249";


	/// <summary>
	/// Random seed for the city appearance
	/// </summary>
	const string citySeedPath = "C3FCCB62092A5CD2520BC9AEFE890EB5";

	/// <summary>
	/// Is the tap&hold for navigation on the first level display
	/// </summary>
	const string tutorialNavigationSeenPath = "SANDNU)A(S*DN)(AS*DNASN*D)ASD)(D";


	/// <summary>
	/// Is the stars collection tip displayed
	/// </summary>
	const string tutorialStarsCollectionpath = "vmc0xcomv0A(Smczxc8AS&5ASDhffamm";



	/// <summary>
	/// Total number of stars collected in-game, geam mechanics - stars used to buy items, etc.
	/// </summary>
	const string totalStarsPath = "46ce5e02c9565f9a2887637915f51a73";

	const string noAdsUnlockedPath = "JSAJDJIASIDA<OPADSKQNPWNJA{CAS{}";

	const string sfxEnabledPath = "87as87dnas87dn89as7nd98a7snd0d21";

	const string musicEnabledPath = "ckxmv0n1uc1ndnyobd767qbcsab97as8";

	const string lastSelectedLevelPath = "MCASMCOAKMOMdsa9mdc1mm9asidISMAD";

	const string unlimitedContinuesPath = "mvsmd0-v9ew0-m9vmf23muxh2huxj2jd";
	#endregion


	#region

	#region Properties

	/// <summary>
	/// Total number of stars collected in-game, geam mechanics - stars used to buy items, etc.
	/// </summary>
	public static int totalStars {
		get {
			return ObscuredPrefs.GetInt (totalStarsPath, 0);
		}
		set {
			ObscuredPrefs.SetInt (totalStarsPath, value);
		}
	}

	/// <summary>
	/// Highest level reached
	/// </summary>
	public static int topLevelReached {
		get {
			return ObscuredPrefs.GetInt (topLevelReachedPath, 1);
		}
		set {
			GameManager.shouldRecalculatePopulation = true;
			ObscuredPrefs.SetInt (topLevelReachedPath, Mathf.Clamp (value, 1, int.MaxValue));
		}
	}

	/// <summary>
	/// Which level was the last one selected by player
	/// </summary>
	public static int lastSelectedLevel {
		get {
			return ObscuredPrefs.GetInt (lastSelectedLevelPath, 1);
		}
		set {
			ObscuredPrefs.SetInt (lastSelectedLevelPath, Mathf.Clamp (value, 1, int.MaxValue));
		}
	}

	/// <summary>
	/// Selected plane prefab (as string)
	/// </summary>
	public static string selectedPlane {
		get {
			return ObscuredPrefs.GetString (selectedPlanePath, string.Empty);
		}
		set {
			ObscuredPrefs.SetString (selectedPlanePath, value);
		}
	}

	/// <summary>
	/// Incremented each game launch, used for displaying rate us dialog, and just generaly analytics
	/// </summary>
	public static int applicationLaunchCount {
		get {
			return ObscuredPrefs.GetInt (applicationLaunchCountPath, 0);
		}
		set {
			ObscuredPrefs.SetInt (applicationLaunchCountPath, value);
		}
	}

	/// <summary>
	/// Random seed for the city appearance
	/// </summary>
	public static int citySeed {
		get {
			return ObscuredPrefs.GetInt (citySeedPath, 0);
		}
		set {
			ObscuredPrefs.SetInt (citySeedPath, value);
		}
	}

	/// <summary>
	/// Is the tap&hold for navigation on the first level display
	/// </summary>
	public static bool tutorialNavigationSeen {
		get {
			return ObscuredPrefs.GetInt (tutorialNavigationSeenPath, 0) == 1 ? true : false;
		}
		set {
			ObscuredPrefs.SetInt (tutorialNavigationSeenPath, value ? 1 : 0);
		}
	}

	/// <summary>
	/// Is the stars collection tip displayed
	/// </summary>
	public static bool tutorialStarsCollectionSeen {
		get {
			return ObscuredPrefs.GetInt (tutorialStarsCollectionpath, 0) == 1 ? true : false;
		}
		set {
			ObscuredPrefs.SetInt (tutorialStarsCollectionpath, value ? 1 : 0);
		}
	}

	public static bool noAdsUnlocked {
		get {
			return ObscuredPrefs.GetInt (noAdsUnlockedPath, 0) == 1 ? true : false;
		}
		set {
			ObscuredPrefs.SetInt (noAdsUnlockedPath, value ? 1 : 0);
		}
	}

	public static bool unlimitedContinuesUnlocked {
		get {
			return ObscuredPrefs.GetInt (unlimitedContinuesPath, 0) == 1 ? true : false;
		}
		set {
			ObscuredPrefs.SetInt (unlimitedContinuesPath, value ? 1 : 0);
		}
	}

	public static bool sfxEnabled {
		get {
			return ObscuredPrefs.GetInt (sfxEnabledPath, 1) == 1 ? true : false;
		}
		set {
			ObscuredPrefs.SetInt (sfxEnabledPath, value ? 1 : 0);
		}
	}

	public static bool musicEnabled {
		get {
			return ObscuredPrefs.GetInt (musicEnabledPath, 1) == 1 ? true : false;
		}
		set {
			ObscuredPrefs.SetInt (musicEnabledPath, value ? 1 : 0);
		}
	}
	#endregion
		
	#region Functions

	public static bool ItemUnlocked (string ID)
	{
		return ObscuredPrefs.GetInt (itemUnlockedPath + ID, 0) == 1 ? true : false;
	}

	public static void UnlockItem (string ID)
	{
		GameManager.shouldRecalculatePopulation = true;

		ObscuredPrefs.SetInt (itemUnlockedPath + ID, 1);
		ObscuredPrefs.Save ();
	}

	public static bool AchievementUnlocked (string ID)
	{
		return ObscuredPrefs.GetInt (achievementUnlockedPath + ID, 0) == 1 ? true : false;
	}

	public static void UnlockAchievement (string ID)
	{
		ObscuredPrefs.SetInt (achievementUnlockedPath + ID, 1);
		ObscuredPrefs.Save ();
	}
	#endregion
	#endregion
}
