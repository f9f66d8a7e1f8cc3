/*
 * Aims and shoots the bow from mouse or touch input in Update. A press records the anchor point
 * (ignored over UI or when dead). Holding updates the current point and poses the arms, bow and
 * head and pulls the bowstring, and releasing fires an arrow whose force grows with drag length.
 * Start caches the ratio of arm spans, which Rotating uses to solve the bow angle. KillPlayer
 * hands the arm to physics, resets the string and detaches the arrow and bow after short random
 * delays.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerBowShooting_0 : MonoBehaviour {

	/*-------------------------------------------------------- ANIMATION -----------------------------------------------*/

		/*----------------------------------------------------------- PLAYER PARTS ---------------------------------*/

	public Transform R_arm;//Тянущая рука
	public Transform L_arm;
	public Transform R_arm_part;//Тянущая рука
	public Transform L_arm_part;
	public Transform head;
	public Transform bow;
	public Transform bow_point;

		/*-------------------------------------------------------- END PLAYER ---------------------------------------*/


		/*-------------------------------------------------------- VARIABLES ---------------------------------------*/

	public bool isAiming;
	/// <summary>
	/// pos1 is the world point where the press started, and pos2 is the current finger point.
	/// </summary>
	private Vector2 pos1;
	private Vector2 pos2;

	private Vector2 fingerVector;
	private Vector2 previous_fingerVector;
	private Vector2 directionVector;

	private Vector2 vDistance;
	public SpriteRenderer R_arm_spr_rnd;

	public LineRenderer bowstring;
		/*-------------------------------------------------------- END VARIABLES ---------------------------------------*/
		/*-------------------------------------------------------- END ANIMATION ---------------------------------------*/
	private float arm_length_ratio;


		/*------------------------------------------------------------ ARROW ------------------------------------------*/

	public GameObject arrow;
	public GameObject bullet;
	private GameObject bulletInstance;

	public bool is_Dead;
	public bool arrow_is_active;

	private float angle;
	private float distance;

	private float power;
	Vector2 force;

		/*---------------------------------------------------------- End ARROW -----------------------------------------*/

	private float bow_angle_sin;
	private float bow_angle;
	private float required_angle;

	private float offset;

	public AudioClip[] lunching_arrow_sound;

		/*--------------------------------------------------- START -------------*/
	

	void Start()
	{
		// Set line position.
		bowstring.positionCount = 3;
		// The string has three points. The middle one is the nock that Moving pulls back and that
		// release resets.
		bowstring.sortingOrder = 3;
		bowstring.SetPosition(0, new Vector3(-0.4f  , 1.38f , 0));
		bowstring.SetPosition(1, new Vector3(-0.4f  , -0.1f  , 0));
		bowstring.SetPosition(2, new Vector3(-0.4f  , -1.38f , 0));

		//для стрелкового угла
		float R_length = Mathf.Abs(R_arm.transform.position.x - L_arm.transform.position.x);
		float L_length = Mathf.Abs (transform.TransformPoint (L_arm.transform.position).x - transform.TransformPoint (bow_point.transform.position).x);

		// This ratio of horizontal spans is the factor in Rotating's sine relation for the bow
		// angle.
		arm_length_ratio = R_length / L_length;
	}



	// Update is called once per frame
	void Update ()
	{


		//-------------------------------------------------ПЕРВОЕ НАЖАТИЕ------------------------------------------------------------
		if(Input.GetMouseButtonDown(0))//Ловим нажатие на экран
		{

			// A press over a UI element is ignored, so panel buttons do not start an aim.
			if(EventSystem.current.IsPointerOverGameObject())//если попали по панели то не реагируем
				return;

			if (is_Dead)
				return;

			// Only a press accepted here sets isAiming, and the hold and release branches do
			// nothing without it.
			if (isAiming == false)//присваиваем координаты точки первого касания, для того чтобы далее вычислить угол наклона луку
			{
				isAiming = true;
			}
			Vector3 touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);//узнаем позицию pos1 в мировых координатах
			pos1 = new Vector2(touchPos.x ,touchPos.y);//записываем координаты позиции pos1

		}
		//------------------------------------------------END ПЕРВОЕ НАЖАТИЕ----------------------------------------------------------


		//-------------------------------------------------ДЕРЖИМ ПАЛЕЦ НА ЭКРАНЕ----------------------------------------------------
		if (Input.GetMouseButton(0))
		{
			if (is_Dead)
				return;
			
			if (isAiming == false)
			{
				return;
			}
				

			Vector3 touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);//узнаем позицию pos2 в мировых координатах
			pos2 = new Vector2(touchPos.x ,touchPos.y);//записываем координаты позиции pos2

			RotateAimingBlog();//Поворачиваем стрелку по вычисленному углу
		}
		//-------------------------------------------------END ДЕРЖИМ ПАЛЕЦ НА ЭКРАНЕ-------------------------------------------------


		//----------------------------------------------------- ОТПУСТИЛИ ПАЛЕЦ -------------------------------------------------
		if (Input.GetMouseButtonUp(0))
		{
			if (is_Dead)
				return;
			if (isAiming == false)
			{
				return;
			}
			else
				isAiming = false;


			// The string's middle point snaps back before the arrow is launched.
			bowstring.SetPosition(1, new Vector3(-0.4f  , -0.1f  , 0));

			LunchArrow();//Стреляем
		}
		//------------------------------------------------- END ОТПУСТИЛИ ПАЛЕЦ --------------------------------------------------
	}


	private void RotateAimingBlog()
	{

		fingerVector = pos1 - pos2;

		// previous_fingerVector is only updated at the end, after the power check, so drags below
		// the threshold are re-evaluated every frame.
		if(previous_fingerVector == fingerVector)
			return;

		fingerVector.Normalize();
		
		vDistance = Vector2.ClampMagnitude (pos1 - pos2, 6.0f);//Вектор длиной 6.0f
		power = vDistance.magnitude * 142f;
			
		// Power under 71 (a drag shorter than 0.5) leaves the arrow hidden and the pose unchanged.
		if (power < 142f / 2)
			return;
		
		// The arrow sprite is shown on the first drag that is long enough, and LunchArrow hides it
		// again.
		if (arrow_is_active == false)
		{
			arrow_is_active = true;
			arrow.SetActive (true);
		}
		Moving ();
		Rotating ();

		previous_fingerVector = fingerVector;
	}

	private void Moving()
	{
		distance = Vector2.Distance(pos1, pos2);

		if (distance > 6.0f)
			distance = 6.0f;

		// The hand rest position is the bow point's height in R_arm space plus 1.607. The pull
		// then adds distance/4, up to 1.5 for the maximum drag of 6.
		offset = R_arm.InverseTransformPoint (bow_point.position).y + 1.607f;
		R_arm_part.localPosition = new Vector2 (0, offset + distance/4f);

		// Past a local y of 0.029 the pulled arm sprite is hidden.
		if(R_arm_part.localPosition.y > 0.029f)
		{
			R_arm_spr_rnd.enabled = false;
		}
		else
		{
			R_arm_spr_rnd.enabled = true;
		}

		// E.g. a distance of 4 moves the string's middle x from -0.4 to -1.4.
		bowstring.SetPosition(1, new Vector3(-0.4f  - distance/4  , -0.1f  , 0));
	}
		

	/// <summary>
	/// Rotating script
	/// </summary>
	private void Rotating()
	{
		
		angle = Mathf.Atan2 (fingerVector.y, fingerVector.x) * Mathf.Rad2Deg;//Определяем угол наклона

		// The same [-60, 65] arc as the spear, with the head limited to ±25 below.
		if (angle > 65) 
		{
			angle = 65;
		}
		else if (angle < -60) 
		{
			angle = -60;
		}		

		// head rotate
		if (angle < 25f && angle > -25f)
			head.rotation = Quaternion.AngleAxis(angle,  Vector3.forward);
		else
		{
			if (angle > 25f)
				head.rotation = Quaternion.AngleAxis(25f,  Vector3.forward);
			else
				head.rotation = Quaternion.AngleAxis(-25f,  Vector3.forward);
		}
		// end head rotate

		R_arm.rotation = Quaternion.AngleAxis (angle + 90, Vector3.forward);//Вращаем тянущую руку

		// Law of sines: sin(bow_angle) = ratio × sin(angle), which needs the product in [-1, 1]
		// for Mathf.Asin. E.g. ratio 0.5 and angle 30 give 0.25, so bow_angle ≈ 14.48 and
		// required_angle = 180 − 14.48 − 30 + 90 ≈ 225.52.
		bow_angle_sin = arm_length_ratio*Mathf.Sin (angle * Mathf.Deg2Rad);
		bow_angle = Mathf.Asin (bow_angle_sin)* Mathf.Rad2Deg;
		required_angle = 180f - bow_angle - angle;
		required_angle = required_angle + 90f;

		L_arm.rotation = Quaternion.AngleAxis (-required_angle, Vector3.forward);
		// With the example above, the bow's local z is −104.48.
		bow.localRotation = Quaternion.Euler (new Vector3 (0, 0, -(90 + bow_angle)));

		directionVector = new Vector2 (Mathf.Cos (angle * Mathf.Deg2Rad), Mathf.Sin (angle * Mathf.Deg2Rad));//Вектор под рассчитанным углом
	
		// The aim tip gets the real clamped drag distance, so its length follows the pull.
		AimTips.instance.ShowAimingTip(pos2, distance, directionVector, arrow.transform.position);

	}
		

	#region Shooting
		

	private void LunchArrow()
	{
		if (power < 142f / 2)
			return;

		arrow.SetActive (false);//hide arrow
		arrow_is_active = false;

		bulletInstance = Instantiate(bullet, arrow.transform.position, arrow.transform.rotation);

		// The force is direction × |drag| × power = direction × 142 × drag², so it grows
		// quadratically. E.g. a drag of 3 gives 1278 and a drag of 6 gives 5112.
		force = directionVector * vDistance.magnitude * power;

		bulletInstance.GetComponent<Rigidbody2D>().AddForce(force);

		if (GlobalVariables.sound)
			AudioSource.PlayClipAtPoint(lunching_arrow_sound[Random.Range(0,lunching_arrow_sound.Length)], Vector3.zero);

	}


	#endregion

	/*-------------------------------------------------------------- DEATH ----------------------------------------------*/

	/// <summary>
	/// Resets bows string position
	/// </summary>
	private void ResetBowString()
	{
		bowstring.SetPosition(0, new Vector3(-0.4f  , 1.38f , 0));
		bowstring.SetPosition(1, new Vector3(-0.4f  , -0.1f  , 0));
		bowstring.SetPosition(2, new Vector3(-0.4f  , -1.38f , 0));
	}



	/// <summary>
	/// Resets player parts
	/// </summary>
	private void Reset_R_arm_part()
	{
		// The same rest offset as in Moving, with no pull added.
		float arm_offset = R_arm.InverseTransformPoint (bow_point.position).y + 1.607f;

		R_arm_part.localPosition = new Vector2 (0,arm_offset);

		R_arm_spr_rnd.enabled = true;
	}

	public void KillPlayer()
	{
		// is_Dead blocks all three input branches in Update from this point on.
		is_Dead = true;

		CancelInvoke ("FindAngleAndPower");
		CancelInvoke ("LaunchingArrow");

		// The pulling arm part becomes a physics body on its hinge, so it hangs loose.
		R_arm_part.GetComponent<Rigidbody2D> ().isKinematic = false;
		R_arm_part.GetComponent<HingeJoint2D> ().enabled = true;
		ResetBowString();

		R_arm_part.localPosition = new Vector2 (0,-0.76f);
		R_arm_spr_rnd.enabled = true;

		// The arrow and the bow detach on independent random delays of 0.1 to 0.3 s.
		Invoke ("ReleaseArrow", Random.Range (0.1f, 0.3f));
		Invoke ("ReleaseBow", Random.Range (0.1f, 0.3f));
	}


	/// <summary>
	/// Toggle off palyer parts
	/// </summary>
	private void ReleaseBow()
	{
		bow.transform.SetParent (null);
		bow.GetComponent<Rigidbody2D> ().isKinematic = false;
		// The bow takes the left arm part's velocity, and the arrow takes the right one's, so each
		// flies off with its own hand.
		bow.GetComponent<Rigidbody2D> ().velocity = L_arm_part.GetComponent<Rigidbody2D> ().velocity;
	}

	private void ReleaseArrow()
	{
		arrow.transform.SetParent (null);
		arrow.GetComponent<Rigidbody2D> ().isKinematic = false;
		arrow.GetComponent<Rigidbody2D> ().velocity = R_arm_part.GetComponent<Rigidbody2D> ().velocity;
	}
	/*--------------------------------------------------------------- ENDD DEATH ----------------------------------------------*/
}
