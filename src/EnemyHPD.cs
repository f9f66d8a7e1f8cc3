/*
 * Holds an enemy's health and status. TakeDamage subtracts damage and, at zero hp, picks one of
 * four death routines by the current state; a survivor can instead become burning, frozen or
 * poisoned through damage_type 1, 2 or 3. Update counts down the active status timer, draining 1
 * hp per second while burning or poisoned, and ends the status when the timer runs out. Each death
 * routine sets isDead, frees the ragdoll, stops EnemyAimingD, schedules the platform's removal,
 * adds a score point and spawns plus_1 six units above.
 */
using UnityEngine;

public class EnemyHPD : MonoBehaviour
{
    public int enemy_type; // 0 = oktoberfest man, 1 = pirate

    /// <summary>
    /// Filled in Awake from every Rigidbody2D under body_rgd, which replaces any Inspector value.
    /// </summary>
    public Rigidbody2D[] rgd_bodies;
    public Rigidbody2D body_rgd;
    public EnemyAimingD enemy_aiming;
    public Animator anim; // refernce = OctoberfestEnemy  Hips (Animator)

    [Header("Health and health states")]
    public float hp;
    /// <summary>
    /// Holds a single status; BurnEnemy and PoisonEnemy end a freeze first, and FreezeEnemy ends
    /// poisoning first.
    /// </summary>
    public states current_state;
    public enum states { normal, on_fire, frozen, poisoned}
    /// <summary>
    /// Checked by Update, TakeDamage and the timed damage methods, so a dead enemy takes no further
    /// damage or status ticks.
    /// </summary>
    [HideInInspector] public bool isDead;

    public EnemyPlatform enemy_platform;
    [Header("AudioClips")]
    public AudioClip head_shot_sound;
    public AudioClip[] impact_sounds; // top, bottom
    public AudioClip[] dead_sounds;

    public ParticleSystem plus_1;

    [Header("Apple")]
    public Transform apple;

    [Header("Dead effects")]
    public GameObject fire;
    public GameObject[] ice_crystals;
    public GameObject poison;
    public GameObject poison_dead;
    public GameObject poison_bullets;

    /// <summary>
    /// Remaining seconds of each status, set to 2, 40 and 4 when that status starts.
    /// </summary>
    private float birning_time, freezing_time, poisoning_time;

    public HingeJoint2D[] hinge_joins;

    // forTests
    float test;

    private void Awake()
    {
        // Reset all ragdoll
        rgd_bodies = body_rgd.GetComponentsInChildren<Rigidbody2D>();

        // Limbs start with rotation locked so the body holds its pose until a death routine
        // unlocks them.
        for (int i = 0; i < rgd_bodies.Length; i++)
        {
            rgd_bodies[i].freezeRotation = true;
        }

        hinge_joins = body_rgd.GetComponentsInChildren<HingeJoint2D>();
    }

    // Update is called once per frame
    void Update()
    {
        if (isDead) return;

        // Check current state
        if (current_state == states.on_fire)
        {
            // Example: burning lasts 2 s at 1 hp per second, so it removes about 2 hp unless the
            // enemy dies first.
            if (birning_time > 0)
            {
                birning_time -= Time.deltaTime;
                TakeDamageFromFire(1f);
            }
            else
            {
                UnBurnEnemyOff();
            }
        }

        if (current_state == states.frozen)
        {
            // Freezing does no damage; when the 40 s run out, UnFreezeEnemy also restarts the
            // aiming loop.
            if (freezing_time > 0)
            {
                freezing_time -= Time.deltaTime;
            }
            else
            {
                UnFreezeEnemy();
            }
        }

        if (current_state == states.poisoned)
        {
            if (poisoning_time > 0)
            {
                poisoning_time -= Time.deltaTime;
                TakeDamageFromPoison(1f);
            }
            else
            {
                UnPoisonEnemy();
            }
        }
    }

