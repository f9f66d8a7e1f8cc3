/*
 * Two-player version of the hit-point shield: it blocks or reflects enemy arrows, counts one hit
 * point per arrow while active, and shows a directional ripple at each impact. Activate opens it
 * with a scale tween, while ActivateImmediately turns the object on at full size without one; both
 * refill current_hp and schedule Deactivate after life_time. Deactivate shrinks the shield and
 * disables shield_coll only after the tween completes, and this version notifies no skill
 * controller.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class EnergyShield_TwoPlayers : MonoBehaviour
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
    public Collider2D shield_coll;

    public bool is_reflects_arrows;
    public Sprite reflecting_sprite;

    Rigidbody2D other_rgb;
    Tween life_timer;

    /// <summary>
    /// Set on the second player's shield so that GetAngle measures from local -x instead of +x.
    /// </summary>
    public bool use_for_player_2;

    void Start()
    {

    }

    public void MakeReflecting()
    {
        GetComponent<SpriteRenderer>().sprite = reflecting_sprite;
        is_reflects_arrows = true;
        life_time += 3f;
    }

    public void ActivateImmediately()
    {
        // Activating the object first lets the shield appear from a disabled state at full size in
        // a single call.
        gameObject.SetActive(true);

        current_hp = hp;

        transform.localScale = Vector3.one;

        is_active = true;
        shield_coll.enabled = true;

        life_timer = DOVirtual.DelayedCall(life_time, () =>
        {
            Deactivate();
        });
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
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Enemy arrows arrive in two forms: a child collider tagged Arrow whose parent is tagged
        // e_arrow, or a collider tagged e_arrow itself. An Arrow-tagged collider with any other
        // parent is ignored.
        if (other.CompareTag("Arrow") && other.transform.parent != null)
        {
            if (other.transform.parent.CompareTag("e_arrow"))
            {
                CollideWithArrow(other);
                GetAngle(other.transform.position);
            }
        }
        else if (other.CompareTag("e_arrow"))
        {
            CollideWithArrow(other);
            GetAngle(other.transform.position);
        }
    }

    void CollideWithArrow(Collider2D other)
    {
        if (GlobalVariables.sound)
            AudioSource.PlayClipAtPoint(impact_sounds[UnityEngine.Random.Range(0, impact_sounds.Length)], Vector3.zero);

        if (is_reflects_arrows)
        {
            Instantiate(collition_effect_2, other.transform.position, other.transform.rotation);
            other_rgb = (other.transform.parent == null ? other.transform : other.transform.parent).GetComponent<Rigidbody2D>();
            other_rgb.velocity = -other_rgb.velocity * UnityEngine.Random.Range(0.9f, 1.1f);
        }
        else
        {
            Instantiate(collition_effect, other.transform.position, other.transform.rotation);

            // A collider with no parent is the whole arrow, so it is destroyed directly; otherwise
            // the parent arrow object is removed.
            if (other.transform.parent == null)
            {
                Destroy(other.gameObject);
            }
            else
            {
                Destroy(other.transform.parent.gameObject);
            }
        }

        // Arrows that hit during the shrink tween are still handled but cost no hit points.
        if (!is_active) return;

        current_hp--;

        if (current_hp <= 0)
        {
            Deactivate();
        }
    }

    /// <summary>
    /// Scratch value kept between calls; only GetAngle uses it.
    /// </summary>
    float angle;

    void GetAngle(Vector3 point)
    {
        Vector3 target = transform.InverseTransformPoint(point);

        // A point at local (-1, 0) gives 0 degrees when use_for_player_2 is set and 180 when it is
        // not; negating for points above the centre then yields -180 to 180.
        if (use_for_player_2)
        {
            angle = Vector3.Angle(target, new Vector3(-1f, 0f, 0f));
        }
        else
        {
            angle = Vector3.Angle(target, new Vector3(1f, 0f, 0f));
        }

        if (target.y > 0f)
        {
            angle *= -1f;
        }

        if (is_reflects_arrows)
        {
            // The value is converted to radians for startRotation and written to the prefab before
            // cloning; the clone is parented to the shield.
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
