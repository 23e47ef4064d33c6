/*
 * Drives a free-coins button: at Start it picks a label sprite for the current language, and every
 * frame it fades and scales each Blick sprite from its matching curve on one shared loop.
 */
using UnityEngine;

public class FreeCoinsButtonController : MonoBehaviour {

    public tk2dSprite Label;
    public tk2dSprite[] Blick;
    public AnimationCurve[] BlickCurves;

    private float _timer;

    void Start() 
    {
        RefreshLocalization();
    }


    private void RefreshLocalization()
    {
        switch (LangManager.CurrentLanguage)
        {
            case LangType.RU:
                Label.SetSprite("labelFreeCoins_ru"); 
                break;
            case LangType.CN:
                Label.SetSprite("labelFreeCoins_cn");
                break;
            // Any language other than RU or CN falls back to the English label.
            default: 
                Label.SetSprite("labelFreeCoins_en");
                break;
        }
    }

	// Update is called once per frame
	void Update ()
	{
	    ShowBlickAnimation();
	}

    private void ShowBlickAnimation()
    {
        // _timer grows by deltaTime/3, so going from 0 to 1 takes about three seconds, then it
        // drops back to 0 on the next frame.
        if (_timer < 1)
        {
            _timer += Time.deltaTime/3f;
        }
        else
        {
            _timer = 0;
        }

        // Sprite i reads curve i, so BlickCurves needs at least as many entries as Blick; the
        // curve value sets both alpha and uniform scale.
        for (int i = 0; i < Blick.Length; i++)
        {
            float curveValue = BlickCurves[i].Evaluate(_timer);
            Blick[i].color = new Color(1,1,1,curveValue);
            Blick[i].scale = new Vector3(curveValue, curveValue, curveValue);
        }
    }


}
