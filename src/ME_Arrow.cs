/*
 * Drives a fired arrow. While flying it turns to face its velocity. On a trigger contact it either
 * sticks in the ground, glances off a helmet, or embeds in an enemy body part and deals damage.
 * Helmet and enemy hits are resolved by a linecast from the arrow's origin to its tip point, so
 * the first collider along the shaft decides the outcome. isStack marks a stuck arrow and stops
 * both rotation and further collision handling, and the arrow is destroyed 5 seconds after Start
 * whatever its state.
 */
using UnityEngine;

public class ME_Arrow : MonoBehaviour {

    /// <summary>
    /// Set once the arrow has stuck; checked first in FixedUpdate and OnTriggerEnter2D.
    /// </summary>
    private bool isStack;
    public bool isFollowTrajectory;
    public Rigidbody2D bulletRigidbody;
    public Transform blade;
    public Transform point;
    public SpriteRenderer blade_spr_rnd;

    public GameObject test;

    public GameObject mini_explosion;

    // Use this for initialization
    void Start () {
        Destroy(gameObject, 5f);
    }
	
	void FixedUpdate () {

        if(isStack)
        {
            return;
        }

        if (isFollowTrajectory)
        {
            // Skipped at zero velocity, where there is no direction to face; e.g. velocity (1, 1)
            // gives Atan2 45 degrees.
            if (bulletRigidbody.velocity.magnitude != 0)
            {
                float AimAngle = Mathf.Atan2(bulletRigidbody.velocity.y, bulletRigidbody.velocity.x) * Mathf.Rad2Deg;
                bulletRigidbody.MoveRotation(AimAngle);
            }
        }
    }
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (isStack)
        {
            return;
        }

        // Ground handling does not return, so the helmet and enemy checks below still run for the
        // same collider.
        if (other.tag == "Ground")
        {
            if (!isStack)
            {
                isStack = true;
                isFollowTrajectory = false;
            }
            // Disabling the child collider and the physics simulation freezes the arrow in place;
            // sorting order -2 draws the blade under sprites with a higher order.
            GetComponentInChildren<Collider2D>().enabled = false;
            bulletRigidbody.simulated = false;
            blade_spr_rnd.sortingOrder = -2;
        }
        if (other.name == "Helmet")
        {
            CollideWithHelmet(other);
            return;
        }

        if (other.tag == "Enemy")
        {
            CollideWithEnemy(other);
            return;
        }
    }

    void CollideWithEnemy(Collider2D other)
    {
        RaycastHit2D[] hits;

        // LinecastAll returns hits sorted by distance from the start, so the loop acts on the
        // nearest helmet or enemy collider and then breaks.
        hits = Physics2D.LinecastAll(transform.position, point.position);

        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider == null)
            {
                continue;
            }

            // A helmet hit stops trajectory following and disables the collider but leaves the
            // rigidbody simulated, so the arrow keeps falling instead of embedding.
            if (hits[i].collider.name == "Helmet")
            {
                if (!isStack)
                {
                    isStack = true;
                    isFollowTrajectory = false;
                    GetComponentInChildren<Collider2D>().enabled = false;
                }

                GameObject explosion = Instantiate(mini_explosion, hits[i].point, transform.rotation);
                // The spark effect lives for 0.04 seconds.
                Destroy(explosion, 0.04f);

                break;
            }

            if (hits[i].collider.tag == "Enemy")
            {
                if (!isStack)
                {
                    isStack = true;
                    isFollowTrajectory = false;
                    GetComponentInChildren<Collider2D>().enabled = false;
                }

                bulletRigidbody.simulated = false;

                blade_spr_rnd.sortingOrder = -2;
                // Parenting to the hit collider makes the arrow move with that body part,
                // including after death releases it to physics.
                transform.SetParent(hits[i].collider.transform);

                // Every Enemy-tagged collider reaching this line must carry ME_CriticalPoint; the
                // arrow's rotation is passed on to orient the blood effect.
                hits[i].collider.GetComponent<ME_CriticalPoint>().TakeHit(blade, bulletRigidbody.rotation);

                GameObject explosion = Instantiate(mini_explosion, hits[i].point, transform.rotation);
                Destroy(explosion, 0.04f);

                break;
            }
        }
    }
    /// <summary>
    /// Same helmet handling as in CollideWithEnemy, used when the trigger collider itself is named
    /// Helmet.
    /// </summary>
    void CollideWithHelmet(Collider2D other)
    {
        RaycastHit2D[] hits;

        hits = Physics2D.LinecastAll(transform.position, point.position);

        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider == null)
            {
                continue;
            }

            if (hits[i].collider.name == "Helmet")
            {
                if (!isStack)
                {
                    isStack = true;
                    isFollowTrajectory = false;
                    GetComponentInChildren<Collider2D>().enabled = false;
                }

                GameObject explosion = Instantiate(mini_explosion, hits[i].point, transform.rotation);
                Destroy(explosion, 0.04f);

                break;
            }
        }
    }

    void CollideWithGround()
    {
        RaycastHit2D hit;
        hit = Physics2D.CircleCast(blade.position, 0.12f, Vector2.zero);
        if (hit.collider == null)
        {
            transform.localScale*=2;
            return;
        }

        if (hit.collider.tag == "Ground")
        {
            bulletRigidbody.simulated = false;
            blade_spr_rnd.sortingOrder = -2;
        }
    }
}
