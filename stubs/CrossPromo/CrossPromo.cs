// Stand-in for the cross-promotion banner component on the menu's CrossPromoLoader object: it records the
// banners it is asked to show.
using UnityEngine;

public class CrossPromo : MonoBehaviour
{
    public int bannersShown;
    public void ShowCachedBanner(object unused) { bannersShown++; }
}
