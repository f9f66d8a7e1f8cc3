/*
 * Shield that spins about its z axis every frame at rotation_speed degrees per second. A
 * right-click reverses the spin and briefly speeds it up, then blocks further reversals until
 * reload_time has passed.
 */
using DG.Tweening;
using UnityEngine;

public class FlyingShield : MonoBehaviour
{
    public float rotation_speed;
    public float accelerate_rate;
    public float accelerate_duraction;
    public float reload_time;

    public bool is_active;

    // Start is called before the first frame update
    void Start()
    {
        is_active = true;
    }

    public void MakeReflecting()
    {
        // Shortens the reversal cooldown by one second.
        reload_time--;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(1))
        {
            ChangeDirection();
        }

        transform.Rotate(Vector3.forward * rotation_speed * Time.deltaTime);
    }

    public void ChangeDirection()
    {
        if (!is_active) return;

        is_active = false;
        rotation_speed *= -1f;
        AccelerateRotation();
    }

    void AccelerateRotation()
    {
        // With a speed of 90 and a rate of 3, a reversal gives -90, then -270 for
        // accelerate_duraction seconds, then back to -90; both timers ignore Time.timeScale.
        rotation_speed *= accelerate_rate;
        DOVirtual.DelayedCall(accelerate_duraction, () => { rotation_speed /= accelerate_rate; }, true);
        DOVirtual.DelayedCall(reload_time, () => { is_active = true; }, true);
    }
}
