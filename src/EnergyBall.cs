/*
 * Arrow blocker without a timer or hit points. Each arrow tagged e_arrow flashes the sprite
 * opaque, spawns an effect, plays a random impact sound, and is either destroyed or sent back,
 * after which the sprite fades to alpha 168 within 0.2 seconds.
 */
using UnityEngine;

public class EnergyBall : MonoBehaviour
{
    public ParticleSystem collition_effect;
    public ParticleSystem collition_effect_2;
    public AudioClip[] impact_sounds;
    SpriteRenderer spr;

    public bool is_reflects_arrows;
    public Sprite reflecting_sprite;

    Rigidbody2D other_rgb;

    void Start()
    {
        spr = GetComponent<SpriteRenderer>();

        // Reflection is fixed once, in Start, from the equipped protective skill; only the value 5
        // switches to the reflecting sprite and behaviour.
        if (PlayerInventory.current_protective_skill == 5)
        {
            spr.sprite = reflecting_sprite;
            is_reflects_arrows = true;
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
            // Reversing the arrow's rigidbody's velocity with a factor of 0.9 to 1.1 sends the
            // arrow back at a slightly varied speed.
            other_rgb.velocity = -other_rgb.velocity * Random.Range(0.9f, 1.1f);
        }
        else
        {
            Instantiate(collition_effect, other.transform.position, other.transform.rotation);
            Destroy(arrow_tr.gameObject);
        }

        Invoke("Test", 0.2f);

        if (GlobalVariables.sound)
            AudioSource.PlayClipAtPoint(impact_sounds[Random.Range(0, impact_sounds.Length)], Vector3.zero);
    }

    void Test()
    {
        spr.color = new Color32(255, 255, 255, 168);
    }
}
