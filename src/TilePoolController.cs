/*
 * Pools tile objects. Prepare instantiates size of them and deactivates each under PoolParent,
 * GetFreeItem activates and removes the last one, and ReleaseItem deactivates an item and appends
 * it again.
 */
using System.Collections.Generic;

using UnityEngine;

public class TilePoolController : MonoBehaviour {
    public List<MovingItem> _pool;
    public Transform PoolParent;
    public GameObject TilePrefab;

    public void Prepare(int size) {
        _pool = new List<MovingItem>();
        for (var i = 0; i < size; i++) {
            var go = Instantiate(TilePrefab) as GameObject;
            var fish = go.GetComponent<Fish>();
            fish.Deactivate(PoolParent);
            _pool.Add(fish);
        }
    }

    /// <summary>
    /// An empty pool makes the index -1, and the list indexer throws.
    /// </summary>
    public MovingItem GetFreeItem() {
        var count = _pool.Count - 1;

        var fish = _pool[count];
        fish.Activate();
        _pool.Remove(fish);
        return fish;
    }

    public void ReleaseItem(MovingItem itemToRealease) {
        itemToRealease.Deactivate(PoolParent);
        _pool.Add(itemToRealease);
    }
}
