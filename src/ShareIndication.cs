/*
 * Drives the on-screen feedback for a share action. StartShare hides the controls and shows a
 * progress group. OnShareFinished then picks the success or failure sprite, and Update pulses that
 * sprite's alpha down and up REPEATS times. After success, the receiver passed to Init is told
 * that the share ended. After failure, the sprite is hidden and the controls come back. Init must
 * have run before a successful animation finishes, because _reciever is called then.
 */
using UnityEngine;

public class ShareIndication : MonoBehaviour
{
    private const int REPEATS = 2;
    private const float ALPHA_SPEED = 2f;
    public GameObject Controlls;
    public GameObject ProgressGroup;
    public tk2dSprite Success;
    public tk2dSprite Failed;
    public GUILocalizedText CancelText;

    private bool _isSuccessAnimation = false;
    private bool _isFailedAnimation = false;
    /// <summary>
    /// Fade direction shared by both animations: false fades out and true fades in. OnShareFinished
    /// resets it, so each pulse starts by fading out.
    /// </summary>
    private bool _addAlpha = false;
    /// <summary>
    /// Counts completed fade-out and fade-in cycles. Both animations share it, and it is reset when
    /// either one starts.
    /// </summary>
    private int _animationCounter = 0;
    private IShareReciever _reciever;
    public GameObject ControllsCover;

    public void Init(IShareReciever reciever)
    {
        _reciever = reciever;
    }
    public void StartShare()
    {
        Controlls.SetActive(false);
        ProgressGroup.SetActive(true);
        if (CancelText != null)
        {
            CancelText.UpdateText(null);
        }
        if (ControllsCover != null)
        {
            ControllsCover.SetActive(true);
        }
    }

    public void OnShareFinished(bool result)
    {
        ProgressGroup.SetActive(false);
        _addAlpha = false;

        // Only one of the two animations is started per call. Update runs both methods every
        // frame, but each returns at once while its flag is false.
        if (result)
        {
            Success.gameObject.SetActive(true);
            Success.color = Color.white;
            _animationCounter = 0;
            _isSuccessAnimation = true;   
        }
        else
        {
            Failed.gameObject.SetActive(true);
            Failed.color = Color.white;
            _animationCounter = 0;
            _isFailedAnimation = true;
        }
    }

    private void Update()
    {
        SuccessAnimation();
        FailedAnimation();
    }

    private void SuccessAnimation()
    {
        if (_isSuccessAnimation)
        {
            if (!_addAlpha)
            {
                if (Success.color.a > 0f)
                {
                    // At ALPHA_SPEED 2, each fade takes about half a second. Alpha is not clamped,
                    // so the last step can take it below 0, and the fade back in then starts from
                    // there.
                    Success.color -= new Color(0, 0, 0, ALPHA_SPEED) * Time.deltaTime;
                }
                else
                {
                    _addAlpha = true;
                }
            }
            else
            {
                if (Success.color.a < 1f)
                {
                    Success.color += new Color(0, 0, 0, ALPHA_SPEED) * Time.deltaTime;
                }
                else
                {
                    _animationCounter++;
                    // With REPEATS at 2, the sprite dims and returns twice before the finish
                    // handler runs.
                    if (_animationCounter == REPEATS)
                    {
                        _isSuccessAnimation = false;
                        OnSuccessAnimationFinished(); 
                    }
                    else
                    {
                        _addAlpha = false;
                    }
                }
            }
        }
    }

    private void FailedAnimation()
    {
        if (_isFailedAnimation)
        {
            if (!_addAlpha)
            {
                if (Failed.color.a > 0f)
                {
                    Failed.color -= new Color(0, 0, 0, ALPHA_SPEED) * Time.deltaTime;
                }
                else
                {
                    _addAlpha = true;
                }
            }
            else
            {
                if (Failed.color.a < 1f)
                {
                    Failed.color += new Color(0, 0, 0, ALPHA_SPEED) * Time.deltaTime;
                }
                else
                {
                    _animationCounter++;
                    if (_animationCounter == REPEATS)
                    {
                        _isFailedAnimation = false;
                        OnFailedAnimationFinished();
                    }
                    else
                    {
                        _addAlpha = false;
                    } 
                }
            }
        }
    }

    /// <summary>
    /// The success sprite stays visible and the controls stay hidden. What follows is left to the
    /// receiver.
    /// </summary>
    private void OnSuccessAnimationFinished()
    {
        _reciever.OnShareEnds();
    }

    /// <summary>
    /// After failure, the controls and their cover are restored so the user can try again.
    /// </summary>
    private void OnFailedAnimationFinished()
    {
        Failed.gameObject.SetActive(false);
        Controlls.SetActive(true);
        if (ControllsCover != null)
        {
            ControllsCover.SetActive(false);
        }
    }
}
