/*
 * Purchase button for one package that forwards clicks on its tk2d item as OnPackageButtonPressed,
 * carrying the package's PurchaseType. The click handler is attached in OnEnable and detached in
 * OnDisable, so subclasses that override them must call the base versions.
 */
using System;
using UnityEngine;


public class BasePackageButton : MonoBehaviour
{
    [SerializeField]
    protected TextMeshController crossedPrice;
    [SerializeField]
    protected TextMeshController realPrice;
    [SerializeField]
    protected tk2dUIItem buttonPurchase;

    public PurchaseType Type;

    public event Action<PurchaseType> OnPackageButtonPressed;

    public virtual void Init()
    {
        if (crossedPrice != null)
        {
            crossedPrice.Commit();
        }
    }

    protected virtual void OnEnable()
    {
        buttonPurchase.OnClickUIItem += buttonPurchase_OnClickUIItem;
    }

    protected virtual void OnDisable()
    {
        buttonPurchase.OnClickUIItem -= buttonPurchase_OnClickUIItem;
    }

    private void buttonPurchase_OnClickUIItem(tk2dUIItem obj)
    {
        if (OnPackageButtonPressed != null)
        {
            OnPackageButtonPressed(Type);
        }
    }
}
