using UnityEngine;

public class EnemyDestroyer : MonoBehaviour
{
    public EnemyPlatform enemy_platform;
    
    // Start is called before the first frame update
    void Start()
    {

    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.name == "EnemyDestroyer")
        {
            if (enemy_platform != null)
            {
                enemy_platform.Kill();
            }
        }
    }
}
