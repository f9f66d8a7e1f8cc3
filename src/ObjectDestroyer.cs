/*
 * Boundary object that destroys whatever enters its trigger or collides with it.
 */
using UnityEngine;

public class ObjectDestroyer : MonoBehaviour {

    // Objects destruction
    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Arrow" || other.tag == "e_arrow")
        {
            // An arrow with a parent is removed as its whole parent; one without is removed as the
            // collider's own object.
            if(other.transform.parent != null)
                Destroy(other.transform.parent.gameObject);
            else
                Destroy(other.gameObject);
        }

        else if (other.tag == "Ground")
        {
            Destroy(other.gameObject);
        }

        else
        {
            // Any other object entering is logged by name and destroyed.
            Debug.Log("other.name = " + other.name);
            Destroy(other.gameObject);
        }
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        // Destroy Catapult HP bonus after touch ground
        if (coll.transform.tag == "bonusHP")
        {
            // Both branches destroy the colliding object, tagged bonusHP or not.
            Destroy(coll.gameObject);
        }
        else
        {
            Destroy(coll.gameObject);
        }
    }
}
