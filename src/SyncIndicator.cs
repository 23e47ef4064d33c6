using UnityEngine;

public class SyncIndicator : MonoBehaviour
{
	private const string SYNC_STATE_KEY = "sync_state";
	public Animator MainAnimator;

	public void ShowIndicator ()
	{
		// Drives the sync animation through one animator integer: 1 shows the indicator, and 2 or
		// 3 hide it after success or failure.
		MainAnimator.SetInteger (SYNC_STATE_KEY, 1);
	}

	public void HideIndicator (bool result)
	{
		if (result) {
			MainAnimator.SetInteger (SYNC_STATE_KEY, 2);
		} else {
			MainAnimator.SetInteger (SYNC_STATE_KEY, 3);
		}

	}
}
