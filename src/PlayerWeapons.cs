/*
 * Sets up second-weapon state at scene start. The weapon panels are mirrored when
 * GlobalVariables.player_potision is false. A second-weapon value of 1 flags the spear and 2 flags
 * the shuriken, and either one shows the hand object until DisableHend has stored "Hand" = 1.
 * Helmet id 17 calls AddBonusArrowsFromHelmet. SpendArrow lowers bonus_arrow_count only under that
 * helmet.
 */
using UnityEngine;

public class PlayerWeapons : MonoBehaviour
{

	public Sprite[] icons_of_all_weapons;
	private int weapon_id;

	public RectTransform WeaponsPanel;
	public RectTransform Weapons_slots_canvas;

	private int bonus_arrow_count;


	public bool player_have_spear;
	public bool player_have_shuriken;

	public GameObject hand;
	public bool hand_is_active;

	void Start ()
	{
		if(GlobalVariables.player_potision == false)
		{

			// An x scale of -1 mirrors both panels horizontally.
			WeaponsPanel.localScale = new Vector2 (-1, 1);
			Weapons_slots_canvas.localScale = new Vector2 (-1, 1);
		}

		LoadWeaponsFromPlayerInventory ();
	}

	public void DisableHend()
	{
		// Storing 1 keeps the hand hidden on every later load.
		PlayerPrefs.SetInt ("Hand", 1);
		hand.SetActive (false);
	}

	void LoadWeaponsFromPlayerInventory()
	{
		bool has_second_weapon = false;


		/*------------------------------------ Damage weapons ----------------------------------------*/

		if(PlayerInventory.player_second_weapon == 1)//Spear
		{
			player_have_spear = true;
			has_second_weapon = true;

			// PlayerPrefs.GetInt returns 0 for a missing key, so the hand shows until DisableHend
			// has run once.
			if (PlayerPrefs.GetInt ("Hand") == 0) 
			{
				hand.SetActive (true);
				hand_is_active = true;
			}
		}

		else if(PlayerInventory.player_second_weapon == 2)//Shuriken
		{
			player_have_shuriken = true;
			has_second_weapon = true;

			if (PlayerPrefs.GetInt ("Hand") == 0) 
			{
				hand.SetActive (true);
				hand_is_active = true;
			}
		}
		/*--------------------------------------- END ------------------------------------------------*/


		/*------------------------------------ Arrows ------------------------------------------------*/
		if(PlayerInventory.current_helmet_id == 17)//Spy helmet
		{
			AddBonusArrowsFromHelmet ();
		}

		/*--------------------------------------- END ------------------------------------------------*/

		if (has_second_weapon == false)
			return;
	}
		
	public void AddBonusArrowsFromHelmet()
	{
	}
	public void AddBonusArrows()
	{
	}

	public void SpendArrow(int arrow_id)
	{
		// Slot 0 never spends arrows.
		if (CurrentWeapon.instance.current_weapon_slot == 0)
			return;

		// Only arrow id 4 under helmet 17 counts, and the count never goes below zero.
		if (PlayerInventory.current_helmet_id == 17 && bonus_arrow_count > 0 && arrow_id == 4)
			bonus_arrow_count--;
	}

	public void SaveWeapons()
	{
	}
}
