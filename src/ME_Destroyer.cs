/*
 * Trigger zone that removes arrows and Ground-tagged objects entering it.
 */
using UnityEngine;

public class ME_Destroyer : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Arrow")
        {
            // The arrow collider sits on a child, so the parent is destroyed to remove the whole
            // arrow.
            Destroy(other.transform.parent.gameObject);
        }

        if (other.tag == "Ground")
        {
            Destroy(other.gameObject);
        }
    }
}
