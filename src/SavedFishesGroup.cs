/*
 * One screen of seasons, with one subgroup per season numbered from screenIndex times five. With
 * five subgroups, screen 1 covers seasons 5 to 9.
 */
using UnityEngine;

public class SavedFishesGroup : MonoBehaviour
{
	private const int SEASON_PER_SCREEN = 5;
	
	[SerializeField]
	private SavedFishesSubgroup[] subgroups = null;
	
	public void RefreshSeason(int screenIndex) {
		for (int i = 0; i < subgroups.Length; i++) {
			int currentSeason = screenIndex * SEASON_PER_SCREEN + i;
			gameObject.SetActive(true);
			subgroups[i].gameObject.SetActive(true);
			subgroups[i].EnableItem(currentSeason);
		}
	}
	
	public void DisableGroup() {
		gameObject.SetActive(false);
	}
}
