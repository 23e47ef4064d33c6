/*
 * MonoBehaviour with only an empty constructor and no behaviour.
 */
using UnityEngine;

public class OffersController : MonoBehaviour
{

    public OffersController()
    {
    }

}
