/*
 * A goal icon that flies from a destroyed item to its goal on the panel. Init parks it inactive at
 * the origin of the pool parent. StartFly sets the start point, the target and a callback, and
 * SetGraphics picks the sprite. Update then drifts it along a random upward direction for 0.3 to
 * 0.5 s, slowing down and easing its scale toward 0.8, before it moves straight to the target. On
 * arrival it calls the callback with its goal type and hands itself back to the controller.
 */
using UnityEngine;
using System;

public class TaskParticle : MonoBehaviour 
{
    public tk2dSprite MainSprite;

    Vector3 _target;
    bool _isNeedMove;
    Transform _transform;
    TaskParticlesController _controller;
    Action<TaskType> _callback;

    float distance;

    static Vector3 _defaultScale = new Vector3(0.8f, 0.8f, 0.8f);
    bool _readyToMove;
    Vector3 _randomDirection;
    float _timer;
    float _maxTime;

    TaskType _type;

    public void Init(TaskParticlesController controller, Transform poolParent, float scale)
    {
        _transform = transform;
        _transform.parent = poolParent;
        _transform.localPosition = Vector3.zero;
        _controller = controller;
        MainSprite.scale = new Vector3(scale, scale, scale);

        gameObject.SetActive(false);
    }

    public void SetGraphics(TaskType type)
    {
        _type = type;
        string spriteName = GetTaskSpriteName(type);
        if (!string.IsNullOrEmpty(spriteName))
        {
            MainSprite.SetSprite(spriteName);
        }
    }

    /// <summary>
    /// Any type not listed gives an empty name, and SetGraphics then keeps the sprite already set.
    /// </summary>
    private string GetTaskSpriteName(TaskType type)
    {
        switch(type)
        {
            case TaskType.anyColor: return "taskFishAny";
            case TaskType.package:return "taskPackage";
            case TaskType.jar: return "taskJar";
            case TaskType.boot: return "taskBoot";
            case TaskType.red: return "taskFishRed";
            case TaskType.green: return "taskFishGreen";
            case TaskType.blue: return "taskFishBlue";
            case TaskType.yellow: return "taskFishYellow";
            case TaskType.purple: return "taskFishPurple";
            case TaskType.orange: return "taskFishOrange";
            case TaskType.white: return "taskFishWhite";
            case TaskType.anchor: return "taskAnchor";
            case TaskType.bottle: return "taskBottle";
            case TaskType.wheel: return "taskWheel";
            case TaskType.star: return "taskStar";
            case TaskType.turtle: return "taskTurtle";
        }
        return string.Empty;
    }

    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void StartFly(Vector3 localStart, Vector3 target, Action<TaskType> callback)
    {
        _transform.localPosition = localStart; 
        _target = target;
        _isNeedMove = true;
        _callback = callback;
        // The x part is in −1..1 and the y part in 0.3..1, so the drift always leans upward.
        _randomDirection = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(0.3f, 1), 0);
        _readyToMove = false;
        _maxTime = UnityEngine.Random.Range(0.3f, 0.5f);
    }

    void Update()
    {
        if(_isNeedMove)
        {
            if(!_readyToMove)
            {
                // Drifts at 375 units per second times the direction vector. Slerp shrinks that
                // vector toward zero each frame, which slows the drift down.
                _transform.Translate(_randomDirection * Time.deltaTime * 750/2);
                _randomDirection = Vector3.Slerp(_randomDirection, Vector3.zero, Time.deltaTime);
                MainSprite.scale = Vector3.Lerp(MainSprite.scale, _defaultScale, Time.deltaTime * 5);
                if(_timer < _maxTime)
                {
                    _timer += Time.deltaTime;
                }
                else
                {
                    _timer = 0;
                    _readyToMove = true;
                }
            }
            else
            {
                distance = (_transform.position - _target).magnitude;
                // Within 2 units it snaps onto the target. The callback is cleared before the
                // particle goes back to the pool, so a reused particle cannot call the old one.
                if(distance > 2)
                {
                    _transform.position = Vector3.MoveTowards(_transform.position, _target, Time.deltaTime * 750);
                }
                else
                {
                    _transform.position = _target;
                    _isNeedMove = false;
                    _callback(_type);
                    _callback = null;
                    _controller.OnParticleMoveEnded(this);
                }
            }
        }
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
        _transform.localPosition = Vector3.zero;
    }

    public TaskType GetCurrentType()
    {
        return _type;
    }

}
