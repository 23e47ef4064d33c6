/*
 * Spawns a run of stars that fly from an emission point towards a target, and tallies their score.
 * StartEmmision resets the counters and starts a coroutine that instantiates one star per step and
 * tells TaskController about each one. Each ReportStarFinished call reports a score and decrements
 * the count, and the callback runs when the count reaches zero.
 */
using System;
using System.Collections;

using UnityEngine;

public class TaskStarEmmiter : MonoBehaviour {
    private const float FLY_TIME = 2f;
    public TaskController TaskController;

    private Action _callback;
    private bool _isEnded;

    private int _starsCounter;

    public GameObject StarPrefab;
    public Transform EmmisionPoint;
    public Transform TargetPoint;

    private int _scorePerStar;
    private int _scorePerStarLast;

    /// <summary>
    /// InitScoresPerStar overwrites the 1000 values at once, so every star, the last included,
    /// reports 100.
    /// </summary>
    public void StartEmmision(int starsConut, float timeDelta, Action callback) {
        _scorePerStar = 1000;
        _scorePerStarLast = 1000;

        _callback = callback;
        _starsCounter = starsConut;
        _isEnded = false;

        InitScoresPerStar();
        StartCoroutine(EmmitStars(starsConut, timeDelta));
    }

    private void InitScoresPerStar() {
        _scorePerStar = 100;
        _scorePerStarLast = 100;
    }

    /// <summary>
    /// Waits at least 0.2 seconds after each star, the last one included. A timeDelta of 0.05 gives
    /// 0.2 s gaps, and a timeDelta of 0.5 gives 0.5 s gaps.
    /// </summary>
    private IEnumerator EmmitStars(int starsCount, float timeDelta) {
        for (var i = 0; i < starsCount; i++) {
            var tmpGO = (GameObject)Instantiate(StarPrefab, EmmisionPoint.position, Quaternion.identity);
            var star = tmpGO.GetComponent<EmmitedStar>();
            star.Init(TargetPoint.position, this);
            TaskController.ReportStarEmmited();
            if (timeDelta > 0.2f) {
                yield return new WaitForSeconds(timeDelta);
            } else {
                yield return new WaitForSeconds(0.2f);
            }
            
        }
    }

    /// <summary>
    /// A counter of 1 means this report belongs to the final star of the run, so it uses the
    /// last-star score.
    /// </summary>
    public void ReportStarFinished() {
        if (_starsCounter == 1) {
            TaskController.ReportStarDeleted(_scorePerStarLast);
        } else {
            TaskController.ReportStarDeleted(_scorePerStar);
        }
        _starsCounter--;
        // _isEnded stops the callback from running twice; each StartEmmision clears it.
        if (_starsCounter == 0 && !_isEnded) {
            _callback();
            _isEnded = true;
        }

        SoundManager.PlaySound(SoundType.Star);
    }
}
