using System.Collections.Generic;
using UnityEngine;

//Здесь хранятся данные о том какая броня и оружие на герое и какие нам принадлежат
public class PlayerInventory {

    public static int money_count;

    public static int current_helmet_id = 0;
    public static List<int> helmets = new List<int>();

    public static int current_spear_id = 0;
    public static List<int> spears = new List<int>();

    public static int player_second_weapon = 0;

    public static int current_protective_skill = 0;
    public static List<int> protective_skills = new List<int>();


}
