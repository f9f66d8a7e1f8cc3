/*
 * Drives a launched arrow or spear in 2D. FixedUpdate turns it along its velocity. Each trigger
 * contact is sorted by the other collider's tag, then checked with a linecast from this object to
 * `point` to find the exact collider the tip struck. Helmet, shield and flesh hits go to
 * ImpactWithHelmet, ImpactWithShield or ImpactWithFlesh, which embed or deflect the projectile,
 * pass damage to the hit component and start a coroutine that pushes the struck rigidbody at the
 * end of the frame. isStack is the shared state: once set, OnTriggerEnter2D and most impact paths
 * return early, and OnDestroy skips its statistics call.
 */
using UnityEngine;
using System.Collections;

public class ArrowControllerD : MonoBehaviour
{
    /// <summary>
    /// Spears deal double damage to shields, can break through weak ones, push harder in the
    /// impulse coroutines and trigger blood effects on flesh.
    /// </summary>
    public bool isSpear = false;
    /// <summary>
    /// Set once the projectile embeds or explodes; FixedUpdate and OnTriggerEnter2D stop acting on
    /// it, and OnDestroy makes no report while it is true.
    /// </summary>
    public bool isStack = false;
    public Transform blade;
    /// <summary>
    /// End point of every linecast, which runs from this object's position to point to find which
    /// collider the tip actually touched.
    /// </summary>
    public Transform point;
    /// <summary>
    /// Its sortingOrder drops to -10 on embedding so the blade draws behind the target, or rises to
    /// 8 on a metal shield.
    /// </summary>
    public SpriteRenderer blade_spr_rnd;
    public GameObject explosion;
    /// <summary>
    /// Chooses impact behaviour: 4 explodes on contact, 6 skips helmets and shields and passes
    /// through flesh after dealing damage, and 1 plays particle_on_arrow on embedding.
    /// </summary>
    public int damage_type;
    public float damage;
    public bool delete_smoke_after_stack = false;
    public GameObject smoke;
    public GameObject blood;
    public ParticleSystem particle_on_arrow;

    private Rigidbody2D rgb;
    private Transform tr;

    private bool isFollowTrajectory = true;
    /// <summary>
    /// Cached in Start from whether trail is assigned, so Stack only touches trail when it exists.
    /// </summary>
    private bool use_trail = false;
    public TrailRenderer trail;

    void Start()
    {
        rgb = GetComponent<Rigidbody2D>();
        tr = GetComponent<Transform>();
        if (trail != null)
        {
            use_trail = true;
        }
    }

    void FixedUpdate()
    {
        if (isStack)
        {
            return;
        }
        if (isFollowTrajectory)
        {
            if (rgb.velocity.magnitude != 0)
            {
                // Aligns the local x axis with the motion so the sprite points where it flies; a
                // velocity of (3, 3) turns it to 45 degrees. Zero velocity is skipped so no zero
                // direction is assigned.
                tr.right = rgb.velocity;
            }
        }
    }

    /// <summary>
    /// Each tag branch runs its own linecast to find the exact collider hit. Ground freezes the
    /// projectile in place but, unlike the other branches, does not return.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (isStack)
        {
            return;
        }
    

        if (other.CompareTag("Ground"))//может использоваться для препятствий
        {
            if (isStack == false)
            {            
                isStack = true;

                isFollowTrajectory = false;
            }     
            // GetComponentInChildren checks this object before its children, so the first
            // Collider2D found is disabled to stop further triggers, and simulated false halts the
            // body where it landed.
            GetComponentInChildren<Collider2D>().enabled = false;
            rgb.simulated = false;
            blade_spr_rnd.sortingOrder = -10;
        }

        // Helmets and shields are handled whatever this projectile's tag; Enemy contacts need an
        // "Arrow" or "e_arrow" tag, and Player contacts need "e_arrow".
        if (other.CompareTag("helmet"))
        {
            CollideWithHelmet(other);
            return;
        }

