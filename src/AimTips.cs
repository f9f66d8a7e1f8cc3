/*
 * Draws the player's aiming aid in one of two styles picked by GlobalVariables.aiming_tip: 1 gives
 * a row of trajectory dots, 2 gives a two-point line, and other values give nothing. A caller
 * feeds ShowAimingTip with the pointer position, pull distance, direction and arrow position; it
 * moves the line and, above a distance of 4.2, lays the dots along a gravity parabola from the
 * arrow. Releasing the left mouse button in Update hides both. The dot pool is rebuilt by
 * CreateTrajectoryPoints whenever its size or colour changes, and the is_*_active flags skip
 * repeated activation or hiding.
 */
using System.Collections.Generic;
using UnityEngine;

public class AimTips : MonoBehaviour
{
    /// <summary>
    /// Set in Awake with no duplicate check, so the last AimTips to wake is the one reached through
    /// it, for example by GameSettings.AimingTip.
    /// </summary>
    public static AimTips instance { get; private set; }
    private void Awake()
    {
        instance = this;
    }

    private Vector3 start_pos;

    private float vDistance;
    /// <summary>
    /// Together with previous_directionVector, holds the last input so ShowTrajectoryPoints can
    /// skip relaying dots when nothing changed.
    /// </summary>
    private float previous_distance;

    public GameObject point_1;
    public GameObject point_2;
    public LineRenderer line_rnd;
    [Header("degrees_text")]
    //****************************************************
    private bool is_line_active;

    /// <summary>
    /// Default size of the dot pool. BonusTrajectory_Activate adds to it on each call, so two calls
    /// with 3 give 13, and BonusTrajectory_Dectivate sets it back to 7.
    /// </summary>
    public int numOfTrajectoryPoints = 7;
    /// <summary>
    /// Owned by this component: CreateTrajectoryPoints destroys and refills it, and
    /// setTrajectoryPoints indexes it up to numOfTrajectoryPoints, so the two must match whenever
    /// dots are laid out.
    /// </summary>
    public List<GameObject> trajectoryPoints = new List<GameObject>();
    public GameObject TrajectoryPointPrefeb;
    public GameObject TrajectoryPointPrefeb_red;

    private bool is_TrajectoryPoints_active;

    private Vector2 force;
    //****************************************************
    private Vector2 previous_directionVector;

    public bool show_line;
    public bool show_trajectory;

    public bool use_red_line;

    /// <summary>
    /// The Shield layer index is cached here because setTrajectoryPoints compares every hit against
    /// it.
    /// </summary>
    private void Start()
    {
        shield_layer = LayerMask.NameToLayer("Shield");
        if (GlobalVariables.aiming_tip == 1)
        {
            show_trajectory = true;
            show_line = false;
            CreateTrajectoryPoints();
        }
        else if (GlobalVariables.aiming_tip == 2)
        {
            show_trajectory = false;
            show_line = true;
            line_rnd.sortingLayerName = "Backgrond";
        }
        else
        {
			show_trajectory = false;
            show_line = false;
        }
    }

    public void ReInit()
    {
        // Hides the current line and dots first, so switching modes leaves nothing from the old
        // mode on screen. In modes 0 and 2 the old dots stay in the pool, only inactive.
        DeactivatePoits();
        DeactivateTrajectoryPoints();
        if (GlobalVariables.aiming_tip == 1)
        {
            show_trajectory = true;
            show_line = false;
            CreateTrajectoryPoints();
        }
        else if (GlobalVariables.aiming_tip == 2)
        {
            show_trajectory = false;
            show_line = true;
            line_rnd.sortingLayerName = "Backgrond";
        }
        else
        {
			show_trajectory = false;
            show_line = false;
        }
    }

    public void BonusTrajectory_Activate(int value)
    {
        show_trajectory = true;
        numOfTrajectoryPoints += value;
        // Rebuilds the pool at once because setTrajectoryPoints indexes trajectoryPoints up to the
        // new count.
        CreateTrajectoryPoints();
    }
    public void BonusTrajectory_Dectivate()
    {
        DeactivateTrajectoryPoints();
        numOfTrajectoryPoints = 7;
        // Dots are rebuilt only when the saved mode wants them; otherwise they stay pooled but
        // hidden.
        if (GlobalVariables.aiming_tip == 1)
            CreateTrajectoryPoints();
        else show_trajectory = false;
    }

    public void CreateTrajectoryPoints()//создание на сцене точек траектории полета
    {
        // Old dots are destroyed before the list is cleared, so a rebuild never leaves stray
        // objects in the scene.
        foreach (GameObject old_point in trajectoryPoints)
            Destroy(old_point);
        trajectoryPoints.Clear();
        for (int i = 0; i < numOfTrajectoryPoints; i++)
        {
            GameObject point;
            // The prefab is chosen when a dot is created, which is why ActivateRedLines and
            // DeactivateRedLines rebuild the whole pool.
            if (use_red_line)
                point = Instantiate(TrajectoryPointPrefeb_red);
            else
                point = Instantiate(TrajectoryPointPrefeb);
            // New dots start hidden; ShowTrajectoryPoints turns them on only once there is a path
            // to show.
            point.SetActive(false);
            trajectoryPoints.Add(point);
        }
    }

