/*
 * A floating score number built from up to four digit sprites, with values capped at 9999. Over
 * its life it fades alpha along AlphaChange and grows by one minus that alpha. At the end it
 * restores full alpha and returns to the controller's pool.
 */
using UnityEngine;
using Random=UnityEngine.Random;

public class TaskParticlePoints : MonoBehaviour 
{
    public tk2dSprite[] Numbers;
    public Transform NumbersParent;
    public AnimationCurve AlphaChange;
    public AnimationCurve PosChange;

    private const float SPEED = 1.5f;

    float _timer;
    bool _isAnimated;
    Vector3 _defaultPos;
    TaskParticlesController _controller;
    Transform _transform;
    Color _mColor;

    public void Init(TaskParticlesController controller, Transform poolParent, float scale)
    {
        _controller = controller;

        _transform = transform;
        _transform.parent = poolParent;
        _transform.localPosition = Vector3.zero;

		gameObject.SetActive(false);
    }

    public void StartAnimation(int points, Vector3 position)
    {
        NumbersParent.localPosition = new Vector3(-40, 45, 0);
        gameObject.SetActive(true);
        _transform.localPosition = position;

        // Only four digit sprites exist, so larger scores show as 9999.
        if (points > 9999)
            points = 9999;

        float mult = 0;
        char[] chars = points.ToString().ToCharArray();
        // Each digit's sprite is named after its character, and unused slots are hidden, so 250
        // shows three digits.
        for (int i = 0; i < 4; i++)
		{
            if (chars.Length > i)
            {
                Numbers[i].gameObject.SetActive(true);
                CheckValue(i, chars[i]);
            }
            else
            {
                Numbers[i].gameObject.SetActive(false);
            }
		}

        // Numbers of two or more digits are shifted 10 units left.
        if (points >= 10)
        {
            mult = -10;
        }
        NumbersParent.localPosition += new Vector3(mult, 0, 0);

        _isAnimated = true;

        _defaultPos = NumbersParent.localPosition;
    }

    void CheckValue(int spriteIndex, char value)
    {
        Numbers[spriteIndex].SetSprite(value.ToString());
    }

    void Update()
    {
        if (_isAnimated)
        {
            // At a SPEED of 1.5, the timer reaches 1 after about two thirds of a second.
            if (_timer < 1)
            {
				_timer += Time.deltaTime * SPEED;
                float alpha = AlphaChange.Evaluate(_timer);
                Color curcolor = new Color(Numbers[0].color.r, Numbers[0].color.g, Numbers[0].color.b, alpha);
                ChangeNumberColors(curcolor);

                // The digits grow as alpha falls, so alpha 0 gives a scale of 2.
                ChangeScale(1 -alpha);
            }
            else
            {
                _timer = 0;
                OnEffectEnded();
            }
        }
    }

    void ChangeNumberColors(Color color)
    {
        for (int i = 0; i < Numbers.Length; i++)
		{
            Numbers[i].color = color;
        }
    }

    void ChangeScale(float value)
    {
        for (int i = 0; i < Numbers.Length; i++)
        {
            Numbers[i].scale = new Vector3(1 + value, 1 + value, 1);
        }
    }

    /// <summary>
    /// Update leaves the last faded alpha on the sprites, so full alpha is restored before the
    /// object returns to the pool.
    /// </summary>
    public void OnEffectEnded()
    {
        NumbersParent.localPosition = Vector3.zero;
        Color mcolor = new Color(Numbers[0].color.r, Numbers[0].color.g, Numbers[0].color.b, 1);
        ChangeNumberColors(mcolor);
        _controller.OnParticleMoveEnded(this);
    }
		
    public void Deactivate()
    {
        gameObject.SetActive(false);
        _transform.localPosition = Vector3.zero;
    }

}
