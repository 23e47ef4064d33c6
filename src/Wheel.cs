/*
 * A wheel is destroyed by a single hit and is reported once to the task controller.
 */
using UnityEngine;

public class Wheel : SelectableItem
{
	public override void Damage(TilesDestroyer destroyer)
	{
		destroyer.OnSingleTileDamaged(this, true);
		
		if (!_destroyReported)
		{
			MyFieldController.TaskController.ReportWheelDestroyed(this);
			_destroyReported = true;
		}
		Destroy(gameObject);
	}
}
