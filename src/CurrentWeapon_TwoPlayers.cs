/*
 * Per-player component for two-player mode. It holds arrow-effect tuning (fire, freezing and
 * poison durations and damage rates), the current weapon id and slot, and links to that player's
 * weapon controller, weapon set and first-weapon animator.
 */
using UnityEngine;

public class CurrentWeapon_TwoPlayers : MonoBehaviour
{
    public PlayerWeaponController_TwoPlayers player_weapon_controller;
    public PlayerWeapons_TwoPlayers player_weapons;

    [Header("Weapon parameters")]
    public float fire_damage_per_second;
    public float fire_damage_duration;

    public float freezing_duration;

    public float poison_damage_per_second;
    public float poison_damage_duration;

    [Header("Current Weapon ID")]
    public int current_weapon_id;
    public int current_weapon_slot;

    public Animator weapon_1_anim;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void ChangeCurrentWeapon(int id, int slot_id)
    {
        
    }

    public void Reset_Weapon_1_anim()
    {

    }

    void SwitchArrowEffects(int effect_id)
    {

    }

    public void SetArrowEffect()
    {

    }

    public void SpendArrow()
    {

    }
}
