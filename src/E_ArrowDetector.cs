/*
 * Lets an enemy mage react to incoming arrows. When an arrow enters the trigger, it projects the
 * arrow's position a short way ahead. If the path from the arrow to that point crosses a vertical
 * segment 4 units to the detector's right, the mage shields or teleports. SetProtectValues decides
 * which reactions are allowed; with both allowed, each has about an even chance.
 */
using UnityEngine;

public class E_ArrowDetector : MonoBehaviour {

    public E_mageAttack mage;

    /// <summary>
    /// These ends of the guard segment are fixed in world space when SetStartAndEndPos runs, and
    /// they do not follow later movement unless it is called again.
    /// </summary>
    Vector2 start_pos;
    Vector2 end_pos;

    bool use_shield;
    bool use_teleport;

    Vector2 pos;




    void Start()
    {
        SetStartAndEndPos();
    }




    public void SetProtectValues(bool shield_value, bool teleport_value)
    {
        use_shield = shield_value;
        use_teleport = teleport_value;
    }







    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Arrow")
        {
            float velocityMagnitude;


            // The collider may sit on a child of the arrow; the Rigidbody2D is then read from the
            // parent, while the start point stays at the collider's own position.
            if (other.transform.parent == null)
            {
                velocityMagnitude = other.transform.GetComponent<Rigidbody2D>().velocity.magnitude;

                // A time of 10 / speed carries the arrow about 10 units along its velocity before
                // the drop; for example, speed 20 gives t = 0.5.
                pos = ArrowDetector_Methods.GetPos(other.transform.position, other.transform.GetComponent<Rigidbody2D>().velocity, 10f / velocityMagnitude);
            }
            else
            {
                velocityMagnitude = other.transform.parent.GetComponent<Rigidbody2D>().velocity.magnitude;

                pos = ArrowDetector_Methods.GetPos(other.transform.position, other.transform.parent.GetComponent<Rigidbody2D>().velocity, 10f / velocityMagnitude);
            }


            if (ArrowDetector_Methods.LineSegmentIntersection(other.transform.position, pos, start_pos, end_pos))
            {
                if (use_shield && use_teleport)
                {
                    if (Random.value > 0.5f)
                    {
                        mage.UseShield();
                    }
                    else
                    {
                        mage.UseTeleport();
                    }
                }
                else
                {
                    if (use_shield)
                    {
                        mage.UseShield();
                    }
                    else if (use_teleport)
                    {
                        mage.UseTeleport();
                    }
                }
            }
        }
    }








    public void SetStartAndEndPos()
    {
        // The segment spans from 2.8 below to 2.3 above the detector, at x + 4.
        start_pos = new Vector2(transform.position.x + 4.0f, transform.position.y - 2.8f);
        end_pos = new Vector2(transform.position.x + 4.0f, transform.position.y + 2.3f);
    }


}
