/*
 * Shows each fish of a season only when its level is passed; item i needs Normal level (i+1)*10-1,
 * that is 9, 19, 29.
 */
using UnityEngine;

public class SavedFishesSubgroup : MonoBehaviour
{
	private const int LEVELS_PER_FISH = 10;
	
	[SerializeField]
	private GameObject[] items = null;
	
	public void EnableItem(int season) {
		for (int i = 0; i < items.Length; i++) {
			int level = (i + 1) * LEVELS_PER_FISH-1;
			items[i].SetActive(UserDataHolder.IsLevelPassed(season, level, LevelType.Normal));
		}
	}
}
