/*
 * A boot is destroyed by a single hit and is reported to the task controller once.
 */
using UnityEngine;

public class Boot : SelectableItem
{
	public override void Damage(TilesDestroyer destroyer)
	{
		destroyer.OnSingleTileDamaged(this, true);
		
		if (!_destroyReported)
		{
			MyFieldController.TaskController.ReportBootDestroyed(this);
			_destroyReported = true;
		}
		Destroy(gameObject);
	}
}
