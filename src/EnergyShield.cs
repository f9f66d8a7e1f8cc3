/*
 * Hit-point shield that blocks or reflects arrows tagged e_arrow and draws a directional ripple
 * where each arrow lands. Activate refills current_hp from hp, scales the shield up, enables
 * shield_coll and schedules Deactivate after life_time. Each arrow taken while active costs one
 * point, and the shield closes at zero or when the timer fires, whichever comes first. Deactivate
 * keeps the collider on until the shrink tween completes, then disables it, and notifies
 * PlayerSkills when this is the player's shield.
 */
using DG.Tweening;
using UnityEngine;

public class EnergyShield : MonoBehaviour
{
    public float life_time;
    public int hp;
    public int current_hp;
    public bool is_active;
    public ParticleSystem EffectOnCollision;
    public ParticleSystem EffectOnCollision_2;
    public ParticleSystem collition_effect;
    public ParticleSystem collition_effect_2;
    public AudioClip[] impact_sounds;

    public bool is_player_shield;
    public PlayerSkills playe_skills;
    public Collider2D shield_coll;

    public bool is_reflects_arrows;
    public Sprite reflecting_sprite;

    Rigidbody2D other_rgb;
    Tween life_timer;

    void Start()
    {

    }

    /// <summary>
    /// Adds 3 seconds to life_time, which takes effect only if called before Activate schedules the
    /// timer.
    /// </summary>
    public void MakeReflecting()
    {
        GetComponent<SpriteRenderer>().sprite = reflecting_sprite;
        is_reflects_arrows = true;
        life_time += 3f;
    }

    public void Activate()
    {
        current_hp = hp;

        transform.DOScale(1f, 0.3f)
            .SetEase(Ease.OutBack);

        is_active = true;
        shield_coll.enabled = true;

        life_timer = DOVirtual.DelayedCall(life_time, () =>
        {
            Deactivate();
        });
    }


    public void Deactivate()
    {
        // Closing early stops the timer, so it cannot close a later activation.
        life_timer?.Kill();
        is_active = false;
        transform.DOScale(0f, 0.3f)
            .SetEase(Ease.InBack)
                .OnComplete(() => { shield_coll.enabled = false; }); 

        if (is_player_shield)
        {
            playe_skills.EnergyShieldDeactivated();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // CollideWithArrow runs before GetAngle, so the arrow is destroyed or turned away first;
        // GetAngle uses only the position captured here.
        if (other.tag == "e_arrow")
        {
            CollideWithArrow(other);
            GetAngle(other.transform.position);
        }
    }


    void CollideWithArrow(Collider2D other)
    {
        if (GlobalVariables.sound)
            AudioSource.PlayClipAtPoint(impact_sounds[Random.Range(0, impact_sounds.Length)], Vector3.zero);
        // A collider with no parent is the whole arrow.
        Transform arrow_tr = other.transform.parent == null ? other.transform : other.transform.parent;

        if (is_reflects_arrows)
        {
            Instantiate(collition_effect_2, other.transform.position, other.transform.rotation);
            other_rgb = arrow_tr.GetComponent<Rigidbody2D>();
            other_rgb.velocity = -other_rgb.velocity * Random.Range(0.9f, 1.1f);
        }
        else
        {
            Instantiate(collition_effect, other.transform.position, other.transform.rotation);
            Destroy(arrow_tr.gameObject);
        }

        // The collider stays on during the shrink tween, so arrows arriving then are still blocked
        // or reflected but no longer cost hit points, which also keeps a second Deactivate from
        // starting.
        if (!is_active) return;

        current_hp--;

        if (current_hp <= 0)
        {
            Deactivate();
        }
    }

    void GetAngle(Vector3 point)
    {
        // Converts the arrow position into shield-local space. Vector3.Angle to local +x gives 0
        // to 180 degrees, and negating it for points above the centre widens the range to -180 to
        // 180. For example, an arrow at local (0, 1) gives 90, which becomes -90, so the ripple
        // starts at -π/2 radians.
        Vector3 target = transform.InverseTransformPoint(point);
        float angle = Vector3.Angle(target, new Vector3(1f, 0f, 0f));

        if (target.y > 0f)
        {
            angle *= -1f;
        }

        if (is_reflects_arrows)
        {
            // startRotation takes radians; it is set on the prefab before cloning so the new
            // ripple starts at that angle, and the clone is parented to the shield so it follows
            // it.
            EffectOnCollision_2.startRotation = angle * Mathf.Deg2Rad;
            Instantiate(EffectOnCollision_2, transform.position, EffectOnCollision_2.transform.rotation, transform);
        }
        else
        {
            EffectOnCollision.startRotation = angle * Mathf.Deg2Rad;
            Instantiate(EffectOnCollision, transform.position, EffectOnCollision.transform.rotation, transform);
        }
    }

    void DeactivateShield()
    {
        Deactivate();
    }

    void DisableCollider()
    {
        shield_coll.enabled = false;
    }
}
