/*
 * Runs the first-play tutorial, in which a hand sprite drives TutoriaPlayerAiming through a press,
 * a drag and a release to show a shot at a frozen enemy, repeating every few seconds. Once the
 * first enemy has died, a screen press hands control to the player. Killing an enemy while the
 * player has control shows "Excellent!" and, two seconds later, saves completion and loads the
 * next scene. Other scripts report hits, misses and deaths, and these drive the enemy's taunts.
 * The flags is_hand_moving, is_enemy_dead and is_player_learn_to_shoot coordinate the demo loop,
 * respawning and completion.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class Tutorial : MonoBehaviour
{
    public TutoriaPlayerAiming player_aiming;
    public GameObject hand;
    public SpriteRenderer hand_spr_rnd;
    public Sprite hand_spr;
    public Sprite touch_spr;

    bool is_hand_moving = false;
    bool is_enemy_dead = false;
    /// <summary>
    /// True once the player has taken over from the demo; only then do hits, misses and kills count
    /// toward finishing.
    /// </summary>
    bool is_player_learn_to_shoot = false;
    bool tutorial_completed = false;
    /// <summary>
    /// Stays false until the first enemy death, and until then HideHand ignores screen presses.
    /// </summary>
    public bool is_player_can_touch_screen = false;

    Vector2 hand_pos;

    public GameObject enemy_prefab;
    public GameObject enemy_instance;
    /// <summary>
    /// Seconds without a press before the demo starts again; it is reset to 5 on every press.
    /// </summary>
    float timer;

    /// <summary>
    /// Keeps taunts at least one second apart; each taunt sets it to 1, and misses are ignored
    /// until it drops below 0.
    /// </summary>
    float player_missed_timer = 0;

    /// <summary>
    /// Vertical offset of the last drag step; 1 by default and 0.7 on 16:10 screens.
    /// </summary>
    float last_step_offset;

    public Text how_to_play_text;
    public Text tutorial_text;
    public Text enemy_text;
    /// <summary>
    /// Counts misses. PlayerHitEnemy sets it to 10, so the next miss is silent and later ones
    /// show the escalating lines.
    /// </summary>
    int message_id = 0;

    public static Tutorial instance
    {
        get; private set;
    }

    Vector2 enemy_spawn_pos;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (!GlobalVariables.tutorial_is_completed)
        {
            last_step_offset = 1;
            // The width-to-height ratio picks the positions: up to 1.37 is treated as 4:3, up to
            // 1.534 as 16:10, and anything wider is placed relative to the player.
            float screen_ratio = (float)Screen.width / Screen.height;
            if (
                // 4:3
                screen_ratio <= 1.37f
                )
            {
                enemy_spawn_pos = new Vector2(17, -9.74f);
                hand_pos = new Vector2(-15, -9.74f);
            }
            else if (
                // 16:10
                screen_ratio > 1.37f && screen_ratio <= 1.534f
                )
            {
                enemy_spawn_pos = new Vector2(17, -9.74f);
                hand_pos = new Vector2(-11, -9.74f);
                last_step_offset = 0.7f;
            }
            else
            {
                // hand_pos.x works out to the player's own x, e.g. a player at -20 puts the hand base
                // at -20 and the enemy at 14.
                float player_shift_x = SingleGameController_1.instance.player.transform.position.x + 17;
                enemy_spawn_pos = new Vector2(SingleGameController_1.instance.player.transform.position.x + 34, -9.74f);
                hand_pos = new Vector2(-17 + player_shift_x, -9.74f);
            }

            //Вызов AimTips
            AimTips.instance.show_trajectory = true;
            AimTips.instance.show_line = false;
            AimTips.instance.numOfTrajectoryPoints = 30;
            AimTips.instance.CreateTrajectoryPoints();

            GameObject canvas = GameObject.Find("Canvas");
            Vector2 enemy_text_pos = Camera.main.WorldToScreenPoint(new Vector2(enemy_spawn_pos.x, enemy_spawn_pos.y + 7f));
            // The taunt label moves to the Canvas without keeping its world position and is placed
            // at the screen point 7 units above the enemy spawn.
            enemy_text.transform.SetParent(canvas.transform, false);
            enemy_text.transform.position = enemy_text_pos;

            timer = 5;

            // Set so that the first SpawnEnemy call in StartTutorial actually spawns.
            is_enemy_dead = true;

            StartTutorial();
        }
    }

    void Update()
    {
        if (player_missed_timer >= 0)
        {
            player_missed_timer -= Time.deltaTime;
        }

        // Once the player has control, 5 seconds without a press drops back to demo mode and
        // starts the demo again.
        if (is_player_learn_to_shoot == true)
        {
            timer -= Time.deltaTime;
            if (timer < 0)
            {
                is_player_learn_to_shoot = false;
                StartTutorial();
                timer = 5;
            }
        }

        // Any press resets the idle timer and tries to hand over control.
        if(Input.GetMouseButtonDown(0))
        {
            timer = 5;
            HideHand();
        }

        if (is_hand_moving == false)
            return;

        // While the hand is moving, its position is passed each frame as the drag point.
        player_aiming.Tutorial_GetMouseButton(hand.transform.position);
    }

    void StartTutorial()
    {
        hand.transform.position = new Vector2(0, -2);
        hand.SetActive(true);
        hand_spr_rnd.sprite = hand_spr;

        // The hand slides from (0,-2) to a point 2 right of and 1 above hand_pos, then ActivateHand
        // presses there.
        hand.transform.DOMove(new Vector3(hand_pos.x + 2, hand_pos.y + 1, 0), 1).SetEase(Ease.OutCirc).SetDelay(0.25f).OnComplete(() =>
        {
            ActivateHand();
        });

        SpawnEnemy();

        tutorial_text.text = "";
    }

    void ActivateHand()
    {
        AimTips.instance.show_trajectory = true;
        hand.transform.position = new Vector2(hand_pos.x + 2, hand_pos.y + 1);
        player_aiming.Tutorial_GetMouseButtonDown(hand.transform.position);

        hand_spr_rnd.sprite = touch_spr;

        // Called by name, like StartTutorial, HideTutorialText and CompleteTutorial; renaming a
        // target breaks the call, and the CancelInvoke in HideHand, without an error.
        Invoke("Move_16_9", 0.5f);
    }

    void Move_16_9()
    {
        is_hand_moving = true;
        // Drag path relative to hand_pos: 5 left, then 3 up, 3 down, and finally to hand_pos.y minus
        // last_step_offset, with 0.25 s pauses between steps, and a release 0.25 s after the last step.
        hand.transform.DOMove(new Vector3(hand_pos.x - 5, hand_pos.y, 0), 0.4f).SetEase(Ease.Linear).OnComplete(() =>
        {
            hand.transform.DOMove(new Vector3(hand_pos.x - 5, hand_pos.y + 3, 0), 0.35f).SetEase(Ease.Linear).SetDelay(0.25f).OnComplete(() =>
            {
                hand.transform.DOMove(new Vector3(hand_pos.x - 5, hand_pos.y - 3, 0), 0.4f).SetEase(Ease.Linear).SetDelay(0.25f).OnComplete(() =>
                {
                    hand.transform.DOMove(new Vector3(hand_pos.x - 5, hand_pos.y - last_step_offset, 0), 0.4f).SetEase(Ease.Linear).SetDelay(0.25f).OnComplete(() =>
                    {
                        Invoke("ReleaseHand", 0.25f);
                    });
                });
            });
        });
    }

    void ReleaseHand()
    {
        is_hand_moving = false;
        hand_spr_rnd.sprite = hand_spr;
        // Releasing fires the demo shot, and the demo runs again two seconds later.
        player_aiming.Tutorial_GetMouseButtonUp();

        Invoke("StartTutorial", 2);
    }

    void HideHand()
    {
        if (is_player_can_touch_screen == false)
        {
            return;
        }

        // Demo arrows still in flight are removed only on the first takeover; later presses leave
        // arrows alone.
        if (is_player_learn_to_shoot == false)
        {
            DeleteArrows();
        }
        
        is_player_learn_to_shoot = true;
        AimTips.instance.show_trajectory = false;
        AimTips.instance.DeactivateTrajectoryPoints();

        hand.SetActive(false);
        // Stops the hand tweens, so their completion callbacks do not fire, and cancels the queued
        // demo steps, so the demo cannot resume while the player is aiming.
        hand.transform.DOKill();
        is_hand_moving = false;
        CancelInvoke("Move_16_9");
        CancelInvoke("ReleaseHand");
        CancelInvoke("StartTutorial");

        // Spawns only if the last enemy died, e.g. when the demo arrow killed it.
        SpawnEnemy();
    }

    void DeleteArrows()
    {
        GameObject[] objectsWithTag = GameObject.FindGameObjectsWithTag("Arrow");

        for (int i = 0; i < objectsWithTag.Length; i++)
        {
            // Objects named blade are skipped before the component lookup; every other
            // Arrow-tagged object is expected to carry TutorialArrowController.
            if(objectsWithTag[i].name == "blade")
            {
                continue;
            }

            if (objectsWithTag[i].GetComponent<TutorialArrowController>().isFollowTrajectory)
            {
                // Marked as stuck, so its OnDestroy does not report a miss for the player.
                objectsWithTag[i].GetComponent<TutorialArrowController>().SetStack(true);
                Destroy(objectsWithTag[i]);
            }
        }
    }

    void SpawnEnemy()
    {
        if (is_enemy_dead)
        {
            if (enemy_instance != null)
            {
                // The old enemy is destroyed before the new one is spawned frozen at
                // enemy_spawn_pos.
                Destroy(enemy_instance);
            }
            is_enemy_dead = false;
            enemy_instance = Instantiate(enemy_prefab, enemy_spawn_pos, transform.rotation);
            enemy_instance.GetComponent<EnemyAimingD>().Freeze();
        }
    }

    /// <summary>
    /// The first enemy death turns on touch input. A death while the player has control completes
    /// the tutorial, and clearing is_enemy_dead stops any further respawn.
    /// </summary>
    public void EnemyDead()
    {
        is_enemy_dead = true;

        if(is_player_can_touch_screen == false)
        {
            is_player_can_touch_screen = true;
        }

        if (is_player_learn_to_shoot == true) {
            is_enemy_dead = false;

            how_to_play_text.text = "Excellent!";
            tutorial_text.text = "";
            tutorial_completed = true;

            Invoke("CompleteTutorial", 2);
        }
    }

    void CompleteTutorial()
    {
        AimTips.instance.show_trajectory = false;

        GlobalVariables.tutorial_is_completed = true;
        // Stored as 1 so later launches can skip the tutorial. A next_scene_after_tutorial of
        // level1 loads level1, and any other value loads TwoPlayers.
        PlayerPrefs.SetInt("tutorial_is_completed", 1);

        if (GlobalVariables.next_scene_after_tutorial == "level1")
        {
            SELNONO_ScenesLoader.Instance.Load_Scene("level1", true);
        }
        else
        {
            SELNONO_ScenesLoader.Instance.Load_Scene("TwoPlayers", true);
        }
    }

    public void PlayerHitEnemy()
    {
        if (is_player_learn_to_shoot == false || tutorial_completed == true)
            return;


        // Taunts only if the enemy survived the hit.
        if(enemy_instance.GetComponent<E_hp>().hp > 0)
        {
            tutorial_text.text = "Finish him!";
            message_id = 10;
        }
    }

    public void PlayerMiss()
    {
        // Misses within the one-second cooldown are dropped before they are counted.
        if (player_missed_timer >= 0)
            return;

        if (is_player_learn_to_shoot == false || tutorial_completed == true)
            return;

        // Misses 0–9 each show a random line; at 10 nothing is shown; from 11 on a line is
        // shown again, using the count after the increment (11 shows the line for 12).
        if(message_id < 10)
            ShowRandomeMessage();

        message_id++;

        if (message_id > 11)
            ShowRandomeMessage();
    }


    void ShowRandomeMessage()
    {
        player_missed_timer = 1;

        // Random.Range with int arguments excludes the upper bound, so taunt_id is 0 to 3.
        int taunt_id = Random.Range(0, 4);
        if (taunt_id == 0)
        {
            enemy_text.text = "You missed!";
        }
        else if(taunt_id == 1)
        {
            enemy_text.text = "Try again!";
        }
        else if (taunt_id == 2)
        {
            enemy_text.text = "Almost hit!";
        }
        else if (taunt_id == 3)
        {
            enemy_text.text = "I'm still here!";
        }

        // For counts 12 to 15 the fixed line replaces the random one.
        if(message_id == 12)
        {
            enemy_text.text = "DO IT!";
        }
        else if(message_id == 13)
        {
            enemy_text.text = "COME ON!";
        }
        else if (message_id == 14)
        {
            enemy_text.text = "KIll ME!";
        }
        else if (message_id == 15)
        {
            enemy_text.text = "I AM HERE!";
        }

        // The label grows from 0 to full size, and HideTutorialText shrinks it again one second
        // later.
        enemy_text.rectTransform.DOScale(1, 0.2f).SetEase(Ease.OutCirc);

        Invoke("HideTutorialText", 1);
    }

    void HideTutorialText()
    {
        enemy_text.text = "";
        enemy_text.rectTransform.DOScale(0, 0.2f).SetEase(Ease.InCirc);
    }

    public void Skip()
    {
        // Reports the skip, then goes straight to completion, which saves the flag and loads the
        // next scene.
        My_GoogleAnalytics.Instance.Tutorial_Skip_Button();
        CompleteTutorial();
    }
}
