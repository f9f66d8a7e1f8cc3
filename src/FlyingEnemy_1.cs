/*
 * Moves a flying enemy with DOTween and has it throw fireballs at the player along a ballistic
 * arc. After the entry tween, each tween's OnComplete calls NextMove, which flips a coin between a
 * new flight leg and a shot, so the loop repeats for the object's life. A shot first computes
 * angle and power from the current positions of both objects, then launches a fireball with that
 * force.
 */
using UnityEngine;
using DG.Tweening;


public class FlyingEnemy_1 : MonoBehaviour
{
    public GameObject fireball;
    private float angle;
    private float power;
    public AudioClip[] lunching_fireball_sound;
    public Transform fireball_spawn_point;
    private E_hp hp;


    private Transform target;

    void Start()
    {
        target = SingleGameController_1.instance.player.transform;
        SpawnFlyingEnemy();
    }

    private void SpawnFlyingEnemy()
    {
        // Entry point: the integer Range gives x 0..13 at height 11.
        Vector2 fly_into_pos = new Vector2(Random.Range(0, 14), 11f);
        transform.DOMove(fly_into_pos, 0.5f).OnComplete(NextMove);
    }
    private void NextMove()
    {
        if (Random.value > 0.5f)
            MoveFlyingEnemy();
        else
            Shoot();
    }

    private void MoveFlyingEnemy()
    {
        Vector2 targetPos = GetTargetPos();
        // Duration is distance divided by 8, a steady 8 units per second under the linear ease.
        float duration = Vector2.Distance(transform.position, targetPos) / 8f;
        transform.DOMove(targetPos, duration).SetEase(Ease.Linear).OnComplete(NextMove);
    }
    private Vector2 GetTargetPos()
    {
        return new Vector2(Random.Range(-3f, 14f), Random.Range(-10f, 10));
    }

    private void Shoot()
    {
        Debug.Log("Shoot");
        // Kills the running tweens without completing them, so only the recoil tween's callback
        // goes on to call NextMove.
        transform.DOKill();
        Vector2 shootpos = new Vector2(transform.position.x + 4, transform.position.y);
        transform.DOMove(shootpos, 0.2f).OnComplete(NextMove);
        FindAngleAndPower();
        LaunchingArrow();
    }
    private void FindAngleAndPower()
    {
        float targetX = target.position.x;
        float targetY = target.position.y;

        float myX = transform.position.x;
        float myY = transform.position.y;

        Vector2 toOther = new Vector2(myX - targetX, myY - targetY);
        toOther.Normalize();
        // Elevation of this enemy above the target, in degrees; the launch angle is drawn from −40
        // up to 10 below it.
        float toOtherAngle = Mathf.Asin(toOther.y) * Mathf.Rad2Deg;
        angle = Random.Range(-40f, toOtherAngle - 10);

        float dX = targetX - myX;
        float gravity = 9.81f;

        // Solves myY + dX·tan(angle) − g·t²/2 = targetY. Example: self at (10, 5), target at (0,
        // −5), angle 0 gives t² = 20/9.81 ≈ 2.04, t ≈ 1.43, and power = −10/1.43 ≈ −7.0, which
        // aims the shot left.
        float fall_time_squared = 2 * (myY + dX * Mathf.Tan(angle * Mathf.Deg2Rad) - targetY) / gravity;
        float fall_time = Mathf.Sqrt(fall_time_squared);

        // Speed at which the horizontal travel dX takes exactly fall_time.
        power = dX / fall_time / Mathf.Cos(angle * Mathf.Deg2Rad);
    }
    private void LaunchingArrow()
    {
        float angleX = Mathf.Cos(angle * Mathf.Deg2Rad);
        float angleY = Mathf.Sin(angle * Mathf.Deg2Rad);
        GameObject spawned_fireball = Instantiate(fireball, fireball_spawn_point.position, fireball_spawn_point.rotation);
        // Adds jitter in −1..1 before scaling, so each shot spreads around the computed arc.
        power += GetPowerOffset();
        Vector2 add_force = new Vector2(angleX * 90f * power, angleY * 90f * power);
        spawned_fireball.GetComponent<Rigidbody2D>().AddForce(add_force);

        if (GlobalVariables.sound)
        {
            AudioSource.PlayClipAtPoint(lunching_fireball_sound[Random.Range(0, lunching_fireball_sound.Length)], Vector3.zero);
        }
    }
    private float GetPowerOffset()
    {
        return Random.Range(-1f, 1f);
    }
}
