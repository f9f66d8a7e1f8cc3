/*
 * On a collider tied to a fireball: an "Arrow"-tagged collider entering destroys that arrow, or
 * its parent object if it has one, spawns the fireball's explosion here and destroys the fireball.
 */
using UnityEngine;

public class Fireball_child : MonoBehaviour
{
    public FireballController fireball_controller;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Arrow")
        {
            CollideWithArrow(other);
            return;
        }
    }

    private void CollideWithArrow(Collider2D other)
    {
        if(other.transform.parent == null)
        {
            Destroy(other.transform.gameObject);
        }
        else
        {
            Destroy(other.transform.parent.gameObject);
        }        
        Instantiate(fireball_controller.explosion, transform.position, transform.rotation);
        Destroy(fireball_controller.gameObject);
    }
}
