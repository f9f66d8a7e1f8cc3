/*
 * On touching an "Enemy"-tagged collider, spawns poison_explosion, calls PoisonEnemy on that
 * collider's E_criticalPoint and destroys itself; "Player" and other tags are ignored.
 */
using UnityEngine;

public class PoisonedShell : MonoBehaviour {

    public GameObject poison_explosion;

    void Start()
    {
        
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Enemy")
        {
            CollideWithEnemy(other);
            return;
        }
        if (other.tag == "Player")
        {
            return;
        }
    }

    private void CollideWithEnemy(Collider2D other)
    {
        Instantiate(poison_explosion, transform.position, transform.rotation);
        other.GetComponent<E_criticalPoint>().PoisonEnemy();
        Destroy(this.gameObject);
    }
}
