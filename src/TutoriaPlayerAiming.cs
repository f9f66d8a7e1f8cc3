/*
 * Drag-to-shoot bow aiming. A press records pos1, dragging updates pos2 and poses the head, arms,
 * bow and bowstring from the drag vector, and release fires a copy of bullets[0]. Input comes from
 * the mouse in Update, gated by the tutorial flags, or from the three public Tutorial_ methods,
 * which feed the same pos1 and pos2 and call the same RotateAimingBlog and LunchArrow. power,
 * vDistance and directionVector are set during the drag and read at release. KillPlayer stops
 * aiming and drops the arm, arrow and bow as physics bodies.
 */
using UnityEngine;

public class TutoriaPlayerAiming : MonoBehaviour
{
    public Transform R_arm;
    public Transform L_arm;
    public Transform R_arm_part;
    public Transform L_arm_part;
    public Transform head;
    public Transform bow;
    public Transform bow_point;
    public bool isAiming = false;
    private Vector2 pos1;
    private Vector2 pos2;
    private Vector2 directionVector;
    private Vector2 fingerVector;
    private Vector2 previous_fingerVector;
    private Vector2 vDistance;
    private Vector2 force;
    public SpriteRenderer R_arm_spr_rnd;
    public LineRenderer bowstring;

    /// <summary>
    /// Horizontal shoulder gap divided by the L_arm to bow_point gap, fixed in Start; Rotating
    /// scales a sine by it to angle the bow.
    /// </summary>
    private float arm_length_ratio;

    public GameObject arrow;
    public GameObject[] bullets;
    private GameObject bulletInstance;

    public bool is_Dead = false;

    public bool arrow_is_active = false;

    private float angle;
    private float power;
    private float distance;
    private float offset;
    private float bow_angle_sin;
    private float bow_angle;
    private float required_angle;

    public AudioClip[] lunching_arrow_sound;

    void Start()
    {
        // The bowstring is a three-point line; its middle point is pulled back while aiming and
        // returned to x -0.4 on release.
        bowstring.positionCount = 3;
        bowstring.sortingOrder = 3;
        bowstring.SetPosition(0, new Vector3(-0.4f, 1.38f, 0));
        bowstring.SetPosition(1, new Vector3(-0.4f, -0.1f, 0));
        bowstring.SetPosition(2, new Vector3(-0.4f, -1.38f, 0));

        float d1 = Mathf.Abs(R_arm.transform.position.x - L_arm.transform.position.x);
        float d2 = Mathf.Abs(L_arm.transform.position.x - bow_point.transform.position.x);
        // With the arms 0.5 apart and bow_point 1.0 from L_arm, the ratio is 0.5.
        arm_length_ratio = (d1 / d2);
    }

