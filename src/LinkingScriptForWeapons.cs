/*
 * Sets itself as the static instance in Awake and lets newly created players hand their
 * PlayerWeaponController_TwoPlayers to the matching CurrentWeapon_TwoPlayers, 1 or 2, so each
 * weapon display acts on the live player; it also exposes each player's energy shield object and
 * component.
 */
using UnityEngine;
using UnityEngine.UI;

public class LinkingScriptForWeapons : MonoBehaviour {

    public CurrentWeapon_TwoPlayers CurrentWeapon_TwoPlayers_1;
    public CurrentWeapon_TwoPlayers CurrentWeapon_TwoPlayers_2;

	[Header ("Skills")]
	
	public GameObject player_1_energy_shield_obj;
	public EnergyShield_TwoPlayers player_1_energy_shield;

	public GameObject player_2_energy_shield_obj;
	public EnergyShield_TwoPlayers player_2_energy_shield;

	
	public static LinkingScriptForWeapons instance { get; private set;}

	private void Awake () {

		instance = this;
	}


    public void Linking_With_CurrentWeapon_1 (PlayerWeaponController_TwoPlayers player_weapon_controller) {

        CurrentWeapon_TwoPlayers_1.player_weapon_controller = player_weapon_controller;
    }

    public void Linking_With_CurrentWeapon_2 (PlayerWeaponController_TwoPlayers player_weapon_controller) {

        CurrentWeapon_TwoPlayers_2.player_weapon_controller = player_weapon_controller;
    }


	
}
