/*
 * Runs the protective-skill shop. Each skill shows a buy or an equip button depending on its
 * PlayerInventory.protective_skills flag. Buying spends money, sets and saves the flag and equips
 * the skill at once. Equipping highlights the slot, hides its equip button and restores the other
 * owned slots. It also saves current_protective_skill and tells EquipOnPlayer. On Start the saved
 * skill is equipped again if owned, which also plays the click sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillsPanel : MonoBehaviour
{
    public EquipOnPlayer equip_on_player;


    public Image[] slots_images;

    public Button[] buy_buttons_for_skills;
    public Button[] equip_buttons_for_skills;


    /// <summary>
    /// Indexed by skill id, in parallel with the button and slot arrays.
    /// </summary>
    public int[] skills_cost; // set from inspector

    [Header("Sounds")]
    public AudioClip buy_sound;
    public AudioClip button_click_sound;

    private void Start()
    {
        CheckEquipment();

        CheckEquipSkill(PlayerInventory.current_protective_skill);
    }


    //	called in Start()

    void CheckEquipment()
    {
        // The button arrays need at least as many entries as protective_skills. A flag value of 1
        // means owned.
        for (int i = 0; i < PlayerInventory.protective_skills.Count; i++)
        {
            if (PlayerInventory.protective_skills[i] == 1)
            {
                // means that she's in inv
                buy_buttons_for_skills[i].gameObject.SetActive(false);
                equip_buttons_for_skills[i].gameObject.SetActive(true);
            }
            else
            {
                buy_buttons_for_skills[i].gameObject.SetActive(true);
                equip_buttons_for_skills[i].gameObject.SetActive(false);
            }
        }
    }







    public void Buy(int id)
    {
        // Buying succeeds when money equals or exceeds the cost; otherwise nothing happens and no
        // sound plays.
        if (PlayerInventory.money_count >= skills_cost[id])
        {
            BuySkill(id);
        }
    }

    //	called from Buy(id)
    void BuySkill(int id)
    {
        if (GlobalVariables.sound)
        {
            AudioSource.PlayClipAtPoint(buy_sound, Vector2.zero);
        }

        PlayerInventory.money_count -= skills_cost[id];
        PlayerInventory.protective_skills[id] = 1;
        // Stored under the key "protective_skill_" plus the id, so ownership persists between
        // sessions.
        PlayerPrefs.SetInt("protective_skill_" + id, 1);

        buy_buttons_for_skills[id].gameObject.SetActive(false);
        equip_buttons_for_skills[id].gameObject.SetActive(true);


        ShopInventoryPanel.instance.UpdateInventory();

        // equip skill immediately
        EquipSkill(id);
    }







    public void EquipSkill(int id)
    {
        // Unowned skills are ignored, so nothing changes and no sound plays.
        if (PlayerInventory.protective_skills[id] == 0)
        {
            return;
        }

        CheckEquipButtons(id);

        PlayerInventory.current_protective_skill = id;
        PlayerPrefs.SetInt("current_protective_skill", id);

        equip_on_player.EquipSkill();


        if (GlobalVariables.sound)
        {
            AudioSource.PlayClipAtPoint(button_click_sound, Vector2.zero);
        }
    }

    //	called in EquipSkill(id)
    void CheckEquipButtons(int id)
    {
        // Unowned slots other than id are left alone, which keeps the equip buttons that
        // CheckEquipment hid.
        for (int i = 0; i < equip_buttons_for_skills.Length; i++)
        {
            if (i == id)
            {
                // hide button on the choosed slot
                equip_buttons_for_skills[id].gameObject.SetActive(false);
                // The equipped slot gets a pale green tint, and the other owned slots go back to
                // white.
                slots_images[id].color = new Color32(189, 255, 195, 255);
            }
            else if (PlayerInventory.protective_skills[i] == 1)
            {
                equip_buttons_for_skills[i].gameObject.SetActive(true);
                slots_images[i].color = Color.white;
            }
        }
    }






    /// <summary>
    /// An id of -1 means no skill is equipped; any other id indexes protective_skills directly, so
    /// it must be in range.
    /// </summary>
    void CheckEquipSkill(int id)
    {
        // if -1 return
        if (PlayerInventory.current_protective_skill == -1) return;

        if (PlayerInventory.protective_skills[id] != 0)
        {
            EquipSkill(id);
        }
    }
}
