/*
 * An anchor is destroyed by a single hit and counts once toward the anchor goal.
 */
using UnityEngine;

public class FieldAnchor : SelectableItem 
{
	public override void Damage(TilesDestroyer destroyer)
	{
		destroyer.OnSingleTileDamaged(this, true);
		
		if (!_destroyReported)
		{
			MyFieldController.TaskController.ReportAnchorDestroyed(this);
			_destroyReported = true;
		}
		Destroy(gameObject);
	}
}
