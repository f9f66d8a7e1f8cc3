/*
 * Equips a player in the two-player mode from the same PlayerInventory data. It finds its aiming
 * and health components on the same object and spawns the current helmet on the head in Awake. In
 * Start it sets the spear prefab and sprites from the shared EquipmentSprites. Helmet id 0 means
 * no helmet is loaded or spawned.
 */
using UnityEngine;

public class PlayerEquipment_TwoPlayers : MonoBehaviour {

    public GameObject player_helmet;
    public Vector2 player_helmet_coords;
    public Transform player_head;

    [Header("Spears")]
    public SpriteRenderer player_spear_spr_rnd;
    public SpriteRenderer player_spears_blade_spr_rnd;

    private PlayerAimingSpear_TwoPlayers player_aiming_spear;
    private PlayerHPD player_hp;

    // Use this for initialization

    private void Awake()
    {
        if (PlayerInventory.current_helmet_id != 0)
        {
            player_helmet = Resources.Load<GameObject>("Prefabs/Helmets/Helmet_" + PlayerInventory.current_helmet_id);
            player_helmet_coords = player_helmet.transform.position;
        }

        // These lookups must come before SpawnHat, which hands the helmet's controller to
        // player_hp.
        player_aiming_spear = GetComponent<PlayerAimingSpear_TwoPlayers>();
        player_hp = GetComponent<PlayerHPD>();

        if (PlayerInventory.current_helmet_id != 0)
        {
            SpawnHat();
        }
    }

    void Start () {
        SpawnSpear();
    }

    private void SpawnHat()
    {
        PutHatOnHead();
    }

    private void PutHatOnHead()
    {
        GameObject player_helmet_c = Instantiate(player_helmet, new Vector2(-20f, -20f), transform.rotation, player_head);
        // The spawn position is replaced by the prefab's stored position, now local to
        // player_head.
        player_helmet_c.transform.localPosition = player_helmet_coords;

        player_helmet_c.GetComponent<HelmetController>().is_on_player = true;
        player_hp.helmet = player_helmet_c.GetComponent<HelmetController>();
    }

    public void SpawnSpear()
    {
        player_aiming_spear.spear_bullet = Resources.Load<GameObject>("Prefabs/Spears/spear_" + PlayerInventory.current_spear_id);
        // Sprites come from EquipmentSprites.instance, indexed by spear id, so that instance must
        // exist when Start runs.
        player_spear_spr_rnd.sprite = EquipmentSprites.instance.spears[PlayerInventory.current_spear_id];
        player_spears_blade_spr_rnd.sprite = EquipmentSprites.instance.spears_blade[PlayerInventory.current_spear_id];
    }

    private void AddEquipmentBonus()
    {
        if (PlayerInventory.current_helmet_id == 10 ||PlayerInventory.current_helmet_id == 20 || PlayerInventory.current_helmet_id == 21 || PlayerInventory.current_helmet_id == 22)
        {
            player_hp.AddHealth(2);
        }
    }
}
