/*
 * Shows the tornado and calls back once two things have happened: a TIME-second timer has elapsed
 * and the field has reported mixing. Update runs the timer while the object is active and restarts
 * it after each lapse. If mixing is reported late, the callback fires at that report, since the
 * rotation flag stays set.
 */
using UnityEngine;
using System;

public class Tornado : MonoBehaviour {
    private const float TIME = 2.0f;

    private float _timer;
    private bool _isFieldMixed;
    private bool _isRotationDone;

    private Action _callback;

    public void Activate(Action callback) {
        this.gameObject.SetActive(true);
        // Completion waits for both the timer and the field's report that it has been mixed.
        _isFieldMixed = false;
        _callback = callback;
        _isRotationDone = false;
    }

    public void ReportFieldMixed() {
        _isFieldMixed = true;
        Finish();
    }

    void Update() {
        if (_timer < TIME) {
            _timer += Time.deltaTime;
        } else {
            _isRotationDone = true;
            Finish();
            _timer = 0;
        }
    }

    /// <summary>
    /// Hiding the object after the callback stops Update until the next Activate.
    /// </summary>
    private void Finish(){
        if (_isFieldMixed == true && _isRotationDone == true) {
            _callback();
            this.gameObject.SetActive(false);
        }
    }
}
