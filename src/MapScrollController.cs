/*
 * Scrolls a vertical map by dragging, with inertia after release. Pointer positions are normalised
 * to 0..1 of the screen, and each frame's vertical change, scaled by _scrollFactor, moves
 * MainTransform with its local y kept between GetMaxHeight() and 0. Dragging and inertia stop
 * while any window is open or tutorial mode is on. OnDisable saves the position to UserDataHolder
 * and GoToDefaultPosition restores it first; otherwise it centres the map on the position given to
 * ChangePrevPostition.
 */
using UnityEngine;

public class MapScrollController : MonoBehaviour
{
    private const float ADD_SPEED_FACTOR = 2f;
    private const float LOW_PANEL_HEIGHT = 121f; 

    private bool _isDrag;
    public Transform MainTransform;

    private Vector3 _prevMousePosition;
    private Vector3 _deltaMousePosition;
    public tk2dCamera tk2dMainCamera;

    private float _scrollFactor = 1200;
    private float _additionalSpeed;

    private Vector3 _deltaChange;

    private Vector3 _lastActiveButtonPostiton;
    private bool _isTutorialMode;

	// Use this for initialization
	void Start ()
	{
        GoToDefaultPosition();
	}

    
    void OnDisable()
    {
        UserDataHolder.PreviousMapPosition = MainTransform.localPosition;
    }


	// Update is called once per frame
	void Update ()
	{
        // A press starts a drag only if IsCanStartDrag allows it, and it clears any leftover
        // inertia.
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 mousePos = RecalculateMousePosition();
            if (IsCanStartDrag(mousePos))
            {
                _prevMousePosition = mousePos;
                _isDrag = true;
                _additionalSpeed = 0f;
                _deltaChange = Vector3.zero;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (_isDrag)
            {
                // Example: with _deltaChange.y at 0.01 the release speed is 0.01 * 1200 * 2 = 24
                // units per frame.
                _additionalSpeed = _deltaChange.y*_scrollFactor*ADD_SPEED_FACTOR;
            }

            _isDrag = false;
        }

	    // While this is false, neither dragging nor inertia moves the map, but press and release
	    // are still tracked.
	    if (IsCanDrag())
	    {
            if (_isDrag)
            {
                Vector3 newMousePosition = RecalculateMousePosition();
                // Previous minus new, so moving the pointer down gives a positive y delta and
                // lowers the map's y. Example: pointer from 0.50 to 0.45 of screen height gives
                // 0.05, that is 60 units with the factor 1200.
                _deltaMousePosition = _prevMousePosition - newMousePosition;

                _prevMousePosition = newMousePosition;

                // _deltaChange adds time-weighted deltas and is pulled toward zero each frame, so
                // the release speed mostly reflects the latest motion.
                _deltaChange += _deltaMousePosition*Time.deltaTime;

                Vector3 newDeltaMousePos = new Vector3(0f, _deltaMousePosition.y, 0f)*_scrollFactor;

                if (_deltaMousePosition.y > 0)
                {
                    // Moves only if the result stays above GetMaxHeight(); otherwise it snaps to
                    // that limit and sets x to 0.
                    if (MainTransform.localPosition.y - newDeltaMousePos.y > GetMaxHeight())
                    {
                        MainTransform.Translate(-newDeltaMousePos);
                    }
                    else
                    {
                        MainTransform.localPosition = new Vector3(0f, GetMaxHeight(), MainTransform.localPosition.z);
                    }
                }
                if (_deltaMousePosition.y < 0)
                {
                    if (MainTransform.localPosition.y - newDeltaMousePos.y < 0)
                    {
                        MainTransform.Translate(-newDeltaMousePos);
                    }
                    else
                    {
                        MainTransform.localPosition = new Vector3(0f, 0f, MainTransform.localPosition.z);
                    }
                }


                // for cinematic stoping
                _deltaChange = Vector3.Lerp(_deltaChange, Vector3.zero, Time.deltaTime*10);
            }
            else
            {
                // Each frame the map moves by _additionalSpeed, clamped to the same range, and the
                // speed eases toward 0 by deltaTime*2 until its size is 0.1 or less.
                if (Mathf.Abs(_additionalSpeed) > 0.1f)
                {
                    if (_additionalSpeed > 0f)
                    {
                        if (MainTransform.localPosition.y - _additionalSpeed > GetMaxHeight())
                        {
                            MainTransform.localPosition -= new Vector3(0f, _additionalSpeed, 0f);
                        }
                        else
                        {
                            MainTransform.localPosition = new Vector3(0f, GetMaxHeight(), MainTransform.localPosition.z);
                        }
                    }

                    if (_additionalSpeed < 0f)
                    {
                        if (MainTransform.localPosition.y - _additionalSpeed < 0f)
                        {
                            MainTransform.localPosition -= new Vector3(0f, _additionalSpeed, 0f);
                        }
                        else
                        {
                            MainTransform.localPosition = new Vector3 (0f, 0f, MainTransform.localPosition.z);
                        }
                    }
                   _additionalSpeed = Mathf.Lerp(_additionalSpeed, 0, Time.deltaTime * ADD_SPEED_FACTOR);
                }
            }
        } 
        
	}

