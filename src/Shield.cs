/*
 * Tracks a shield's hit points and plays an impact sound on each hit it survives. When it breaks,
 * it tells its SwordsmanMove, spawns two debris pieces 0.5 units to either side of its position
 * and hides itself. Fire damage marks the shield as burning and burns it two seconds later,
 * whatever its hit points.
 */
using UnityEngine;
using DG.Tweening;

public class Shield : MonoBehaviour {

	public float hp;
	public SwordsmanMove swordsman_script;
	private bool is_broken;
	public GameObject part_1;
	public GameObject part_2;
	public AudioClip[] impact_sounds;
	public AudioClip break_sound;

	// Use this for initialization
	void Start () {

	}


	public void TakeHit (int damage_type, float damage) {
		if (is_broken) {
			return;
		}
		if (damage_type == 1) {
			// DelayedCall with false runs on scaled time; repeated fire hits queue several calls,
			// but the is_broken guard lets only the first one act.
			DOVirtual.DelayedCall (2, () => { BurnShield (); }, false);
			is_on_fire = true;
		}
		// With hp 30 and plain 10-damage hits, the third hit reaches 0 and breaks the shield.
		hp -= damage;
		if (hp <= 0) {
			BreakShield ();
		} else {
			if (GlobalVariables.sound) {
				AudioSource.PlayClipAtPoint (impact_sounds [Random.Range (0, impact_sounds.Length)], Vector3.zero);
			}
		}
	}

	bool is_on_fire;

	void BreakShield () {
		// A burning shield that runs out of hit points takes the burn path, so its debris carries
		// fire.
		if (is_on_fire) {
			BurnShield ();
			return;
		}
		if (is_broken) {
			return;
		}
		if (GlobalVariables.sound) {
			AudioSource.PlayClipAtPoint (break_sound, Vector3.zero);
		}
		is_broken = true;
		swordsman_script.BreakShield ();
		Vector2 pos = new Vector2 (this.transform.position.x - 0.5f, this.transform.position.y);
		Instantiate (part_1, pos, this.transform.rotation);
		pos = new Vector2 (this.transform.position.x + 0.5f, this.transform.position.y);
		Instantiate (part_2, pos, this.transform.rotation);
		this.gameObject.SetActive (false);
	}

	void BurnShield () {
		if (is_broken) {
			return;
		}
		if (GlobalVariables.sound) {
			AudioSource.PlayClipAtPoint (break_sound, Vector3.zero);
		}
		is_broken = true;
		swordsman_script.BreakShield ();
		Vector2 pos = new Vector2 (this.transform.position.x - 0.5f, this.transform.position.y);
		GameObject piece = Instantiate (part_1, pos, this.transform.rotation);
		Instantiate (Effects.instance.small_fire, piece.transform.position, piece.transform.rotation, piece.transform);
		pos = new Vector2 (this.transform.position.x + 0.5f, this.transform.position.y);
		piece = Instantiate (part_2, pos, this.transform.rotation);
		Instantiate (Effects.instance.small_fire, piece.transform.position, piece.transform.rotation, piece.transform);
		this.gameObject.SetActive (false);
	}
}
