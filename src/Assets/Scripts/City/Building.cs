/*
 * SetUpgraded(level) shows each non-null upgrade stage up to index level and hides later ones:
 * level 1 shows stages 0 and 1, a negative level hides all.
 */
using UnityEngine;

public class Building : MonoBehaviour
{
	public int id;
	public bool placeOnTop;
	public Transform nextBuildingPos;
	public GameObject[] upgradeStages;

	public void SetUpgraded(int level){
		if(upgradeStages == null){
			return;
		}

		for(int i = 0; i < upgradeStages.Length; i++){
			if(upgradeStages[i] != null){
				upgradeStages[i].SetActive(i <= level);
			}
		}
	}

	public void Show(){
		gameObject.SetActive(true);
	}
}
