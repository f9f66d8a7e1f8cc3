/*
 * Runs the helmet shop panel, where each slot GameObject is indexed by helmet id and read by child
 * position. Child 3 holds the price (its child 1 is the cost Text), child 4 is the equip button,
 * and children 5 and 6 form the lock overlay. Start syncs the owned state, checks that the saved
 * helmet is still owned, writes prices and applies three unlock rules (apples, best score,
 * headshots). Buying debits coins, marks the helmet owned in PlayerInventory and PlayerPrefs,
 * refreshes the coin label through ShopInventoryPanel, then equips it. Equipping stores
 * current_helmet_id and asks EquipOnPlayer to respawn the hat.
 */
using UnityEngine;
using UnityEngine.UI;
public class HelmetsPanel : MonoBehaviour 
{
	public EquipOnPlayer equip_on_player;
	/// <summary>
	/// slots, helmets_cost and PlayerInventory.helmets are parallel by helmet id.
	/// </summary>
	public GameObject[] slots;

	public int[] helmets_cost;

	//APPLES
	[Header("Apples_lock")]
	public GameObject[] lock_apples_slots;
	public int[] target_apples_values;

	//Bestscore
	[Header("Kills_lock")]
	public GameObject[] lock_bestscore_slots;
	public int[] target_bestscore_values;

	//Headshots
	[Header("Headshots_lock")]
	public GameObject[] lock_headshots_slots;
	public int[] target_headshots_values;

	[Header("Sounds")]
	public AudioClip buy_sound;
	public AudioClip button_click_sound;

	void Start ()
	{
		CheckEquipment ();
		CheckEquipHelmet (PlayerInventory.current_helmet_id);

		SetCostText ();

		CheckLock_apples ();
		CheckLock_kills ();
		CheckLock_headshots ();
	}

	void SetCostText ()
	{
		// The loop runs to helmets_cost.Length, so slots must have at least that many entries.
		for (int i = 0; i < helmets_cost.Length; i++)
			slots [i].transform.GetChild (3).transform.GetChild(1).GetComponent<Text> ().text = "" + helmets_cost [i];
	}

	void CheckEquipment ()
	{
		for (int i = 0; i < PlayerInventory.helmets.Count; i++)
		{
			// An owned helmet swaps its price group (child 3) for the equip button (child 4), and
			// an unowned one shows the reverse.
			if (PlayerInventory.helmets [i] == 1) 
			{
				slots [i].transform.GetChild (3).gameObject.SetActive (false);
				slots [i].transform.GetChild (4).gameObject.SetActive (true);
			} 
			else 
			{
				slots [i].transform.GetChild (3).gameObject.SetActive (true);
				slots [i].transform.GetChild (4).gameObject.SetActive (false);
			}
		}
	}
		
	public void Buy (Button button)
	{
		// The id is the part of the button parent's name after its first five characters, e.g. a
		// name like "xxxxx12" gives 12. A non-numeric remainder makes int.Parse throw.
		int buy_id = int.Parse (button.transform.parent.name.Substring (5));
		// The check uses >=, so an exact balance still buys and leaves 0 coins.
		if (PlayerInventory.money_count >= helmets_cost [buy_id])
			BuyHelmet (buy_id);
		else
			return;
	}

	private void BuyHelmet (int id)
	{
		if (GlobalVariables.sound)
			AudioSource.PlayClipAtPoint (buy_sound, Vector3.zero);

		// Coins are only persisted through UpdateInventory below, which calls SaveInventory. The
		// owned flag is written here under "helmet_" + id.
		PlayerInventory.money_count -= helmets_cost [id];
		PlayerInventory.helmets [id] = 1;
		PlayerPrefs.SetInt ("helmet_" + id, 1);

		slots [id].transform.GetChild (3).gameObject.SetActive (false);
		slots [id].transform.GetChild (4).gameObject.SetActive (true);

		ShopInventoryPanel.instance.UpdateInventory ();	

		EquipHelmet (id);
	}

	public void EquipHelmet (int id)
	{
		Debug.Log ("EquipHelmet");
		// For an unowned helmet nothing is stored, and the current hat is simply respawned.
		if (PlayerInventory.helmets [id] == 0) 
		{
			equip_on_player.SpawnHat ();
			return;
		}

		CheckEquipButtons (id);

		PlayerInventory.current_helmet_id = id;
		PlayerPrefs.SetInt ("current_helmet_id", id);

		equip_on_player.SpawnHat ();
	}

	/// <summary>
	/// Same steps as the int overload, but the id comes from the button's parent name and a click
	/// sound is played.
	/// </summary>
	public void EquipHelmet (Button button)
	{
		int id = int.Parse (button.transform.parent.name.Substring (5));

		if (PlayerInventory.helmets [id] == 0) 
		{
			equip_on_player.SpawnHat ();
			return;
		}

		CheckEquipButtons (id);

		PlayerInventory.current_helmet_id = id;
		PlayerPrefs.SetInt ("current_helmet_id", id);

		equip_on_player.SpawnHat ();

		if (GlobalVariables.sound)
			AudioSource.PlayClipAtPoint (button_click_sound, Vector3.zero);
	}

