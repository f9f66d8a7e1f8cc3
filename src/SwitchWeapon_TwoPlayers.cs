/*
 * A UI handler that asks current_weapon, if set, to switch to weapon_id in slot_id.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchWeapon_TwoPlayers : MonoBehaviour {

	public int weapon_id;
	public int slot_id;

	public CurrentWeapon_TwoPlayers current_weapon;

	public void ChangehWeapon () {

		if (current_weapon != null)
			current_weapon.ChangeCurrentWeapon (weapon_id, slot_id);
	}
}
