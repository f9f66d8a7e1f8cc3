/*
 * A timed enemy shield. It grows in with a DOTween scale tween, absorbs or reflects arrows that
 * hit its trigger, and shrinks away when its life time ends or its hit points run out. Activate
 * resets current_hp and schedules Deactivate after life_time, so SetLifeTime must be called before
 * it. Each hit plays a sound and spawns effects. It then destroys the arrow or, after
 * MakeReflecting, reverses the arrow. Hit points drop only while is_active is set.
 */
using UnityEngine;
using DG.Tweening;

public class E_EnergyShield : MonoBehaviour {

	/// <summary>
	/// Read only when Activate schedules the delayed Deactivate.
	/// </summary>
	private float life_time;

    public int hp;
    public int current_hp;

    public bool is_active;

	public ParticleSystem EffectOnCollision;
	public ParticleSystem EffectOnCollision_2;

    public ParticleSystem collition_effect;

    public AudioClip[] impact_sounds;


    public Collider2D shield_coll;

    public bool is_reflects_arrows;
    public Sprite reflecting_sprite;





    void Start () {
   
    }



    public void MakeReflecting()
    {
        GetComponent<SpriteRenderer>().sprite = reflecting_sprite;
        is_reflects_arrows = true;
    }

    public void SetLifeTime (float value) {
		life_time = value;
	}

	public void Activate () {

        current_hp = hp;


        // is_active and the collider come on only once the 0.1 s grow-in completes.
        transform.DOScale(1.0f, 0.1f).SetEase(Ease.OutElastic).OnComplete(() =>
        {

            is_active = true;

            shield_coll.enabled = true;

        });



        // This delayed Deactivate runs after life_time whether or not hits have already ended the
        // shield.
        DOVirtual.DelayedCall(life_time, delegate ()
        {
            Deactivate();
        });

    }

    public void Deactivate () {

        // The collider turns off at once, but is_active stays true until the 0.3 s shrink
        // finishes.
        shield_coll.enabled = false;

		transform.DOScale (0f, 0.3f).SetEase (Ease.InBack).OnComplete (delegate () {
            is_active = false;
        });
	}














    void OnTriggerEnter2D(Collider2D other)
    {
		if (other.tag == "Arrow" || other.tag == "e_arrow") {

            // A collider named p_s_blade is ignored, with no sound, effect or damage.
            if (other.name == "p_s_blade") return;
			
            CollideWithArrow(other);

			GetAngle (other.transform.position);
		}
    }

    void CollideWithArrow(Collider2D other)
    {
        if (GlobalVariables.sound)
        {
            AudioSource.PlayClipAtPoint(impact_sounds[Random.Range(0, impact_sounds.Length)], Vector2.zero);
        }

        Instantiate(collition_effect, other.transform.position, other.transform.rotation);

        if(is_reflects_arrows)
        {
            if(other.tag == "Arrow")
            {
                // Player arrows are retagged "e_arrow"; arrows that already carry that tag keep
                // it.
                other.tag = "e_arrow";
            }

            Transform arrow_tr = other.transform.parent == null ? other.transform : other.transform.parent;
            Rigidbody2D arrow_rb = arrow_tr.GetComponent<Rigidbody2D>();
            if (arrow_rb != null)
            {
                // Negating both components sends the arrow back along its incoming line at the
                // same speed.
                arrow_rb.velocity = new Vector2(-arrow_rb.velocity.x, -arrow_rb.velocity.y);
            }
        }
        else
        {
            if (other.transform.parent == null)
            {
                Destroy(other.transform.gameObject);
            }
            else
            {
                Destroy(other.transform.parent.gameObject);
            }
        }



        // Hits while is_active is false still destroy or reflect arrows but cost no hit points.
        // With hp 3, the third counted hit ends the shield.
        if (!is_active) return;


        current_hp--;

        if (current_hp <= 0)
        {
            Deactivate();
        }
    }

	void GetAngle (Vector3 target) {

		// Vector3.Angle is unsigned (0 to 180), so the sign comes from the local y. A hit straight
		// above the shield gives 90, then -90, which is converted to radians for the particle
		// start rotation.
		Vector3 diference = transform.InverseTransformPoint (target);

		float angle = Vector3.Angle (diference, new Vector3 (1, 0, 0));

		if (diference.y > 0)
			angle *= -1;

        if (is_reflects_arrows)
        {
            EffectOnCollision_2.startRotation = angle * Mathf.Deg2Rad;
            // The effect is parented to the shield so that it follows it.
            Instantiate(EffectOnCollision_2, transform.position, EffectOnCollision_2.transform.rotation, transform);
        }
        else
        {
            EffectOnCollision.startRotation = angle * Mathf.Deg2Rad;
            Instantiate(EffectOnCollision, transform.position, EffectOnCollision.transform.rotation, transform);
        }
        
    }
}
