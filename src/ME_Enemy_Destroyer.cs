/*
 * Destroys this object's parent once it enters the trigger named EnemyDestroyer.
 */
using UnityEngine;

public class ME_Enemy_Destroyer : MonoBehaviour {

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.name == "EnemyDestroyer")
        {
            Destroy(transform.parent.gameObject);
        }
    }
}