    public void TakeDamage(float damage, int damage_type)
    {
        if (isDead) return;

        // Example: hp 5 hit for 8 while on_fire gives hp -3, and FireDead runs.
        hp -= damage;

        if (hp <= 0)
        {
            if (current_state == states.normal)
            {
                Dead();
            }
            else if (current_state == states.on_fire)
            {
                FireDead();
            }
            else if (current_state == states.frozen)
            {
                FrozenDead();
            }
            else if(current_state == states.poisoned)
            {
                PoisonDead();
            }
        }

        // A status is applied only to a survivor, so a lethal fire or ice hit uses the old state's
        // death routine.
        if (!isDead)
        {
            ChangeEnemyState(damage_type);
        }
    }

    void TakeDamageFromFire(float damage)
    {
        if (isDead) return;

        // Drains damage per second through deltaTime; test only adds up the total for logging.
        hp -= damage * Time.deltaTime;
        test += damage * Time.deltaTime;
        if (hp <= 0)
        {
            FireDead();
            Debug.Log("test= " + test);
        }
    }

    void TakeDamageFromPoison(float damage)
    {
        if (isDead) return;

        hp -= damage * Time.deltaTime;
        test += damage * Time.deltaTime;
        if (hp <= 0)
        {
            PoisonDead();
            Debug.Log("test= " + test);
        }
    }

    void ChangeEnemyState(int damage_type)
    {
        // 0 is a plain hit, and values outside 1–3 also leave the state unchanged.
        if (damage_type == 0) return;
        if (damage_type == 1) // burn enemy
        {
            BurnEnemy();
        }
        else if(damage_type == 2)
        {
            FreezeEnemy();
        }
        else if (damage_type == 3)
        {
            PoisonEnemy();
        }
    }

    void BurnEnemy()
    {
        Debug.Log("BurnEnemy");
        if (current_state == states.frozen)
            UnFreezeEnemy();
        current_state = states.on_fire;

        birning_time = 2f;
    }

    void UnBurnEnemyOff()
    {
        Debug.Log("UnBurnEnemyOff");
        current_state = states.normal;

        Debug.Log("fire test= " + test);
    }

    public void PlayImpactSound(int type)
    {
        if (GlobalVariables.sound)
        {
            if (type == 1) // head shot
            {
                AudioSource.PlayClipAtPoint(head_shot_sound, Vector3.zero);
            }
            else if (type == 2) // Impact
            {
                AudioSource.PlayClipAtPoint(impact_sounds[Random.Range(0, impact_sounds.Length)], Vector3.zero);
            }
        }
    }

    void Dead()
    {
        isDead = true;

        // Making the root dynamic and unlocking every limb lets the rig fall as a ragdoll.
        body_rgd.isKinematic = false;

        for (int i = 0; i < rgd_bodies.Length; i++)
        {
            rgd_bodies[i].freezeRotation = false;
        }

        // KillEnemy stops the shooting and drops the bow and arrow; DestroyAfterTime removes the
        // platform after 4 s.
        enemy_aiming.KillEnemy();
        enemy_platform.DestroyAfterTime();
        ScoreController.instance.AddPoint();

        Vector2 plus_one_pos = new Vector2(transform.position.x, this.transform.position.y + 6);
        Instantiate(plus_1, plus_one_pos, plus_1.transform.rotation);

        PlayDeadSounds();

        if (enemy_aiming.with_apple)
        {
           if (apple != null) apple.SetParent(null);

        }
    }

    void FireDead()
    {
        // Stops a second death when TakeDamage and the fire tick both reach zero.
        if (isDead) return;

        fire.SetActive(true);

        isDead = true;

        body_rgd.isKinematic = false;

        for (int i = 0; i < rgd_bodies.Length; i++)
        {
            rgd_bodies[i].freezeRotation = false;
        }

        enemy_aiming.KillEnemy();
        enemy_platform.DestroyAfterTime();
        ScoreController.instance.AddPoint();

        Vector2 plus_one_pos = new Vector2(transform.position.x, this.transform.position.y + 6);
        Instantiate(plus_1, plus_one_pos, plus_1.transform.rotation);

        PlayDeadSounds();

        if (enemy_aiming.with_apple)
        {
            if (apple != null) apple.SetParent(null);

        }
    }

    void FreezeEnemy()
    {
        Debug.Log("FreezeEnemy");
        if (current_state == states.poisoned)
            UnPoisonEnemy();
        current_state = states.frozen;
        // Lasts 40 s unless burning or poisoning ends it sooner.
        freezing_time = 40f;
        if (anim != null)
        {
            // Turning off the animator holds the current pose while frozen.
            anim.enabled = false;
        }

        for (int i = 0; i < ice_crystals.Length; i++)
        {
            ice_crystals[i].SetActive(true);
        }

        enemy_aiming.Freeze();
    }

