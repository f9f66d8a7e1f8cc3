/*
 * Runs at startup. It keeps the screen awake, reads the saved coin total and item ownership flags
 * from PlayerPrefs into the static PlayerInventory, then initializes the statistics and
 * floating-text helpers. Owned items are read as one int per slot and appended in id order, so a
 * list index equals the item id.
 */
using UnityEngine;

public class LoadInventory : MonoBehaviour {

    public bool DeleteAllPlayerPrefs;
    
    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        LoadPlayerGoods();
        Player_statistics.Initialize();
        FloatingTextController.Initialize();
    }

    /// <summary>
    /// Загрузить товары которые есть у игрока
    /// </summary>
    private void LoadPlayerGoods()
    {
        PlayerInventory.money_count = PlayerPrefs.GetInt("money_count");

        // The "bonus" key marks a one-time grant: on the first run without it, 5000 coins are
        // added only if helmet_17 is already stored as 1.
        if (!PlayerPrefs.HasKey("bonus"))
        {
            PlayerPrefs.SetInt("bonus", 1);
            if (PlayerPrefs.HasKey("helmet_17") && PlayerPrefs.GetInt("helmet_17") == 1)
            {
                PlayerInventory.money_count += 5000;
                PlayerPrefs.SetInt("money_count", PlayerInventory.money_count);
            }
        }

        // Helmet Section
        PlayerInventory.current_helmet_id = PlayerPrefs.GetInt("current_helmet_id");
        // Helmet 0 is forced to owned before reading, so slot 0 of the 36-entry list (ids 0 to 35)
        // is always 1.
        PlayerPrefs.SetInt("helmet_0", 1);
        for (int i = 0; i <= 35; i++)
        {
            PlayerInventory.helmets.Add(PlayerPrefs.GetInt("helmet_" + i));
        }

        // Spear Section
        PlayerInventory.current_spear_id = PlayerPrefs.GetInt("current_spear_id");
        // Spears 0 and 12 are always marked owned before the 15 flags, ids 0 to 14, are read.
        PlayerPrefs.SetInt("spear_0", 1);
        PlayerPrefs.SetInt("spear_12", 1);
        for (int i = 0; i <= 14; i++)
        {
            PlayerInventory.spears.Add(PlayerPrefs.GetInt("spear_" + i));
        }

        // Protective skill Section
        if (!PlayerPrefs.HasKey("current_protective_skill"))
        {
            // With no saved key, the current protective skill defaults to -1 instead of GetInt's
            // 0; six skill flags, ids 0 to 5, follow.
            PlayerPrefs.SetInt("current_protective_skill", -1);
        }
        PlayerInventory.current_protective_skill = PlayerPrefs.GetInt("current_protective_skill");
        for (int i = 0; i <= 5; i++)
        {
            PlayerInventory.protective_skills.Add(PlayerPrefs.GetInt("protective_skill_" + i));
        }

    }
}
