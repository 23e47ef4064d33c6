/*
 * A bottle is removed by a single hit and counts once toward the bottle goal.
 */
using UnityEngine;

public class Bottle : SelectableItem
{
	public override void Damage(TilesDestroyer destroyer)
	{
		destroyer.OnSingleTileDamaged(this, true);
		
		if (!_destroyReported)
		{
			MyFieldController.TaskController.ReportBottleDestroyed(this);
			_destroyReported = true;
		}
		Destroy(gameObject);
    }
}
