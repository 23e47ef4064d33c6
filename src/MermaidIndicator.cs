/*
 * Moves its object in local space toward a target at SPEED (300) units per second and runs a
 * callback once on arrival. StartMove sets the target and callback; GetMovingState stays true
 * until the callback has run.
 */
using System;
using UnityEngine;


public class MermaidIndicator : MonoBehaviour
{

    private const float SPEED = 300f;
    private Transform _transform;
    private Vector3 _target;
    private Action _callback;

    private bool _isMoveEnded = false;
    private bool _isNeedMove = false;

    void Start()
    {
        _transform = transform;
    }

    public void StartMove(Vector3 target, Action callback)
    {
        _target = target;
        _isMoveEnded = false;
        _callback = callback;
        _isNeedMove = true;
    }

    public bool GetMovingState()
    {
        return _isNeedMove;
    }

    void Update()
    {
        if (_isNeedMove)
        {
            float remainDistance = (_transform.localPosition - _target).magnitude;

            // MoveTowards lands exactly on the target, so the distance reaches 0 and the callback
            // runs in the following frame. Example: 600 units at 60 frames per second takes 120
            // frames of 5 units.
            if (remainDistance > 0)
            {
                _transform.localPosition = Vector3.MoveTowards(_transform.localPosition, _target, Time.deltaTime*SPEED);
            }
            else
            {
                if (_isMoveEnded == false)
                {
                    
                    if (_callback != null)
                    {
                        _callback.Invoke();
                    }
                    _isMoveEnded = true;
                    _isNeedMove = false;
                }
            }
        }
    }

}
