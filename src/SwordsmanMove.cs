/*
 * Moves a sword enemy in a straight line to a point just ahead of the player, then attacks in a
 * loop. Start picks walking with a shield and running without one; the tween's completion calls
 * StartAttack, which enables the sword collider and schedules RepeatAttack every second until the
 * player dies or KillEnemy, a freeze or a broken shield cancels it. Shield, freeze and death
 * events stop the tween with DOKill and then restart or end movement, reading the shared E_hp
 * state.
 */
using UnityEngine;
using DG.Tweening;

public class SwordsmanMove : MonoBehaviour {

	E_hp hp;
	public AudioClip[] attack_sounds;
	public float walk_speed;
	public float run_speed;
	public bool with_shield;

	private float target_pos_x;
	public Rigidbody2D sword_rgb;
	public Rigidbody2D shield_rgb;
	public Rigidbody2D L_arm_part;
	public Rigidbody2D R_arm_part;
	public CapsuleCollider2D sword_capsule_coll_2d;
	public bool sword_in_right_hand;

	// Use this for initialization
	void Start () {
		// Fixed once at spawn: a player at x 0 gives a target of 3.
		target_pos_x = SingleGameController_1.instance.player.transform.position.x + 3f;
		hp = this.transform.GetComponent<E_hp> ();
		if (with_shield) {
			Walk ();
		} else {
			Run ();
		}
	}

	void Walk () {
		hp.anim.SetTrigger ("walk");
		// Seconds equal distance over speed; from x 10 to target 3 at walk_speed 2 gives -(3 - 10)
		// / 2 = 3.5. The result is positive only when the enemy starts to the right of the target.
		float duration = -(target_pos_x - this.transform.position.x) / walk_speed;
		// Removes any running tween on this transform so two moves never compete over x.
		this.transform.DOKill ();
		this.transform.DOMoveX (target_pos_x, duration, false).SetEase (Ease.Linear).OnComplete (StartAttack);
	}

	void Run () {
		if (hp.isDead || hp.current_state == E_hp.states.frozen) {
			return;
		}
		hp.anim.SetTrigger ("run");
		float duration = -(target_pos_x - this.transform.position.x) / run_speed;
		this.transform.DOKill ();
		this.transform.DOMoveX (target_pos_x, duration, false).SetEase (Ease.Linear).OnComplete (StartAttack);
	}



	void StartAttack () {
		if (SingleGameController_1.instance.isPlayerDead) {
			// After the player dies the enemy moves to x -29.5 over 2 seconds, plays one attack
			// and starts no repeat loop.
			this.transform.DOMoveX (-29.5f, 2, false).SetEase (Ease.Linear).OnComplete (Attack);
			return;
		}
		if (GlobalVariables.sound) {
			AudioSource.PlayClipAtPoint (attack_sounds [Random.Range (0, attack_sounds.Length)], Vector3.zero);
		}
		ActivateSwordCollider ();
		if (with_shield) {
			Attack_with_shield ();
		} else {
			Attack ();
		}
		Invoke ("RepeatAttack", 1f);
	}



	public void ActivateSwordCollider () {
		sword_capsule_coll_2d.enabled = true;
	}

	void Attack () {
		if (Random.value > 0.5f) {
			hp.anim.SetTrigger ("attack_1");
		} else {
			hp.anim.SetTrigger ("attack_2");
		}
	}

	void Attack_with_shield () {
		if (Random.value > 0.5f) {
			hp.anim.SetTrigger ("attack_with_shield_1");
		} else {
			hp.anim.SetTrigger ("attack_with_shield_2");
		}
	}

	void RepeatAttack () {
		if (SingleGameController_1.instance.isPlayerDead) {
			return;
		}
		if (GlobalVariables.sound) {
			AudioSource.PlayClipAtPoint (attack_sounds [Random.Range (0, attack_sounds.Length)], Vector3.zero);
		}
		if (with_shield) {
			Attack_with_shield ();
		} else {
			Attack ();
		}
		Invoke ("RepeatAttack", 1f);
	}

	public void BreakShield () {
		if (!with_shield) {
			return;
		}
		// Cleared first so a second call returns early and a later UnFreeze picks Run.
		with_shield = false;
		this.transform.DOKill ();
		// Run starts the attack again.
		CancelInvoke ("RepeatAttack");
		hp.anim.SetBool ("with_shield", false);
		// A frozen enemy stays still; running resumes through UnFreeze instead.
		if (hp.current_state != E_hp.states.frozen) {
			hp.anim.SetTrigger ("break_shield");
			Invoke ("Run", 0.4f);
		}
	}


	public void StopMove () {
		this.transform.DOKill ();
	}


	public void Freeze () {
		StopMove ();
		CancelInvoke ("RepeatAttack");
	}

	public void UnFreeze () {
		if (with_shield) {
			Walk ();
		} else {
			Run ();
		}
	}

	public void KillEnemy () {
		CancelInvoke ("RepeatAttack");
		StopMove ();
		// Frozen enemies drop their weapons at once; others drop each one after its own random 0.1
		// to 0.3 second delay.
		if (hp.current_state == E_hp.states.frozen) {
			ReleaseSword ();
			ReleaseShield ();
		} else {
			Invoke ("ReleaseSword", Random.Range (0.1f, 0.3f));
			if (with_shield) {
				Invoke ("ReleaseShield", Random.Range (0.1f, 0.3f));
			}
		}
	}

	void ReleaseSword () {
		if (sword_rgb == null) {
			return;
		}
		sword_rgb.GetComponent<Transform> ().SetParent (null);
		sword_rgb.isKinematic = false;
		sword_capsule_coll_2d.enabled = true;
		sword_capsule_coll_2d.isTrigger = false;
		// Giving the sword the arm's velocity makes it fly off in the direction the arm was
		// swinging.
		sword_rgb.gameObject.layer = 17;
		if (sword_in_right_hand) {
			sword_rgb.velocity = R_arm_part.velocity;
		} else {
			sword_rgb.velocity = L_arm_part.velocity;
		}
	}

	public void ReleaseShield () {
		if (!with_shield) {
			return;
		}
		if (shield_rgb == null) {
			return;
		}
		shield_rgb.GetComponent<Transform> ().SetParent (null);
		shield_rgb.isKinematic = false;
		shield_rgb.velocity = L_arm_part.velocity;
	}



}
