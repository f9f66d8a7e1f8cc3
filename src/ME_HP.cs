/*
 * Holds an enemy's health, which damage from ME_CriticalPoint lowers. At zero or below the enemy
 * goes limp, its aiming stops, death sounds play, a replacement is requested from ME_Spawner, and
 * the object is destroyed 4 seconds later.
 */
using UnityEngine;

public class ME_HP : MonoBehaviour {

    public Rigidbody2D[] rgd_bodies;

    public ME_Aiming enemy_aiming;
    public float hp;
    public Rigidbody2D body_rgd;
    private bool isDead = false;	

    public AudioClip head_shot_sound;
    public AudioClip[] impact_sounds;
    public AudioClip[] dead_sounds;

    private void Awake()
    {
        // GetComponentsInChildren includes body_rgd itself; these rotations stay frozen until Dead
        // releases them.
        rgd_bodies = body_rgd.GetComponentsInChildren<Rigidbody2D>();

        for (int i = 0; i < rgd_bodies.Length; i++)
        {
            rgd_bodies[i].freezeRotation = true;
        }
    }
    // Use this for initialization
    void Start () {
		
	}
	
    public void TakeDamage(float damage)
    {
        // Once dead, further hits change nothing, so Dead runs only once.
        if (isDead)
        {
            return;
        }

        hp -= damage;
        if(hp <= 0)
        {
            Dead();
        }
    }

    public void PlayImpactSound(int type)
    {
        if (!GlobalVariables.sound)
        {
            return;
        }

        // Type 1 plays the head-shot clip and type 2 a random impact clip; other values play
        // nothing. Int Random.Range excludes its max, so impact_sounds needs at least one clip.
        if (type == 1)
        {
            AudioSource.PlayClipAtPoint(head_shot_sound, Vector3.zero);
        }
        else if (type == 2)
        {
            AudioSource.PlayClipAtPoint(impact_sounds[Random.Range(0, impact_sounds.Length)], Vector3.zero);
        }
    }

    private void Dead()
    {
        isDead = true;

        for (int i = 0; i < rgd_bodies.Length; i++)
        {
            rgd_bodies[i].freezeRotation = false;
        }

        // A non-kinematic body with unfrozen rotations lets physics drop the body.
        body_rgd.isKinematic = false;

        enemy_aiming.KillEnemy();
        PlayDeadSounds();
        // The replacement appears on the same side as this enemy.
        ME_Spawner.instance.SpawnNewEnemy(enemy_aiming.is_left_enemy);

        Destroy(gameObject, 4f);
    }

    private void PlayDeadSounds()
    {
        if (!GlobalVariables.sound)
        {
            return;
        }

        AudioSource.PlayClipAtPoint(dead_sounds[Random.Range(0, dead_sounds.Length)], Vector3.zero);
    }
}
