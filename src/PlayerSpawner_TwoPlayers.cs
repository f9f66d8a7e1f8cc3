/*
 * Runs a two-player match on hearts: each P_Dead.OnPlayerDead event takes a heart from that
 * player, hides its icon and either respawns the player after spawn_delay or, at zero hearts, ends
 * the match. BonusHeart hits add a heart to one side, up to 7. At the end SlowdownDown stops
 * bonuses and either slows time or checks whether the survivor is about to die too, and
 * ShowGameOverPanel then names the winner or shows that nobody wins. is_game_over is read by the
 * touch input to stop control.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerSpawner_TwoPlayers : MonoBehaviour {

	public BonusSpawner_TwoPlayers bonus_spawner;
	
	public GameObject player_1_instance;
	public GameObject player_2_instance;
    public GameObject player_1_prefab;
	public GameObject player_2_prefab;
    public int player_1_hearts_count;
	public int player_2_hearts_count;
	
	public Animator player_1_heart_1_anim;
	public Animator player_2_heart_1_anim;

	bool is_player_1_dead;
	bool is_player_2_dead;
	int player_1_dead_count;
	int player_2_dead_count;
	/// <summary>
	/// Respawn area for player 1: a vertical line at x = -15 from y = -9.74 to 3 unless the screen
	/// is wide; player 2 uses its mirror at positive x.
	/// </summary>
	Vector2 min_spawn_pos;
	Vector2 max_spawn_pos;
	Vector2 player_1_new_spawn_pos;
	Vector2 player_2_new_spawn_pos;
	
	
	public GameObject[] player_1_hearts;
	public GameObject[] player_2_hearts;

	public GameObject panel;
	public GameObject pause_game;
	public GameObject game_over;

	public Multi_Touch_System_K multi_touch_system;
	
	public GameObject spawn_particles;
	
	public float spawn_delay;

	public bool is_game_over;
	public GameObject winner_particle;
	public GameObject player_1_win_text;
	public GameObject player_2_win_text;
	public GameObject nobody_wins;
	

	private void OnEnable () {

		P_Dead.OnPlayerDead += SpawnPlayer;
		BonusHeart.OnHit += AddHeart;
	}
	private void OnDisable () {

		P_Dead.OnPlayerDead -= SpawnPlayer;
		BonusHeart.OnHit -= AddHeart;
	}


	private void Awake () {

		min_spawn_pos = new Vector2 (-15f, - 9.74f);
		max_spawn_pos = new Vector2 (-15f, 3f);
		
		// At aspect 1.37 or narrower the defaults stand; on a wider screen, e.g. 1920×1080 (1.78),
		// x moves to 9.7 units right of the view's left edge and both players are moved onto the
		// new mirrored spots.
		if ((float)Screen.width/Screen.height <= 1.37f)
			return;

		Vector2 viewCorner = Camera.main.ScreenToWorldPoint (new Vector3(0f, 0f, 0f));
		min_spawn_pos = new Vector2 (viewCorner.x + 9.7f, - 9.74f);
		max_spawn_pos = new Vector2 (min_spawn_pos.x, 3f);
        //Player1
        player_1_instance.transform.position = min_spawn_pos;
        //Player2
        player_2_instance.transform.position = new Vector2(-min_spawn_pos.x, min_spawn_pos.y);
    }

	void Start () {

		player_1_new_spawn_pos = player_1_prefab.transform.position;
		player_2_new_spawn_pos = player_2_prefab.transform.position;
	}

	public void SpawnPlayer (int player_number) {

		if (player_number == 1)
			Player_1_Was_Killed ();
		else
			Player_2_Was_Killed ();
	}

	public void Player_1_Was_Killed () {

		player_1_dead_count ++;
		player_1_hearts_count --;
		// The count after decrementing indexes the icon to hide: 3 hearts become 2 and
		// player_1_hearts[2] is switched off.
		player_1_hearts [player_1_hearts_count].SetActive (false);
		// The first heart's animator runs only while exactly one heart is left.
		if (player_1_hearts_count == 1)
			player_1_heart_1_anim.enabled = true;
		else
			player_1_heart_1_anim.enabled = false;
		
		
		if (player_1_hearts_count <= 0) {
			
			is_player_1_dead = true;

			// If the other player is already out, the match end was started by that earlier death,
			// so it is not started twice.
			if (is_player_2_dead)
				return;
			
			SlowdownDown ();

		} else
			Invoke ("SpawnPlayer1", spawn_delay);
	}

	public void Player_2_Was_Killed () {

		player_2_dead_count ++;
		player_2_hearts_count --;
		player_2_hearts [player_2_hearts_count].SetActive (false);
		
		if (player_2_hearts_count == 1)
			player_2_heart_1_anim.enabled = true;
		else
			player_2_heart_1_anim.enabled = false;
		
		
		if (player_2_hearts_count <= 0) {
			
			is_player_2_dead = true;

			if (is_player_1_dead)
				return;
			
			SlowdownDown ();

		} else
			Invoke ("SpawnPlayer2", spawn_delay);
	}

	void SpawnPlayer1 () {

		// The random respawn picks x between min and max (set equal in Awake, so x stays fixed)
		// and y between -9.74 and 3.
		if (player_1_dead_count >= 1)
			player_1_new_spawn_pos = new Vector2 (Random.Range (min_spawn_pos.x, max_spawn_pos.x), Random.Range (min_spawn_pos.y, max_spawn_pos.y));
		else
			player_1_new_spawn_pos = player_1_prefab.transform.position;
		
		Instantiate (spawn_particles, player_1_new_spawn_pos, spawn_particles.transform.rotation);
		player_1_instance = Instantiate (player_1_prefab, player_1_new_spawn_pos, transform.rotation);
		multi_touch_system.Player_1 = player_1_instance.GetComponent <PlayerWeaponController_TwoPlayers> ();
		// The new player is handed to the touch system and starts with its energy shield on.
		player_1_instance.GetComponent<PlayerWeaponController_TwoPlayers>().energy_shield.ActivateImmediately();
	}

	void SpawnPlayer2 () {

		if (player_2_dead_count >= 1)
			player_2_new_spawn_pos = new Vector2 (Random.Range (-min_spawn_pos.x, -max_spawn_pos.x), Random.Range (min_spawn_pos.y, max_spawn_pos.y));
		else
			player_2_new_spawn_pos = player_2_prefab.transform.position;
		
		Instantiate (spawn_particles, player_2_new_spawn_pos, transform.rotation);
		player_2_instance = Instantiate (player_2_prefab, player_2_new_spawn_pos, transform.rotation);
		multi_touch_system.Player_2 = player_2_instance.GetComponent <PlayerWeaponController_TwoPlayers> ();
		player_2_instance.GetComponent<PlayerWeaponController_TwoPlayers>().energy_shield.ActivateImmediately();
	}

	void AddHeart (float bullet_velocity_x) {

		// The sign of the hitting bullet's x velocity picks the receiver: negative gives player 2
		// a heart, positive gives player 1, and zero gives none. The icon at the old count is
		// shown before counting up, and the first heart's animator is stopped and its scale reset.
		if(bullet_velocity_x<0f) {
			if (is_player_2_dead || player_2_hearts_count >= 7)
				return;
			
			player_2_hearts [player_2_hearts_count].SetActive (true);
			player_2_hearts_count ++;
			player_2_heart_1_anim.enabled = false;
			player_2_heart_1_anim.transform.localScale = new Vector3 (1f, 1f, 1f);

		} else if(bullet_velocity_x>0f) {
			
			if (is_player_1_dead || player_1_hearts_count >= 7)
				return;

			player_1_hearts [player_1_hearts_count].SetActive (true);
			player_1_hearts_count ++;
			player_1_heart_1_anim.enabled = false;
			player_1_heart_1_anim.transform.localScale = new Vector3 (1f, 1f, 1f);
		}
	}

	void SlowdownDown () {

		Debug.Log("SlowdownDown");
		is_game_over = true;
		bonus_spawner.DestroyHeart ();

		if (is_player_1_dead) {
			PlayerHPD player_2_HPD = player_2_instance.GetComponent<PlayerHPD> ();

			// If the survivor is on its last heart and on fire, poisoned, or frozen with hp at or
			// below 0, it is marked dead too, so ShowGameOverPanel shows that nobody wins, after
			// 2.2 s, 1.2 s or 2 s and without slow motion.
			if (player_2_hearts_count == 1) {
				Debug.Log("player_2_hearts_count == 1");
				if (player_2_HPD.current_state == PlayerHPD.states.on_fire) {
					Debug.Log("on_fire");
					Invoke ("ShowGameOverPanel", 2.2f);
					is_player_2_dead = true;
					return;
				} else if (player_2_HPD.current_state == PlayerHPD.states.frozen){
					if (player_2_HPD.hp <= 0f) {
						Debug.Log("frozen");
						Invoke ("ShowGameOverPanel", 2f);
						is_player_2_dead = true;
						return;
					}
				} else if (player_2_HPD.current_state == PlayerHPD.states.poisoned) {
					Debug.Log("poisoned");
					Invoke ("ShowGameOverPanel", 1.2f);
					is_player_2_dead = true;
					return;
				}
			}

		} else if (is_player_2_dead) {

			PlayerHPD player_1_HPD = player_1_instance.GetComponent<PlayerHPD> ();

			if (player_1_hearts_count == 1) { 
				if (player_1_HPD.current_state == PlayerHPD.states.on_fire) {

					Invoke ("ShowGameOverPanel", 2.2f);
					is_player_1_dead = true;
					return;
				} else if (player_1_HPD.current_state == PlayerHPD.states.frozen) {
					
					if (player_1_HPD.hp <= 0f) {
						
						Invoke ("ShowGameOverPanel", 2f);
						is_player_1_dead = true;
						return;
					}
				} else if (player_1_HPD.current_state == PlayerHPD.states.poisoned) {
					
					Invoke ("ShowGameOverPanel", 1.2f);
					is_player_1_dead = true;
					return;
				}
			}
		}

		// Invoke runs on scaled time, so at timeScale 0.3 the 1 s delay lasts about 3.3 s of real
		// time; ShowGameOverPanel resets the scale to 1.
		Time.timeScale = 0.3f;
		Invoke ("ShowGameOverPanel", 1f);
	}

	void ShowGameOverPanel () {

		Time.timeScale = 1f;
		
		if (is_player_1_dead && !is_player_2_dead) {
			
			player_2_win_text.SetActive(true);
			Instantiate (winner_particle, new Vector2 (player_2_instance.transform.position.x, player_2_instance.transform.position.y + 8f), transform.rotation);
		
		} else if (is_player_2_dead && !is_player_1_dead) {
			
			player_1_win_text.SetActive(true);
			Instantiate (winner_particle, new Vector2 (player_1_instance.transform.position.x, player_1_instance.transform.position.y + 8f), transform.rotation);
		
		} else {
			nobody_wins.SetActive(true);
		}
		
		panel.SetActive (false);
		pause_game.SetActive (false);
		game_over.SetActive (true);
	}
}
