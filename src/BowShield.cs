/*
 * Timed shield on a bow that blocks or reflects arrows tagged e_arrow. Activate enables the
 * polygon collider, pops the shield to full scale and schedules Deactivate after life_time
 * seconds. Deactivate disables the collider at once, shrinks the shield and, for the player's own
 * shield, notifies PlayerSkills. Each arrow that hits flashes the sprite fully opaque, spawns an
 * effect, plays a random impact sound at the origin, and either destroys the arrow or sends it
 * back.
 */
using DG.Tweening;
using UnityEngine;

public class BowShield : MonoBehaviour
{
    public float life_time;
    public bool is_active;
    public bool is_player_shield;

    public PlayerSkills playe_skills;
    public ParticleSystem collition_effect;
    public ParticleSystem collition_effect_2;
    public AudioClip[] impact_sounds;
    SpriteRenderer spr;

    public bool is_reflects_arrows;
    public Sprite reflecting_sprite;

    Rigidbody2D other_rgb;

    void Awake()
    {
        spr = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// life_time is read when Activate schedules Deactivate, so the extra 2 seconds count only if
    /// this runs before Activate.
    /// </summary>
    public void MakeReflecting()
    {
        spr.sprite = reflecting_sprite;
        is_reflects_arrows = true;
        life_time += 2f;
    }

    public void Activate()
    {
        GetComponent<PolygonCollider2D>().enabled = true;

        transform.DOScale(1f, 0.3f)
            .SetEase(Ease.OutBack);

        is_active = true;

        DOVirtual.DelayedCall(life_time, () =>
        {
            Deactivate();
        });
    }


    public void Deactivate()
    {
        GetComponent<PolygonCollider2D>().enabled = false;

        is_active = false;
        transform.DOScale(0f, 0.3f)
            .SetEase(Ease.InBack);

        if (is_player_shield)
        {
            playe_skills.BowShieldDeactivated();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "e_arrow")
        {
            CollideWithArrow(other);
        }
    }

    void CollideWithArrow(Collider2D other)
    {
        spr.color = Color.white;
        // A collider with no parent is the whole arrow.
        Transform arrow_tr = other.transform.parent == null ? other.transform : other.transform.parent;

        if (is_reflects_arrows)
        {
            Instantiate(collition_effect_2, other.transform.position, other.transform.rotation);
            other_rgb = arrow_tr.GetComponent<Rigidbody2D>();
            // The arrow's rigidbody has its velocity reversed and scaled by 0.9 to 1.1, so
            // (10, 2) becomes somewhere between (-11, -2.2) and (-9, -1.8).
            other_rgb.velocity = -other_rgb.velocity * Random.Range(0.9f, 1.1f);
        }
        else
        {
            Instantiate(collition_effect, other.transform.position, other.transform.rotation);
            Destroy(arrow_tr.gameObject);
        }

        // After 0.2 seconds, Test returns the sprite to alpha 168 of 255.
        Invoke("Test", 0.2f);

        if (GlobalVariables.sound)
            AudioSource.PlayClipAtPoint(impact_sounds[Random.Range(0, impact_sounds.Length)], Vector3.zero);
    }

    void Test()
    {
        spr.color = new Color32(255, 255, 255, 168);
    }

    void DeactivateShield()
    {
        Deactivate();
    }
}
