/*
 * Runs the enemy to x -15.5, then plays a single random attack animation with a sound on arrival.
 * The duration assumes a 45.5-unit trip, so a run_speed of 5 gives 9.1 seconds. If the player is
 * already dead, it moves on to x -30 and attacks again.
 */
using UnityEngine;
using DG.Tweening;

public class SwordsmanMove_old : MonoBehaviour {

	E_hp hp;
	public AudioClip[] attack_sounds;
	public float walk_speed;
	public float run_speed;

	// Use this for initialization
	void Start () {
		hp = this.transform.GetComponent<E_hp> ();
		StartMove ();
	}

	void StartMove () {
		float duration = 45.5f / run_speed;
		this.transform.DOMoveX (-15.5f, duration, false).SetEase (Ease.Linear).OnComplete (Attack);
	}



	void Attack () {
		if (SingleGameController_1.instance.isPlayerDead) {
			this.transform.DOMoveX (-30f, 2, false).SetEase (Ease.Linear).OnComplete (Attack);
			return;
		}
		if (GlobalVariables.sound) {
			AudioSource.PlayClipAtPoint (attack_sounds [Random.Range (0, attack_sounds.Length)], Vector3.zero);
		}
		if (Random.value > 0.5f) {
			hp.anim.SetTrigger ("attack_1");
		} else {
			hp.anim.SetTrigger ("attack_2");
		}
	}


	public void StopMove () {
		this.transform.DOKill ();
	}


}
