/*
 * Tracks a helmet's hit points and plays sparks and sound on each hit. When the hit points run
 * out, it detaches the helmet from its wearer as a loose physics body. Helmets of type 1 also
 * raise the static OnHit event with the bullet's horizontal speed.
 */
using UnityEngine;

public class HelmetController : MonoBehaviour
{
    public AudioClip[] impact_sounds;
    public AudioClip knock_down_sound;
    public int helmet_hp;
    private bool isDead;
    public bool is_on_player;

    public int helmet_type;
    public delegate void HealAction(float bullet_velocity_x);
    public static event HealAction OnHit; 

    public GameObject sparks;


    public void TakeHit(Vector2 point, float bullet_velocity_x)
    {
        // Sparks and sound play even on a helmet that has already been knocked off.
        SpawnSparks(point);
        if (isDead)
            return;
        helmet_hp--;
        if(helmet_hp <= 0)
        {
            KillHelmet();
        }
        // Also raised on the killing hit, because KillHelmet does not end this method.
        if(helmet_type == 1 && OnHit != null)
        {
            OnHit(bullet_velocity_x);
        }
    }
    private void SpawnSparks(Vector2 point)
    {
        if (GlobalVariables.sound)
        {
            AudioSource.PlayClipAtPoint(impact_sounds[Random.Range(0, impact_sounds.Length)], Vector3.zero); 
        }

        Instantiate(sparks, point, transform.rotation); 
    }

    private void KillHelmet()
    {
        if (isDead)
            return;
        isDead = true;
        transform.SetParent(null);
        // Turning off kinematic mode hands the helmet to physics, so it falls.
        GetComponent<Rigidbody2D>().isKinematic = false;

        if (is_on_player && PlayerEquipment.instance != null)
        {
            PlayerEquipment.instance.RemoveHelmet();
        }
    }     

    public void ReleseHelmet()
    {
        // A helmet that is already knocked off returns here and is not scheduled for destruction.
        if (isDead)
            return;
        KillHelmet(); 
        Destroy(gameObject, 6f);
    }
}