    void Update()
    {
        // During the tutorial, mouse input is read only while Tutorial allows touches.
        if(GlobalVariables.tutorial_is_completed == false)
        {
            if (Tutorial.instance.is_player_can_touch_screen == false)
            {
                return;
            }
        }        
        if (!GlobalVariables.tutorial_is_completed && !Tutorial.instance.is_player_can_touch_screen)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            if (is_Dead == true)
            {
                return;
            }

            if (isAiming == false)
            {
                isAiming = true;
            }
            // The touch is converted to world units and its z is dropped, so every drag distance
            // is measured in world space.
            var mouse_pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pos1 = new Vector2(mouse_pos.x, mouse_pos.y);
        }
        if (Input.GetMouseButton(0))
        {
           
            if (is_Dead == true)
            {
                return;
            }

            if (isAiming == false)
            {
                return;
            }
            var mouse_pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pos2 = new Vector2(mouse_pos.x, mouse_pos.y);
            RotateAimingBlog();
        }
        if (Input.GetMouseButtonUp(0))
        {
            if (is_Dead == true)
            {
                return;
            }

            if (isAiming == false)
            {
                return;
            }

            // Aiming ends and the string returns to rest before LunchArrow decides whether
            // anything is fired.
            isAiming = false;
            bowstring.SetPosition(1, new Vector3(-0.4f, -0.1f, 0));
            LunchArrow();
        }

    }

    void RotateAimingBlog()
    {
        // Runs from the finger back to the press point, so the shot goes opposite the drag.
        fingerVector = pos1 - pos2;

        if(previous_fingerVector == fingerVector)
        {
            return;
        }

        fingerVector.Normalize();

        //Calculating force
        vDistance = Vector2.ClampMagnitude((pos1 - pos2), 6f);


        //Counting power

        power = vDistance.magnitude * 71 * 2;

        // power is 142 per unit of drag, capped at 6 units: a 2-unit drag gives 284 and the cap
        // gives 852. Drags under 0.5 units fall below 71 and leave the pose unchanged.
        if (power < 71f)
        {
            return;
        }

        //Making arrow visible

        if (arrow_is_active == false)
        {
            arrow_is_active = true;
            arrow.SetActive(true);
        }

        Moving();
        Rotating();
        previous_fingerVector = fingerVector;
    }

    void Moving()
    {
        //Distance bewteen player hands
        distance = Vector2.Distance(pos1, pos2);

        // Capped at 6 like vDistance. The hand and the string's middle point both move back by a
        // quarter of it, at most 1.5 units.
        if (distance > 6f)
        {
            distance = 6f;
        }

        //Offset
        offset = R_arm.InverseTransformPoint(bow_point.position).y + 1.607f;

        //Moving hand
        R_arm_part.localPosition = new Vector2(0, offset + distance / 4);

        // The arm sprite is hidden once the pulled hand's local y passes 0.029.
        if (R_arm_part.localPosition.y > 0.029f)
        {
            R_arm_spr_rnd.enabled = false;
        }
        else
        {
            R_arm_spr_rnd.enabled = true;
        }


        //Moving bow string

        bowstring.SetPosition(1, new Vector3(-0.4f - distance/4, -0.1f, 0));
    }

    /// <summary>
    /// Clamps the aim to between -60 and 67 degrees; the head turns with it but is held within 25
    /// degrees either way.
    /// </summary>
    void Rotating()
    {
        //Counting rotation angle
        angle = Mathf.Atan2(fingerVector.y, fingerVector.x) * Mathf.Rad2Deg;

        //Made maximum angle to look up for body
        if (angle > 67)
        {
            angle = 67;
        }
        else if (angle < -60)
        {
            angle = -60;
        }

        if (angle < 25 && angle > -25)
        {
            head.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }
        else if (angle > 25)
        {
            head.rotation = Quaternion.AngleAxis(25, Vector3.forward);
        }
        else
        {
            head.rotation = Quaternion.AngleAxis(-25, Vector3.forward);
        }

        //rotate hands
        R_arm.rotation = Quaternion.AngleAxis(angle + 90f, Vector3.forward);
        // Law of sines for the arm and bow triangle: sin(bow_angle) = ratio × sin(angle). With
        // ratio 0.5 and angle 30, bow_angle is about 14.5 and required_angle is 180 − 14.5 − 30 +
        // 90 = 225.5.
        bow_angle_sin = arm_length_ratio * Mathf.Sin((angle) * Mathf.Deg2Rad);  
        bow_angle = Mathf.Asin(bow_angle_sin) * Mathf.Rad2Deg;
        required_angle = 180 - bow_angle - angle;
        required_angle = required_angle + 90f;

        //rotate
        L_arm.rotation = Quaternion.AngleAxis(-required_angle, Vector3.forward);
        bow.localRotation = Quaternion.Euler(new Vector3(0, 0, -(90 + bow_angle)));

        //VectorMaths
        directionVector = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));

        AimTips.instance.ShowAimingTip(pos2, distance, directionVector, arrow.transform.position);
    }

    /// <summary>
    /// Fires nothing when power is below 71 or vDistance.x is negative, which means the release
    /// point lies to the right of the press point. The force is power × drag length, or 142 ×
    /// length²: a 2-unit drag gives 568 and the 6-unit cap gives 5112.
    /// </summary>
    void LunchArrow()
    {
        //Making arrow invisible
        if (power < 71f || vDistance.x < 0)
        {
            return;
        }

        arrow.SetActive(false);
        arrow_is_active = false;

        //Creating arrow
        bulletInstance = Instantiate(bullets[0], arrow.transform.position, arrow.transform.rotation);

        //Lunching arrow
        force = directionVector * vDistance.magnitude * power;
        bulletInstance.GetComponent<Rigidbody2D>().AddForce(force);

        if (GlobalVariables.sound == true)
        {
            // A random launch clip plays at the world origin.
            AudioSource.PlayClipAtPoint(lunching_arrow_sound[Random.Range(0, lunching_arrow_sound.Length)], Vector3.zero);
        }
    }

    void ResetBowString()
    {
        bowstring.SetPosition(0, new Vector3(-0.4f, 1.38f, 0));
        bowstring.SetPosition(1, new Vector3(-0.4f, -0.1f, 0));
        bowstring.SetPosition(2, new Vector3(-0.4f, -1.38f, 0));
    }

    void Reset_R_arm_part()
    {
        var offset = R_arm.InverseTransformPoint(bow_point.position).y + 1.607f;

        R_arm_part.localPosition = new Vector2(0, offset);

        R_arm_spr_rnd.enabled = true;
    }

    //EventsSection

    public void KillPlayer()
    {
        // Once set, every mouse branch in Update returns before acting.
        is_Dead = true;

        CancelInvoke("FindAngleAndPower");
        CancelInvoke("LaunchingArrow");

        // The pulled arm becomes a dynamic body on its hinge so it falls; the arrow and bow are
        // let go separately after 0.1 to 0.3 seconds each.
        R_arm_part.GetComponent<Rigidbody2D>().isKinematic = false;
        R_arm_part.GetComponent<HingeJoint2D>().enabled = true;
        ResetBowString();
        R_arm_part.localPosition = new Vector2(0, -0.76f);
        R_arm_spr_rnd.enabled = true;
        Invoke("ReleaseArrow", Random.Range(0.1f, 0.3f));
        Invoke("ReleaseBow", Random.Range(0.1f, 0.3f));
    }

    void ReleaseBow()
    {
        // The bow leaves the hierarchy as a dynamic body carrying L_arm_part's current velocity.
        bow.transform.SetParent(null);
        bow.GetComponent<Rigidbody2D>().isKinematic = false;
        bow.GetComponent<Rigidbody2D>().velocity = L_arm_part.GetComponent<Rigidbody2D>().velocity;
    }

    void ReleaseArrow()
    {
        arrow.transform.SetParent(null);
        arrow.GetComponent<Rigidbody2D>().isKinematic = false;
        arrow.GetComponent<Rigidbody2D>().velocity = R_arm_part.GetComponent<Rigidbody2D>().velocity;
    }

    /// <summary>
    /// These three entries drive the same aim from a scripted hand position; unlike the mouse path,
    /// they skip the is_Dead and isAiming checks.
    /// </summary>
    public void Tutorial_GetMouseButtonDown(Vector3 hand_pos)
    {

        pos1 = new Vector2(hand_pos.x, hand_pos.y);

    }

    public void Tutorial_GetMouseButton(Vector3 hand_pos)
    {
        
        pos2 = new Vector2(hand_pos.x, hand_pos.y);
        RotateAimingBlog();

    }

    public void Tutorial_GetMouseButtonUp()
    {
        bowstring.SetPosition(1, new Vector3(-0.4f, -0.1f, 0));
        LunchArrow();
    }    
}
