/*
 * Moves the object back and forth between its starting position and EndPoint, scaling MainSprite
 * by Curve as each leg progresses. Start records the start point and begins the first leg toward
 * EndPoint. On arrival, Update snaps to the target and InitMove sets up the opposite leg.
 */
using UnityEngine;

public class TestMove : MonoBehaviour {

	public Transform EndPoint;
	private Transform _transform;
	private Vector3 _startPoint;
	public tk2dSprite MainSprite;
	private float _totalDistance;
	public AnimationCurve Curve;
	public AnimationCurve SpeedCurve;
	private Vector3 _targetPosition;
	private bool _isInEnd;

	void Start () {
		_transform = transform;
		_startPoint = _transform.position;
		InitMove(EndPoint.position);		
	}

	void InitMove(Vector3 target)
	{
		MainSprite.scale = Vector3.one;
		_totalDistance = (_transform.position - target).magnitude;
		_targetPosition = target;
	}
	void Update () {
		float distance = (_transform.position - _targetPosition).magnitude;
		// dist is 1 at the start of a leg and falls to 0 on arrival, so SpeedCurve is read from 0
		// up to 1 and Curve from 1 down to 0.
		float dist = distance/_totalDistance;

		MainSprite.scale = new Vector3(Curve.Evaluate(dist), Curve.Evaluate(dist));

		if(distance > 0)
		{
			_transform.position = Vector3.MoveTowards(_transform.position, _targetPosition, Time.deltaTime * 300 * SpeedCurve.Evaluate(1 - dist));
		}else
		{
			_transform.position = _targetPosition;
			if(_isInEnd) 
			{
				InitMove(EndPoint.position);
			}else 
			{
				InitMove(_startPoint);
			}
			_isInEnd = !_isInEnd;
		}
	}
}
