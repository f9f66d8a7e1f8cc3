/*
 * Tracks the coins earned during one game scene and shows them in a UI text. The count is held as
 * money_count plus a negative random money_count_offset, so the shown value starts at zero.
 * AddCoins raises money_count and refreshes the label. SaveCoinsCount, DoubleCoins and GiveReward
 * move earnings into the static PlayerInventory total and write it to PlayerPrefs. Weapon and
 * arrow calls are passed straight on to PlayerWeapons, and the static instance is set in Awake so
 * other scripts can reach it from their Start onward.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameInventoryPanel : MonoBehaviour {

    [Header("Coins count")]
    public Text money_count_text;

    public PlayerWeapons player_weapons;

    public int money_count;
    public int money_count_offset;

    public static GameInventoryPanel instance { get; private set; }
    // Use this for initialization

    void Awake()
    {
        instance = this;
    }

    void Start () {
        LoadInventory();
        Debug.Log("======================== LOAD scene 0 =========================");
    }

    private void LoadInventory()
    {
        // Integer Random.Range excludes the upper bound, so the offset is -100 to -11; e.g. offset
        // -40 sets money_count to 40 and the label to 40 + -40 = 0.
        money_count_offset = Random.Range(-100, -10);
        money_count = -money_count_offset;

        // A negative saved total is clamped to zero both in memory and in PlayerPrefs.
        if (PlayerInventory.money_count < 0)
        {
            PlayerInventory.money_count = 0;
            PlayerPrefs.SetInt("money_count", 0);
        }

        money_count_text.text = string.Empty + (money_count + money_count_offset);
    }

    // Update inventory in game
    public void UpdateInventory()
    {
        money_count_text.text = string.Empty + (money_count + money_count_offset);
    }

    public void AddCoins(int count)
    {
        FloatingTextController.FloatingMoneyText("+"+count);
        money_count += count;
        UpdateInventory();
    }

    public void SaveInventory()
    {
        SaveCoinsCount();
        player_weapons.SaveWeapons();
    }

    public void SaveCoinsCount()
    {
        // Earned coins are money_count + money_count_offset; nothing is added or written when zero
        // were earned.
        if (money_count + money_count_offset != 0)
        {
            PlayerInventory.money_count += money_count + money_count_offset;
            PlayerPrefs.SetInt("money_count", PlayerInventory.money_count);
        }
    }

    public void SpendArrow(int arrow_id)
    {
        player_weapons.SpendArrow(arrow_id);
    }

    public void AddBonusArrowsFromHelmet()
    {
        player_weapons.AddBonusArrowsFromHelmet();
    }

    public void AddBonusArrows()
    {
        player_weapons.AddBonusArrows();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void DoubleCoins()
    {
        // e.g. offset -40 and money_count 70: the 30 earned coins go to the statistics and to the
        // saved total, then money_count becomes 100, so the earned value now reads 60; the label
        // is not refreshed here.
        Player_statistics.AddTotalMoney(instance.money_count + instance.money_count_offset);

        PlayerInventory.money_count += money_count + money_count_offset;
        PlayerPrefs.SetInt("money_count", PlayerInventory.money_count);

        money_count += money_count + money_count_offset;
    }

    public void GiveReward(int count)
    {
        Player_statistics.AddTotalMoney(count);

        PlayerInventory.money_count += count;
        PlayerPrefs.SetInt("money_count", PlayerInventory.money_count);

        // Unlike AddCoins, this shows no floating text and does not refresh the label.
        money_count += count;
    }
}
