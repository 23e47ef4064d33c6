/*
 * Animates a dolphin sliding right to left across one fixed field row and hands items to
 * FieldController as it passes them. Use clears the two completion flags and starts the run.
 * FieldController.UseDolphin returns the items to hit, and Update moves the sprite and reports
 * each item once passed. The end callback fires only after the sprite has arrived and
 * FieldController has called OnTilesDestroyed, in either order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Dolphin : MonoBehaviour {
    private Transform _transform;
    private bool _isNeedMove;
    private Vector3 _target;
    private Action _onMoveFinished;

    public FieldController FieldController;

    private List<BaseItem> _destroyList;

    private bool _isTileDestroyed;
    private bool _isUsePointPassed;

    public void Use(Action onEndUse, Action onStartUse) {
        _isTileDestroyed = false;
        _isUsePointPassed = false;
        RunDolphin(onEndUse, onStartUse);
    }

    /// <summary>
    /// The start callback runs before positioning, so the caller consumes the bonus before the
    /// dolphin appears.
    /// </summary>
    private void RunDolphin(Action onEndUse, Action onStartUse){
        if (onStartUse != null) {
            onStartUse();
        }

        if (_transform == null) {
            _transform = this.transform;
        }

        // The run always starts at (1, 7). Only J sets the height: y = 7 * CELL_SIZE, negated for
        // the local position, with x fixed at 860.
        ItemCoords initCoord = new ItemCoords(1, 7);
        Vector3 startPos = GetPostitionByItemCoords(initCoord);
        _transform.localPosition = new Vector3(startPos.x, -startPos.y, _transform.localPosition.z);

        this.gameObject.SetActive(true);

        _isNeedMove = true;
        // The target is x = -600 on the same row, so the movement is purely horizontal.
        _target = new Vector3(-600, _transform.localPosition.y, _transform.localPosition.z);

        _onMoveFinished = onEndUse;

        _destroyList = FieldController.UseDolphin(initCoord, this);
    }

    void Update() {
        if (_isNeedMove) {
            float distance = (_transform.localPosition - _target).magnitude;
            // Movement stops within 10 units of the target. The speed is 1.3 times ITEM_SPEED per
            // second, and collisions are checked on every moving frame, including the last.
            if (distance > 10) {
                _transform.localPosition = Vector3.MoveTowards(_transform.localPosition, _target, Time.deltaTime * Constants.ITEM_SPEED * 1.3f);
            } else {
                _isNeedMove = false;
                _isUsePointPassed = true;
                Finish();
                this.gameObject.SetActive(false);
            }
            DetectItemsCollision();
        }
    }

    /// <summary>
    /// Whichever comes second, arrival or OnTilesDestroyed, sets the last flag and triggers the
    /// report and the end callback.
    /// </summary>
    private void Finish(){
        if (_isTileDestroyed == true && _isUsePointPassed == true) {
            FieldController.ReportDolphinFinished();
            _onMoveFinished();
        }
    }

    public void OnTilesDestroyed(){
        _isTileDestroyed = true;
        Finish();
    }

    /// <summary>
    /// At most one item is reported per frame: the first listed item whose x is greater than the
    /// dolphin's, meaning one the leftward-moving dolphin has passed. Removing it from the list
    /// means it is reported only once.
    /// </summary>
    private void DetectItemsCollision(){
        BaseItem itemToDestroy = null;
        foreach(BaseItem item in _destroyList) {
            if (item.transform.localPosition.x > _transform.localPosition.x) {
                itemToDestroy = item;
                break;
            }
        }
        if (itemToDestroy != null) {
            _destroyList.Remove(itemToDestroy);
            FieldController.ReportDolphinCollides(itemToDestroy);
        }
    }

    private Vector3 GetPostitionByItemCoords(ItemCoords coords){
        float y = coords.J * Constants.CELL_SIZE;
        return new Vector3(860, y, 0);
    }
}
