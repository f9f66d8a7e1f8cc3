/*
 * Consumable trap projectile for the two-player mode. On trigger contact with a collider tagged
 * Enemy or Player, it spawns poison_explosion at its own pose, calls PoisonEnemy on that
 * character's critical-point component and destroys itself. Colliders with any other tag pass
 * through without effect.
 */
using UnityEngine;

public class PoisonedShell_Two_Players : MonoBehaviour
{
    public GameObject poison_explosion;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Enemy")
        {
            CollideWithEnemy(other);
        }
        else if (other.tag == "Player")
        {
            CollideWithPlayer(other);
        }
    }


    void CollideWithEnemy(Collider2D other)
    {
        Instantiate(poison_explosion, transform.position, transform.rotation);
        other.GetComponent<E_criticalPoint>().PoisonEnemy();
        Destroy(gameObject);
    }

    void CollideWithPlayer(Collider2D other)
    {
        Instantiate(poison_explosion, transform.position, transform.rotation);
        other.GetComponent<PlayerCriticalPointD>().PoisonEnemy();
        Destroy(gameObject);
    }
}
