/*
 * Reads the player's touch input each frame and drives PlayerAimingSpear. A press records the
 * start point, holding or moving updates aim and the power-shot timer, and lifting the finger
 * requests a throw. Update skips input while the game is paused, the player is frozen or the
 * player is dead. Freeze and UnFreeze pause the animator and bring back a spear hidden during the
 * freeze. KillPlayer stops the animator and forwards death to the aiming component.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerWeaponController : MonoBehaviour {

    public AudioClip[] launching_arrow_sound;
    public PlayerWeapons player_weapons;
    public Animator anim;
    public AnimationClip spear_to_bow_anim;

    private bool isAiming;

    private Vector2 pos1;
    private Vector2 pos2;

    /// <summary>
    /// Finger id being tracked; -1 means none.
    /// </summary>
    private int f_id = -1;

    private PlayerAimingSpear player_aiming_spear;

    private bool first_weapon_was_saved;

    private bool qqq;

    public Transform body;
    public Transform head;

    public GameObject bow;
    public GameObject arrow;
    public GameObject spear;
    public GameObject shuriken;
    public SpriteRenderer R_arm_spr_rnd;

    private bool is_level1;

    private Vector3 touch_pos;

    public bool is_frozen;


    /// <summary>
    /// Init must run before any aim call, since it unlocks throwing.
    /// </summary>
    void Start () {
        player_aiming_spear = GetComponent<PlayerAimingSpear>();
        player_aiming_spear.Init();
   }
	
  
    /// <summary>
    /// Mouse version of the same press, hold and release flow. Presses over UI elements do not
    /// start aiming.
    /// </summary>
    void MouseControl()
    {
        if (Input.GetMouseButtonDown(0) && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            if (!isAiming)
            {
                isAiming = true;
            }

            // Converts to world space and drops z.
            touch_pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pos1 = new Vector2(touch_pos.x, touch_pos.y);
        }

        if (Input.GetMouseButton(0) && isAiming)
        {

           
            touch_pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pos2 = new Vector2(touch_pos.x, touch_pos.y);

            player_aiming_spear.RotateAimingBlog(pos1, pos2);
            player_aiming_spear.PowerArrorTimer();
        }

        if (Input.GetMouseButtonUp(0) && isAiming)
        {
            isAiming = false;


            player_aiming_spear.LaunchSpear();
        }

        
        

    }

    /// <summary>
    /// Tracks a single finger through Began, Moved or Stationary, and Ended or Canceled. With no
    /// touches, tracking and aiming reset.
    /// </summary>
    void TouchControl()
    {
        if (Input.touchCount <= 0)
        {
            f_id = -1;
            isAiming = false;
        }

        for (int i = 0; i < Input.touchCount; i++)
        {
            // Adopts the first touch's finger when none is tracked.
            if (f_id == -1)
            {
                f_id = Input.GetTouch(i).fingerId;
            }
            else if (f_id > Input.touchCount-1)
            {
                f_id = Input.GetTouch(i).fingerId;
            }

            if (Input.GetTouch(i).phase == TouchPhase.Began)
            {
                if (Input.GetTouch(i).fingerId == f_id)
                {
                    // Touches that start over UI do not begin aiming.
                    if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(i).fingerId))
                    {
                        if (!isAiming)
                        {
                            isAiming = true;
                        }

                        touch_pos = Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position);

                        pos1 = new Vector2(touch_pos.x, touch_pos.y);
                        // The drag starts at zero length, and the power timer starts counting from
                        // the press.
                        pos2 = pos1;
                        player_aiming_spear.PowerArrorTimer();
                    }
                }
            }

            // Stationary is included so the power timer keeps running while the finger rests.
            // RotateAimingBlog skips repeated identical vectors.
            if (Input.GetTouch(i).phase == TouchPhase.Moved || Input.GetTouch(i).phase == TouchPhase.Stationary)
            {
                if (isAiming)
                {
                    if (Input.GetTouch(i).fingerId == f_id)
                    {
                        touch_pos = Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position);

                        pos2 = new Vector2(touch_pos.x, touch_pos.y);

                        player_aiming_spear.RotateAimingBlog(pos1, pos2);
                        player_aiming_spear.PowerArrorTimer();

                    }
                }
            }
                



            // A cancelled touch counts as a release and also requests a throw.
            if (Input.GetTouch(i).phase == TouchPhase.Ended || Input.GetTouch(i).phase == TouchPhase.Canceled)
            {
                if (isAiming)
                {
                    if (Input.GetTouch(i).fingerId == f_id)
                    {
                        isAiming = false;

                        // Clears tracking so the next touch can be adopted.
                        f_id = -1;

                        player_aiming_spear.LaunchSpear();
                    }
                   
                }
            }
        }
    }

    /// <summary>
    /// PauseGame.instance and SingleGameController_1.instance must exist, since both are read every
    /// frame.
    /// </summary>
    void Update()
    {
        if(PauseGame.instance.isPaused || is_frozen) return;
        if(SingleGameController_1.instance.isPlayerDead) return;
        TouchControl();
    }

    public void SaveFirstWeaponType()
    {
        if (first_weapon_was_saved) return;
        first_weapon_was_saved = true;
    }

    /// <summary>
    /// Plays a random clip from the array at the world origin, only when sound is on.
    /// </summary>
    public void PlayLaunchingArrowSound()
    {
        if(GlobalVariables.sound)AudioSource.PlayClipAtPoint(launching_arrow_sound[UnityEngine.Random.Range(0, launching_arrow_sound.Length)], Vector3.zero);
    }

    /// <summary>
    /// Disabling the animator freezes the current pose before the spear is released.
    /// </summary>
    public void KillPlayer()
    {
        anim.enabled = false;
        player_aiming_spear.KillPlayer();
    }

    /// <summary>
    /// is_frozen stops input in Update. The animator speed is only zeroed if the animator is
    /// active.
    /// </summary>
    public void Freeze()
    {
        is_frozen = true;
        if (anim.isActiveAndEnabled)
        {
            anim.speed = 0;
        }
    }

    /// <summary>
    /// Restores animator speed if it is active, otherwise keeps it disabled, for example after
    /// death. It then shows any spear hidden during the freeze.
    /// </summary>
    public void UnFreeze()
    {
        is_frozen = false;

        if (anim.isActiveAndEnabled)
        {
            anim.speed = 1;
        }
        else
        {
            anim.enabled = false;
        }

        player_aiming_spear.ShowSpearAfterFreeze();
    }

    bool isFrozen()
    {
        return is_frozen;
    }


}