    /// <summary>
    /// mousePos is normalised, so presses in the lowest 10% of the screen never start a drag.
    /// </summary>
    bool IsCanStartDrag(Vector3 mousePos)
    {
        if (mousePos.y > 0.1f)
        {
            return true;
        }
        return false;
    }
    
    Vector3 RecalculateMousePosition()
    {
        return new Vector3(Input.mousePosition.x/Screen.width, Input.mousePosition.y/Screen.height, 0f);
    }
    
    bool IsCanDrag()
    {
        return AppController.GetInstance().WindowsController.WindowsCount() == 0 && !_isTutorialMode;
    }
    
    float GetMaxHeight()
    {
        // Lowest allowed y is -2360 plus the camera's visible height, e.g. a height of 960 gives
        // -1400.
        return -2360 + tk2dMainCamera.ScreenExtents.height;
    }





    /// <summary>
    /// Only stores the position; it takes effect on the next GoToDefaultPosition call, such as the
    /// one in Start.
    /// </summary>
    public void ChangePrevPostition(Vector3 lastActiveButtonPostition)
    {
        _lastActiveButtonPostiton = lastActiveButtonPostition;
    }

    public void GoToDefaultPosition()
    {
        // A saved position wins; Vector3.zero counts as nothing saved.
        if (UserDataHolder.PreviousMapPosition != Vector3.zero)
        {
            MainTransform.localPosition = UserDataHolder.PreviousMapPosition;
            return;
        }
        
        
        if (_lastActiveButtonPostiton != Vector3.zero)
        {
            // Puts the button at the vertical centre of the view, then clamps to
            // GetMaxHeight()..0: a button at y 800 with a view height of 960 gives -320. If
            // neither position is set the map stays where it is.
            Vector3 pos = new Vector3(0f, -_lastActiveButtonPostiton.y + tk2dMainCamera.ScreenExtents.height/2 , MainTransform.localPosition.z);
            if (pos.y < GetMaxHeight())
            {
                MainTransform.localPosition = new Vector3(0f, GetMaxHeight(), MainTransform.localPosition.z);
                return;
            }

            if (pos.y < 0)
            {
                MainTransform.localPosition = new Vector3(0f, pos.y, MainTransform.localPosition.z);
                return;
            }

            MainTransform.localPosition = new Vector3(0f, 0f, MainTransform.localPosition.z);
        }
    }

    public void OnTutorialModeStart()
    {
        // Tutorial mode jumps to y 0 and blocks dragging until OnTutorialModeEnd.
        MainTransform.localPosition = new Vector3(0f, 0f, MainTransform.localPosition.z);
        _isTutorialMode = true;
    }

    public void OnTutorialModeEnd()
    {
        _isTutorialMode = false;
    }


}
