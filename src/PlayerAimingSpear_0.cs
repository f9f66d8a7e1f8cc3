/*
 * Aims and throws the spear from two points passed in by the caller. RotateAimingBlog turns the
 * start and current points into a drag vector and a power value, then rotates the head and body
 * and shows the aim tip. LaunchSpear starts the throw animation, and LaunchSimpleSpear spawns the
 * projectile and schedules ShowSpear. ShowSpear re-enables throwing. The can_throw_spear flag
 * gates all of this and starts false, so Init must run before any aiming takes effect. KillPlayer
 * cancels the pending reappearance and drops the held spear.
 */
using UnityEngine;

public class PlayerAimingSpear_0 : MonoBehaviour
{

	private Vector2 fingerVector;
	private Vector2 previous_fingerVector;
	private Vector2 directionVector;

	private Vector2 vDistance;

	public PlayerWeaponController_0 player_weapon_controller;

	public GameObject trajectory_start_pos;

	public GameObject spear_bullet;
	private GameObject spearInstance;

	Vector2 force;

	public bool spear_is_active;

	public float angle;
	private float angle2;
	private float power;
	private float distance;

	public AnimationClip spear_throw_anim;

	/// <summary>
	/// Set by Init and ShowSpear, and cleared by LaunchSpear, so only one throw is in flight at a
	/// time.
	/// </summary>
	private bool can_throw_spear;

	public void Init ()
	{
		can_throw_spear = true;
	}

	public void RotateAimingBlog(Vector2 pos1, Vector2 pos2)
	{
		if (can_throw_spear == false)
			return;
		
		fingerVector = pos1 - pos2;

		// An unchanged drag vector is skipped, so a finger held still does no work.
		if (previous_fingerVector == fingerVector)
		{
			return;
		}


		//for moving ------------------
		previous_fingerVector = fingerVector;
		//for moving ------------------

		fingerVector.Normalize ();

		vDistance = Vector2.ClampMagnitude (pos1 - pos2, 6.0f);//Вектор длиной 6.0f
		// The drag is clamped to 6 world units and then scaled by 142, giving power from 0 to 852.
		// E.g. a drag of 3 gives 426.
		power = vDistance.magnitude * 142.0f;


		Moving(pos1, pos2);

		// Power under 71 (a drag shorter than 0.5) skips rotation, so directionVector keeps the
		// last valid aim.
		if (power < 142f / 2)
			return;
		
		Rotating (pos2);
	}

	private void Moving(Vector2 pos1, Vector2 pos2)
	{
		distance = Vector2.Distance(pos1, pos2);

		if (distance > 6.0f)
			distance = 6.0f;
	}

	/// <summary>
	/// Rotating script
	/// </summary>
	/// <param name="pos2">Position of your finger right now</param>
	private void Rotating(Vector2 pos2)
	{
		angle = Mathf.Atan2 (fingerVector.y, fingerVector.x) * Mathf.Rad2Deg;//Определяем угол наклона

		angle = Mathf.Atan2 (fingerVector.y, fingerVector.x) * Mathf.Rad2Deg;//Определяем угол наклона

		// The body angle is clamped to [-60, 65] and the head to [-25, 25]. E.g. a finger angle of
		// 80° gives body 65 and head 25.
		angle = (angle > 65f) ? 65f : (angle < -60f) ? -60f : angle;

		angle2 = (angle > 25f) ? 25f : (angle < -25f) ? -25f : angle;

		player_weapon_controller.head.localRotation = Quaternion.AngleAxis(angle2,  Vector3.forward);

		angle2 = (angle > 65f) ? 35f : (angle < -60f) ? angle : angle;
		player_weapon_controller.body.rotation = Quaternion.AngleAxis (angle, Vector3.forward);


		// The direction is rebuilt from the clamped angle, not from the raw finger vector, so
		// throws never leave the allowed arc.
		directionVector = new Vector2 (Mathf.Cos (angle * Mathf.Deg2Rad), Mathf.Sin (angle * Mathf.Deg2Rad));//Вектор под рассчитанным углом

		// The aim tip always gets a fixed length of 6, unlike the bow, which passes the real drag
		// distance.
		AimTips.instance.ShowAimingTip(pos2, 6f, directionVector, trajectory_start_pos.transform.position);

	}

	/// <summary>
	/// Starts the spear throw animation
	/// </summary>
	public void LaunchSpear()
	{
		if (power < 142f / 2 || can_throw_spear == false)
			return;

		player_weapon_controller.anim.SetTrigger ("throw_spear");

		can_throw_spear = false;
	}

	private void ReleaseSpearAfterDeath()
	{
		player_weapon_controller.spear.transform.SetParent (null);
		player_weapon_controller.spear.GetComponent<Rigidbody2D> ().isKinematic = false;
		// The detached spear inherits the arm's velocity, so it falls away with the ragdoll.
		player_weapon_controller.spear.GetComponent<Rigidbody2D> ().velocity = player_weapon_controller.r_arm_part.GetComponent<Rigidbody2D> ().velocity;
	}

	public void LaunchSimpleSpear()
	{
		player_weapon_controller.spear.SetActive (false);

		spearInstance = Instantiate(spear_bullet, player_weapon_controller.spear.transform.position, player_weapon_controller.spear.transform.rotation);

		// The force is fixed at 6 × 852 = 5112 along the aim, whatever the drag length.
		force = directionVector * 6 * 852;

		spearInstance.GetComponent<Rigidbody2D>().AddForce(force);

		player_weapon_controller.PlayLaunchingArrowSound ();

		Player_statistics.arrows_count ++;
		// The held spear reappears and throwing re-enables 0.1 s before the throw animation ends.
		Invoke ("ShowSpear", spear_throw_anim.length - 0.1f);
	}

	private void ShowSpear()
	{
		player_weapon_controller.spear.SetActive (true);
		can_throw_spear = true;
	}

	public void KillPlayer()
	{
		CancelInvoke ("FindAngleAndPower");
		CancelInvoke ("LaunchingArrow");
		// Cancelling ShowSpear keeps a dead player from regaining the ability to throw. The spear
		// is dropped after a random 0.1 to 0.3 s.
		CancelInvoke ("ShowSpear");
		Invoke ("ReleaseSpearAfterDeath", Random.Range (0.1f, 0.3f));
	}
}
