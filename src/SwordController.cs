/*
 * Sword trap that impales a player. A trigger contact tagged Player starts a linecast along the
 * blade, and the first Player collider found on that line takes the hit at the exact contact
 * point. isStack latches on the first hit: it shows the blood sprite and disables the child
 * collider, so the blade stays lodged and strikes no one else.
 */
using UnityEngine;

public class SwordController : MonoBehaviour
{
    bool isStack = false;

    public Rigidbody2D swordRigidbody;
    public Transform point;

    public GameObject mini_explosion;
    public SpriteRenderer blood;

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Once the blade is lodged, further contacts are ignored, even those arriving before the
        // collider switch takes effect.
        if (isStack) return;

        if (other.tag == "Player")
        {
            CollideWithPlayer(other);
        }
    }

    void CollideWithPlayer(Collider2D other)
    {
        // Casting from the sword's pivot to point yields a contact point on the blade, which the
        // trigger callback itself does not provide.
        RaycastHit2D[] hits = Physics2D.LinecastAll(transform.position, point.position);

        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider == null) continue;

            if (hits[i].collider.tag == "Player")
            {
                if (isStack == false)
                {
                    isStack = true;
                    blood.enabled = true;
                    GetComponentInChildren<Collider2D>().enabled = false;
                }

                // Passes the hit point and the rigidbody's current rotation in degrees.
                hits[i].collider.GetComponent<PlayerCriticalPointD>().TakeHitFromSword(hits[i].point, swordRigidbody.rotation);

                GameObject particle = Instantiate(mini_explosion, hits[i].point, transform.rotation);
                Destroy(particle, 0.04f);

                return;
            }
        }
    }
}
