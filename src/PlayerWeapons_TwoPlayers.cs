/*
 * Reads the chosen second weapon from PlayerInventory at Start: 1 grants a spear, 2 a shuriken,
 * and any other value neither; the flags are set here and never cleared.
 */
using UnityEngine;

public class PlayerWeapons_TwoPlayers : MonoBehaviour
{
    int weapon_id;

    public bool player_have_spear;
    public bool player_have_shuriken;

    void Start()
    {
        LoadWeaponsFromPlayerInventory();
    }

    void LoadWeaponsFromPlayerInventory()
    {
        if (PlayerInventory.player_second_weapon == 1)
        {
            player_have_spear = true;
        }
        else if (PlayerInventory.player_second_weapon == 2)
        {
            player_have_shuriken = true;
        }
    }

    public void SpendArrow(int arrow_id)
    {

    }
}
