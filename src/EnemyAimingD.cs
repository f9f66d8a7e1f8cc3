/*
 * Runs a repeating aim-and-shoot cycle for a bow enemy. StartShooting waits a random 1–2 s and
 * then calls FindAngleAndPower, which picks a launch angle and solves the launch speed a
 * projectile under 9.81 gravity needs to reach the target. The Rotate coroutine then blends the
 * arms, head, bow and bowstring into that pose over 0.5 s. Half a second later LaunchingArrow
 * fires the bullet prefab and calls StartShooting again. The is_Dead and is_frozen flags are
 * checked at each stage, and KillEnemy and Freeze cancel pending calls through the same
 * method-name strings the Invoke calls use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyAimingD : MonoBehaviour
{
    /// <summary>
    /// bow_point's position, measured in R_arm's local frame, sets where R_arm_part rests before a
    /// draw.
    /// </summary>
    public Transform R_arm, L_arm, R_arm_part,  head, L_arm_part, bow, bow_point;
    Vector2 pos1, pos2, directionVector;
    public SpriteRenderer R_arm_spr_rnd;
    public LineRenderer bowstring;
    /// <summary>
    /// Used as the sine scale when deriving the bow angle from the aim angle; because it is below
    /// 1, the Mathf.Asin argument always stays within -1 to 1.
    /// </summary>
    float arm_length_ratio;

    /// <summary>
    /// arrow is the arrow held on the bow, which is hidden at launch and dropped loose on death;
    /// bullet is the prefab that is spawned and pushed with AddForce.
    /// </summary>
    public GameObject arrow, bullet;

    private Transform target;
    /// <summary>
    /// previousAngle keeps the last aim in degrees, so Rotate swings on from it instead of snapping
    /// to the new angle.
    /// </summary>
    private float previousAngle, angle;
    /// <summary>
    /// Launch speed solved in FindAngleAndPower; LaunchingArrow adds a random error to it before
    /// turning it into a force.
    /// </summary>
    private float power;
    private float startTime;
    private float offset;
    /// <summary>
    /// Draw length taken from power and capped at 6; a quarter of it pulls back both the hand and
    /// the bowstring.
    /// </summary>
    private float distance;
    private bool is_Dead;
    public float minShotDelay, maxShotDelay;
    private float time_between_shots;
    public AudioClip[] lunching_arrow_sound;
    public bool with_apple;
    public bool is_frozen;
    /// <summary>
    /// Set only by SetMissOffset and never cleared in this class; it doubles the random power error
    /// outside the first branch of GetPowerOffset.
    /// </summary>
    bool miss_offset;
    

    // Start is called before the first frame update
    void Start()
    {
        arm_length_ratio = 0.4334147f;

        target = SingleGameController_1.instance.player.transform;

        angle = 0;

        // Point 0 is the top of the string, point 1 the nock and point 2 the bottom, as
        // ResetBowString sets them; only point 1 moves during a draw.
        bowstring.positionCount = 3;
        bowstring.sortingOrder = 3;

        StartShooting();
    }

    void StartShooting()
    {
        if (SingleGameController_1.instance.isPlayerDead) return;

        if (is_Dead || is_frozen) return;

        // Rolled once per cycle, but only GetPowerOffset reads it, to choose an accuracy band; it
        // does not change the wait before the next shot.
        time_between_shots = Random.Range(minShotDelay, maxShotDelay);

        // Invoke is called by string name so that CancelInvoke with the same name in KillEnemy and
        // Freeze can drop it.
        Invoke("FindAngleAndPower", Random.Range(1f, 2f));
    }

    void FindAngleAndPower()
    {
        if (is_Dead || is_frozen) return;

        Reset_R_arm_part();

        arrow.SetActive(true);

        // Saves the current pose so the next swing starts from the previous shot's angle.
        previousAngle = angle;

        arrow.SetActive(true);

        float x0 = target.position.x;
        float y0 = target.position.y;
        float x = transform.position.x;
        float y = transform.position.y;

        // The vector points from the target to the enemy. After normalising, its y is the sine of
        // the elevation, so rot_z is that elevation in degrees, between -90 and 90.
        Vector2 directionToTransform = new Vector2(x - x0, y - y0);
        directionToTransform.Normalize();
        float rot_z = Mathf.Asin(directionToTransform.y) * Mathf.Rad2Deg; // Arc sin

        // The angle is drawn from -60 up to a margin below rot_z, and the margin widens to 15 once
        // the count reaches 2. For example, rot_z 20 gives a range of -60 to 5 instead of -60 to
        // 15.
        if (GlobalVariables.deaths_from_first_enemy_count >= 2)
        {
            angle = Random.Range(-60f, rot_z - 15f);
        }
        else
        {
            angle = Random.Range(-60f, rot_z - 5f);
        }

        float x_dist = x0 - x;

        // At launch angle θ the arrow would be at height y + dx·tanθ above x0 with no gravity; the
        // drop from there to y0 takes t = sqrt(2·drop/9.81). Horizontal speed dx/t divided by cosθ
        // gives the launch speed. Example: dx 10, θ 0 and y − y0 = 4.905 give t = 1 and power 10.
        float fall_time_squared = 2 * (y + (x0 - x) * Mathf.Tan(angle * Mathf.Deg2Rad) - y0) / 9.81f;
        float fall_time = Mathf.Sqrt(fall_time_squared);

        power = (x_dist / fall_time) / Mathf.Cos(angle * Mathf.Deg2Rad);

        // Example: power 30 gives a distance of 5, while power 40 gives 6.67, which is capped to
        // 6.
        distance = power / 6;
        if (distance > 6) distance = 6f;

        startTime = Time.time;
        StartCoroutine("Rotate");
    }

    IEnumerator Rotate() // Enemy Aiming
    {
        if (is_Dead || is_frozen)
        {
            StopCoroutine("Rotate");
            yield return null;
        }
        float current_angle = -500;
        float t = 0;

        // t goes from 0 to just past 1 over 0.5 s; Mathf.Lerp clamps t, so the last frame lands
        // exactly on angle and distance.
        while (t <= 1)
        {
            t = (Time.time - startTime) / (0.5f);
            current_angle = Mathf.Lerp(previousAngle, angle, t);
            float current_distance = Mathf.Lerp(0, distance, t);

            RotateHandsAndBow(current_angle, current_distance);

            yield return null;
        }

        // Holds at full draw for half a second before the release.
        Invoke("LaunchingArrow", 0.5f);
    }

    void RotateHandsAndBow(float current_angle, float current_distance)
    {
        if (is_Dead || is_frozen) return;

        // The head follows the aim only within ±25 degrees and never when holding an apple;
        // outside that range it keeps its last rotation.
        if (!with_apple && (current_angle < 25f && current_angle > -25f))
            head.rotation = Quaternion.AngleAxis(current_angle, Vector3.forward);


        R_arm.rotation = Quaternion.AngleAxis(current_angle - 90, Vector3.forward);


        // Example: an aim of 30 degrees gives 0.4334 × 0.5 ≈ 0.217, so bow_angle ≈ 12.5 degrees,
        // and required_angle becomes 180 − 12.5 − 30 − 90 = 47.5.
        float bow_angle_sin = arm_length_ratio * Mathf.Sin(current_angle * Mathf.Deg2Rad);
        float bow_angle = Mathf.Asin(bow_angle_sin) * Mathf.Rad2Deg;  // arcsin

        float required_angle = 180 - bow_angle - current_angle;

        required_angle -= 90;

        L_arm.rotation = Quaternion.AngleAxis(-required_angle, Vector3.forward);

        // Uses the same rest formula as Reset_R_arm_part, then subtracts a quarter of the draw so
        // the hand moves back with the string.
        offset = R_arm.InverseTransformPoint(bow_point.position).y + 1.607f;


        R_arm_part.localPosition = new Vector2(0, offset + (-current_distance / 4));


        if (R_arm_part.localPosition.y > 0.029f)
        {
            R_arm_spr_rnd.enabled = false;
        }
        else
        {
            R_arm_spr_rnd.enabled = true;
        }

        bow.localRotation = Quaternion.Euler(new Vector3(0, 0, -(90 + bow_angle)));

        // Only the nock point moves: at the full draw of 6 it shifts from x -0.4 to 1.1.
        bowstring.SetPosition(1, new Vector3(-0.4f + (current_distance / 4), 0.1f, 0));
    }

    void LaunchingArrow()
    {
        if (SingleGameController_1.instance.isPlayerDead) return;

        if (is_Dead || is_frozen) return;

        // The held arrow is hidden at the moment its fired copy spawns with the same position and
        // rotation.
        arrow.SetActive(false);

        float cos = Mathf.Cos(angle * Mathf.Deg2Rad);
        float sin = Mathf.Sin(angle * Mathf.Deg2Rad);

        GameObject fired_arrow = Instantiate(bullet, arrow.transform.position, arrow.transform.rotation);
        // The error is added after aiming, so the bow pose matches the solved shot while the fired
        // arrow may fall short or long; power is recomputed on the next aim.
        power = power + GetPowerOffset();
        // The force is the launch direction (cos, sin) scaled by power and a fixed factor of 195.
        Vector2 launch_force = new Vector2(cos * 195 * (power), sin * 195 * (power));
        fired_arrow.GetComponent<Rigidbody2D>().AddForce(launch_force);

        

        if (GlobalVariables.sound)
            AudioSource.PlayClipAtPoint(lunching_arrow_sound[Random.Range(0, lunching_arrow_sound.Length)], Vector3.zero);

        ResetBowString();

        // Closes the loop; StartShooting itself stops it if the player or enemy is dead or the
        // enemy is frozen.
        StartShooting();
    }

    void ResetBowString()
    {
        // Straightens the string; point 1 goes back to x -0.4, which is its value at zero draw.
        bowstring.SetPosition(0, new Vector3(-0.4f, 1.38f, 0));
        bowstring.SetPosition(1, new Vector3(-0.4f, 0.1f, 0));
        bowstring.SetPosition(2, new Vector3(-0.4f, -1.38f, 0));
    }

    void Reset_R_arm_part()
    {
        float part_offset = R_arm.InverseTransformPoint(bow_point.position).y + 1.607f;
        R_arm_part.localPosition = new Vector2(0, part_offset);
        R_arm_spr_rnd.enabled = true;
    }


     /// <summary>
     /// Cancels the pending aim and launch, turns the right forearm into a hinged physics body with
     /// the hand at a fixed dropped position, and releases the arrow and bow on independent random
     /// 0.1–0.3 s timers.
     /// </summary>
     public void KillEnemy()
     {
         is_Dead = true;
         CancelInvoke("FindAngleAndPower");
         CancelInvoke("LaunchingArrow");

         R_arm_part.GetComponent<Rigidbody2D>().isKinematic = false;
         R_arm_part.GetComponent<HingeJoint2D>().enabled = true;

         ResetBowString();

         R_arm_part.localPosition = new Vector2(0, -0.76f);
         R_arm_spr_rnd.enabled = true;

        Invoke("ReleaseArrow", Random.Range(0.1f, 0.3f));
        Invoke("ReleaseBow", Random.Range(0.1f, 0.3f));
    }

    void PauseGame()
    {
        Time.timeScale = 0.2f;
    }

    void ReleaseBow()
    {
        // Unity's overloaded == treats destroyed objects as null, so this also returns once the
        // bow has been destroyed.
        if (bow == null) return;
        bow.transform.SetParent(null);

        bow.GetComponent<Rigidbody2D>().isKinematic = false;
        // The bow starts with L_arm_part's current velocity so it falls along with the ragdoll
        // rather than from rest.
        bow.GetComponent<Rigidbody2D>().velocity = L_arm_part.GetComponent<Rigidbody2D>().velocity;

        Destroy(bow.gameObject, 6);
    }

    void ReleaseArrow()
    {
        if (arrow == null) return;
        arrow.transform.SetParent(null);

        arrow.GetComponent<Rigidbody2D>().isKinematic = false;
        arrow.GetComponent<Rigidbody2D>().velocity = R_arm_part.GetComponent<Rigidbody2D>().velocity;

        Destroy(arrow, 6);
    }

    /// <summary>
    /// Returns the random power error. Once the death count reaches 2, it is always a miss of 4–5
    /// in either direction with equal odds. Otherwise it is symmetric, chosen by
    /// time_between_shots: up to 1.5 gives ±4, up to 2 gives ±3.5, up to 3 gives ±2.5 and above
    /// that ±4. miss_offset doubles it, so ±2.5 becomes ±5.
    /// </summary>
    float GetPowerOffset()
    {
        float power_offset = 0f;
        
        if (GlobalVariables.deaths_from_first_enemy_count >= 2)
        {
            if (UnityEngine.Random.value > 0.5f)
            {
                power_offset = UnityEngine.Random.Range(4f, 5f);
            }
            else
            {
                power_offset = UnityEngine.Random.Range(-5f, -4f);
            }
            return power_offset;
        }
        // offset depends on shot delay
        if (time_between_shots <= 1.5f) 
        {
            power_offset = Random.Range(-4f, 4f);
        }
        else if (time_between_shots > 1.5f && time_between_shots <= 2f)
        {
            power_offset = Random.Range(-3.5f, 3.5f);
        }
        else if (time_between_shots > 2f && time_between_shots <= 3f)
        {
            power_offset = Random.Range(-2.5f, 2.5f);
        }
        else
        {
            power_offset = Random.Range(-4f, 4f);
        }

        if (miss_offset)
        {
            power_offset *= 2;
        }

        return power_offset;
    }

    public void Freeze()
    {
        is_frozen = true;
        // A pending aim is dropped; UnFreeze starts the cycle again.
        CancelInvoke("FindAngleAndPower");
        CancelInvoke("LaunchingArrow");
    }

    public void UnFreeze()
    {
        is_frozen = false;

        // Restarts from the 1–2 s wait; StartShooting still refuses if the enemy or the player is
        // dead.
        StartShooting();
    }

    bool isFrozen()
    {
        return is_frozen;
    }

    public void SetMissOffset()
    {
        miss_offset = true;
    }
    
}
