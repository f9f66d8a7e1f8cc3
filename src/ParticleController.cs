/*
 * Destroys its object on the first physics step after its ParticleSystem has stopped.
 */
using UnityEngine;

public class ParticleController : MonoBehaviour {

    void FixedUpdate()
    {
        if (GetComponent<ParticleSystem>().isStopped)
        {
            Destroy(gameObject);
        }
    }
}
