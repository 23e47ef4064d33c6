/*
 * Plays an explosion: it emits 2 explode particles and 80 bubbles and shakes a set of objects for
 * SHAKE_TIME seconds. ShowEffect reparents each object under ShakePoint after recording its parent
 * and local position. Update jitters ShakePoint around its starting position, and when the timer
 * runs out ReleaseTransforms restores each object's parent and position.
 */
using System;
using UnityEngine;

public class EhinusExpodeEffect : MonoBehaviour {
    private const float SHAKE_TIME = 1.0f;

    public Transform ShakePoint;

    public Transform[] ObjectsToShake;
    private Transform[] _parents;
    private Vector3[] _defaultPos;

    private Vector3 _defaultLocalPosition;

    public tk2dUIItem Button;

    private bool _isShake;
    private float _timer;

    public ParticleSystem Explode;
    public ParticleSystem Bubbles;

    private void Button_OnClickUIItem(tk2dUIItem obj) {
        ShowEffect();
    }

    /// <summary>
    /// Parents and positions are recorded before reparenting, so ReleaseTransforms can undo the
    /// move index by index.
    /// </summary>
    private void PrepareTransforms() {
        _parents = new Transform[ObjectsToShake.Length];
        _defaultPos = new Vector3[ObjectsToShake.Length];

        for (int i = 0; i < ObjectsToShake.Length; i++) {
            _parents[i] = ObjectsToShake[i].parent;
            _defaultPos[i] = ObjectsToShake[i].transform.localPosition;
            ObjectsToShake[i].parent = ShakePoint;
        }
        _defaultLocalPosition = ShakePoint.localPosition;
    }

    private void ReleaseTransforms() {
        for (int i = 0; i < ObjectsToShake.Length; i++) {
            ObjectsToShake[i].parent = _parents[i];
            ObjectsToShake[i].localPosition = _defaultPos[i];
        }
    }

    public void ShowEffect() {
        PrepareTransforms();
        _isShake = true;
        Explode.Emit(2);
        Bubbles.Emit(80);
    }

    private void Update() {
        if (_isShake) {
            // Each frame picks a random offset of up to 50 on each axis and steps at most
            // deltaTime * 500 from the rest position toward it. The jitter is therefore measured
            // from rest rather than accumulating; at 60 fps the step is about 8.3 units.
            Vector3 randomPoint = _defaultLocalPosition + new Vector3(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50));
            ShakePoint.transform.localPosition = Vector3.MoveTowards(_defaultLocalPosition, randomPoint, Time.deltaTime * 500.0f);

            // The timer is zeroed when the shake ends, so the next ShowEffect shakes for the full
            // SHAKE_TIME.
            if (_timer < SHAKE_TIME) {
                _timer += Time.deltaTime;
            } else {
                _isShake = false;
                _timer = 0.0f;
                ReleaseTransforms();
            }
        }
    }
}
