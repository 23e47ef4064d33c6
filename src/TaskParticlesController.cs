/*
 * Front end for goal-icon and score-number effects. Init prepares the pool and places the
 * controller at a fixed position. EmmitParticle and EmmitPoints turn field cell coordinates into
 * local positions and start a pooled object. The two OnParticleMoveEnded overloads release those
 * objects when they finish, and arrival sounds are throttled to one per 0.1 s.
 */
using UnityEngine;
using System.Collections;
using System;

public class TaskParticlesController : MonoBehaviour 
{
    public TaskParticlesPoolController PoolController;

    private float _scale;

    Transform _transform;

    bool _isCanPlayTaskSound = true;

    public void Init(int size, float scale)
    {
        PoolController.Prepare(size, this, scale);
        this._scale = scale;
        _transform = transform;
        transform.localPosition = new Vector3(-235, 280);
    }

    public void SetFieldScale()
    {
    }

    public void EmmitParticle(ItemCoords coords, TaskType type, Vector3 target, Action<TaskType> callback)
    {
        TaskParticle particle = PoolController.GetFreeItem();
        particle.StartFly(GetPostitionByItemCoords(coords), target, callback);
        particle.SetGraphics(type);
    }

    ///<summary>
    ///Метод, вызвается, когда частица долетела до цели
    ///</summary>
    ///<param name='particle'>
    ///Экземпляр долетевшей частицы
    ///</param>
    public void OnParticleMoveEnded(TaskParticle particle)
    {
        // Only the first arrival in each 0.1 s window plays a sound: the bank sound for boots and
        // the target sound for everything else.
        if (_isCanPlayTaskSound)
        {
            _isCanPlayTaskSound = false;
            StartCoroutine(WaitTaskSound());
            if (particle.GetCurrentType() == TaskType.boot)
            {
                SoundManager.PlaySound(SoundType.Bank);
            }
            else
            {
                SoundManager.PlaySound(SoundType.Targret);
            }
        }
        PoolController.ReleaseItem(particle);
    }

    ///<summary>
    ///Метод, вызвается, когда анимация очков завершилась
    ///</summary>
    ///<param name='particle'>
    ///Экземпляр частицы очков
    ///</param>
    public void OnParticleMoveEnded(TaskParticlePoints particle)
    {
        PoolController.ReleaseItem(particle);
    }

    IEnumerator WaitTaskSound()
    {
        yield return new WaitForSeconds(0.1f);
        _isCanPlayTaskSound = true;
    }

    private Vector3 GetPostitionByItemCoords(ItemCoords coords)
    {
        float x = coords.I * (Constants.CELL_SIZE * _scale) - _transform.localPosition.x * (1 - _scale);
        float y = -coords.J * (Constants.CELL_SIZE * _scale) - _transform.localPosition.y * (1 - _scale);

        return new Vector3(x, y, 0);
    }

    public void EmmitPoints(ItemCoords coords, int points)
    {
        EmmitPoints(coords, points, Vector3.zero);
    }

    public void EmmitPoints(ItemCoords coords, int points, Vector3 offsetPosition)
    {
        TaskParticlePoints point = PoolController.GetFreePointItem();
        // When the pool has no free point item, no number is shown.
        if (point != null)
        {
            var position = GetPostitionByItemCoords(coords);
            position += offsetPosition;
            point.StartAnimation(points, position);
        }
    }
}