        if (other.CompareTag("shield"))
        {
            CollideWithShield(other);
            return;
        }

        if (other.CompareTag("Enemy"))
        {
            if (gameObject.CompareTag("Arrow") || tag == "e_arrow")
            {
                CollideWithEnemy(other);
                return;
            }            
        }

        if (other.CompareTag("Player"))
        {
            if (gameObject.CompareTag("e_arrow"))
            {
                CollideWithPlayer(other);
                return;
            }            
        }

    }

    /// <summary>
    /// Walks the linecast hits in array order and resolves the first helmet or Player collider.
    /// With damage_type 6, helmets are skipped so only Player hits count. If the segment hits
    /// neither, nothing happens.
    /// </summary>
    private void CollideWithPlayer(Collider2D other)
    {
        RaycastHit2D[] raycast_hits = Physics2D.LinecastAll(transform.position, point.position);
        if (damage_type != 6)
        {
            for (int i = 0; i < raycast_hits.Length; i++)
            {

                if (raycast_hits[i].collider.CompareTag("helmet"))
                {
                    ImpactWithHelmet(raycast_hits[i]);
                    break;
                }
                if (raycast_hits[i].collider.CompareTag("Player"))
                {
                    ImpactWithFlesh(raycast_hits[i], true);
                    break;
                }

            }
        }
        else
        {
            for (int i = 0; i < raycast_hits.Length; i++)
            {
                if (raycast_hits[i].collider.CompareTag("Player"))
                {
                    ImpactWithFlesh(raycast_hits[i], true);
                    break;
                }
            }
        }

        
    }

    private void CollideWithEnemy(Collider2D other)
    {
        // Same scan as CollideWithPlayer, but a collider with either shield tag can also stop the
        // projectile before it reaches an Enemy collider.
        RaycastHit2D[] raycast_hits = Physics2D.LinecastAll(transform.position, point.position);
        if (damage_type != 6)
        {
            for (int i = 0; i < raycast_hits.Length; i++)
            {
                
                if (raycast_hits[i].collider.CompareTag("helmet"))
                {
                    ImpactWithHelmet(raycast_hits[i]);
                    break;
                }
                if (raycast_hits[i].collider.CompareTag("shield") || raycast_hits[i].collider.CompareTag("shield_indestructible"))
                {
                    ImpactWithShield(raycast_hits[i]);
                    break;
                }
                if (raycast_hits[i].collider.CompareTag("Enemy"))
                {
                    
                    ImpactWithFlesh(raycast_hits[i], false);
                    break;
                }
                
            }
        }
        else
        {
            for (int i = 0; i < raycast_hits.Length; i++)
            {
                if (raycast_hits[i].collider.CompareTag("Enemy"))
                {
                    ImpactWithFlesh(raycast_hits[i], false);
                    break;
                }
            }
        }
        
    }

    public void CollideWithEnemyImmediately()//Using only with scripts like E_attack_arrow. Don't forget to delete smoke on enemy arrow
    {
        // Fetched again here so the impact methods have rgb even when this runs before Start.
        rgb = GetComponent<Rigidbody2D>();
        // The mask ~(1 << arrow layer) covers every layer except "arrow", so colliders on that
        // layer are left out of the results.
        RaycastHit2D[] raycast_hits = Physics2D.LinecastAll(transform.position, point.position, ~(1 << LayerMask.NameToLayer("arrow")));        
        for (int i = 0; i < raycast_hits.Length; i++)
        {            
            if (raycast_hits[i].collider.CompareTag("helmet"))
            {
                ImpactWithHelmet(raycast_hits[i]);
                break;
            }
            if (raycast_hits[i].collider.CompareTag("shield") || raycast_hits[i].collider.CompareTag("shield_indestructible"))
            {
                ImpactWithShield(raycast_hits[i]);
                break;
            }
            if (raycast_hits[i].collider.CompareTag("Enemy"))
            {                
                ImpactWithFlesh(raycast_hits[i], false);
                break;
            }
        }
    }


    /// <summary>
    /// Marks the projectile as embedded without changing its physics. Callers either also stop
    /// simulation (flesh, wooden shield) or leave it simulated with zero velocity and spin (helmet,
    /// metal shield).
    /// </summary>
    private void Stack()//Most used stack option
    {
        isStack = true;
        isFollowTrajectory = false;
        GetComponentInChildren<Collider2D>().enabled = false;
        if (use_trail)
        {
            trail.enabled = false;
        }
    }

    /// <summary>
    /// With damage_type 4 the projectile explodes and TakeHit is never called. With 6 it does not
    /// embed, so isStack stays false and it keeps flying, calling TakeHit on each Enemy or Player
    /// collider it is resolved against.
    /// </summary>
    private void ImpactWithFlesh(RaycastHit2D hit, bool isPlayer)
    {
        if (isStack)
        {
            return;
        }
        if (damage_type == 4)
        {
            SpawnExplotion(hit.point);
            return;
        }
        if (damage_type != 6)
        {
            Stack();
            rgb.simulated = false;
            blade_spr_rnd.sortingOrder = -10;
            // Parenting to the hit collider makes the embedded projectile move with that body
            // part.
            transform.SetParent(hit.collider.transform);
            // The coroutine runs up to its first yield now and resumes at the end of the frame,
            // after TakeHit below has run. A velocity of (10, -2) is passed as a push of (300,
            // -60).
            StartCoroutine(TransferArrowImpact(hit.transform.GetComponent<Rigidbody2D>(), rgb.velocity * 30, hit.collider.name, isPlayer));
            DeleteSmoke();
        }
        if (isPlayer)
        {
            // TakeHit receives the blade transform, the body's rotation in degrees, the damage
            // type and the raw damage.
            hit.collider.GetComponent<PlayerCriticalPointD>().TakeHit(blade, rgb.rotation, damage_type, damage);
        }
        else
        {
            hit.collider.GetComponent<E_criticalPoint>().TakeHit(blade, rgb.rotation, damage_type, damage);
        }
    }
    private void CollideWithHelmet(Collider2D other)
    {
        RaycastHit2D[] raycast_hits = Physics2D.LinecastAll(transform.position, point.position);
        for (int i = 0; i < raycast_hits.Length; i++)
        {
            if (raycast_hits[i].collider == null)
            {
                continue;
            }
            if (raycast_hits[i].collider.CompareTag("helmet"))
            {
                ImpactWithHelmet(raycast_hits[i]);
                break;
            }
        }
    }

    private void ImpactWithHelmet(RaycastHit2D hit)
    {
        if(damage_type == 6)
        {
            return;
        }
        if (isStack)
        {
            return;
        }
        //Bounce only if enemy has helmet
        if (hit.collider.GetComponent<HelmetController>().is_on_player)
        {            
            // A helmet on the player lets "Arrow"-tagged projectiles pass with no effect;
            // projectiles with other tags bounce off it.
            if (gameObject.CompareTag("Arrow"))
            {
                return;
            }

            // SpawnExplotion destroys the object only for damage_type 4. Destroy is deferred, so
            // the rest of this method still runs this frame.
            SpawnExplotion(hit.point);

            Stack();

            // The helmet and the coroutine read the velocity here, before it is zeroed below;
            // reversing the order would pass zero.
            hit.collider.GetComponent<HelmetController>().TakeHit(hit.point, rgb.velocity.x);

            StartCoroutine(TransferArrowImpact(hit.transform.GetComponent<Rigidbody2D>(), rgb.velocity * 30, hit.collider.name));

            // The projectile stays simulated, so with zero velocity and random torque it spins
            // loose instead of sticking.
            rgb.velocity = Vector2.zero;
            if (isSpear)
            {
                rgb.AddTorque(Random.Range(-100f, 100f));
            }
            else
            {
                rgb.AddTorque(Random.Range(-500f, 500f));
            }
        }
        else
        {
            SpawnExplotion(hit.point);

            Stack();

            hit.collider.GetComponent<HelmetController>().TakeHit(hit.point, rgb.velocity.x);
            StartCoroutine(TransferArrowImpact(hit.transform.GetComponent<Rigidbody2D>(), rgb.velocity * 30, hit.collider.name));
            rgb.velocity = Vector2.zero;
            if (isSpear)
            {
                rgb.AddTorque(Random.Range(100f, 100f));
            }
            else
            {
                rgb.AddTorque(Random.Range(500f, 500f));
            }
        }

        // Deflected projectiles are removed four seconds later.
        Destroy(gameObject, 4f);
    }

    private void CollideWithShield(Collider2D other)
    {
        RaycastHit2D[] raycast_hits = Physics2D.LinecastAll(transform.position, point.position);
        for (int i = 0; i < raycast_hits.Length; i++)
        {
            if (raycast_hits[i].collider.CompareTag("shield") || raycast_hits[i].collider.CompareTag("shield_indestructible"))
            {
                ImpactWithShield(raycast_hits[i]);
                break;
            }
        }
    }


    private void ImpactWithShield(RaycastHit2D hit)
    {
        if (damage_type == 6)
        {
            return;
        }
        SpawnExplotion(hit.point);
        // A spear whose doubled damage reaches the shield's hp breaks the shield and returns
        // without embedding, so it keeps flying. With damage 5, a shield at hp 10 breaks and one
        // at hp 11 stops the spear. This check comes before the isStack guard.
        if (isSpear && hit.collider.GetComponent<Shield>().hp <= damage * 2)
        {
            hit.collider.GetComponent<Shield>().TakeHit(damage_type, damage * 2);
            Effects.instance.SpawnBigWoodChips(hit.point);
            return;
        }
        if (isStack)
        {
            return;
        }

        Stack();
        // Indestructible shields deflect like a helmet: zero velocity, random spin, sparks and a
        // metal sound, with the blade drawn on top at sortingOrder 8.
        if (hit.collider.CompareTag("shield_indestructible"))
        {
            rgb.velocity = Vector2.zero;
            rgb.AddTorque(Random.Range(-500f, 500f));

            SoundEffects.instance.PlayMetalImpactSounds();
            blade_spr_rnd.sortingOrder = 8;
            Effects.instance.SpawnSparks(hit.point);
        }
        else
        {
            // Wooden shields take damage, doubled for spears, and then hold the projectile frozen
            // and parented so it moves with the shield.
            if (isSpear)
            {
                Effects.instance.SpawnBigWoodChips(hit.point);
            }
            else
            {
                Effects.instance.SpawnSmallWoodChips(hit.point);
            }

           
            if (isSpear)
            {
                hit.collider.GetComponent<Shield>().TakeHit(damage_type, damage*2);
            }
            else
            {
                hit.collider.GetComponent<Shield>().TakeHit(damage_type, damage);
            }
            rgb.simulated = false;
            // This object's own sprite rises to 8 while the blade drops to -10, so the shaft draws
            // in front of the shield and the blade behind it.
            GetComponent<SpriteRenderer>().sortingOrder = 8;
            blade_spr_rnd.sortingOrder = -10;
            transform.SetParent(hit.collider.transform);
            DeleteSmoke();
        }

    }

    /// <summary>
    /// Lets other scripts mark the projectile embedded or free. Setting true stops trajectory
    /// rotation and trigger handling and suppresses the OnDestroy report.
    /// </summary>
    public void SetStack(bool value)
    {

        isStack = value;

    }

    /// <summary>
    /// Acts only for damage_type 4 on a projectile that has not yet embedded. isStack is set before
    /// Destroy so later checks this frame and OnDestroy treat it as having hit.
    /// </summary>
    private void SpawnExplotion(Vector2 pos)
    {
        if(damage_type != 4)
        {
            return;
        }
        if(isStack == true)
        {
            return;
        }
        Instantiate(explosion, pos, transform.rotation);
        
        isStack = true;
        Destroy(gameObject);
    }

    private void DeleteSmoke()
    {
        if (delete_smoke_after_stack)
        {
            smoke.SetActive(false);
        }
        if(damage_type == 1)
        {
            particle_on_arrow.Play();
        }
    }

    private void TransferArrowImpact()
    {
        
    }

    /// <summary>
    /// Pushes the struck body at the end of the frame, after TakeHit has changed its hp. A
    /// non-spear always gets the plain push, and so does a spear on a frozen enemy. Otherwise a
    /// spear on an enemy adds blood, and if the enemy's hp is at or below zero the push is tripled
    /// for a collider named "body" or scaled by 1.5 for any other. A spear on the player always
    /// gets the stronger push and blood.
    /// </summary>
    IEnumerator TransferArrowImpact(Rigidbody2D hit_body_rgb, Vector3 arrow_velocity_vector, string hit_name, bool isPlayer)
    {

        yield return new WaitForEndOfFrame();

        
        if (isSpear)
        {
            if (!isPlayer)
            {
                if (hit_body_rgb.GetComponent<E_criticalPoint>().hp.current_state == E_hp.states.frozen)
                {
                    hit_body_rgb.AddForce(arrow_velocity_vector);
                }
                else
                {
                    if (hit_body_rgb.GetComponent<E_criticalPoint>().hp.hp <= 0f)
                    {
                        if (hit_name == "body")
                        {
                            hit_body_rgb.AddForce(arrow_velocity_vector * 3);
                        }
                        else
                        {
                            hit_body_rgb.AddForce(arrow_velocity_vector * 1.5f);
                        }
                        // Moves the stuck spear further along its flight path; a velocity of (20,
                        // 0) shifts it 0.4 units.
                        transform.position += (Vector3)rgb.velocity * 0.02f;
                    }

                    GetComponent<SpriteRenderer>().sortingOrder = -10;
                    blood.SetActive(true);
                    Effects.instance.SpawnBloodFromSpear(hit_body_rgb.transform, blade, transform.rotation.z);
                }
            }
            else
            {
                if (hit_name == "body")
                {
                    hit_body_rgb.AddForce(arrow_velocity_vector * 3);
                }
                else
                {
                    hit_body_rgb.AddForce(arrow_velocity_vector * 1.5f);
                }
                transform.position += (Vector3)rgb.velocity * 0.02f;


                GetComponent<SpriteRenderer>().sortingOrder = -10;
                blood.SetActive(true);
                Effects.instance.SpawnBloodFromSpear(hit_body_rgb.transform, blade, transform.rotation.z);

            }
        }
        else
        {
            hit_body_rgb.AddForce(arrow_velocity_vector);
        }
    }

    /// <summary>
    /// Used by the helmet impacts. Spears push twice as hard, so a passed vector of (300, 0)
    /// becomes (600, 0).
    /// </summary>
    IEnumerator TransferArrowImpact(Rigidbody2D hit_body_rgb, Vector3 arrow_velocity_vector, string hit_name)
    {
        yield return new WaitForEndOfFrame();
        if (isSpear)
        {
            hit_body_rgb.AddForce(arrow_velocity_vector*2);
        }
        else
        {
            hit_body_rgb.AddForce(arrow_velocity_vector);
        }
    }

    /// <summary>
    /// Calls ArrowHit(false, false, false) only for an "Arrow"-tagged projectile that was destroyed
    /// without embedding or exploding.
    /// </summary>
    private void OnDestroy()
    {
        if (gameObject.CompareTag("Arrow"))
        {
            if (isStack == false)
            {
                Player_statistics.ArrowHit(false, false, false);
            }
        }                
    }
}
