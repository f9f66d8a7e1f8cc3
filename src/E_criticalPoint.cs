/*
 * Passes hits, explosions and elemental effects on one body part to the enemy's shared E_hp, and
 * scales ordinary damage by this part's multiplier. The explosion entry points apply the kill at
 * once and schedule the part's tear-off 0.05–0.1 s later. The first variant tears the part off
 * half the time, the second does so whenever a hinge exists, and the arm variant only tears.
 */
using UnityEngine;

public class E_criticalPoint : MonoBehaviour
{
    public E_hp hp;
    public float damage_multiplier;

    public void TakeHit(Transform blade, float arrow_z, int damage_type, float damage)
    {
        // Type 6 sets damage to the current hp, so the hit leaves hp at exactly zero and kills.
        // Any other type is scaled; for example, 10 damage with multiplier 2 becomes 20.
        if(damage_type == 6)
            damage = hp.hp;
        else
            damage *= damage_multiplier;
        hp.TakeDamage(transform, blade, arrow_z, damage, damage_type);
    }

    public void TakeExplosionDamage()
    {
        Invoke("TearBodyPart", Random.Range(0.05f, 0.1f));

        if(hp.isDead == false)
            hp.TakeExplosionDamage();
    }

    void TearBodyPart()
    {
        // The part is detached only when it still has a hinge, by disabling the hinge and
        // unparenting the part.
        if (Random.value > 0.5f && GetComponent<HingeJoint2D>() != null)
        {
            GetComponent<HingeJoint2D>().enabled = false;
            transform.parent = null;
        }
    }

    public void TakeExplosionDamage2()
    {
        Invoke("TearBodyPart2", Random.Range(0.05f, 0.1f));

        if (hp.isDead == false)
            hp.TakeExplosionDamage();
    }

    void TearBodyPart2()
    {
        if (GetComponent<HingeJoint2D>() != null)
        {
            GetComponent<HingeJoint2D>().enabled = false;
            transform.parent = null;
        }
    }

    public void TakeExplosionDamageToArms()
    {
        Invoke("TearBodyPart", Random.Range(0.05f, 0.1f));
    }

    public void BurnEnemy()
    {
        if (hp.current_state == E_hp.states.on_fire)
            return;

        hp.InstantlyBurnEnemy();
    }

    public void FreezeEnemy()
    {
        if (hp.current_state == E_hp.states.frozen)
            return;

        hp.InstantlyFreezeEnemy();
    }

    public void PoisonEnemy()
    {
        // This check skips a frozen enemy, not a poisoned one. E_hp.PoisonEnemy itself ignores an
        // enemy that is already poisoned or dead.
        if (hp.current_state == E_hp.states.frozen)
            return;

        hp.PoisonEnemy();
    }
}
