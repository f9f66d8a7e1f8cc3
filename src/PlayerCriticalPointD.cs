/*
 * Forwards damage on one of the player's body parts to their shared PlayerHPD, scaled by this
 * part's multiplier. It can also tear the part off after a short random delay by disabling its
 * hinge joint and unparenting it.
 */
using UnityEngine;

public class PlayerCriticalPointD : MonoBehaviour {

	public PlayerHPD hp;
	public float damage_multiplier;

	// Use this for initialization
	void Start () {

	}

	public void TakeHitFromSword (Vector2 point, float arrow_z) {

		// Sword hits always pass a fixed 20 damage of type 0, ignoring damage_multiplier.
		hp.TakeDamageFromSword (transform, point, arrow_z, 20, 0);
	}

	public void TakeHit (Transform blade, float arrow_z, int damage_type, float damage) {
		// Type 6 deals exactly the remaining health; otherwise 10 damage with a multiplier of 2
		// becomes 20.
		if (damage_type == 6) {
			damage = hp.hp;
		} else {
			damage *= damage_multiplier;
		}
		hp.TakeDamage (transform, blade, arrow_z, damage, damage_type);
	}

	public void TakeExplosionDamage () {
		Invoke ("TearBodyPart", Random.Range (0.05f, 0.1f));
		if (!hp.isDead) {
			hp.TakeExplosionDamage ();
		}
	}

	void TearBodyPart () {
		// Half of the time the part stays attached, while TearBodyPart2 always tears it off.
		if (Random.value > 0.5f) {
			if (GetComponent<HingeJoint2D> () != null) {
				GetComponent<HingeJoint2D> ().enabled = false;
				transform.parent = null;
			}
		}
	}

	public void TakeExplosionDamage2 () {
		Invoke ("TearBodyPart2", Random.Range (0.05f, 0.1f));
		if (!hp.isDead) {
			hp.TakeExplosionDamage ();
		}
	}

	void TearBodyPart2 () {
		if (GetComponent<HingeJoint2D> () != null) {
			GetComponent<HingeJoint2D> ().enabled = false;
			transform.parent = null;
		}
	}


	public void TakeExplosionDamageToArms () {
		Invoke ("TearBodyPart", Random.Range (0.05f, 0.1f));
	}


	public void BurnEnemy () {
		if (hp.current_state == PlayerHPD.states.on_fire) {
			return;
		}
		hp.InstantlyBurnEnemy ();
	}

	public void FreezeEnemy () {
		if (hp.current_state == PlayerHPD.states.frozen) {
			return;
		}
		hp.InstantlyFreezeEnemy ();
	}

	public void PoisonEnemy () {
		if (hp.current_state == PlayerHPD.states.frozen) {
			return;
		}
		hp.PoisonEnemy ();
	}

}
