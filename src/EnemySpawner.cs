/*
 * Drives the enemy waves. Start makes the first spawn, and each later spawn comes from the
 * E_dead.OnEnemyDead event, which SpawnNextEnemy answers by scheduling the next spawn with Invoke.
 * spawned_enemy_count acts as the shared clock of the class: it separates the early plain-archer
 * phase from the mixed phase, decides when mages and swordsmen may appear, and picks which variant
 * each spawn method creates. Once the count passes a random threshold, swordsmen arrive on their
 * own InvokeRepeating timer. Every other enemy gets its position from the static SpawnPosition
 * state, which Start resets first.
 */
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
    public PlayerHPD player_hp;

    [Header("Archers")]
    public GameObject archer;
    public GameObject archer_with_helmet;
    public GameObject archer_with_apple;
    public GameObject archer_with_helmet_2;
    public GameObject archer_with_helmet_3;

    [Header("Spearmans")]
    public GameObject spearman;
    public GameObject spearman_with_helmet;

    [Header("Swordsmans")]
    public GameObject swordsman;
    public GameObject swordsman_with_shield;
    public GameObject swordsman_with_shield_in_helmet;
    public GameObject swordsman_with_metal_shield;

    [Header("Mages")]
    public GameObject mage;
    public GameObject mage_wist_shield;
    public GameObject mage_teleport;
    public GameObject mage_two_fireballs;

    /// <summary>
    /// Counts every enemy this spawner has created, swordsmen included, because every spawn path
    /// goes through IncreaseSpawnedEnemyCount.
    /// </summary>
    private int spawned_enemy_count;
    /// <summary>
    /// Latch that lets the swordsman timer start only once.
    /// </summary>
    private bool we_can_spawn_swordsmans = false;

    /// <summary>
    /// Count at which the repeating swordsman timer starts; Start rolls it as 11..19.
    /// </summary>
    private int swordsmans_spawn_start_value;
    /// <summary>
    /// Archers spawned since the last forced mage; SpawnEnemy resets it once it exceeds 15.
    /// </summary>
    private int archers_count = 0;
    private int mages_count = 0;

    /// <summary>
    /// Rolled as 30..39 in Start; above it, SpawnEnemy may produce mages.
    /// </summary>
    private int mages_spawn_start_value;

    /// <summary>
    /// Below this count only the one-at-a-time early spawns run; it is rolled as 5..9.
    /// </summary>
    private int two_enemies_spawn_start_value;

    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so a disabled spawner receives no death events.
        E_dead.OnEnemyDead += SpawnNextEnemy;
    }
    private void OnDisable()
    {
        E_dead.OnEnemyDead -= SpawnNextEnemy;
    }
    private void Awake()
    {
    }

    void Start()
    {
        // Resets the spawn bounds before the first spawn reads them.
        SpawnPosition.Init();
        // Integer Random.Range excludes its maximum, so this yields 11..19.
        swordsmans_spawn_start_value = Random.Range(11, 20);
        mages_spawn_start_value = Random.Range(30, 40);

        two_enemies_spawn_start_value = Random.Range(5, 10);
        SpawnFirstEnemy();
    }
    private void SpawnFirstEnemy()
    {
        // Players with fewer than 300 total kills get plain archers in the early phase; others get
        // the random mix from SpawnRandomEnemy.
        if(Player_statistics.total_kills < 300)
        {
            IncreaseSpawnedEnemyCount(false);
            // The very first enemy uses the fixed start point. Later early archers may land
            // anywhere in the full box, because overlap mode skips the distance-from-previous
            // rule.
            if(spawned_enemy_count == 1)
                Instantiate(archer, SpawnPosition.GetFirstSpawnPos(), transform.rotation);
            else
                Instantiate(archer, SpawnPosition.GetSpawnPos(true, false), transform.rotation);
        }
        else
        {
            SpawnRandomEnemy();
        }
    }
    public void SpawnNextEnemy()
    {
        // When the player is dead, any pending SpawnEnemy call is cancelled and nothing new is
        // scheduled.
        if (SingleGameController_1.instance.isPlayerDead)
        {
            CancelInvoke("SpawnEnemy");
            return;
        }

        // On the first kill of the run, the deaths-from-first-enemy counter is cleared.
        if (!SingleGameController_1.instance.firs_enemy_was_killed)
        {
            GlobalVariables.deaths_from_first_enemy_count = 0;
            SingleGameController_1.instance.firs_enemy_was_killed = true;
        }

        // Each death schedules one replacement, so during the early phase only one death-driven
        // enemy is alive at a time, after a short 0..0.5 s delay.
        if (spawned_enemy_count < two_enemies_spawn_start_value)
            Invoke("SpawnFirstEnemy", Random.Range(0f, 0.5f));
        else
        {
            Invoke("SpawnEnemy", Random.Range(1f, 3f));
            // Example: with the threshold at 6, the death that finds the count at 6 schedules a
            // delayed spawn and also spawns one at once. This adds an extra enemy, so each later
            // death replaces one of two.
            if (spawned_enemy_count == two_enemies_spawn_start_value)
                SpawnEnemy();
        }
    }
    private void SpawnEnemy()
    {
        // Mages can appear only past the mage threshold. A mage is forced when more than 15
        // archers have come since the last forced one; otherwise it has a 20% chance (Random.value
        // above 0.8).
        if (spawned_enemy_count > mages_spawn_start_value && archers_count > 15)
        {
            archers_count = 0;
            SpawnMage();
        }
        else if(spawned_enemy_count > mages_spawn_start_value && Random.value > 0.8f)
        {
            SpawnMage();
        }
        else
        {
            SpawnArcher();
        }
    }
    /// <summary>
    /// Every spawn path calls this before instantiating, so the count used to pick a variant
    /// already includes the enemy being spawned.
    /// </summary>
    private void IncreaseSpawnedEnemyCount(bool is_archer)
    {
        if (is_archer)
        {
            archers_count++;
        }
        spawned_enemy_count++;

        // The latch stops the swordsman timer from starting again while the count stays at or
        // above the threshold.
        if (spawned_enemy_count >= swordsmans_spawn_start_value && !we_can_spawn_swordsmans)
        {
            we_can_spawn_swordsmans = true;
            StartSpawnSwordsmans();
        }
    }
    private void SpawnArcher()
    {
        IncreaseSpawnedEnemyCount(true);

        // The returned value is ignored; the result is read back from the static spawn_pos, which
        // this call sets.
        SpawnPosition.GetSpawnPos(false, false);

        if (spawned_enemy_count < two_enemies_spawn_start_value)
        {
            Instantiate(archer, SpawnPosition.spawn_pos, transform.rotation);
        }
        else
        {
            // A hurt player gets an apple archer 40% of the time (Random.value above 0.6), checked
            // before any count bracket.
            if (player_hp.hp < player_hp.max_hp && Random.value > 0.6)
            {
                Instantiate(archer_with_apple, SpawnPosition.spawn_pos, transform.rotation);
            }
            else if (spawned_enemy_count > 160)
            {
                // Above 160 spawns the odds are 30% helmet_2 archer, 40% helmet_3 archer and 30%
                // helmeted spearman.
                float random_value = Random.value;
                if (random_value <= 0.3f)
                    Instantiate(archer_with_helmet_2, SpawnPosition.spawn_pos, transform.rotation);
                else if (random_value > 0.3f && random_value <= 0.7f)
                    Instantiate(archer_with_helmet_3, SpawnPosition.spawn_pos, transform.rotation);
                else
                    Instantiate(spearman_with_helmet, SpawnPosition.spawn_pos, transform.rotation);
            }
            else
            {
                // Otherwise the odds are 30% plain archer, 40% helmeted archer and 30% spearman;
                // the spearman gets a helmet once the count passes 40.
                float rnd = Random.value;
                if (rnd <= 0.3f)
                    Instantiate(archer, SpawnPosition.spawn_pos, transform.rotation);
                else if (rnd > 0.3f && rnd <= 0.7f)
                    Instantiate(archer_with_helmet, SpawnPosition.spawn_pos, transform.rotation);
                else if(spawned_enemy_count > 40)
                    Instantiate(spearman_with_helmet, SpawnPosition.spawn_pos, transform.rotation);
                else
                    Instantiate(spearman, SpawnPosition.spawn_pos, transform.rotation);
            }
        }
    }

    private void SpawnMage()
    {
        IncreaseSpawnedEnemyCount(false);

        // The second argument keeps mages at x 6 or more.
        SpawnPosition.GetSpawnPos(false, true);

        // Up to 45 spawns, every mage is plain.
        if (spawned_enemy_count <= 45)
            Instantiate(mage, SpawnPosition.spawn_pos, transform.rotation);
        else if(spawned_enemy_count > 45 && spawned_enemy_count <= 65)
        {
            // Count 46..65: 80% plain mage, otherwise a 50/50 split between shield and teleport
            // mages, about 10% each.
            if (Random.value > 0.2f)
                Instantiate(mage, SpawnPosition.spawn_pos, transform.rotation);
            else
            {
                if (Random.value > 0.5f)
                    Instantiate(mage_wist_shield, SpawnPosition.spawn_pos, transform.rotation);
                else
                {
                    Instantiate(mage_teleport, SpawnPosition.spawn_pos, transform.rotation);
                }
            }
        }
        else if(spawned_enemy_count > 65 && spawned_enemy_count <= 85)
        {
            // Count 66..85: 60% plain, 20% shield, 20% teleport.
            float rnd = Random.value;
            if (rnd > 0.4f)
                Instantiate(mage, SpawnPosition.spawn_pos, transform.rotation);
            else
            {
                if (Random.value > 0.5f)
                    Instantiate(mage_wist_shield, SpawnPosition.spawn_pos, transform.rotation);
                else
                {
                    Instantiate(mage_teleport, SpawnPosition.spawn_pos, transform.rotation);
                }
            }
        }
        else
        {
            // Above 85: 15% plain, 40% shield, 40% teleport, 5% two-fireball mage.
            float rnd = Random.value;
            if (rnd <= 0.15f)
                Instantiate(mage, SpawnPosition.spawn_pos, transform.rotation);
            else if(rnd > 0.15f && rnd <= 0.55f)
                Instantiate(mage_wist_shield, SpawnPosition.spawn_pos, transform.rotation);
            else if(rnd > 0.55f && rnd <= 0.95f)
                Instantiate(mage_teleport, SpawnPosition.spawn_pos, transform.rotation);
            else
                Instantiate(mage_two_fireballs, SpawnPosition.spawn_pos, transform.rotation);
        }
    }

    private void StartSpawnSwordsmans()
    {
        // The first swordsman comes after 5 s. After that the interval is fixed at 5..14 s, chosen
        // once here, because the integer Range excludes 15.
        InvokeRepeating("SpawnSwordsman", 5f, Random.Range(5,15));
    }
    private void SpawnSwordsman()
    {
        // The count is raised before the death check, so even the call that cancels the timer
        // advances it.
        IncreaseSpawnedEnemyCount(false);
        if (SingleGameController_1.instance.isPlayerDead)
        {
            CancelInvoke("SpawnSwordsman");
            return;
        }

        // Swordsmen always enter at this fixed point instead of taking one from SpawnPosition.
        Vector2 defisit_spawn_pos = new Vector2(30f, -9.75f);

        // Below 30, only plain swordsmen appear.
        if (spawned_enemy_count < 30)
        {
            Instantiate(swordsman, defisit_spawn_pos, transform.rotation);
            return;
        }
        // Count 30..49 gives a shielded swordsman 30% of the time, 50..69 always gives a shielded
        // one, 70..89 gives a helmeted shield 80% of the time, and from 90 on the four types split
        // 15/25/35/25.
        if (spawned_enemy_count  >= 30 && spawned_enemy_count < 50)
        {
            if (Random.value > 0.7f)
                Instantiate(swordsman_with_shield, defisit_spawn_pos, transform.rotation);
            else
                Instantiate(swordsman, defisit_spawn_pos, transform.rotation);
        }
        else if (spawned_enemy_count  >= 50 && spawned_enemy_count < 70)
        {
            Instantiate(swordsman_with_shield, defisit_spawn_pos, transform.rotation);
        }
        else if (spawned_enemy_count  >= 70 && spawned_enemy_count < 90)
        {
            if (Random.value > 0.2f)
                Instantiate(swordsman_with_shield_in_helmet, defisit_spawn_pos, transform.rotation);
            else
                Instantiate(swordsman, defisit_spawn_pos, transform.rotation);
        }
        else
        {
            float rnd_val = Random.value;
            if (rnd_val <= 0.15f)
                Instantiate(swordsman, defisit_spawn_pos, transform.rotation);
            else if (rnd_val > 0.15f && rnd_val <= 0.4f)
                Instantiate(swordsman_with_shield, defisit_spawn_pos, transform.rotation);
            else if(rnd_val > 0.4f && rnd_val <= 0.75f)
                Instantiate(swordsman_with_shield_in_helmet, defisit_spawn_pos, transform.rotation);
            else
                Instantiate(swordsman_with_metal_shield, defisit_spawn_pos, transform.rotation);
        }
    }


    /// <summary>
    /// Used only in the early phase for players with 300 or more kills: 3% mage, 7% swordsman, 90%
    /// archer.
    /// </summary>
    private void SpawnRandomEnemy()
    {
        float rnd_val = Random.value;
        if(rnd_val < 0.03f )
        {
            SpawnRandomMage();
        }
        else if(rnd_val < 0.1f)
        {
            SpawnRandomSwordsman();
        }
        else
            SpawnRandomArcher();   
    }

    private void SpawnRandomMage()
    {
        IncreaseSpawnedEnemyCount(false);
        SpawnPosition.GetSpawnPos(false, true);
        // 5% two-fireball, 15% teleport, 15% shield and 65% plain mage.
        float rnd_val = Random.value;
        if (rnd_val < 0.05f)
            Instantiate(mage_two_fireballs, SpawnPosition.spawn_pos, transform.rotation);
        else if (rnd_val < 0.2f)
            Instantiate(mage_teleport, SpawnPosition.spawn_pos, transform.rotation);
        else if (rnd_val < 0.35f)
            Instantiate(mage_wist_shield, SpawnPosition.spawn_pos, transform.rotation);
        else
            Instantiate(mage, SpawnPosition.spawn_pos, transform.rotation);
    }
    private void SpawnRandomSwordsman()
    {
        IncreaseSpawnedEnemyCount(false);

        Vector2 defisit_spawn_pos = new Vector2(30f, -9.75f);

        float rnd_val = Random.value;
        if (rnd_val < 0.1f)
            Instantiate(swordsman_with_shield_in_helmet, defisit_spawn_pos, transform.rotation);
        else if (rnd_val < 0.3f)
            Instantiate(swordsman_with_shield, defisit_spawn_pos, transform.rotation);
        else
            Instantiate(swordsman, defisit_spawn_pos, transform.rotation);

        // Schedules another SpawnNextEnemy 1..3 s later, on top of whatever a death triggers.
        Invoke("SpawnNextEnemy", Random.Range(1f, 3f));
    }
    private void SpawnRandomArcher()
    {
        IncreaseSpawnedEnemyCount(true);

        SpawnPosition.GetSpawnPos(false, false);

        // 80% plain archer, 20% helmeted.
        if (Random.value < 0.8f)
        {
            Instantiate(archer, SpawnPosition.spawn_pos, transform.rotation);
        }
        else
        {
            Instantiate(archer_with_helmet, SpawnPosition.spawn_pos, transform.rotation);
        }
    }
   
}
