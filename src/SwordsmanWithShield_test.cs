/*
 * Walks or runs a sword enemy toward an inspector-set target_pos_x, writing each move and its
 * duration to Debug.Log. On arrival it plays one attack and one sound, with no repeat loop.
 * BreakShield stops the tween, triggers the break animation and switches to running after 0.5
 * seconds, whether or not the enemy is frozen.
 */
using UnityEngine;
using DG.Tweening;

public class SwordsmanWithShield_test : MonoBehaviour {

	E_hp hp;
	public AudioClip[] attack_sounds;
	public float walk_speed;
	public float run_speed;
	public bool with_shield;
	public float target_pos_x;

	// Use this for initialization
	void Start () {
		hp = this.transform.GetComponent<E_hp> ();
		if (with_shield) {
			Walk ();
		} else {
			Run ();
		}
	}

	void Walk () {
		Debug.Log ("Walk");
		hp.anim.SetTrigger ("walk");
		// From x 12 to target 2 at walk_speed 4, this gives -(2 - 12) / 4 = 2.5 seconds.
		float duration = -(target_pos_x - this.transform.position.x) / walk_speed;
		Debug.Log ("time = " + duration);
		this.transform.DOKill ();
		this.transform.DOMoveX (target_pos_x, duration, false).SetEase (Ease.Linear).OnComplete (StartAttack);
	}

	void Run () {
		Debug.Log ("run");
		hp.anim.SetTrigger ("run");
		float duration = -(target_pos_x - this.transform.position.x) / run_speed;
		Debug.Log ("time = " + duration);
		this.transform.DOKill ();
		this.transform.DOMoveX (target_pos_x, duration, false).SetEase (Ease.Linear).OnComplete (StartAttack);
	}



	void StartAttack () {
		if (SingleGameController_1.instance.isPlayerDead) {
			// A dead player sends the enemy to x -30 over 2 seconds before its single attack.
			this.transform.DOMoveX (-30, 2, false).SetEase (Ease.Linear).OnComplete (Attack);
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

	public void BreakShield () {
		this.transform.DOKill ();
		hp.anim.SetTrigger ("break_shield");
		with_shield = false;
		Invoke ("Run", 0.5f);
	}


	public void StopMove () {
		this.transform.DOKill ();
	}


}
