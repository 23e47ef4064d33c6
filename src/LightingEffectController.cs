/*
 * Maps a LightType to the directional LightingEffect instances to play. Horizontal plays right and
 * left, vertical plays up and down, cross plays all four straight ones, and Eight plays all eight.
 * The two six-way patterns drop the straight vertical pair or the straight horizontal pair. Each
 * effect ignores Play while it is already running, so overlapping requests don't restart it. An
 * unlisted type plays nothing.
 */
using UnityEngine;

public class LightingEffectController : MonoBehaviour {
    public LightingEffect Right;
    public LightingEffect RightUp;
    public LightingEffect Up;
    public LightingEffect UpLeft;
    public LightingEffect Left;
    public LightingEffect LeftDown;
    public LightingEffect Down;
    public LightingEffect DownRight;

    public void Play(LightType type) {
        switch (type) {
            case LightType.Horizontal:
                Right.Play();
                Left.Play();
                break;
            case LightType.Vertical:
                Up.Play();
                Down.Play();
                break;
            case LightType.Cross:
                Right.Play();
                Left.Play();
                Up.Play();
                Down.Play();
                break;
            case LightType.Eight:
                Right.Play();
                RightUp.Play();
                Up.Play();
                UpLeft.Play();
                Left.Play();
                LeftDown.Play();
                Down.Play();
                DownRight.Play();
                break;
            case LightType.SixHorizontal:
                Right.Play();
                RightUp.Play();
                UpLeft.Play();
                Left.Play();
                LeftDown.Play();
                DownRight.Play();
                break;
            case LightType.SixVertical:
                RightUp.Play();
                Up.Play();
                UpLeft.Play();
                LeftDown.Play();
                Down.Play();
                DownRight.Play();
                break;
        }
    }
}
