/*
 * Runs a mage enemy: a self-rescheduling attack timer, a fireball shot on a ballistic arc toward
 * the player, and a shield and a teleport requested through the arrow detector. StartAttack queues
 * PlayAttackAnim, which fires the animator trigger and immediately queues the next attack. Attack
 * computes an angle and a launch power and spawns one or two fireballs. Shield and teleport each
 * cancel the pending attack and restart the timer, and each has a ready flag restored by Invoke
 * or, for continuous teleport, by a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class E_mageAttack : MonoBehaviour {

    private Transform target;
    public Transform fireball_spawn_point;
    public GameObject fireball;

    private float angle,power,offset;
    private float distance;
    private float time_between_shots;

    [Header("Attack")]
    public float minShotDelay,maxShotDelay;
    public bool make_two_shots;
    private bool is_attacking;

    [Header("Arrow_detector")]
    public E_ArrowDetector arrow_detector;//Детектор стрел для щита и телепорта.

    [Header("Energy_Shield")]
    public bool use_shield;
    public E_EnergyShield e_energy_shield;
    public float shield_life_time;
    public float shield_reload_time;

    private bool shield_is_reload;

    public bool shield_is_reflects_arrows;

    [Header("Teleport")]
    public bool use_teleport;
    public float teleport_reload_time;

    private bool teleport_is_reload;

    public bool use_continuous_teleport;
    public float continuous_teleport_reload_time;
    public float continuous_teleport_duraction;
    private float continuous_teleport_time;

    public GameObject teleport_start_particles;

    [Header("HP")]
    private E_hp hp;

    [Header("Staff")]
    public Rigidbody2D staff_rgb;
    public Rigidbody2D L_arm_part_rgb;

    private bool is_mage_make_first_attack;

    void Start ()
    {
        target = SingleGameController_1.instance.player.transform;
        hp = transform.GetComponent<E_hp>();

        arrow_detector.SetProtectValues(use_shield, use_teleport);

        e_energy_shield.SetLifeTime(shield_life_time);
        if(shield_is_reflects_arrows)
            e_energy_shield.MakeReflecting();
        ReloadShield();

        // Both the shield (through ReloadShield) and the teleport start out ready, and the
        // continuous-teleport timer starts full.
        teleport_is_reload = true;
        continuous_teleport_time = continuous_teleport_duraction;

        StartAttack();
        // This is added after ReloadShield has run, so each shield reload delay also covers the
        // shield's lifetime; for example, a life of 3 and a reload of 5 give 8 s from activation
        // until the shield is ready again.
        shield_reload_time += shield_life_time;
    }

    public void StartAttack()
    {
        if (SingleGameController_1.instance.isPlayerDead == true)
            return;

        // The first shot has a 30% chance of a quick 0.2–1 s delay; every later shot uses the
        // min/max range.
        if(is_mage_make_first_attack == false)
        {
            is_mage_make_first_attack = true;
            if(Random.value > 0.7f)
                Invoke("PlayAttackAnim", Random.Range(0.2f, 1f));
            else
                Invoke("PlayAttackAnim", Random.Range(minShotDelay, maxShotDelay));
        }
        else
            Invoke("PlayAttackAnim", Random.Range(minShotDelay, maxShotDelay));
    }

    private void PlayAttackAnim()
    {
        if (SingleGameController_1.instance.isPlayerDead == true)
            return;

        SoundEffects.instance.PlayFireballSound();
        hp.anim.SetTrigger("attack");
        // The next attack is queued as soon as this one starts, so the loop runs until the player
        // dies or the invoke is cancelled.
        StartAttack();
        is_attacking = true;
        Invoke("IsAttackingSetFalse", 1f);
    }

    void IsAttackingSetFalse()
    {
        is_attacking = false;
    }

    public void Attack()
    {
        if (SingleGameController_1.instance.isPlayerDead == true)
            return;

        FindAngleAndPower();
        LaunchingArrow();
    }

    void FindAngleAndPower()
    {
        float tx = target.position.x;
        float ty = target.position.y;
        float x = transform.position.x;
        float y = transform.position.y;

        Vector2 dir = new Vector2(x - tx,y - ty);
        dir.Normalize();
        // alpha is the elevation, in degrees, of the direction from the player to the mage, and
        // the launch angle is drawn from -40° up to 20° below alpha.
        float alpha = Mathf.Asin(dir.y)* Mathf.Rad2Deg;

        angle = Random.Range(-40f,alpha - 20f);

        float upper_part = tx - x;
        // This solves projectile motion under gravity 9.81. With dx = tx - x, the required drop is
        // y + dx·tan(angle) - ty, and power is dx / sqrt(2·drop/9.81) / cos(angle). For example,
        // dx 10, angle 0 and a height difference of 4.905 give sqrt(1) = 1 and a power of 10.
        float lower_part = 2f * (y + (tx - x) * Mathf.Tan(angle * Mathf.Deg2Rad) - ty) / 9.81f;
        float sqrt = Mathf.Sqrt(lower_part);
        power = (upper_part / sqrt) / Mathf.Cos(angle * Mathf.Deg2Rad);
    }

    void LaunchingArrow()
    {
        if (hp.isDead == true)
            return;
        float x_comp = Mathf.Cos(angle * Mathf.Deg2Rad);
        float y_comp = Mathf.Sin(angle * Mathf.Deg2Rad);
        GameObject first_fireball = Instantiate(fireball,fireball_spawn_point.position,fireball_spawn_point.rotation);
        power += GetPowerOffset();
        // The speed is scaled by 90 into a force for AddForce, after an offset of up to ±0.5, or
        // up to ±2 with two shots.
        Vector2 launch_vector = new Vector2(x_comp * 90f * power, y_comp * 90f * power);
        first_fireball.GetComponent<Rigidbody2D>().AddForce(launch_vector);
        if(make_two_shots == true)
        {
            GameObject second_fireball = Instantiate(fireball, fireball_spawn_point.position, fireball_spawn_point.rotation);
            // The second fireball reuses the first one's force with 400 added upward, which gives
            // it a higher arc.
            second_fireball.GetComponent<Rigidbody2D>().AddForce(new Vector2( launch_vector.x, launch_vector.y + 400f));
        }
    }

    float GetPowerOffset()
    {
        float offset = 0f;
        if(make_two_shots == true)
            offset = Random.Range(-2f, 2f);
        else
            offset = Random.Range(-0.5f, 0.5f);

        return offset;
    }

    public void UseShield()
    {
        // The shield is refused while it is already up, after death, and during the 1 s window
        // after an attack starts.
        if (e_energy_shield.is_active == true || hp.isDead == true || is_attacking == true)
            return;

        if (shield_is_reload == false)
            return;

        e_energy_shield.Activate();
        shield_is_reload = false;

        // Cancelling and restarting the attack makes the full random delay count from the shield
        // cast.
        CancelInvoke("PlayAttackAnim");

        hp.anim.SetTrigger("activate_shield");
        StartAttack();
        Invoke("ReloadShield", shield_reload_time);
    }

    void ReloadShield()
    {
        shield_is_reload = true;
    }

    public void UseTeleport()
    {
        if (e_energy_shield.is_active == true || hp.isDead == true || is_attacking == true)
            return;

        if (teleport_is_reload == false)
            return;

        CancelInvoke("PlayAttackAnim");
        hp.anim.SetTrigger("activate_teleport");
        Instantiate(teleport_start_particles, new Vector2(transform.position.x + 0.5f, transform.position.y + 2f), transform.rotation);

        // The actual move happens 0.12 s later in Teleport, which checks death and attacking
        // again.
        Invoke("Teleport", 0.12f);
    }

    public void Teleport()
    {
        if (hp.isDead == true || is_attacking == true)
            return;

        Vector2 new_pos = SpawnPosition.GetTeleportPosForMage(transform.position);
        transform.position = new_pos;
        SoundEffects.instance.PlayTeleportSound();

        arrow_detector.SetStartAndEndPos();
        StartAttack();

        StartReloadTeleport();
    }

    void StartReloadTeleport()
    {
        if (use_continuous_teleport == true)
        {
            // A countdown starts only when the timer is full, so teleports stay available while it
            // runs; when it ends, the teleport is locked for continuous_teleport_reload_time.
            if (continuous_teleport_time == continuous_teleport_duraction)
                StartCoroutine(ReloadContinuousTeleportCoroutine());
        }
        else
        {
            teleport_is_reload = false;
            Invoke("ReloadTeleport", teleport_reload_time);
        }
    }

    IEnumerator ReloadContinuousTeleportCoroutine()
    {
        while (continuous_teleport_time > 0f)
        {
            continuous_teleport_time -= Time.deltaTime;
            yield return null;
        }

        teleport_is_reload = false;
        continuous_teleport_time = continuous_teleport_duraction;
        Invoke("ReloadContinuousTeleport", continuous_teleport_reload_time);
    }

    void ReloadContinuousTeleport()
    {
        teleport_is_reload = true;
    }

    void ReloadTeleport()
    {
        teleport_is_reload = true;
    }

    public void KillEnemy()
    {
        CancelInvoke("PlayAttackAnim");

        if (use_shield == true && e_energy_shield.is_active == true)
            e_energy_shield.Deactivate();

        // The staff is released 0.1–0.2 s later with the left arm part's velocity so that it flies
        // along with the falling body, and it is destroyed after 6 s.
        Invoke("ReleaseStaff", Random.Range(0.1f, 0.2f));
    }

    void ReleaseStaff()
    {
        if (staff_rgb == null)
            return;

        staff_rgb.GetComponent<Transform>().SetParent(null);
        staff_rgb.isKinematic = false;
        staff_rgb.velocity = L_arm_part_rgb.velocity;
        Destroy(staff_rgb.gameObject, 6f);
    }
}
