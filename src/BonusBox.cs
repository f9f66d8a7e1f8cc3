/*
 * Grants bonus arrows through the game inventory panel whenever an object tagged "Arrow" enters
 * this trigger.
 */
using UnityEngine;

public class BonusBox : MonoBehaviour {



	void OnTriggerEnter2D (Collider2D other) {

		if (other.tag == "Arrow") {
			CollideWithArrow ();
			return;
		}

	}


	void CollideWithArrow () {
		GameInventoryPanel.instance.AddBonusArrows ();
		
	}


}
