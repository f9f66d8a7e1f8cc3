/*
 * Keeps at most one heart bonus pending: after a random delay between min_spawn_time and
 * max_spawn_time it places heart_bonus at a random point in the min/max box. Each BonusHeart hit
 * schedules the next one, and DestroyHeart cancels the pending spawn and removes the current
 * heart.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BonusSpawner_TwoPlayers : MonoBehaviour {

	public PlayerSpawner_TwoPlayers player_spawner;
	public GameObject heart_bonus;
	public float min_spawn_time;
	public float max_spawn_time;
	public Vector2 min_spawn_pos;
	public Vector2 max_spawn_pos;
	GameObject heart_instance;
	bool is_spawning;

	private void OnEnable () {

		BonusHeart.OnHit += SpawnNextBonus;
	}
	private void OnDisable () {

		BonusHeart.OnHit -= SpawnNextBonus;
	}

	void Start () {

		SpawnNextBonus (0f);
	}

	void SpawnNextBonus (float bullet_velocity_x) {

		if (is_spawning)
			return;

        is_spawning = true;

		Invoke("SpawnBonus", Random.Range(min_spawn_time, max_spawn_time));
	}

	void SpawnBonus () {

        is_spawning = false;
        
        // When both players already hold 7 hearts, no heart is placed and another delay is
        // scheduled instead, so the cycle keeps checking.
        if (player_spawner.player_1_hearts_count == 7 && player_spawner.player_2_hearts_count == 7) {

            SpawnNextBonus(min_spawn_time);
            return;
        }

		heart_instance = Instantiate (heart_bonus, new Vector2(Random.Range(min_spawn_pos.x, max_spawn_pos.x), Random.Range(min_spawn_pos.y, max_spawn_pos.y)), transform.rotation);
	}

	public void DestroyHeart () {

		CancelInvoke("SpawnBonus");

		if (heart_instance != null)
			Destroy(heart_instance);
	}
}
