/*
 * Passes its configured weapon and slot ids to the CurrentWeapon singleton.
 */
using UnityEngine;

public class SwitchWeapon : MonoBehaviour 
{
	public int weapon_id;
	public int slot_id;

	public void ChangehWeapon()
	{
		CurrentWeapon.instance.ChangeCurrentWeapon (weapon_id, slot_id);
	}
}
