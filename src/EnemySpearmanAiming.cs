/*
 * Runs a repeating throw cycle against the player. StartShooting waits 1 to 2 seconds, then
 * FindAngleAndPower picks a random angle and computes the launch power for it. Rotate swings the
 * body to that angle over 0.3 s, and LaunchSpear sets the throw animation trigger.
 * LaunchSimpleSpear spawns the flying spear with a force built from the shared angle and power,
 * then restarts the cycle. Every step checks is_Dead and is_frozen, so killing or freezing breaks
 * the chain. UnFreeze restarts the chain, and KillEnemy drops the held spear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemySpearmanAiming : MonoBehaviour
{
    public Transform r_arm_part;
    public Transform head;
    public Transform body;
    public bool isAiming;
    Vector2 pos1;
    Vector2 pos2;
    Vector2 directionVector;
    Vector2 launch_force;
    Vector2 previous_fingerVector;
    Vector2 vDistance;
    Vector2 force;
    public GameObject spear;
    public GameObject bullet;
    GameObject spearInstance;
    public bool is_Dead;
    public bool spear_is_active;

    /// <summary>
    /// Throw angle in degrees, shared by aiming, rotation and the launch force.
    /// </summary>
    float angle;
    float power;
    float distance;

    float offset;
    float bow_angle_sin;
    float bow_angle;
    float required_angle;

    public AudioClip[] lunching_arrow_sound;


    public Animator anim;

    public AnimationClip spear_throw_anim;

    Transform target;

    /// <summary>
    /// Drawn once per cycle between minShotDelay and maxShotDelay; it only sets how wide the random
    /// power offset is.
    /// </summary>
    float time_between_shots;
    public float minShotDelay;
    public float maxShotDelay;

    float startTime;
    /// <summary>
    /// Angle of the previous throw, where the next swing starts.
    /// </summary>
    float previousAngle;

    bool is_frozen;
    /// <summary>
    /// Set when the spear should reappear while the enemy is frozen, so UnFreeze can show it then.
    /// </summary>
    bool show_spear_after_freeze;

    public Transform rotate_point;

    void Start()
    {
        target = SingleGameController_1.instance.player.transform;
        angle = 0;
        
        StartShooting();
    }
    
    void StartShooting()
    {
        if (SingleGameController_1.instance.isPlayerDead || is_Dead || is_frozen)
        {
            return;
        }
        time_between_shots = Random.Range(minShotDelay, maxShotDelay);
        Invoke("FindAngleAndPower", Random.Range(1.0f, 2.0f));
    }

    void FindAngleAndPower()
    {
        if (is_Dead || is_frozen)
        {
            return;
        }

        spear.SetActive(true);

        previousAngle = angle;

        float targetPosX = target.position.x;
        float targetPosY = target.position.y;


        float spearmanPosX = transform.position.x;
        float spearmanPosY = transform.position.y;

        // Points from the player to the spearman, so base_angle is positive when the spearman
        // stands higher.
        Vector2 dirVec = new Vector2(spearmanPosX - targetPosX, spearmanPosY - targetPosY);
        dirVec.Normalize();

        float base_angle = Mathf.Asin(dirVec.y) * Mathf.Rad2Deg;

        // The angle is drawn below base_angle: with base_angle 30 the range is -60 to 15, or -60
        // to 25 until the first enemy has caused two deaths.
        if (GlobalVariables.deaths_from_first_enemy_count >= 2 )
        {
            angle = Random.Range(-60f, base_angle - 15f);
        }
        else
        {
            angle = Random.Range(-60f, base_angle - 5f);
        }
        float range = (targetPosX - spearmanPosX);

        // fall_time is sqrt(2*drop/9.81), where drop is how far the straight line at this
        // angle sits above the target at the target's x.
        float fall_time = Mathf.Sqrt((2f * (spearmanPosY + ((targetPosX - spearmanPosX) * Mathf.Tan(angle * Mathf.Deg2Rad)) - targetPosY)) / 9.81f);

        // Horizontal distance over that time gives the horizontal speed, and dividing by
        // cos(angle) gives the speed along the throw direction.
        power = range / fall_time / Mathf.Cos(angle * Mathf.Deg2Rad);
        // Capped at 6, so any power of 36 or more gives 6.
        distance = (power / 6f);
        if (distance > 6f)
        {
            distance = 6f;
        }

        // Rotate measures its swing from this time.
        startTime = Time.time;
        StartCoroutine("Rotate");
    }

   
    IEnumerator Rotate()
    {
        if (is_Dead || is_frozen)
        {
            StopCoroutine("Rotate");
            yield return null;
        }
        float current_angle = -500;
        float t = 0f;
        while (t <= 1)
        {
            // t reaches 1 after 0.3 s, and Lerp clamps t, so the last frame lands exactly on
            // angle.
            t = (Time.time - startTime) / 0.3f;
            current_angle = Mathf.Lerp(previousAngle, angle, t);
            RotateHandsAndBow(current_angle);
            yield return null;
        }
        // Holds the aimed pose for 0.3 s before throwing.
        Invoke("LaunchSpear", 0.3f);
    }

    void RotateHandsAndBow(float a)
    {
        if (is_Dead || is_frozen)
        {
            return;
        }

        // The head follows the final angle clamped to ±25, while the body follows the interpolated
        // angle a.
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


        body.rotation = Quaternion.AngleAxis(a, Vector3.forward);
    }

    void LaunchSpear()
    {
        if (is_Dead || is_frozen)
        {
            return;
        }

        anim.SetTrigger("throw_spear");
    }

    public void KillEnemy()
    {
        is_Dead = true;
        // Cancels a pending aim so no new throw starts after death.
        CancelInvoke("FindAngleAndPower");
        CancelInvoke("LaunchSpear");
		Invoke("ReleaseSpearAfterDeath", Random.Range(0.1f, 0.3f));
    }
	
	void ReleaseSpearAfterDeath()
	{
		if (spear == null)
        {
            return;
        }
        // Detaches the held spear and makes it physical with the arm's velocity, then removes it
        // after 6 s.
        spear.transform.SetParent(null);
        spear.GetComponent<Rigidbody2D>().isKinematic = false;
        spear.GetComponent<Rigidbody2D>().velocity = r_arm_part.GetComponent<Rigidbody2D>().velocity;
        Destroy(spear, 6f);
    }

    void LaunchSimpleSpear()
    {
        if (is_Dead || is_frozen)
        {
            return;
        }

        // Hides the held spear while the spawned copy flies.
        spear.SetActive(false);

        float X = Mathf.Cos(angle * Mathf.Deg2Rad);
        float Y = Mathf.Sin(angle * Mathf.Deg2Rad);

        spearInstance = Instantiate(bullet, spear.transform.position, rotate_point.rotation);

        power += GetPowerOffset();

        // The force points along angle and is scaled by 195 and power.
        launch_force = new Vector2(X * 195 * power, Y * 195 * power);
        spearInstance.GetComponent<Rigidbody2D>().AddForce(launch_force);

		if (GlobalVariables.sound)
		{
			AudioSource.PlayClipAtPoint(lunching_arrow_sound[Random.Range(0, lunching_arrow_sound.Length)], new Vector3(0, 0, 0));
		}

        // Queues the next aim; ShowSpear brings back the held spear 0.1 s before the throw clip
        // ends.
        StartShooting();
        Invoke("ShowSpear", spear_throw_anim.length - 0.1f);
    }

    void ShowSpear()
    {
        if (!is_frozen)
        {
            spear.SetActive(true);
        }
        else
        {
            show_spear_after_freeze = true;
        }
    }

    float GetPowerOffset()
    {
        float power_offset = 0f;
        // Delays up to 1.5 s give ±4, up to 2 s give ±3.5, up to 3 s give ±2.5, and longer delays
        // give ±4 again; for example, a 2.5 s delay gives ±2.5.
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
        return power_offset;
 
    }

    public void Freeze()
    {
        is_frozen = true;
        // A pending aim is dropped; UnFreeze starts the cycle again.
        CancelInvoke("FindAngleAndPower");
        CancelInvoke("LaunchSpear");
        // Animator speed 0 pauses the throw animation mid-pose.
        anim.speed = 0f;
    }

    public void UnFreeze()
    {
        is_frozen = false;
        anim.speed = 1f;
        // Restarts the cycle, because each step returned early while the enemy was frozen.
        StartShooting();

        if (show_spear_after_freeze)
        {
            show_spear_after_freeze = false;
            ShowSpear();
        }
    }
}
