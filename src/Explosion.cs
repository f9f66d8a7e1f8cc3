/*
 * The blast on the explosion prefabs (the damage type 4 spear's and the fireballs'): each enemy or
 * player body part that its trigger reaches takes the explosion damage.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Enemy"))
            other.GetComponent<E_criticalPoint>().TakeExplosionDamage();
        else if (other.CompareTag("Player"))
            other.GetComponent<PlayerCriticalPointD>().TakeExplosionDamage();
    }
}
