/*
 * Adds player input and two visual effects to moving items. A mouse press hands the item to the
 * field controller, either as a bonus target or as a normal selection, and a drag across items
 * reports each one entered while the button is held. A jump animation bobs only the graphics child
 * up and down. A swap animation scales the two swapped items in opposite directions. Update runs
 * movement first, then jump, then swap.
 */
using UnityEngine;

public class SelectableItem : MovingItem
{
	private const float MAX_JUMP = 10;

	private float SCALE_SPEED = 1;

	public GameObject SelectionIndicator;

	bool _isJumpAnimationPlayed;
	bool _isMoveDown;

	Vector3 _maxJumpPos;
	Vector3 _defaultJumpPosition;

	bool _isSwapAnimation;
	bool _isFirstItem;
	bool _isFirstStage;

	#region MAIN

	void OnMouseDown()
	{
		// In bonus selection mode the item is offered to the field without lighting the selection
		// indicator.
		if (MyFieldController.GetSelectionModeState())
		{
			if (IsCanSelectByBonus())
			{
				MyFieldController.OnItemSelect(this);
			}
		}
		else
		{
			if (IsCanSelect())
			{				
				bool result = MyFieldController.OnItemSelect(this);
				// The indicator follows the field controller's answer, so a rejected selection
				// leaves it off.
				EnableSelectionIndicator(result);
			}
		}
	}

	private void OnMouseUp()
	{
	}

	private void OnMouseEnter()
	{
		// Entering an item with the left button held counts as dragging from a selected item.
		if (Input.GetMouseButton(0))
		{
			if (IsCanSelect())
				MyFieldController.OnSelectableItemMouseEnter(this);
		}
	}

	public void EnableSelectionIndicator(bool isEnable)
	{
		SelectionIndicator.SetActive(isEnable);
	}

	protected virtual bool IsCanSelect()
	{
		return !MyFieldController.GetInputLockedState();
	}

	protected bool IsCanSelectByBonus()
	{
		return !MyFieldController.GetInputLockedState();
	}

	public virtual void StartJumpAnim()
	{
		_isJumpAnimationPlayed = true;
		_isMoveDown = false;
		// The jump moves only MainGraphicsTransform, between local (0,0) and (0,MAX_JUMP), so the
		// item's cell position is untouched.
		_defaultJumpPosition = new Vector3(0, 0);

		_maxJumpPos = _defaultJumpPosition + new Vector3(0, MAX_JUMP);
	}

	public virtual void StopJumpAnim()
	{
		if (_isJumpAnimationPlayed)
		{
			// Snaps the graphics back only if a jump was running, so calling this on a still item
			// leaves its offset alone.
			MainGraphicsTransform.localPosition = _defaultJumpPosition;
		}

		_isJumpAnimationPlayed = false;
	}

	public void StartSwapAnimation(bool isFirst)
	{
		_isSwapAnimation = true;
		_isFirstItem = isFirst;
		_isFirstStage = true;
	}

	void SwapAnimationUpdate()
	{
		if (_isSwapAnimation)
		{
			// The first item grows to 1.1 and returns to 1. The other item shrinks to 0.9 and
			// returns to 1. At SCALE_SPEED 1, each stage takes about 0.1 s.
			if (_isFirstItem)
			{
				if (_isFirstStage)
				{
					if (MainSprite.scale.x < 1.1f)
					{
						MainSprite.scale += new Vector3(Time.deltaTime * SCALE_SPEED, Time.deltaTime * SCALE_SPEED, 0);
					}
					else
					{
						_isFirstStage = false;
					}
				}
				else
				{
					if (MainSprite.scale.x > 1)
					{
						MainSprite.scale -= new Vector3(Time.deltaTime * SCALE_SPEED, Time.deltaTime * SCALE_SPEED, 0);
					}
					else
					{
						MainSprite.scale = new Vector3(1, 1, 0);
						_isSwapAnimation = false;
					}
				}
			}
			else
			{
				// The second item is set to z = 1 for the whole swap and back to z = 0 when it
				// ends, which separates the two overlapping sprites.
				transform.localPosition = new Vector3(transform.localPosition.x,transform.localPosition.y, 1);

				if (_isFirstStage)
				{
					transform.localPosition = new Vector3(transform.localPosition.x,transform.localPosition.y, 1);
					if (MainSprite.scale.x > 0.9f)
					{
						MainSprite.scale -= new Vector3(Time.deltaTime * SCALE_SPEED, Time.deltaTime * SCALE_SPEED, 0);
					}
					else
					{
						_isFirstStage = false;
					}
				}
				else
				{
					if (MainSprite.scale.x < 1)
					{
						MainSprite.scale += new Vector3(Time.deltaTime * SCALE_SPEED, Time.deltaTime * SCALE_SPEED, 0);
					}
					else
					{
						// Ends at exactly scale 1 on x and y, which removes the overshoot from the
						// last frame.
						MainSprite.scale = new Vector3(1, 1, 0);
						_isSwapAnimation = false;
						transform.localPosition = new Vector3(transform.localPosition.x,transform.localPosition.y, 0);
					}
				}
			}
		}
	}

	void JumpAnimUpdate()
	{
		if (_isJumpAnimationPlayed)
		{
			if (_isMoveDown)
			{
				if ((MainGraphicsTransform.localPosition - _defaultJumpPosition).magnitude > 1)
				{
					// The way down uses ITEM_SPEED / 20 and the way up uses ITEM_SPEED / MAX_JUMP,
					// that is divided by 10, so the item falls at half the speed it rises.
					// Direction flips within 1 unit of each end.
					MainGraphicsTransform.localPosition = Vector3.MoveTowards(MainGraphicsTransform.localPosition, _defaultJumpPosition, Time.deltaTime * Constants.ITEM_SPEED / 20);
				}
				else
				{
					_isMoveDown = false;
				}
			}
			else
			{
				if ((MainGraphicsTransform.localPosition - _maxJumpPos).magnitude > 1)
				{
					MainGraphicsTransform.localPosition = Vector3.MoveTowards(MainGraphicsTransform.localPosition, _maxJumpPos, Time.deltaTime * Constants.ITEM_SPEED / MAX_JUMP);
				}
				else
				{
					_isMoveDown = true;
				}
			}
		}
	}

    protected override void Update()
    {
        base.Update();
		JumpAnimUpdate();
		SwapAnimationUpdate();
	}
	#endregion
}
