/*
 * Runs the hoop bonus as an animation driven by animation events. Use runs the start callback,
 * plays a sound and fires the "isPlayed" trigger. The OnUseAnimation event asks FieldController to
 * apply the hoop, and OnTileDestroyed comes back from the field. Once both have happened,
 * FieldController.EndHoop is called. OnAnimationEnds hides the object and calls the end callback
 * whatever the state of those flags.
 */
using UnityEngine;
using System;

public class Hoop : MonoBehaviour {
    public FieldController FieldController;

    private SelectableItem _itemToDestroy;
    private bool _isNeedMove;
    private Transform _transform;

    private Action _onMoveFinished;

    private Action _callback;

    public Animator Animator;

    private bool _isTileDestroyed;
    private bool _isUsePointPassed;

    /// <summary>
    /// As in Dolphin, both flags are cleared, so each use waits for its own impact and tile.
    /// </summary>
    public void Use(Action onEndUse, Action onStartUse) {
        _isTileDestroyed = false;
        _isUsePointPassed = false;
        RunHoop(onEndUse, onStartUse);
    }

    private void RunHoop(Action onEndUse, Action onStartUse){
        if (onStartUse != null) {
            onStartUse();
        }

        if (_transform == null) {
            _transform = this.transform;
        }

        _callback = onEndUse;
        this.gameObject.SetActive(true);

        StartAnimation();
    }

    private void StartAnimation() {
        SoundManager.PlaySound(SoundType.Pithchfork);
        Animator.SetTrigger("isPlayed");
    }

    /// <summary>
    /// The end callback depends only on animation timing, not on the tile and use-point flags
    /// checked in Finish.
    /// </summary>
    public void OnAnimationEnds() {
        this.gameObject.SetActive(false);
        _callback();
    }

    /// <summary>
    /// Sets its flag after asking the field to apply the hoop. Finish still works if the field
    /// reports the destroyed tile during that call, because both flags are checked together.
    /// </summary>
    public void OnUseAnimation() {
        FieldController.UseHoop();
        _isUsePointPassed = true;
        Finish();
    }

    public void OnTileDestroyed() {
        _isTileDestroyed = true;
        Finish();
    }

    private void Finish() {
        if (_isTileDestroyed == true && _isUsePointPassed == true) {
            FieldController.EndHoop();
        }
    }
}
