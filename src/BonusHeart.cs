/*
 * Heart that is collected by shooting it. Any collider tagged e_arrow or Arrow raises the static
 * OnHit event with that arrow's horizontal velocity; the heart then plays a sound, spawns its
 * particle and destroys itself.
 */
using UnityEngine;

public class BonusHeart : MonoBehaviour
{
    public AudioClip[] impactSounds;
    public ParticleSystem bonusHP_Particle;

    public static event HealAction OnHit;
    public delegate void HealAction(float bullet_velocity_x);

private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.CompareTag("e_arrow") || other.CompareTag("Arrow"))
        {
            // An arrow's collider may sit on a child or on the rigidbody's own object, so the
            // velocity is read from the parent whenever one exists.
            if (other.transform.parent != null)
            {
                if (OnHit != null)
                    OnHit(other.transform.parent.GetComponent<Rigidbody2D>().velocity.x);
            }
            else
            {
                if (OnHit != null)
                    OnHit(other.GetComponent<Rigidbody2D>().velocity.x);
            }

            DeleteHeart();
        }
    }

    void DeleteHeart()
    {
        if (GlobalVariables.sound)
            AudioSource.PlayClipAtPoint(impactSounds[Random.Range(0, impactSounds.Length)], Vector3.zero);

        Instantiate(bonusHP_Particle, transform.position, transform.rotation);
        Destroy(gameObject);
    }
}
