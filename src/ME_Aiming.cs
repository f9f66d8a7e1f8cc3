/*
 * Drives an enemy archer in a repeating cycle. After a random 1 to 3 second wait,
 * FindAngleAndPower picks a launch angle and solves for the power that reaches target_x and
 * target_y. Rotate then eases the arms, head, bow and bowstring into that pose over 0.5 seconds,
 * and after another 0.5 seconds LaunchingArrow spawns a bullet pushed along the angle and starts
 * the cycle again. KillEnemy sets is_Dead, which each step checks, cancels pending calls and hands
 * the arm, bow and arrow over to physics.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ME_Aiming : MonoBehaviour 
{
	public Transform R_arm;
	public Transform L_arm;

	public Transform R_arm_part;
	public Transform head;
	public Transform L_arm_part;
	
	public Transform bow;
	public Transform bow_point;

	private Vector2 pos1,pos2;
	private Vector2 directionVector;
	public SpriteRenderer R_arm_spr_rnd;
	public LineRenderer bowstring;

	private float arm_length_ratio;

	public GameObject arrow, bullet;

	private Transform target;

	private float previousAngle;
	private float angle;
	private float power;
	private float startTime;

	private float offset;
	private float distance;

	private bool is_Dead;

// Use this for initialization
	void Start () 
	{
		arm_length_ratio = 0.4334147f;
		angle = 0;
		// Three bowstring points: top, pull point and bottom; ResetBowString sets their resting
		// places and RotateHandsAndBow moves only the middle one.
		bowstring.positionCount = 3;
		bowstring.sortingOrder = 3;
		StartShooting();
	}

	void StartShooting()
	{
		if(is_Dead)
			return;
		Invoke("FindAngleAndPower",Random.Range(1f,3f));
	}

	public float target_x;
	public float target_y;
	public bool is_left_enemy;

	void FindAngleAndPower()
    {
		if(is_Dead)
			return;
		Reset_R_arm_part();


		arrow.SetActive(true);

		previousAngle = angle;

		arrow.SetActive(true);

		float target_x = this.target_x;
		float target_y = this.target_y;
		float me_x = transform.position.x;
		float me_y = transform.position.y;

		Vector2 direction = new Vector2(me_x - target_x, me_y - target_y);
		direction.Normalize();

		float target_angle = Mathf.Asin(direction.y)*Mathf.Rad2Deg;
		// The direction points from the target to the archer, and the float overload of
		// Random.Range picks an angle from -60 up to 5 degrees below target_angle.
		angle = Random.Range(-60,target_angle-5);

		if(is_left_enemy)
			angle = -angle;

		float x = target_x - me_x;//проекция вектора вдоль оси х
		// Solves the projectile equation for speed: flight time is sqrt(2(me_y + x tan(angle) -
		// target_y) / g) and power is x / (time * cos(angle)). With the archer at (0,0), the
		// target at (10,0) and 45 degrees, the radicant is 2.039, its root 1.428, and power is
		// about 9.90. A negative radicant makes Sqrt return NaN.
		float radicant = 2*(me_y + x*Mathf.Tan(angle*Mathf.Deg2Rad) - target_y)/9.81f;
		float sqrt = Mathf.Sqrt(radicant);
		power = (target_x - me_x) / sqrt / Mathf.Cos(angle*Mathf.Deg2Rad);
		

		// Bowstring pull is power / 6, kept within ±6: power 9.9 gives 1.65, and power 40 is held
		// at 6.
		distance = power / 6f;
		if(distance > 6f)
			distance = 6f;
		else if(distance < -6f)
			distance = -6f;

		startTime = Time.time;//начало цикла корутины

		StartCoroutine("Rotate");//начало корутины
	}

	IEnumerator Rotate()
	{
		if(is_Dead)
		{
			StopCoroutine("Rotate");
			yield return null;
		}
		float current_angle = -500;
		float t  = 0;

		while(t <= 1f)
		{
			// t passes 1 after 0.5 seconds; Lerp clamps t, so the final frame uses the exact
			// target angle and pull.
			t = (Time.time - startTime) / 0.5f;
			current_angle = Mathf.Lerp(previousAngle,angle,t);

			float current_distance = Mathf.Lerp(0,distance,t);

			RotateHandsAndBow(current_angle,current_distance);
			yield return null;
		}

		Invoke("LaunchingArrow",0.5f);
	}

	void RotateHandsAndBow(float a, float d)
    {
		if(is_Dead)
			return;
		// The head follows only angles between -25 and 25 degrees and otherwise keeps its last
		// rotation.
		if(a < 25 && a > -25)
			head.rotation = Quaternion.AngleAxis(a,Vector3.forward);

		// The ±90 shift suits the right arm's rest axis and is removed again below before the bow
		// is solved.
		if(!is_left_enemy)
			a += -90; // смещение оси вращения на 90 градусов по ходу часовой стрелки
		else a += 90;

		R_arm.rotation = Quaternion.AngleAxis(a,Vector3.forward);

		if(!is_left_enemy)
			a -= -90;
		else a -= 90;

		// Gets the bow angle from the arm ratio: with a = 30, sin is 0.4334 * 0.5 = 0.2167,
		// bow_angle is about 12.5, and required_angle is 180 - 12.5 - 30 = 137.5 before the ±90
		// shift.
		float bow_angle_sin = arm_length_ratio * Mathf.Sin(a*Mathf.Deg2Rad);//arm_length_ratio - переменная длина руки
		float bow_angle = Mathf.Asin(bow_angle_sin) * Mathf.Rad2Deg;
		float required_angle = 180 - bow_angle - a;

		if(!is_left_enemy)
			required_angle -= 90;
		else required_angle += 90;

		L_arm.rotation = Quaternion.AngleAxis(-required_angle,Vector3.forward);

		// The offset is measured in the right arm's local frame, so the hand stays at the bow
		// point; the pull then moves it back by d/4.
		offset = R_arm.InverseTransformPoint(bow_point.position).y +1.607f;

		//d - distance

		if(!is_left_enemy)
			R_arm_part.localPosition = new Vector2(0,offset + (-d/4));
		else R_arm_part.localPosition = new Vector2(0,offset + (d/4));

		// The arm sprite is hidden once the hand part rises above 0.029.
		if(R_arm_part.localPosition.y > 0.029f)
		{
			R_arm_spr_rnd.enabled = false;
		}
		else{
			R_arm_spr_rnd.enabled = true;
		}


		bow.localRotation = Quaternion.Euler(new Vector3(0,0,-(90+bow_angle)));

		if(!is_left_enemy)
			bowstring.SetPosition(1,new Vector3((-0.4f) + d/4,0.1f,0));
		else bowstring.SetPosition(1,new Vector3((-0.4f) - d/4,-0.1f,0));
	}

	void LaunchingArrow()
    {
		if(is_Dead)
			return;

		arrow.SetActive(false);
		float xVelocity = Mathf.Cos(angle*Mathf.Deg2Rad);//проекция угла полета стрелы на ось х
		float yVelocity = Mathf.Sin(angle*Mathf.Deg2Rad);//проекция угла полета стрелы на ось y

		// The integer Random.Range adds a whole number from -4 to 3, so shots spread around the
		// solved power.
		power += Random.Range(-4,4);

		GameObject bullet_instance = Instantiate(bullet,arrow.transform.position,arrow.transform.rotation);

		// Each component is a unit direction times 195 times power; power 9.9 at 45 degrees gives
		// a force of about (1365, 1365).
		Vector2 force = new Vector2(xVelocity * 195 * power, yVelocity * 195 * power);//xVelocity yVelocity - трансформация угла времени и силы
		bullet_instance.GetComponent<Rigidbody2D>().AddForce(force);			// в координаты осей X и Y

		if(GlobalVariables.sound == true)
			AudioSource.PlayClipAtPoint(lunching_arrow_sound[Random.Range(0,lunching_arrow_sound.Length)],Vector3.zero);

		ResetBowString();
		StartShooting();
	}

	void ResetBowString()
    {
		bowstring.SetPosition(0,new Vector3(-0.4f,1.38f,0));//местоположения трех линий
		bowstring.SetPosition(1,new Vector3(-0.4f,0.1f,0));
		bowstring.SetPosition(2,new Vector3(-0.4f,-1.38f,0));
	}

	void Reset_R_arm_part()
    {
		float offset = R_arm.InverseTransformPoint(bow_point.position).y +1.607f;
		R_arm_part.localPosition = new Vector2(0,offset);

		R_arm_spr_rnd.enabled = true;
	}

	public AudioClip[] lunching_arrow_sound;

	public void KillEnemy()
	{
		is_Dead = true;

		// Pending calls are cancelled; a Rotate coroutine already running ends harmlessly, because
		// RotateHandsAndBow and LaunchingArrow return early once is_Dead is set.
		CancelInvoke("FindAngleAndPower");
		CancelInvoke("LaunchingArrow");

		// The arm part is handed to physics and its hinge turned on, so it swings freely from the
		// hinge.
		R_arm_part.GetComponent<Rigidbody2D>().isKinematic = false;
		R_arm_part.GetComponent<HingeJoint2D>().enabled = true;

		ResetBowString();
		R_arm_part.localPosition = new Vector2(0,-0.76f);
		R_arm_spr_rnd.enabled = true;
		// The arrow and bow are each let go after their own 0.1 to 0.3 second delay.
		Invoke("ReleaseArrow",Random.Range(0.1f,0.3f));

		Invoke("ReleaseBow",Random.Range(0.1f,0.3f));
	}
	private void PauseGame()
    {
		// Slows scaled time to a fifth of normal speed.
		Time.timeScale=0.2f;
	}

	void ReleaseBow()
	{
		bow.transform.SetParent(null);
		bow.GetComponent<Rigidbody2D>().isKinematic = false;
		// The bow is detached and starts with the left arm part's velocity, so it carries on the
		// arm's motion, and it is destroyed after 4 seconds.
		bow.GetComponent<Rigidbody2D>().velocity = L_arm_part.GetComponent<Rigidbody2D>().velocity;
		Destroy(bow.gameObject,4f);
	}

	void ReleaseArrow()
	{
		arrow.transform.SetParent(null);
		arrow.GetComponent<Rigidbody2D>().isKinematic = false;
		// The arrow keeps the right arm part's velocity when it is detached, and it is destroyed
		// after 4 seconds.
		arrow.GetComponent<Rigidbody2D>().velocity = R_arm_part.GetComponent<Rigidbody2D>().velocity;
		Destroy(arrow,4f);
	}

	public void DestroyEnemy()
	{
		Destroy(gameObject);
	}
}
