/*
 * Destroys its own object life_time seconds after Start runs.
 */
using UnityEngine;

public class EnergySphere : MonoBehaviour
{
    public float life_time;

    void Start()
    {
        Destroy(gameObject, life_time);
    }


}
