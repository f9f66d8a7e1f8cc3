/*
 * Tutorial arrow. FixedUpdate turns the body toward its velocity. An "Enemy" trigger is confirmed
 * by a linecast to point, and the first Enemy collider on it embeds the arrow, takes fixed damage,
 * shows a brief explosion and is reported to Tutorial as a hit. An arrow destroyed before
 * embedding reports a miss while the tutorial runs.
 */
using UnityEngine;

public class TutorialArrowController : MonoBehaviour
{
    private bool isStack = false;
    public bool isFollowTrajectory;
    public Rigidbody2D bulletRigidbody;
    public Transform blade;
    public Transform point;
    public SpriteRenderer blade_spr_rnd;
    public GameObject mini_explosion;

    void FixedUpdate()
    {
        if (isStack)
        {
            return;
        }
        if (isFollowTrajectory)
        {
            if (bulletRigidbody.velocity.magnitude != 0)
            {
                // MoveRotation takes the atan2 angle in degrees; a velocity of (0, 5) gives 90.
                float angle = Mathf.Atan2(bulletRigidbody.velocity.y, bulletRigidbody.velocity.x) * Mathf.Rad2Deg;
                bulletRigidbody.MoveRotation(angle);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (isStack)
        {
            return;
        }
        if (other.tag == "Enemy")
        {
            CollideWithEnemy(other);
            return;
        }

    }

    private void CollideWithEnemy(Collider2D other)
    {
        RaycastHit2D[] raycast_hits = Physics2D.LinecastAll(transform.position, point.position);
        for (int i = 0; i < raycast_hits.Length; i++)
        {
            if (raycast_hits[i].collider == null)
            {
                continue;
            }
            if (raycast_hits[i].collider.tag == "Enemy" && isStack == false)
            {
                isStack = true;
                isFollowTrajectory = false;

                // Embedding turns the collider off, stops physics, draws the blade behind the
                // target and parents the arrow so it moves with the hit body part.
                GetComponentInChildren<Collider2D>().enabled = false;
                bulletRigidbody.simulated = false;
                blade_spr_rnd.sortingOrder = -10;

                transform.SetParent(raycast_hits[i].collider.transform);

                GameObject explosion = Instantiate(mini_explosion, raycast_hits[i].point, transform.rotation);

                // Tutorial hits always deal damage type 0 with damage 2.
                raycast_hits[i].collider.GetComponent<E_criticalPoint>().TakeHit(blade, bulletRigidbody.rotation, 0, 2f);

                // The mini explosion is removed after 0.04 seconds.
                Destroy(explosion, 0.04f);

                if (!GlobalVariables.tutorial_is_completed)
                {
                    Tutorial.instance.PlayerHitEnemy();
                }

                break;
            }
        }

    }

    public void SetStack(bool value)
    {

        isStack = value;

    }

    private void OnDestroy()
    {
        if (!GlobalVariables.tutorial_is_completed)
        {
            // An arrow destroyed without embedding counts as a miss.
            if (isStack == false)
            {
                Tutorial.instance.PlayerMiss();
            }            
        }
    }
}