	/// <summary>
	/// Tints the equipped slot green (189,255,195) and hides its equip button. Every other owned
	/// slot gets its button back and a white tint, and unowned slots are left untouched.
	/// PlayerInventory.helmets must be at least as long as slots.
	/// </summary>
	void CheckEquipButtons (int id)
	{
		for (int i = 0; i < slots.Length; i++) 
		{
			if (i == id)
			{
				slots [id].transform.GetChild (4).gameObject.SetActive (false);
				slots [id].GetComponent<Image> ().color = new Color32 (189, 255, 195, 255);
				continue;
			}

			if (PlayerInventory.helmets[i] == 1)
			{
				slots [i].transform.GetChild (4).gameObject.SetActive (true);
				slots [i].GetComponent<Image> ().color = Color.white;
			}
		}
	}

	/// <summary>
	/// At Start, a saved helmet that is no longer owned falls back to id 0, which is both persisted
	/// and respawned. An owned one goes through EquipHelmet.
	/// </summary>
	void CheckEquipHelmet (int id)
	{
		if (PlayerInventory.helmets [id] == 0) 
		{
			CheckEquipButtons (0);

			PlayerInventory.current_helmet_id = 0;
			PlayerPrefs.SetInt ("current_helmet_id", 0);
			equip_on_player.SpawnHat ();
		} 
		else
			EquipHelmet (id);
	}

	void CheckLock_apples ()
	{
		for (int i = 0; i < target_apples_values.Length; i++)
		{
			// E.g. a target of 50 with 49 apples locks the slot and shows "Hit 49/50", and at 50
			// it unlocks.
			if(Player_statistics.total_apples_count >= target_apples_values[i])
				UnLock_apples (i);
			else
				Lock_apples (i);
		}
	}

	/// <summary>
	/// Locking shows the overlay and progress text and hides children 2 and 3. Unlocking only hides
	/// children 5 and 6.
	/// </summary>
	void Lock_apples (int id)
	{
		lock_apples_slots [id].transform.GetChild (6).gameObject.SetActive (true);
		lock_apples_slots [id].transform.GetChild (5).gameObject.SetActive (true);
		lock_apples_slots [id].transform.GetChild (5).GetComponent<Text> ().text = "Hit " + Player_statistics.total_apples_count + "/" + target_apples_values [id];
		lock_apples_slots [id].transform.GetChild (2).gameObject.SetActive (false);
		lock_apples_slots [id].transform.GetChild (3).gameObject.SetActive (false);
	}
		
	void UnLock_apples (int id)
	{
		lock_apples_slots [id].transform.GetChild (6).gameObject.SetActive (false);
		lock_apples_slots [id].transform.GetChild (5).gameObject.SetActive (false);
	}

	void CheckLock_kills ()
	{
		for (int i = 0; i < target_bestscore_values.Length; i++)
		{
			if (Player_statistics.best_score >= target_bestscore_values [i])
				UnLock_best_score (i);
			
			else if(i == 0 || i == 1 || i == 2)
			{
				if (PlayerInventory.helmets [i+2] == 1) 
				{
					UnLock_best_score (i);
					Debug.Log ("ok i = " + i);
				}
				else
					Lock_best_score (i);
			}

				
			else
				Lock_best_score (i);
		}
	}

	void Lock_best_score (int id)
	{
		lock_bestscore_slots [id].transform.GetChild (6).gameObject.SetActive (true);
		lock_bestscore_slots [id].transform.GetChild (5).gameObject.SetActive (true);
		lock_bestscore_slots [id].transform.GetChild (5).GetComponent<Text> ().text = "Best score: " + Player_statistics.best_score + "/" + target_bestscore_values [id];
		lock_bestscore_slots[id].transform.GetChild (2).gameObject.SetActive (false);
		lock_bestscore_slots[id].transform.GetChild (3).gameObject.SetActive (false);
	}

	void UnLock_best_score (int id)
	{
		lock_bestscore_slots [id].transform.GetChild (6).gameObject.SetActive (false);
		lock_bestscore_slots [id].transform.GetChild (5).gameObject.SetActive (false);
	}

	void CheckLock_headshots ()
	{
		for (int i = 0; i < target_headshots_values.Length; i++)
		{
			// Same threshold rule as apples, measured against the total headshot count.
			if(Player_statistics.total_headshots_count >= target_headshots_values[i])
				UnLock_headshotss (i);
			else
				Lock_headshots (i);
		}
	}

	void Lock_headshots (int id)
	{
		lock_headshots_slots [id].transform.GetChild (6).gameObject.SetActive (true);
		lock_headshots_slots [id].transform.GetChild (5).gameObject.SetActive (true);
		lock_headshots_slots [id].transform.GetChild (5).GetComponent<Text> ().text = "Make " + Player_statistics.total_headshots_count + "/" + target_headshots_values [id];
		lock_headshots_slots [id].transform.GetChild (2).gameObject.SetActive (false);
		lock_headshots_slots [id].transform.GetChild (3).gameObject.SetActive (false);
	}

	void UnLock_headshotss (int id)
	{
		lock_headshots_slots [id].transform.GetChild (6).gameObject.SetActive (false);
		lock_headshots_slots [id].transform.GetChild (5).gameObject.SetActive (false);
	}
}
