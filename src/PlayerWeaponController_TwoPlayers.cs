/*
 * Routes one player's touch input to the spear-aiming component on the same object, and tracks
 * whether that player is aiming, dead or frozen. On wake it takes its weapon set from the shared
 * LinkingScriptForWeapons registry, picking the player-1 or player-2 slots by player_number, and
 * registers itself and its shield there before initialising aiming. A throw happens only when
 * TouchStart has set the aiming flag before TouchEnd arrives.
 */
using UnityEngine;

public class PlayerWeaponController_TwoPlayers : MonoBehaviour
{
    public int player_number;
    private PlayerWeapons_TwoPlayers player_weapons;
    public AudioClip[] launching_arrow_sound;
    public Animator anim;
    public AnimationClip spear_to_bow_anim;
    public bool is_Dead = false;
    private bool isAiming = false;
    private Vector2 pos1,pos2;
    private PlayerAimingSpear_TwoPlayers player_aiming_spear;
    private bool first_weapon_was_saved = false;
    private bool can_change_weapon_type = true;

    public Transform body,head;
    public GameObject bow, arrow, spear, shuriken;

    [Header("Arrow effects")]
    public GameObject[] arrow_effects;
    public SpriteRenderer R_arm_spr_rnd;

    bool qqq;
    [Header("Skills")]
    public EnergyShield_TwoPlayers energy_shield;
    public bool is_frozen = false;


    private Vector3 touch_pos;


    void Awake()
    {
        player_aiming_spear = GetComponent<PlayerAimingSpear_TwoPlayers>();
        // Any value other than 1 uses the player-2 slots.
        if(player_number==1)
        {
            player_weapons = LinkingScriptForWeapons.instance.CurrentWeapon_TwoPlayers_1.player_weapons;
            LinkingScriptForWeapons.instance.Linking_With_CurrentWeapon_1(this);
            LinkingScriptForWeapons.instance.player_1_energy_shield = this.energy_shield;
            LinkingScriptForWeapons.instance.player_1_energy_shield_obj = energy_shield.gameObject;
        }
        else
        {
            player_weapons = LinkingScriptForWeapons.instance.CurrentWeapon_TwoPlayers_2.player_weapons;
            LinkingScriptForWeapons.instance.Linking_With_CurrentWeapon_2(this);
            LinkingScriptForWeapons.instance.player_2_energy_shield = this.energy_shield;
            LinkingScriptForWeapons.instance.player_2_energy_shield_obj = energy_shield.gameObject;
        }

        player_aiming_spear.Init();
    }

    public void TouchStart()
    {
        // Only the start of a touch checks the pause flag; a launch still needs the aiming flag
        // that is set here.
        if (PauseGame.instance.isPaused || is_Dead || !can_change_weapon_type ||is_frozen)
            return;

        if (!isAiming)
        {
            isAiming = true;
        }
    }


  

    public void TouchMove(Vector2 pos1, Vector2 pos2)
    {
        if (is_Dead || !can_change_weapon_type || is_frozen)
            return;

        // Moves rotate and charge even when no aim was started, because isAiming is not checked
        // here.
        player_aiming_spear.RotateAimingBlog(pos1, pos2);
        player_aiming_spear.PowerArrorTimer();
    }

    public void TouchEnd()
    {
        if (is_Dead || !can_change_weapon_type || is_frozen)
            return;

        if (!isAiming)
            return;
        // The flag is cleared before launching, so a repeated end event cannot throw twice.
        isAiming = false;

        player_aiming_spear.LaunchSpear();


     
    }

    public void KillPlayer()
    {
        is_Dead = true;
        anim.enabled = false;
        player_aiming_spear.KillPlayer();
    }

    public void PlayLaunchingArrowSound()
    {
        if (GlobalVariables.sound)
            AudioSource.PlayClipAtPoint(launching_arrow_sound[Random.Range(0, launching_arrow_sound.Length)], Vector3.zero);
    }

    public void Freeze()
    {
        is_frozen = true;
        // After KillPlayer the animator is disabled, so freezing a dead player leaves it off
        // rather than setting its speed.
        if (anim.isActiveAndEnabled)
            anim.speed = 0;
    }

    public void UnFreeze()
    {
        is_frozen = false;
        if (anim.isActiveAndEnabled)
            anim.speed = 1;
        else
            anim.enabled = false;

        player_aiming_spear.ShowSpearAfterFreeze();
    }

    bool isFrozen()
    {
        return is_frozen;
    }


    /// <summary>
    /// This latch makes Deactivate run at most once per controller, however often the method is
    /// called.
    /// </summary>
    bool enegry_shield_is_deactivated = false;
    public void DeactivateEnergyShield()
    {
        if (!enegry_shield_is_deactivated)
        {
            enegry_shield_is_deactivated = true;
            energy_shield.Deactivate();
        }
    }
}
