/*
 * On start, launches three poison_shell copies from random points 2.5 units above this object and
 * destroys itself after four seconds.
 */
using UnityEngine;

public class PoisonBullets : MonoBehaviour
{
    public Rigidbody2D poison_shell;
    private Transform tr;
    Vector2 pos;
    Vector2 force;

    void Start()
    {
        tr = transform;
        Destroy(gameObject, 4f);
        int ammo = 3;
        for (int i = 0; i < ammo; i++)
        {
            pos = new Vector2(tr.position.x + Random.Range(-1.2f, 1.2f), tr.position.y + 2.5f);
            Rigidbody2D shell = Instantiate(poison_shell, pos, tr.rotation);
            // Each push points from this object to its spawn point; an offset of (0.6, 2.5)
            // becomes a force of (180, 750).
            force = pos - (Vector2)tr.position;
            shell.AddForce(force*300);
        }
    }

    
}
