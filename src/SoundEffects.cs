/*
 * Plays the game's one-shot sound effects through one shared component that other scripts reach by
 * its static instance. Every method checks GlobalVariables.sound first and does nothing when it is
 * false. Otherwise it plays an inspector-assigned clip with AudioSource.PlayClipAtPoint at the
 * world origin, which creates a temporary audio source that removes itself when the clip ends. The
 * array-based methods pick one clip at random on each call.
 */
using UnityEngine;

public class SoundEffects : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so callers must not use it before this component has awoken; a second instance
	/// would replace the first.
	/// </summary>
	public static SoundEffects instance { get; private set; }

	[Header ("AudioClips")]
	public AudioClip head_shot_sound;
	public AudioClip[] impact_sounds;
	public AudioClip[] dead_sounds;
	public AudioClip[] ice_dead_sounds;
	public AudioClip freeze_sound;
	public AudioClip bonus_hp_sound;

	[Header ("Explision")]
	public AudioClip Explode_10;
	public AudioClip Explode_07;
	public AudioClip FireHit_01;
	public AudioClip freeze_area_sound;
	public AudioClip black_hole_sound;


	[Header ("Explision lightning")]
	public AudioClip WindHit_01;
	public AudioClip EarthMagic_01;
	public AudioClip fireball;
	public AudioClip teleport;
	public AudioClip helmet_sound;
	public AudioClip [] metal_impact_sounds;

	void Awake () {
		instance = this;
	}

	public void PlayDeadSounds () {
		if (GlobalVariables.sound) {
			// Random.Range with int arguments excludes the upper bound, so for 4 clips the index
			// is 0 to 3; the array must hold at least one clip or the index is out of range.
			AudioSource.PlayClipAtPoint (dead_sounds [Random.Range (0, dead_sounds.Length)], Vector3.zero);
		}
	}

	public void PlayIceDeadSounds () {
		if (GlobalVariables.sound) {
			AudioSource.PlayClipAtPoint (ice_dead_sounds [Random.Range (0, ice_dead_sounds.Length)], Vector3.zero);
		}
	}

	public void PlayImpactSound (string body_part_name) {
		if (GlobalVariables.sound) {
			// Only the exact string "head" gets the head-shot clip; any other part name, including
			// null, falls through to a random impact clip.
			if (body_part_name == "head") {
				AudioSource.PlayClipAtPoint (head_shot_sound, Vector3.zero);
			} else {
				AudioSource.PlayClipAtPoint (impact_sounds [Random.Range (0, impact_sounds.Length)], Vector3.zero);
			}
		}
	}

	public void PlayFreezeSound () {
		if (GlobalVariables.sound) {
			AudioSource.PlayClipAtPoint (freeze_sound, Vector3.zero);
		}
	}

	public void PlayFreezeAreaSound () {
		if (GlobalVariables.sound) {
			AudioSource.PlayClipAtPoint (freeze_area_sound, Vector3.zero);
		}
	}
	public void PlayBonusHPSound () {
		if (GlobalVariables.sound) {
			AudioSource.PlayClipAtPoint (bonus_hp_sound, Vector3.zero);
		}
	}
	public void PlayExplosionSound () {
		if (GlobalVariables.sound) {
			// Three clips start on the same frame and layer into one explosion sound.
			AudioSource.PlayClipAtPoint (Explode_10, Vector3.zero);
			AudioSource.PlayClipAtPoint (Explode_07, Vector3.zero);
			AudioSource.PlayClipAtPoint (FireHit_01, Vector3.zero);
		}
	}
	public void PlayExplosionSound_lightning () {
		if (GlobalVariables.sound) {
			AudioSource.PlayClipAtPoint (WindHit_01, Vector3.zero);
		}
	}

	public void PlayPoisonSound () {
		if (GlobalVariables.sound) {
			AudioSource.PlayClipAtPoint (EarthMagic_01, Vector3.zero);
		}
	}

	public void PlayFireballSound () {
		if (GlobalVariables.sound) {
			AudioSource.PlayClipAtPoint (fireball, Vector3.zero);
		}
	}
	public void PlayTeleportSound () {
		if (GlobalVariables.sound) {
			AudioSource.PlayClipAtPoint (teleport, Vector3.zero);
		}
	}
	public void PlayHelmetSound () {
		if (GlobalVariables.sound) {
			AudioSource.PlayClipAtPoint (helmet_sound, Vector3.zero);
		}
	}

	public void PlayMetalImpactSounds () {
		if (GlobalVariables.sound) {
			AudioSource.PlayClipAtPoint (metal_impact_sounds [Random.Range (0, metal_impact_sounds.Length)], Vector3.zero);
		}
	}

	public void BlackHoleSound () {
		if (GlobalVariables.sound) {
			AudioSource.PlayClipAtPoint (black_hole_sound, Vector3.zero);
		}
	}

}
