/*
 * Moves a spawned star toward a target point each frame while spinning its child sprite, then
 * reports to its emitter and destroys itself once it is within one unit of the target or no longer
 * above it. Init must run before the first Update, because it sets the target, the controller and
 * the cached transform.
 */
using UnityEngine;

public class EmmitedStar : MonoBehaviour
{
    private const float LERP_FACTOR = 0.6f;
    
    private Vector3 _target;
    TaskStarEmmiter _controller;
    Transform _transform;
    Vector3 _targetDirection;
    Vector3 _resultDirection;
    Vector3 _randomDirection;

    public Transform StarTransform;
    public AnimationCurve RotationSpeedCurve;
    public float RotationAmp;
    
    float _rotationSpeed;
    float _rotationTime = 0f;
    
    public void Init(Vector3 target, TaskStarEmmiter emmitter)
    {
        _target = target;
        _controller = emmitter;
        _transform = transform;
        // The flight starts as a rightward push of random strength 0.2 to 1, which Update then
        // bends toward the target.
        _randomDirection = new Vector3(UnityEngine.Random.Range(0.2f, 1f), 0f,0f);
        _resultDirection = _randomDirection;
    }
    
	void Update()
    {
        var distance = (transform.position - _target).magnitude;
        // Arrival has two triggers: the star is within 1 unit of the target, or its y is at or
        // below the target's y.
        if (distance > 1 && _transform.position.y > _target.y)
        {
            _targetDirection = Vector3.ClampMagnitude(_target - _transform.position, 1f);
            // Lerping by deltaTime turns the heading gradually; at 60 fps each frame closes about
            // 1/60 of the gap to the target direction.
            _resultDirection = Vector3.Lerp(_resultDirection, _targetDirection, Time.deltaTime);
            _transform.Translate(_resultDirection * Time.deltaTime * 750f);

            _rotationSpeed = RotationSpeedCurve.Evaluate(_rotationTime) * RotationAmp;
            
            StarTransform.Rotate(Vector3.forward, Time.deltaTime*_rotationSpeed);
            
            // Rotation time stops growing after about one second, so the curve is only sampled
            // over roughly 0 to 1.
            if (_rotationTime < 1f)
            {
                _rotationTime += Time.deltaTime;
            }
        }
        else
        {
            _controller.ReportStarFinished();
            Destroy(gameObject);
        }
    }
}
