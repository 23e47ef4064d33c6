/*
 * A turtle is an obstacle that cannot be selected. Each direct or neighbour hit advances it one
 * stage, playing a half-rise and then a full-rise animation, and the third stage destroys it. A
 * 0.1 s window keeps hits that arrive together from advancing it more than once. CanPress tells
 * whether a given fish is free to be affected.
 */
using UnityEngine;
using System.Collections;

public class Turtle : SelectableItem
{
	#region MEMBERS
	[SerializeField] tk2dSpriteAnimator anim;
	int _curStage;
	#endregion

	#region MAIN
    public bool WasUpdate;
    public bool CanMove;  
	public bool FastDestroy;
	public bool IsGetTask;
	bool _canDamage;
    /// <summary>
    /// Sets the turtle's starting state, with _canDamage open so the first hit advances a stage.
    /// </summary>
    void Start()
    {     
        _curStage = 0;
        WasUpdate = false;
        CanMove = false;
        FastDestroy = false;
        IsGetTask = true;
		_canDamage = true;
    }
	
	protected override bool IsCanSelect()
	{
		return false;
	}

	public override void Damage(TilesDestroyer destroyer)
	{
		_currentDestroyer = destroyer;
		StartCoroutine(PerformDamage());
	}

	public override void DamageAsNearItem(TilesDestroyer destroyer)
	{
		_currentDestroyer = destroyer;
		StartCoroutine(PerformDamage());
	}

	IEnumerator PerformDamage()
	{
		// Hits arriving within 0.1 s of the first one skip NextStage, but each one still calls the
		// destroyer back after its own wait.
		if (_canDamage)
		{
			NextStage();
		}
		_canDamage = false;

		yield return new WaitForSeconds(0.1f);
		_canDamage = true;
		// Stages 1 and 2 only animate, and the third hit destroys the turtle. No task goal is
		// reported. A second hit in the same window reports as damage only.
		if (_curStage <= 2)
		{
			_currentDestroyer.OnSingleTileDamaged(this, false);
		}
		else
		{
			// Passes true only for the first hit that reaches stage 3; any later hit passes false.
			_currentDestroyer.OnSingleTileDamaged(this, !_destroyReported);
			
			if (!_destroyReported)
			{
				_destroyReported = true;
			}

			Destroy(gameObject);
		}
	}
	#endregion
    public static bool CanPress(BaseItem item)
    {
        ItemType type = item.Type;
        // Depends on the order of ItemType: only values from FishRed to FishOrange pass, and those
        // items are read as Fish.
        bool result = type >= ItemType.FishRed && type <= ItemType.FishOrange;
        if (result)
        {
			// Any oil, conch, aquarium, package, star or echinus on the fish rules it out.
			if(!((item as Fish).IsCanDamageBackField())) 
			{
                result = false;
			}
			if((item as Fish).IsInPackage()) 
			{
                result = false;
			}
			if ((item as Fish).IsOnStar())
            {
                result = false;
            }
			if ((item as Fish).IsEchinus())
			{
				result = false;
			}
        }
        return result;
    } 
    public void NextStage()
    {
        WasUpdate = true;
        _curStage++;
        // FastDestroy jumps straight to stage 3, which has no animation, so the next damage check
        // removes the turtle.
        if (FastDestroy) _curStage = 3;
        switch (_curStage)
        {
            case 1:
                anim.Play("TurtleRiseHalf");
                break;
            case 2:
                anim.Play("TurtleRiseFull");
                break;
        }
    }
}
