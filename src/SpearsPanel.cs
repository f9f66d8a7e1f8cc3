/*
 * Runs the spear shop. Each slot GameObject is read by child index: child 3 is the buy block with
 * its price label, and child 4 is the equip button. Start fills in prices and shows buy or equip
 * per the PlayerInventory.spears flags. It then equips the saved spear again and applies
 * best-score locks. Buying spends money, saves ownership and equips at once. Equipping tints the
 * slot, restores the previous one, saves current_spear_id and respawns the spear through
 * EquipOnPlayer.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpearsPanel : MonoBehaviour {

    public EquipOnPlayer equip_on_player;



    public GameObject[] slots;

    public int[] prices;


    [Header("Kills_lock")]
    public GameObject[] lock_bestscore_slots;
    public int[] target_bestscore_values;


    [Header("Sounds")]
    public AudioClip buy_sound;
    public AudioClip button_click_sound;




    void Start () {
		SetCostText ();

		CheckEquipment ();

		EquipSpear (PlayerInventory.current_spear_id);

		CheckLock_kills ();
	}

	void SetCostText () {
		for (int i = 0; i < prices.Length; i++) {
			// prices and slots share indices, so slots needs at least prices.Length entries.
			slots [i].transform.GetChild (3).transform.GetChild (1).GetComponent <Text>().text = "" + prices [i];
		}
	}



//	called in Start()

	void CheckEquipment () {
		// shows that player haven't bought this weapon
		for (int i = 0; i < PlayerInventory.spears.Count; i++) {
			if (PlayerInventory.spears [i] == 1) {	// means that she's in inv
				slots [i].transform.GetChild (3).gameObject.SetActive (false);

				EquipButton (i, true);
			} else {
				slots [i].transform.GetChild (3).gameObject.SetActive (true);

				EquipButton (i, false);
			}
		}
	}







	public void Buy (Button button) {

		// The id is whatever follows the first five characters of the button's parent name; for
		// example, "slot_12" yields 12. A non-numeric remainder throws.
		int id = int.Parse (button.transform.parent.name.Substring (5));

		if (PlayerInventory.money_count >= prices [id]) {
			BuySpear (id);
		}
	}

	//	called Buy()
	void BuySpear (int id) {

		if (GlobalVariables.sound == true) {
			AudioSource.PlayClipAtPoint (buy_sound, Vector2.zero);
		}
	
		PlayerInventory.money_count -= prices [id];
		PlayerInventory.spears [id] = 1;
		PlayerPrefs.SetInt ("spear_" + id, 1);

		slots [id].transform.GetChild (3).gameObject.SetActive (false);

		EquipButton (id, true);

		ShopInventoryPanel.instance.UpdateInventory();

		// equip spear immediately
		EquipSpear (id);
        // SpawnSpear runs twice on a purchase, because EquipSpear has already called it.
        equip_on_player.SpawnSpear();
	}










	public void EquipSpear (int id) {
		EquipButton (id, false);


		slots [id].GetComponent <Image>().color = new Color32 (189, 255, 195, 255);


		// The previous slot is restored only when a different spear is chosen, so on Start the
		// saved spear keeps its highlight and hidden button.
		if (id != PlayerInventory.current_spear_id) {
			slots [PlayerInventory.current_spear_id].GetComponent <Image>().color = Color.white;

			EquipButton (PlayerInventory.current_spear_id, true);
		}

		PlayerInventory.current_spear_id = id;
		PlayerPrefs.SetInt ("current_spear_id", id);

		equip_on_player.SpawnSpear ();
	}	


	/// <summary>
	/// Unlike the int overload, this always resets the previous slot and also plays the click
	/// sound.
	/// </summary>
	public void EquipSpear (Button button) {
		int current_id = PlayerInventory.current_spear_id;
		int id = int.Parse (button.transform.parent.name.Substring (5));
	

		EquipButton (id, false);


		//	change slot color
		slots [id].GetComponent <Image>().color = new Color32 (189, 255, 195, 255);


		//	change color and activate button back on previous item
		slots [current_id].GetComponent <Image>().color = Color.white;

		EquipButton (current_id, true);	
		


		PlayerInventory.current_spear_id = id;
		PlayerPrefs.SetInt ("current_spear_id", id);



		// equip immediately
		equip_on_player.SpawnSpear ();


		if (GlobalVariables.sound == true) {
			AudioSource.PlayClipAtPoint (button_click_sound, Vector2.zero);
		}
	}















	void CheckLock_kills () {
		for (int i = 0; i < target_bestscore_values.Length; i++) {
			// A slot unlocks once the best score reaches its target; for example, target 50 with
			// best 50 unlocks.
			if (Player_statistics.best_score >= target_bestscore_values [i]) {
				UnLock_best_score (i);
            } else {
				Lock_best_score (i);
            }
		}
	}	

	void Lock_best_score (int id) {
		// Children 6 and 5 form the lock overlay, and child 5 shows progress such as "Best score:
		// 30/50". Children 2 and 3 are hidden while the slot is locked.
		lock_bestscore_slots [id].transform.GetChild (6).gameObject.SetActive (true);
		lock_bestscore_slots [id].transform.GetChild (5).gameObject.SetActive (true);

		lock_bestscore_slots [id].transform.GetChild (5).GetComponent <Text>().text = "Best score: " + Player_statistics.best_score + "/" + target_bestscore_values [id];


		lock_bestscore_slots [id].transform.GetChild (2).gameObject.SetActive (false);
		lock_bestscore_slots [id].transform.GetChild (3).gameObject.SetActive (false);
	}

	void UnLock_best_score (int id) {
		// Unlocking only hides the overlay and leaves children 2 and 3 as they are.
		lock_bestscore_slots [id].transform.GetChild (6).gameObject.SetActive (false);
		lock_bestscore_slots [id].transform.GetChild (5).gameObject.SetActive (false);
	}








	void EquipButton (int id, bool value) {
		// Instead of deactivating the GameObject, this toggles the image, the Button component and
		// the label, so the button keeps its place in the layout but cannot be seen or clicked.
		GameObject button_go = slots [id].transform.GetChild (4).gameObject;

		button_go.GetComponent <Image>().enabled = value;
		button_go.GetComponent <Button>().enabled = value;
		button_go.transform.GetChild (0).GetComponent <Text>().enabled = value;
	}
}
