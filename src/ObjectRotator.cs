/*
 * Spins this object about its z axis by Speed degrees per second, in the negative direction.
 */
using UnityEngine;

public class ObjectRotator : MonoBehaviour
{
    public float Speed;
    private Transform _trans;

    void Start()
    {
        _trans = transform;
    }

    void Update()
    {
        _trans.Rotate(0, 0, -Time.deltaTime * Speed);
    }
}
