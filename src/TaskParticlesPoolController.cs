/*
 * Keeps ready-made particle objects of two kinds so callers can take and return them instead of
 * instantiating them during play. Prepare builds size objects of each kind and initialises each
 * with the controller, the pool parent and the scale. The Get methods hand out the last stored
 * item and remove it from its list, and each ReleaseItem deactivates an item and puts it back.
 */
using System.Collections.Generic;

using UnityEngine;

public class TaskParticlesPoolController : MonoBehaviour {
    public List<TaskParticle> _pool;
    public List<TaskParticlePoints> _poolPoints;
    public Transform PoolParent;
    public GameObject ParticlePrefab;
    public GameObject ParticlePointsPrefab;
   
    public void Prepare(int size, TaskParticlesController controller, float scale) {
        _pool = new List<TaskParticle>();
        for (var i = 0; i < size; i++) {
            var go = Instantiate(ParticlePrefab) as GameObject;
            var particle = go.GetComponent<TaskParticle>();
            particle.Init(controller, PoolParent, scale);
            _pool.Add(particle);

            go = Instantiate(ParticlePointsPrefab) as GameObject;
            var pointsParticle = go.GetComponent<TaskParticlePoints>();
            pointsParticle.Init(controller, PoolParent, scale);
            _poolPoints.Add(pointsParticle);
        }
    }

    /// <summary>
    /// Takes from the end of the list and activates the item. With an empty pool the index is -1
    /// and the list indexer throws, so callers need at least one free item.
    /// </summary>
    public TaskParticle GetFreeItem() {
        var count = _pool.Count - 1;

        var particle = _pool[count];
        particle.Activate();
        _pool.Remove(particle);
        return particle;
    }

    /// <summary>
    /// Unlike GetFreeItem, this returns null on an empty pool and does not call Activate on the
    /// item.
    /// </summary>
    public TaskParticlePoints GetFreePointItem() {
        var count = _poolPoints.Count - 1;

        if (count >= 0) {
            var pointsParticle = _poolPoints[count];            
            _poolPoints.Remove(pointsParticle);
            return pointsParticle;
        } else {
            return null;
        }
    }

    public void ReleaseItem(TaskParticle itemToRealease) {
        itemToRealease.Deactivate();
        _pool.Add(itemToRealease);
    }

    public void ReleaseItem(TaskParticlePoints itemToRelease) {
        itemToRelease.Deactivate();
        _poolPoints.Add(itemToRelease);
    }
}
