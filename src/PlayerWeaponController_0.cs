/*
 * Turns the player's finger drag into aiming and throwing. A touch that starts away from the UI
 * sets the drag's start point. Each move or hold passes the start and current points to
 * PlayerAimingSpear_0.RotateAimingBlog, and lifting the tracked finger calls LaunchSpear. Update
 * runs the touch path only while can_change_weapon_type is true. Start must call Init on the
 * PlayerAimingSpear_0 on the same object before any input is handled.
 */
using UnityEngine;

using UnityEngine.EventSystems;

public class PlayerWeaponController_0 : MonoBehaviour {

	public AudioClip[] launching_arrow_sound;

	public Animator anim;

	private bool isAiming = false;
	private Vector2 pos1;
	private Vector2 pos2;

	private PlayerAimingSpear_0 player_aiming_spear;

	private bool first_weapon_was_saved = false;

	private bool qqq = false;

	public Transform r_arm_part;

	public Transform body;

	public Transform head;


	public SpriteRenderer R_arm_spr_rnd;
	public GameObject bow;
	public GameObject arrow;

	public GameObject spear;
	public GameObject shuriken;

	private bool can_change_weapon_type = true;

	private float change_anim_length;

	private bool is_level1 = false;

	public Animator weapon_1_slot_anim;

	private bool second_weapon_is_activated = false;
	/// <summary>
	/// The fingerId of the one touch being followed, or -1 when no touch is followed.
	/// </summary>
	private int f_id = -1;


	void Start () {

		// The PlayerAimingSpear_0 must be on the same object, or this lookup gives null and Init
		// fails.
		player_aiming_spear = GetComponent<PlayerAimingSpear_0> ();
		player_aiming_spear.Init ();

	}









	void MouseControl () {
		if (Input.GetMouseButtonDown (0)) {
			
			// A press over a UI element does not start aiming, so tapping a button never throws.
			if(EventSystem.current.IsPointerOverGameObject() == false) {

				if (isAiming == false) {
					isAiming = true;
				}

				//	save start point
				Vector3 touch_pos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
				pos1 = new Vector2 (touch_pos.x, touch_pos.y);
			}
		}

		// While the button is held, pos2 follows the pointer each frame, and the aim is turned
		// from the fixed pos1 to it.
		if (Input.GetMouseButton(0) && isAiming == true) {

			Vector3 touch_pos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			pos2 = new Vector2 (touch_pos.x, touch_pos.y);

			player_aiming_spear.RotateAimingBlog (pos1, pos2);
		}

		if (Input.GetMouseButtonUp(0) && isAiming == true) {

			isAiming = false;

			player_aiming_spear.LaunchSpear ();

		}	
	}

	void TouchControl () {
		// With no touches, the followed finger and the aiming state are cleared, so the next touch
		// starts fresh.
		if (Input.touchCount <= 0) {
			f_id = -1;
			isAiming = false;
		}

		for (int i = 0; i < Input.touchCount; i++) {

			if (f_id == -1) {
				f_id = Input.GetTouch (i).fingerId;
			} else if (f_id > Input.touchCount - 1) {
				f_id = Input.GetTouch (i).fingerId;
			}


			if (Input.GetTouch (i).phase == TouchPhase.Began) {

				if (Input.GetTouch (i).fingerId == f_id) {

					if (EventSystem.current.IsPointerOverGameObject (Input.GetTouch (i).fingerId) == false) {

						if (isAiming == false) {
							isAiming = true;
						}

						//	save start point
						Vector3 touch_pos = Camera.main.ScreenToWorldPoint (Input.GetTouch (i).position);
						pos1 = new Vector2 (touch_pos.x, touch_pos.y);
						// pos2 starts equal to pos1, so the first aim update on a new touch is a
						// zero-length drag.
						pos2 = pos1;

						player_aiming_spear.RotateAimingBlog (pos1, pos2);
					}
				}
			}

			if (Input.GetTouch (i).phase == TouchPhase.Moved || Input.GetTouch (i).phase == TouchPhase.Stationary) {

				if (isAiming == true) {

					if (Input.GetTouch (i).fingerId == f_id) {
						Vector3 touch_pos = Camera.main.ScreenToWorldPoint (Input.GetTouch (i).position);
						pos2 = new Vector2 (touch_pos.x, touch_pos.y);

						player_aiming_spear.RotateAimingBlog (pos1, pos2);
					}
				}
			}

			// A cancelled touch also throws, and only the followed finger can end the aim.
			if (Input.GetTouch (i).phase == TouchPhase.Ended || Input.GetTouch (i).phase == TouchPhase.Canceled) {

				if (isAiming == true) {

					if (Input.GetTouch (i).fingerId == f_id) {
						isAiming = false;

						f_id = -1;

						player_aiming_spear.LaunchSpear ();
					}
				}
			}
		}
	}

	void Update () {

		// While this is false, no touch is read, so aiming and throwing stop.
		if (can_change_weapon_type == false) return;

		TouchControl ();
	}








	public void PlayLaunchingArrowSound () {
		if (GlobalVariables.sound == true) {
			// Random.Range with ints excludes its upper bound, so any index in the array can be
			// picked; the array needs at least one clip.
			AudioSource.PlayClipAtPoint (launching_arrow_sound [Random.Range (0, launching_arrow_sound.Length)], Vector3.zero);
		}
	}
}
