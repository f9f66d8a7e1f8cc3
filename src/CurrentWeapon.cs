/*
 * Holds the player's weapon settings and weapon-related UI references, all assigned in the
 * inspector. It publishes itself through a static instance set in Awake, so other scripts read
 * these values from one place.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrentWeapon : MonoBehaviour {

	public static CurrentWeapon instance { get; private set; }

	[Header ("Weapon parameters")]
	public float fire_damage_per_second;
	public float fire_damage_duration;
	public float freezing_duration;
	public float poison_damage_per_second;
	public float poison_damage_duration;

	[Header ("Current Weapon ID")]
	public int current_weapon_id;
	public int current_weapon_slot;
	[Header ("Arrow effects")]
	public GameObject[] arrow_effects;
	public GameObject[] slot_select_imgs;
	public GameObject second_weapon_select_img;
	public PlayerWeaponController player_weapon_controller;
	public PlayerWeapons player_weapons;
	public Image second_weapon_slot_img;
	public Sprite arrow_img;
	private Sprite second_weapon_img;
	public GameObject second_weapon;
	public Animator weapon_1_anim;

	void Awake () {
		instance = this;
	}

	// Use this for initialization
	void Start () {

	}

	public void ChangeCurrentWeapon (int id, int slot_id) {
	}

	void SwitchArrowEffects (int effect_id) {
	}
}