    void UnFreezeEnemy()
    {
        Debug.Log("UnFreezeEnemy");
        current_state = states.normal;
        if (anim != null)
        {
            anim.enabled = true;
        }

        for (int i = 0; i < ice_crystals.Length; i++)
        {
            ice_crystals[i].SetActive(false);
        }
        enemy_aiming.UnFreeze();
    }

    void FrozenDead()
    {
        if (isDead) return;

        isDead = true;

        body_rgd.isKinematic = false;

        // A frozen death breaks the body apart: each hinge is disabled and moved to layer 12, and
        // each limb is reparented under this object so it falls as a separate piece.
        for (int i = 0; i < hinge_joins.Length; i++)
        {
            hinge_joins[i].enabled = false;

            hinge_joins[i].gameObject.layer = 12;
        }
        for (int i = 0; i < rgd_bodies.Length; i++)
        {
            rgd_bodies[i].transform.SetParent(this.transform);
            rgd_bodies[i].freezeRotation = false;
        }

        enemy_aiming.KillEnemy();
        enemy_platform.DestroyAfterTime();
        ScoreController.instance.AddPoint();

        Vector2 plus_one_pos = new Vector2(transform.position.x, this.transform.position.y + 6);
        Instantiate(plus_1, plus_one_pos, plus_1.transform.rotation);

        if (enemy_aiming.with_apple)
        {
            if (apple != null) apple.SetParent(null);
        }
    }

    public void PoisonEnemy()
    {
        Debug.Log("FreezeEnemy");
        if (current_state == states.frozen)
            UnFreezeEnemy();
        current_state = states.poisoned;
        // Calling it again restarts the 4 s timer; it is also reached directly through
        // EnemyCriticalPointD.ToPoison.
        poisoning_time = 4f;
        poison.SetActive(true);
    }

    void UnPoisonEnemy()
    {
        Debug.Log("UnPoisonEnemy");
        current_state = states.normal;

        poison.SetActive(false);

        Debug.Log("poison test= " + test);
    }

    void PoisonDead()
    {
        // Swaps the poison effect for the death effect, and after the usual death steps spawns
        // poison_bullets at the body.
        poison.SetActive(false);
        poison_dead.SetActive(true);

        isDead = true;

        body_rgd.isKinematic = false;

        for (int i = 0; i < rgd_bodies.Length; i++)
        {
            rgd_bodies[i].freezeRotation = false;
        }

        enemy_aiming.KillEnemy();
        enemy_platform.DestroyAfterTime();
        ScoreController.instance.AddPoint();

        Vector2 plus_one_pos = new Vector2(transform.position.x, this.transform.position.y + 6);
        Instantiate(plus_1, plus_one_pos, plus_1.transform.rotation);

        PlayDeadSounds();

        if (enemy_aiming.with_apple)
        {
            if (apple != null) apple.SetParent(null);

        }

        Instantiate(poison_bullets, transform.position, transform.rotation);
    }

    // Player Explosion dead
    public void DeadFromExplosion()
    {
        // Ignores the current status and plays no death sound, unlike Dead and the fire and poison
        // deaths.
        isDead = true;

        body_rgd.isKinematic = false;

        for (int i = 0; i < rgd_bodies.Length; i++)
        {
            rgd_bodies[i].freezeRotation = false;
        }

        enemy_aiming.KillEnemy();
        enemy_platform.DestroyAfterTime();
        ScoreController.instance.AddPoint();

        Vector2 plus_one_pos = new Vector2(transform.position.x, this.transform.position.y + 6);
        Instantiate(plus_1, plus_one_pos, plus_1.transform.rotation);

        if (enemy_aiming.with_apple)
        {
            if (apple != null) apple.SetParent(null);
        }
    }

    void PlayDeadSounds()
    {
        if (GlobalVariables.sound)
        {
            AudioSource.PlayClipAtPoint(dead_sounds[Random.Range(0, dead_sounds.Length)], Vector3.zero);
        }
    }
}
