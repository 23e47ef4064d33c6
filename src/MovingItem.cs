/*
 * Coordinates group moves. A batch is built with Prepare and AddItemToMove, then started with
 * StartMove. Each MovingItem glides toward its target cell in Update and calls the controller back
 * when it arrives, and the callback fires once every item has arrived. MovingItem also handles
 * pooling through Deactivate and Activate.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ItemsMoveController
{
	int _itemToMove;
	int _movedItems;

	Action _callback;

	List<MoveInfo> _list;

	bool _isMoved;

	/// <summary>
	/// Must run before each batch, because it is the only place the arrival counter is reset. While
	/// a batch is moving, this call and the next two are ignored.
	/// </summary>
	public void Prepare()
	{
		if (!_isMoved)
		{
			_list = new List<MoveInfo>();
			_movedItems = 0;
			_itemToMove = 0;
		}
	}

	public void AddItemToMove(MoveInfo info)
	{
		if (!_isMoved)
		{
			_list.Add(info);
			_itemToMove++;
		}
	}

	public void StartMove(Action onMoveFinished)
	{
		if (!_isMoved)
		{
			// An empty batch finishes at once, without entering the moving state.
			if (_itemToMove == 0)
			{
				onMoveFinished();
				return;
			}
			
			_isMoved = true;
			_callback = onMoveFinished;
			
			foreach (MoveInfo info in _list)
			{
				info.Item.Move(info.Position, this);
			}
		}
	}

	public void OnItemMoveFinihed()
	{
		_movedItems++;

		// With three items added, the third arrival matches the count, clears the moving state and
		// invokes the callback.
		if (_itemToMove == _movedItems)
		{
			_isMoved = false;
			_itemToMove = 0;
			if (_callback != null)
			{
				_callback();
			}
		}
	}

	public bool GetMoveState()
	{
		return _isMoved;
	}
}

public class MoveInfo
{
	public MovingItem Item;

	public ItemCoords Position;

	public MoveInfo(MovingItem item, ItemCoords position)
	{
		Item = item;
		Position = position;
	}
}

public class MovingItem : BaseItem
{
	Vector3 _localPosTarget;

	bool _isNeedMove;

	ItemsMoveController _currentController;

	protected bool _destroyReported;

	float _additionalSpeed;

	Vector3 _guiTarget;

	bool _isNeedMoveGUI;

	#region MAIN

	protected override void Start()
	{
		base.Start();
	}

	public virtual void Move(ItemCoords target, ItemsMoveController currentController)
	{
		_localPosTarget = GetLocalPosition(target);
		_isNeedMove = true;
		_currentController = currentController;
	}

	protected virtual void Update()
	{
		MoveUpdate();
	}

	void MoveUpdate()
	{
		if (_isNeedMove)
		{
			float distance = (_transform.localPosition - _localPosTarget).magnitude;
			// MoveTowards stops exactly on the target when the step covers the remaining distance,
			// so the exact zero check ends the move.
			if (distance > 0)
			{
				// Speed starts at half of ITEM_SPEED and the bonus grows by 3 per second, so after
				// about a third of a second the item moves at roughly 1.5 times ITEM_SPEED.
				_transform.localPosition = Vector3.MoveTowards(_transform.localPosition, _localPosTarget, Time.deltaTime * Constants.ITEM_SPEED * (0.5f + _additionalSpeed));
				
				if (_additionalSpeed < 1)
				{
					_additionalSpeed += Time.deltaTime * 3;
				}
			}
			else
			{
				_isNeedMove = false;
				OnMoveFinished();
			}
		}
	}

	#endregion

	void OnMoveFinished()
	{
		// Resets the ramp so the next move starts slow again.
		_additionalSpeed = 0;

		_currentController.OnItemMoveFinihed();
	}

	/// <summary>
	/// Returns the item to the pool. The destroyed flag and sprite tint are reset so a reused item
	/// can report and draw again.
	/// </summary>
	public void Deactivate(Transform parent)
	{
		GetTransform();
		_transform.parent = parent;
		_transform.position = Vector3.zero;
		gameObject.SetActive(false);
		_destroyReported = false;
		MainSprite.color = Color.white;
	}

	public void Activate()
	{
		gameObject.SetActive(true);
		// Graphics are not refreshed here; the next Init call does that.
		ClearType();
	}

	protected virtual void ClearType()
	{
	}

	public override void Damage(TilesDestroyer destroyer)
	{
	}
}