    public void ShowAimingTip(Vector2 pos, float distance, Vector2 direction, Vector3 arrow_pos)
    {
        if (show_line)
            ShowLine(pos, distance);

        // A short pull hides the dots: a distance of 4.0 turns them off, while 4.5 lays them out.
        if (show_trajectory && distance > 4.2f)
            ShowTrajectoryPoints(distance, direction, arrow_pos);
        else DeactivateTrajectoryPoints();
    }
    private void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            // The flags keep this from calling SetActive on every object each time the button
            // comes up.
            if (is_line_active)
            {
                DeactivatePoits();
            }
            if (is_TrajectoryPoints_active)
            {
                DeactivateTrajectoryPoints();
            }
        }
    }
    /// <summary>
    /// Both ends start at the same position, so point_1 marks where aiming began while ShowLine
    /// moves only point_2 and line end 1.
    /// </summary>
    private void ActivatePoits(Vector2 pos)
    {
        is_line_active = true;

        point_1.SetActive(true);
        point_2.SetActive(true);

        Vector2 end_pos = new Vector2(pos.x, pos.y);
        line_rnd.positionCount = 2;
        line_rnd.SetPosition(0, end_pos);
        line_rnd.SetPosition(1, end_pos);
        point_1.transform.position = end_pos;
        point_2.transform.position = end_pos;
    }
    private void ShowLine(Vector2 pos, float distance)
    {
        if (!is_line_active)
        {
            ActivatePoits(pos);
        }
        Vector2 end_pos = new Vector2(pos.x, pos.y);
        point_2.transform.position = end_pos;
        line_rnd.SetPosition(1, end_pos);

        // Width shrinks as the pull grows: distance 1 gives 0.5, distance 4 gives 0.25, and it
        // reaches 0 at distance 7.
        line_rnd.startWidth = (7 - distance) / 12;
        line_rnd.endWidth = (7 - distance) / 12;
    }
    private void DeactivatePoits()
    {
        point_1.SetActive(false);
        point_2.SetActive(false);
        // Zero positions removes the drawn line; ActivatePoits sets the count back to 2.
        line_rnd.positionCount = 0;
        is_line_active = false;
    }

    private void ActivateTrajectoryPoints()
    {
        for (int i = 0; i < trajectoryPoints.Count; i++)
        {
            trajectoryPoints[i].SetActive(true);
        }
        is_TrajectoryPoints_active = true;
    }

    private LayerMask shield_layer;
    private void ShowTrajectoryPoints(float distance, Vector2 direction, Vector3 arrow_pos)//отображение точек траектории
    {
        if (!show_trajectory)
            return;

        // The comparison is exact, so any change in direction or distance, however small, relays
        // the dots.
        if (previous_directionVector == direction && previous_distance == distance)
            return;

        if (!is_TrajectoryPoints_active)
            ActivateTrajectoryPoints();//отображение точек траектории

        // The launch vector grows with the square of the pull: direction (1,0) at distance 5 gives
        // 25 * 142 / 202, about 17.57, so force is about (17.57, 0).
        force = direction * distance * distance * 142 / 202;

        start_pos = arrow_pos;

        setTrajectoryPoints(start_pos, force);//прокладывание точек траектории полета

        previous_directionVector = direction;
        previous_distance = distance;

    }
    public void DeactivateTrajectoryPoints()
    {
        for (int i = 0; i < trajectoryPoints.Count; i++)
        {
            trajectoryPoints[i].SetActive(false);
        }
        is_TrajectoryPoints_active = false;
    }

    public void ActivateRedLines()
    {
        use_red_line = true;
        CreateTrajectoryPoints();
    }
    public void DeactivateRedLines()
    {
        use_red_line = false;
        CreateTrajectoryPoints();
    }

    /// <summary>
    /// Converts pVelocity to a speed and an angle and samples the ballistic path at times 0.1,
    /// 0.15, 0.2 and so on, so with 7 dots the last one sits at t = 0.4. Each dot is placed at z =
    /// 2.
    /// </summary>
    private void setTrajectoryPoints(Vector3 pStartPosition, Vector2 pVelocity)//задает на сцене местоположения точек траектории
    {
        float velocity = Mathf.Sqrt((pVelocity.x * pVelocity.x) + (pVelocity.y * pVelocity.y));
        float angle = Mathf.Rad2Deg * (Mathf.Atan2(pVelocity.y, pVelocity.x));
        float fTime = 0;

        fTime += 0.1f;
        for (int i = 0; i < numOfTrajectoryPoints; i++)
        {
            float dx = velocity * fTime * Mathf.Cos(angle * Mathf.Deg2Rad);
            float dy = velocity * fTime * Mathf.Sin(angle * Mathf.Deg2Rad) - (Physics2D.gravity.magnitude * fTime * fTime / 2.0f);
            Vector3 pos = new Vector3(pStartPosition.x + dx, pStartPosition.y + dy, 2);

            trajectoryPoints[i].transform.position = pos;
            if (use_red_line)
                trajectoryPoints[i].transform.eulerAngles = new Vector3(0, 0, Mathf.Rad2Deg * (Mathf.Atan2(pVelocity.y - Physics.gravity.magnitude * fTime, pVelocity.x)));

            // A raycast with a zero direction returns only a collider that overlaps this point.
            RaycastHit2D rayCast = Physics2D.Raycast(pos, Vector2.zero);

            trajectoryPoints[i].SetActive(true);

            if (rayCast.collider)
            {
                // Shield colliders let the path pass through; any other hit hides this dot and all
                // later ones, and the loop stops there.
                if (rayCast.collider.gameObject.layer != shield_layer)
                {
                    for (int j = i; j < numOfTrajectoryPoints; j++)
                    {
                        if (trajectoryPoints[j] != null)
                        {
                            trajectoryPoints[j].SetActive(false);
                        }
                    }
                    break;
                }
            }

            fTime += 0.05f;
        }
    }
}
