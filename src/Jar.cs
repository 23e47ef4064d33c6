/*
 * A jar takes one or two hits, as set by SetLevel. Each Damage lowers the level and starts a
 * coroutine that waits 0.1 s, plays a sound and particles, and then calls the destroyer back. At
 * level 0 it hides, reports the jar goal once and removes the object.
 */
using UnityEngine;
using System.Collections;

public class Jar : BaseItem
{
	int _level;

	TilesDestroyer _tilesDestroyer;

	bool _destoyReported;

	#region MAIN
	protected override void RefreshGraphics()
	{
		// Any level above 1 shows the cracked-twice sprite, and level 1 or less shows the single
		// one.
		if (_level > 1)
		{
			MainSprite.SetSprite("jar_level_2");
		}
		else
		{
			MainSprite.SetSprite("jar_level_1");
		}
	}

	public void SetLevel(bool isDouble)
	{
		if (!isDouble)
		{
			_level = 1;
		}
		else
		{
			_level = 2;
		}
		RefreshGraphics();
	}

	public override void Damage(TilesDestroyer tilesDestroyer)
	{
		_level--;
		// From level 2, the first hit leaves 1 and redraws; the second hit reaches 0 and destroys
		// the jar.
		if (_level <= 0)
		{
			StartCoroutine(PlayAnimation(tilesDestroyer, true));
		}
		else
		{
			StartCoroutine(PlayAnimation(tilesDestroyer, false));
		}
	}
	#endregion

	IEnumerator PlayAnimation(TilesDestroyer tilesDestroyer, bool isDestroy)
	{
		yield return new WaitForSeconds(0.1f);

		SoundManager.PlaySound(SoundType.Stone);
		
		if (isDestroy)
		{
			MyFieldController.ParticlesController.EmmitJar1(Coords);
			MainSprite.renderer.enabled = false;
		}
		else
		{
			MyFieldController.ParticlesController.EmmitJar2(Coords);
			RefreshGraphics();
		}

		// The destroyer is called back before the object is removed, so it still holds a live
		// reference.
		tilesDestroyer.OnSingleTileDamaged(this, isDestroy);

		if (isDestroy)
		{
			if (!_destoyReported)
			{
				MyFieldController.TaskController.ReportJarDestroyed(this);
				_destoyReported = true;
			}

			Destroy(gameObject);
		}
	}
}
