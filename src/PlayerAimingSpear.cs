/*
 * Turns a drag between two world points into an aim angle and a go/no-go throw decision, turns the
 * head and body to match, and throws a spear projectile along that angle. PlayerWeaponController
 * drives it by calling RotateAimingBlog and PowerArrorTimer while a finger is held and LaunchSpear
 * on release. LaunchSpear only fires the "throw_spear" animator trigger and locks throwing.
 * LaunchSimpleSpear spawns the projectile and schedules ShowSpear, which unlocks throwing again.
 * Init must run first, since throwing starts locked and the power-shot assets are loaded there.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PlayerAimingSpear : MonoBehaviour {

    public PlayerWeaponController player_weapon_controller;

    public Transform r_arm_part;
    public Transform head;
    public Transform body;
    public bool isAiming;

    private Vector2 directionVector;
    private Vector2 fingerVector;
    private Vector2 previous_fingerVector;
    private Vector2 vDistance;
    private Vector2 force;
    private float arm_length_ratio;

    public GameObject arrow;

    public GameObject spear;
    public GameObject spear_bullet;
    private GameObject spearInstance;

    public bool is_Dead;
    public bool spear_is_active;
    private bool spear_was_not_shown;

    public float angle;
    private float power;
    private float distance;
    private float offset;
    private float bow_angle_sin;
    private float bow_angle;
    private float required_angle;

    public Animator anim;

    public AnimationClip spear_throw_anim;

    private bool can_throw_spear;

    [Header("Power arrow")]

    public GameObject power_bullet;
    public float base_arrow_holding_time;
    public float second_base_arrow_holding_time;
    private float current_arrow_holding_time;
    private float second_current_arrow_holding_time;
    private bool power_arrow_activated;

    private ParticleSystem power_arrow_effect;
    private ParticleSystem power_arrow_activate_effect;
    public AudioClip power_arrow_sound;


    public void Init()
    {
        can_throw_spear = true;

        current_arrow_holding_time = base_arrow_holding_time;
        second_current_arrow_holding_time = second_base_arrow_holding_time;

        LoadPowerArrowEffect();
    }

    /// <summary>
    /// Reads the drag as start minus current point, so the aim points away from the pull. Strength
    /// is the drag length capped at 6 units times 142, so it ranges from 0 to 852.
    /// </summary>
    public void RotateAimingBlog(Vector2 pos1, Vector2 pos2)
    {
        if (!can_throw_spear) return;

        fingerVector = pos1 - pos2;

        // An unchanged raw vector, as from a stationary touch, skips all work. The raw vector is
        // stored before normalizing, so the comparison uses unnormalized values.
        if (previous_fingerVector == fingerVector) return;
        previous_fingerVector = fingerVector;

        fingerVector.Normalize();
        vDistance = Vector2.ClampMagnitude(pos1 - pos2, 6f);

        // For example, a 3-unit drag gives 426, and any drag longer than 6 units gives 852.
        power = vDistance.magnitude * 142;

        Moving(pos1, pos2);

        // Below 71, which is a drag under 0.5 units, the pose and the aim tip keep their last
        // values. LaunchSpear uses the same threshold.
        if (power < 71f) return;

        Rotating(pos2);  
    }

    void Moving(Vector2 pos1, Vector2 pos2)
    {
        distance = Vector2.Distance(pos1, pos2);
        if (distance > 6) distance = 6;
    }

    void Rotating(Vector2 pos2)
    {
        angle = Mathf.Atan2(fingerVector.y, fingerVector.x) * Mathf.Rad2Deg;

        // Limits the aim to the range -60 to 65 degrees, and everything below uses the limited
        // value.
        if      (angle >  65f) angle =  65f;
        else if (angle < -60f) angle = -60f;

        // The head follows the aim only within ±25 degrees and otherwise holds at ±20. For
        // example, an aim of 40 turns the head to 20.
        if (angle >= -25f && angle <= 25f) head.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
        else
        {
            if (angle > 25f) head.localRotation = Quaternion.AngleAxis(20f, Vector3.forward);
            else             head.localRotation = Quaternion.AngleAxis(-20f, Vector3.forward);
        }

        if (angle > 65) body.rotation = Quaternion.AngleAxis(35, Vector3.forward);
        else if (angle < -60) body.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        else body.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

        // The direction is rebuilt from the limited angle, so a finger pointing at 80 degrees
        // throws at 65.
        directionVector = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));

        AimTips.instance.ShowAimingTip(pos2, 6f, directionVector, arrow.transform.position);
    }






    /// <summary>
    /// Starts only the throw animation and blocks further throws. The power flag stays set here, so
    /// LaunchSimpleSpear can still choose the power shot.
    /// </summary>
    public void LaunchSpear()
    {
        if (power < 71f || !can_throw_spear) return;

        anim.SetTrigger("throw_spear");
        can_throw_spear = false;

        DeactivatePowerEffects();
    }

    /// <summary>
    /// After death, the held spear is detached and falls with the arm's current velocity. It is
    /// destroyed 6 seconds later.
    /// </summary>
    void ReleaseSpearAfterDeath()
    {
        if (spear == null) return;

        spear.transform.SetParent(null);
        spear.GetComponent<Rigidbody2D>().isKinematic = false;
        spear.GetComponent<Rigidbody2D>().velocity    = r_arm_part.GetComponent<Rigidbody2D>().velocity;
        Destroy(spear, 6f);
    }

    /// <summary>
    /// Public entry that creates the projectile. The force is always 6 × 852 = 5112 along a unit
    /// direction, so drag strength only decides whether a throw happens, not its speed.
    /// </summary>
    public void LaunchSimpleSpear()
    {
        if (power_arrow_activated)
        {
            LaunchPowerArrow();
        }
        else
        {
            spear.SetActive(false);
            spearInstance = Instantiate(spear_bullet, spear.transform.position, spear.transform.rotation);
            spearInstance.GetComponent<ArrowControllerD>().CollideWithEnemyImmediately();

            force = directionVector * 6f * 852f;

            spearInstance.GetComponent<Rigidbody2D>().AddForce(force);

            player_weapon_controller.PlayLaunchingArrowSound();
            Player_statistics.arrows_count++;

            // Re-enables throwing 0.1 s before the throw clip ends.
            Invoke("ShowSpear", spear_throw_anim.length - 0.1f);
            // Resets both hold timers after a normal throw, so partial hold progress is cleared
            // too.
            DeactivatePowerArrow2();
        }

    }

    /// <summary>
    /// A dead player never regains the spear. While frozen, throwing is unlocked but the spear
    /// model stays hidden until ShowSpearAfterFreeze.
    /// </summary>
    private void ShowSpear()
    {
        if (is_Dead) return;

        can_throw_spear = true;

        if (player_weapon_controller.is_frozen)
        {
            spear_was_not_shown = true;
            return;
        }

        spear.SetActive(true);
    }

    public void ShowSpearAfterFreeze()
    {
        if (spear_was_not_shown)
        {
            spear_was_not_shown = false;
            spear.SetActive(true);
        }
    }

    /// <summary>
    /// The release is delayed by a random 0.1–0.3 s. A pending ShowSpear still fires but returns
    /// because is_Dead is set.
    /// </summary>
    public void KillPlayer()
    {
        is_Dead = true;
        CancelInvoke("FindAngleAndPower");
        CancelInvoke("LaunchingArrow");
        Invoke("ReleaseSpearAfterDeath", UnityEngine.Random.Range(0.1f, 0.3f) );
    }

    #region PowerArrow

    private void LaunchPowerArrow()
    {
        spear.SetActive(false);
        spearInstance = Instantiate(power_bullet, spear.transform.position, spear.transform.rotation);

        force = directionVector * 6f * 852f;

        spearInstance.GetComponent<Rigidbody2D>().AddForce(force);

        if (GlobalVariables.sound) AudioSource.PlayClipAtPoint(power_arrow_sound, Vector3.zero);

        Player_statistics.arrows_count++;

        DeactivatePowerArrow();
        Invoke("ShowSpear", spear_throw_anim.length - 0.1f);
    }

    /// <summary>
    /// Two-stage countdown by Time.deltaTime per call, for spear ids 10 and 11 only. With base 1
    /// and second 0.5, the power shot arms after about 1.5 s of holding. Progress carries across
    /// drags until a throw resets it.
    /// </summary>
    public void PowerArrorTimer()
    {
        if (power_arrow_activated) return;

        if (PlayerInventory.current_spear_id < 10 || PlayerInventory.current_spear_id > 11) return;

        if (current_arrow_holding_time > 0)
        {
            current_arrow_holding_time -= Time.deltaTime;
        }
        else
        {
            StartPowerArrow();
        }
    }

    void StartPowerArrow()
    {
        if (second_current_arrow_holding_time > 0)
        {
            second_current_arrow_holding_time -= Time.deltaTime;
        }
        else
        {
            SetPowerArrow();
        }
    }

    /// <summary>
    /// Starts the arming effect only if it is not already running.
    /// </summary>
    void SetPowerArrow()
    {
        power_arrow_activated = true;
        if (!power_arrow_activate_effect.isPlaying) power_arrow_activate_effect.Play();
    }

    /// <summary>
    /// Unlike DeactivatePowerArrow2, does nothing unless the power shot is armed.
    /// </summary>
    private void DeactivatePowerArrow()
    {
        if (!power_arrow_activated) return;

        power_arrow_activated = false;
        current_arrow_holding_time = base_arrow_holding_time;
        second_current_arrow_holding_time = second_base_arrow_holding_time;
    }

    private void DeactivatePowerArrow2()
    {
        power_arrow_activated = false;
        current_arrow_holding_time = base_arrow_holding_time;
        second_current_arrow_holding_time = second_base_arrow_holding_time;
    }

    /// <summary>
    /// Only an armed shot has a playing effect to stop.
    /// </summary>
    private void DeactivatePowerEffects()
    {
        if (!power_arrow_activated) return;
        power_arrow_activate_effect.Stop();
    }

    /// <summary>
    /// Uses the same id check as PowerArrorTimer, so the effect is only used for ids 10 and 11,
    /// where it exists. Loads the power prefab and the effect by id and parents the effect at the
    /// arrow's origin. The sound path is fixed at PAS_1 for every id.
    /// </summary>
    private void LoadPowerArrowEffect()
    {
        if (PlayerInventory.current_spear_id < 10 || PlayerInventory.current_spear_id > 11) return;
        power_bullet = Resources.Load<GameObject>("Prefabs/Spears/PowerSpears/p_spear_" + PlayerInventory.current_spear_id);

        power_arrow_activate_effect = Instantiate(Resources.Load<ParticleSystem>("Prefabs/Spears/Effects/PAAE_" + PlayerInventory.current_spear_id), arrow.transform);
        power_arrow_activate_effect.transform.localPosition = Vector2.zero;

        power_arrow_sound = Resources.Load<AudioClip>("Prefabs/PowerArrowEffects/Sounds/PAS_" + 1);
    }

    #endregion
}
