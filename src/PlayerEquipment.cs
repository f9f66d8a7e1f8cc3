/*
 * Equips the single-player hero from PlayerInventory. Awake loads the current helmet prefab. Start
 * puts it on the head, sets the spear prefab and sprites, and applies helmet bonuses to
 * SingleGameController_1, PlayerHPD and AimTips. RemoveHelmet undoes the controller and trajectory
 * bonuses, and helmet id 0 means nothing is loaded or spawned.
 */
using UnityEngine;

public class PlayerEquipment : MonoBehaviour {

    public GameObject player_helmet;
    public Vector2 player_helmet_coords;
    public Transform player_head;

    [Header("Spears")]
    public Sprite[]  spears;
    public SpriteRenderer player_spear_spr_rnd;

    public Sprite[] spears_blade;
    public SpriteRenderer player_spears_blade_spr_rnd;

    public PlayerHPD player_hp;
    public PlayerAimingSpear player_aiming_spear;

    public static PlayerEquipment instance { get; private set; }
    // Use this for initialization
    void Awake()
    {
        if (PlayerInventory.current_helmet_id != 0)
        {
            // Helmet prefabs are loaded from Resources by id; the prefab's own position is kept as
            // the local offset on the head.
            player_helmet = Resources.Load<GameObject>("Prefabs/Helmets/Helmet_" + PlayerInventory.current_helmet_id);
            player_helmet_coords = player_helmet.transform.position;
        }
        
        instance = this;
    }

	void Start () {
        if (PlayerInventory.current_helmet_id != 0)
        {
            SpawnHat();
        }
        SpawnSpear();

        AddEquipmentBonus();
    }

    private void SpawnHat()
    {
        PutHatOnHead();
    }

    private void PutHatOnHead()
    {
        // The spawn position is replaced right away by the stored local position under
        // player_head.
        GameObject player_helmet_c = Instantiate(player_helmet, new Vector2(-20f, -20f), transform.rotation, player_head);
        player_helmet_c.transform.localPosition = player_helmet_coords;

        player_helmet_c.GetComponent<HelmetController>().is_on_player = true;
        // The spawned helmet is flagged as worn and its HelmetController is handed to PlayerHPD.
        player_hp.helmet = player_helmet_c.GetComponent<HelmetController>();
    }

    public void SpawnSpear()
    {
        player_aiming_spear.spear_bullet = Resources.Load<GameObject>("Prefabs/Spears/spear_" + PlayerInventory.current_spear_id);
        // Both sprite arrays are indexed by spear id, so each needs an entry for every id that can
        // be equipped.
        player_spear_spr_rnd.sprite = spears[PlayerInventory.current_spear_id];
        player_spears_blade_spr_rnd.sprite = spears_blade[PlayerInventory.current_spear_id];
    }

    private void AddEquipmentBonus()
    {
        // The controller and health bonuses apply only when a SingleGameController_1 instance
        // exists; the trajectory setup below runs either way.
        if (SingleGameController_1.instance != null)
        {
            SingleGameController_1.instance.is_helmet_on_player = PlayerInventory.current_helmet_id != 0;

            if (PlayerInventory.current_helmet_id == 16)
            {
                SingleGameController_1.instance.use_helmet_with_gold_bonus = true;
                SingleGameController_1.instance.gold_bonus_count = 1;
            }

            // Добавление бонуса здоровья от шлема здоровья
            if (PlayerInventory.current_helmet_id == 10 || PlayerInventory.current_helmet_id == 20 || PlayerInventory.current_helmet_id == 21 || PlayerInventory.current_helmet_id == 22)
            {
                player_hp.AddHealth(2);
            }
        }

        // The bonus trajectory is always reset first, then enabled with 4 for helmet 33 or 8 for
        // helmet 32.
        AimTips.instance.BonusTrajectory_Dectivate();
        // Helmet with vertical  dots
        if (PlayerInventory.current_helmet_id == 33)
        {
            AimTips.instance.BonusTrajectory_Activate(4);
        }
        // Helmet with diagonal dots)
        else if (PlayerInventory.current_helmet_id == 32)
        {
            AimTips.instance.BonusTrajectory_Activate(8);
        }
    }
    
    public void RemoveHelmet()
    {
        // Unlike AddEquipmentBonus, this assumes SingleGameController_1.instance is set.
        SingleGameController_1.instance.is_helmet_on_player = false;
        SingleGameController_1.instance.use_helmet_with_gold_bonus = false;
        SingleGameController_1.instance.gold_bonus_count = 0;

        if (PlayerInventory.current_helmet_id == 33 || PlayerInventory.current_helmet_id == 32)
        {
            AimTips.instance.BonusTrajectory_Dectivate();
            AimTips.instance.DeactivateRedLines();
        }
    }
}
