/*
 * Defines the grid coordinate pair and the base component for every board item. Init or
 * InitAtPosition must run before an item is used: it parents the object, places it, stores
 * coordinates, type and field controller, then lets subclasses redraw through RefreshGraphics. The
 * three damage entry points report back to the TilesDestroyer with false, meaning the item
 * survives; subclasses override them to consume or destroy themselves.
 */
using System;
using UnityEngine;

[Serializable]
public struct ItemCoords
{
	public int I;
	public int J;

	public ItemCoords(int i, int j)
	{
		this.I = i;
		this.J = j;
	}

	public override string ToString()
	{
		return string.Format("({0},{1})", this.I, this.J);
	}
}
public class BaseItem : MonoBehaviour
{
	public ItemType Type;

	public tk2dSprite MainSprite;

	public Transform MainGraphicsTransform;

	public ItemCoords Coords;

	protected Transform _transform;

	public FieldController MyFieldController;

	protected TilesDestroyer _currentDestroyer;

	#region MAIN
	/// <summary>
	/// Caches the transform lazily, so Init can run before Unity calls Start.
	/// </summary>
	protected void GetTransform()
	{
		if (_transform == null)
			_transform = transform;
	}

	protected virtual void Start()
	{
		GetTransform();
	}

	void Update()
	{
			
	}
	#endregion
	public void Init(ItemCoords coords, Transform parent, ItemType type, FieldController fieldController)
	{
		GetTransform();
		_transform.parent = parent;

		_transform.localPosition = GetLocalPosition(coords);
		
		Coords = coords;

		Type = type;

		MyFieldController = fieldController;

		RefreshGraphics();
	}

	/// <summary>
	/// Same as Init, but the caller gives the local position, so the item can start away from its
	/// cell and then move in.
	/// </summary>
	public void InitAtPosition(ItemCoords coords, Vector3 localPos, Transform parent, ItemType type, FieldController fieldController)
	{
		GetTransform();
		_transform.parent = parent;

		_transform.localPosition = localPos;
		
		Coords = coords;

		Type = type;

		MyFieldController = fieldController;
		
		RefreshGraphics();
	}

	public Vector3 GetLocalPosition(ItemCoords coords)
	{
		return new Vector3(coords.I * Constants.CELL_SIZE, coords.J * -Constants.CELL_SIZE);
	}

	protected virtual void RefreshGraphics()
	{
	}

	public virtual void Damage(TilesDestroyer destroyer)
	{
		destroyer.OnSingleTileDamaged(this, false);
	}

    public virtual void DamageAsCenter(TilesDestroyer destroyer)
    {
        destroyer.OnSingleTileDamaged(this, false);
    }

	public virtual void DamageAsNearItem(TilesDestroyer destroyer)
	{
		destroyer.OnSingleTileDamaged(this, false);
	}

	public virtual bool IsCanDamageBackField()
	{
		return true;
	}
}
