/*
 * A projectile that, on its first trigger contact with a "Player"-tagged collider, spawns its
 * explosion prefab and destroys itself; other contacts are ignored.
 */
using UnityEngine;

public class FireballController : MonoBehaviour
{
    private bool isStack = false;
    public float damage;

    public GameObject explosion;

    void Start()
    {
        
    }

    
    void OnTriggerEnter2D(Collider2D other)
    {
        if (isStack)
        {
            return;
        }
        
        if (other.tag == "Player")
        {
            CollideWithPlayer(other);
            return;
        }
    }

    private void CollideWithPlayer(Collider2D other)
    {
        // Set before the deferred Destroy so any later trigger this frame returns early.
        isStack = true;
        Instantiate(explosion, transform.position, transform.rotation);
        Destroy(gameObject);
    }
}
