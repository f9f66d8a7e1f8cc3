/*
 * A hit zone on an enemy body that passes arrow hits and explosions to the shared EnemyHPD.
 * TakeHit shows an effect when the hit will be lethal, applies the damage and impact sound, and
 * then spawns blood at the arrow's position, parented to this part.
 */
using UnityEngine;

public class EnemyCriticalPointD : MonoBehaviour
{
    public EnemyHPD hp;
    public float damage;
    public int sound_type;
    public GameObject[] blood_particles;
    public bool show_damage_effect;

    public ParticleSystem headshot;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void TakeHit(Transform blade, float arrow_z, int damage_type)
    {
        // Checked before TakeDamage so it sees the health before this hit; the effect plays only
        // on the shot that takes a living enemy to zero, for example hp 30 hit for 50.
        if (hp.hp <= damage && hp.hp > 0)
        {
            ShowDamegeEffect();
        }

        hp.TakeDamage(damage, damage_type);

        hp.PlayImpactSound(sound_type);

        SpawnBlood(blade, arrow_z);
    }

    public void MakeExplosionDamage()
    {
        if (!hp.isDead)
        {
            hp.DeadFromExplosion();
        }

        // Half the time it returns here; otherwise a hinged part is unhinged and reparented under
        // the EnemyHPD object, so it comes loose from its limb chain.
        if (Random.value > 0.5f) return;

        if (GetComponent<HingeJoint2D>() != null)
        {
            GetComponent<HingeJoint2D>().enabled = false;

            this.transform.SetParent(hp.transform);
        }
    }

    void SpawnBlood(Transform blade, float arrow_z)
    {
        GameObject blood = Instantiate(blood_particles[Random.Range(0, blood_particles.Length)], blade.position, this.transform.rotation);
        blood.transform.rotation = Quaternion.Euler(new Vector3(arrow_z, -90, 0));
        blood.transform.SetParent(this.transform);
    }

    void ShowDamegeEffect()
    {
        if (!show_damage_effect) return;

        Vector2 effect_pos = new Vector2(this.transform.position.x - 3f, this.transform.position.y + 1f);
        Instantiate(headshot, effect_pos, headshot.transform.rotation);
    }

    public void ToPoison()
    {
        hp.PoisonEnemy();
    }
}
