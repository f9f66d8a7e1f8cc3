/*
 * A scene-wide singleton holding effect prefabs and sprite sets. It spawns blood, fire, poison,
 * headshot, spark and wood-chip effects at given positions, and the enemy scripts also read its
 * sprite arrays directly. Awake publishes the instance that the other scripts reach through
 * Effects.instance.
 */
using UnityEngine;

public class Effects : MonoBehaviour {

    [Header("Fire effects")]
    public GameObject fire;
    public GameObject instantly_burn_fire;

    [Header("Ice effects")]
    public GameObject[] ice_crystals;

    [Header("Poison effects")]
    public GameObject poison_effect;
    public GameObject poison_dead;
    public GameObject poison_bullets;

    public ParticleSystem plus_1;
    public ParticleSystem headshot;

    public GameObject[] blood_particles;
    public Sprite[] ice_body_sprites;
    public Sprite[] body_sprites;

    [Header("Enemy wood shilds")]
    public GameObject small_fire;
    public GameObject sparks;
    public GameObject wood_chips_1_3;
    public GameObject wood_chips_4_8;

    public GameObject[] headshots;
    private string headshot_floating_text;

    public Sprite ice_body_sprite_for_spearman;//Замороженный спрайт тела для копейщика
    public Sprite body_sprite_for_spearman;//Спрайт тела копейщика потеплевше

    /// <summary>
    /// Each Awake overwrites this, so the last Effects object to wake is the one used.
    /// </summary>
    public static Effects instance { get; private set; }

    private void Awake()
    {
        instance = this;
    }

    public void SpawnPlusOne(Vector2 pos)
    {
        FloatingTextController.CreateFloatingText("+1", pos);
    }

    public void ShowHeadShotEffect(Vector2 pos)
    {
        // By streak, 2, 3, 4, and 5 or more select headshots[1] through headshots[4]; any other
        // value, such as 0 or 1, uses headshots[0].
        if (Player_statistics.headshots_in_row == 2)
            Instantiate(headshots[1], new Vector3(pos.x, pos.y, 0), transform.rotation);
        else if (Player_statistics.headshots_in_row == 3)
            Instantiate(headshots[2], new Vector3(pos.x, pos.y, 0), transform.rotation);
        else if (Player_statistics.headshots_in_row == 4)
            Instantiate(headshots[3], new Vector3(pos.x, pos.y, 0), transform.rotation);
        else if (Player_statistics.headshots_in_row >= 5)
            Instantiate(headshots[4], new Vector3(pos.x, pos.y, 0), transform.rotation);
        else
            Instantiate(headshots[0], new Vector3(pos.x, pos.y, 0), transform.rotation);
    }

    public void SpawnBlood(Transform body_part, Transform blade, float arrow_z)
    {
        int blood_id = 0;
        // A part named body, or any unrecognised part, uses blood_particles[0]; the head uses
        // blood_particles[2].
        if (body_part.name == "body")
        {
        }
        else if (body_part.name == "head")
        {
            blood_id = 2;
        }

        GameObject blood = Instantiate(blood_particles[blood_id], blade.position, body_part.rotation);
        // The prefab's rotation is replaced by an Euler rotation built from arrow_z, and the blood
        // is parented to the part so that it moves with it.
        blood.transform.rotation = Quaternion.Euler(new Vector3(arrow_z, -90, 0));
        blood.transform.SetParent(body_part);
    }

    public void SpawnBloodFromSpear(Transform body_part, Transform blade, float arrow_z)
    {
        GameObject blood = Instantiate(blood_particles[3], blade.position, body_part.rotation);
        // The spear version negates the angle, flips the yaw to 90 and parents the blood to the
        // blade instead of the body part.
        blood.transform.rotation = Quaternion.Euler(new Vector3(-arrow_z, 90, 0));
        blood.transform.SetParent(blade);
    }

    public void BurnDeadEffect(Transform body_part)
    {
        Instantiate(fire, body_part.position, body_part.rotation, body_part);
    }

    public void PoisonDeadEffect(Transform body_part)
    {
        // The death cloud is parented to this Effects object rather than to the body, so it
        // survives when the enemy is destroyed; the bullets are left unparented.
        Instantiate(poison_dead, body_part.position, body_part.rotation, transform);
        Instantiate(poison_bullets, body_part.position, body_part.rotation);
    }

    public void SpawnSparks(Vector3 pos)
    {
        Instantiate(sparks, pos, transform.rotation);
    }

    public void SpawnSmallWoodChips(Vector3 pos)
    {
        Instantiate(wood_chips_1_3, pos, wood_chips_1_3.transform.rotation);
    }

    public void SpawnBigWoodChips(Vector3 pos)
    {
        Instantiate(wood_chips_4_8, pos, wood_chips_4_8.transform.rotation);
    }
}
