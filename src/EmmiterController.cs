/*
 * Gives the position of its game object, using the Transform cached in Start, and passes lighting
 * requests on to the assigned LightingEffectController.
 */
using UnityEngine;

public class EmmiterController : MonoBehaviour {

    private Transform _transform;


    public LightingEffectController LightingController;
	
    void Start () {
        _transform = transform;
	}

    public Vector3 GetPos()
    {
        return _transform.position;
    }

    public void PlayLighting(LightType type)
    {
        LightingController.Play(type);
    }
}
