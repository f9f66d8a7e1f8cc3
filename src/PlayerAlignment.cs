/*
 * On screens wider than 1.37:1, places the player 9.7 units right of the screen's bottom-left
 * world x, at y -9.74.
 */
using UnityEngine;

public class PlayerAlignment : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		if ((float)Screen.width / Screen.height <= 1.37f) {
			return;
		}
		Vector2 pos = Camera.main.ScreenToWorldPoint (new Vector3 (0, 0, 0));
		transform.position = new Vector2 (pos.x + 9.7f, -9.74f);
		if (transform.position.x > 0) {
			transform.position = new Vector2 (-pos.x + 9.7f, -9.74f);
		}
	}

	void Start () {

	}


}
