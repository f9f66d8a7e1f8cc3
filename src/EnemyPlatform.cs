/*
 * Controls the lifetime of an enemy's platform and ties it to E_dead. Kill destroys the platform
 * at once and has e_dead destroy the enemy; DestroyAfterTime removes only the platform after 4 s.
 */
using UnityEngine;

public class EnemyPlatform : MonoBehaviour
{
    public E_dead e_dead;
    private bool isUsed;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void Kill()
    {
        // isUsed makes Kill run only once and tells OnDestroy that e_dead has already been
        // handled.
        if (isUsed) { return; }

        isUsed = true;

        Destroy(this.gameObject); // Only this platform

        e_dead.DestroyEnemy();
    }

    public void DestroyAfterTime()
    {
        Destroy(this.gameObject, 4f);
    }

    private void OnDestroy()
    {
        // During exit or reload nothing is scheduled; otherwise a platform removed without Kill
        // asks e_dead to run its own delayed cleanup.
        if (GlobalVariables.is_exit_or_reload) return;

        if (!isUsed && e_dead != null)
        {
            e_dead.DestroyAfterTime();
        }
    }
}
