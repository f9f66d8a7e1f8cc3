/*
 * Runs the tutorial scene from start to finish. StartTutorial launches the app once and subscribes
 * to sceneLoaded, so every load of the Tutorial scene calls BuildTutorial, which builds a fresh
 * camera, player, aiming parts, arrow and enemy prefabs and Tutorial, and resets the tutorial and
 * player fields. It then asks the scene loader for a game, and the loader sends a first game to
 * the Tutorial scene. Shoot feeds a mouse press, drag and release at points relative to the
 * player, and Flying finds the arrows still following their trajectory. The tests check the demo,
 * the takeover, the idle rerun, the hit and miss lines, the layout for each screen shape, and
 * skipping.
 */
using System;
using System.Linq;
using Analytics;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : GameTest
{
    /// <summary>
    /// Both fields are replaced by BuildTutorial each time the Tutorial scene loads.
    /// </summary>
    Tutorial tutorial;
    GameObject player;
    // The demo's press and last drag point, relative to the player (hand base at the player's x), and
    // a short drag whose arrow falls short.
    static readonly Vector2 press = new Vector2(2, 1), aim = new Vector2(-5, -1), weak = new Vector2(0.5f, 1);

    // The launch and the main menu (once), then a request for a game; the Tutorial scene is built when it loads.
    void StartTutorial(string game, int screen_width = 1920)
    {
        // The loader instance outlives scene loads, so the launch and the sceneLoaded subscription
        // happen once; a second handler would build the scene twice per load.
        if (!SELNONO_ScenesLoader.Instance)
        {
            Scenes.Launch(data_path);
            Host.Run(3.1f);
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name == "Tutorial")
                    BuildTutorial();
            };
        }
        // Set before the load, because the tutorial places the hand and the enemy by screen shape.
        Screen.width = screen_width;
        SELNONO_ScenesLoader.Instance.Load_Scene(game, false);
        // One frame for the load and one for Start.
        Host.Frame();
        Host.Frame();
    }

    static GameObject Part(string name, Transform parent, float x, float y, params Type[] types)
    {
        GameObject go = Scenes.Obj(name, parent, types);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static Rigidbody2D Body(GameObject go)
    {
        // Reuses a Rigidbody2D the object already has, such as the enemy root's. Kinematic keeps
        // the parts in place until something changes that.
        Rigidbody2D body = go.GetComponent<Rigidbody2D>() ?? go.AddComponent<Rigidbody2D>();
        body.isKinematic = true;
        return body;
    }

    void BuildTutorial()
    {
        GameObject root = Scenes.Obj("TutorialScene");
        GameObject cam = Scenes.Obj("Main Camera", root.transform, typeof(Camera), typeof(CameraController));
        // The tag makes this camera Camera.main, which Shoot uses to turn world points into screen
        // points.
        cam.tag = "MainCamera";
        cam.GetComponent<CameraController>().cam = cam.GetComponent<Camera>();
        cam.GetComponent<CameraController>().colors = new[] { Color.white };
        Transform canvas = Scenes.Obj("Canvas", root.transform).transform;

        Effects effects = Scenes.Obj("Effects", root.transform, typeof(Effects)).GetComponent<Effects>();
        effects.blood_particles = new[] { Host.Prefab("blood_body"), Host.Prefab("blood"), Host.Prefab("blood_head") };
        SoundEffects sounds = Scenes.Obj("SoundEffects", root.transform, typeof(SoundEffects)).GetComponent<SoundEffects>();
        sounds.impact_sounds = sounds.dead_sounds = new[] { new AudioClip() };
        sounds.head_shot_sound = new AudioClip();

        AimTips tips = Scenes.Obj("AimTips", root.transform, typeof(AimTips), typeof(LineRenderer)).GetComponent<AimTips>();
        tips.line_rnd = tips.GetComponent<LineRenderer>();
        tips.point_1 = Scenes.Obj("point_1", root.transform);
        tips.point_2 = Scenes.Obj("point_2", root.transform);
        tips.TrajectoryPointPrefeb = Host.Prefab("TrajectoryPoint", typeof(SpriteRenderer));

        // Ground level destroyer: an arrow that falls short ends here.
        GameObject ground = Part("ObjectDestroyer", root.transform, 0, -16, typeof(BoxCollider2D), typeof(ObjectDestroyer));
        // A flat trigger 400 units wide, 6.26 units below the player's feet at y = -9.74.
        ground.GetComponent<BoxCollider2D>().size = new Vector2(400, 2);
        ground.GetComponent<BoxCollider2D>().isTrigger = true;

        SingleGameController_1 game = Scenes.Obj("SingleGameController_1", root.transform, typeof(SingleGameController_1)).GetComponent<SingleGameController_1>();
        // The player stands at x = -20; the enemy appears at the same height, x = 14 on a
        // 1920-wide screen.
        player = Part("Player", root.transform, -20, -9.74f, typeof(TutoriaPlayerAiming));
        game.player = player;
        game.Canvas = canvas.gameObject;
        game.camera_trs = cam.transform;
        TutoriaPlayerAiming aiming = player.GetComponent<TutoriaPlayerAiming>();
        aiming.R_arm = Part("R_arm", player.transform, 0, 1).transform;
        aiming.L_arm = Part("L_arm", player.transform, 0.3f, 1).transform;
        aiming.R_arm_part = Part("R_arm_part", aiming.R_arm, 0, -0.5f, typeof(SpriteRenderer)).transform;
        aiming.R_arm_spr_rnd = aiming.R_arm_part.GetComponent<SpriteRenderer>();
        aiming.L_arm_part = Part("L_arm_part", aiming.L_arm, 0, -0.5f).transform;
        aiming.head = Part("head", player.transform, 0, 2).transform;
        aiming.bow = Part("bow", aiming.L_arm, 1, 0, typeof(LineRenderer)).transform;
        aiming.bowstring = aiming.bow.GetComponent<LineRenderer>();
        aiming.bow_point = Part("bow_point", aiming.bow, 0, 0).transform;
        aiming.arrow = Part("arrow", player.transform, 1, 1);
        aiming.bullets = new[] { ArrowPrefab() };
        aiming.lunching_arrow_sound = new[] { new AudioClip() };

        GameObject holder = Scenes.Obj("Tutorial", root.transform, typeof(Tutorial));
        tutorial = holder.GetComponent<Tutorial>();
        tutorial.player_aiming = aiming;
        tutorial.hand = Scenes.Obj("hand", holder.transform, typeof(SpriteRenderer));
        tutorial.hand_spr_rnd = tutorial.hand.GetComponent<SpriteRenderer>();
        tutorial.hand_spr = Scenes.Art("hand");
        tutorial.touch_spr = Scenes.Art("touch");
        tutorial.enemy_prefab = EnemyPrefab();
        tutorial.how_to_play_text = Scenes.Ui<Text>("how_to_play", canvas);
        tutorial.tutorial_text = Scenes.Ui<Text>("tutorial_text", canvas);
        // The enemy text starts under the holder; the first test checks that it ends up under
        // Canvas.
        tutorial.enemy_text = Scenes.Ui<Text>("enemy_text", holder.transform);
        root.SetActive(true);
    }

    static GameObject ArrowPrefab()
    {
        GameObject arrow = Host.Prefab("TutorialArrow", typeof(Rigidbody2D), typeof(TutorialArrowController));
        arrow.tag = "Arrow";
        // The mass that makes a shot fly the trajectory AimTips draws (velocity = force / mass * 0.02).
        arrow.GetComponent<Rigidbody2D>().mass = 202 * 0.02f;
        GameObject blade = Part("blade", arrow.transform, 1, 0, typeof(SpriteRenderer), typeof(BoxCollider2D));
        blade.tag = "Arrow";
        blade.GetComponent<BoxCollider2D>().size = new Vector2(1, 0.2f);
        blade.GetComponent<BoxCollider2D>().isTrigger = true;
        TutorialArrowController controller = arrow.GetComponent<TutorialArrowController>();
        // Flying counts only arrows with this flag set.
        controller.isFollowTrajectory = true;
        controller.bulletRigidbody = arrow.GetComponent<Rigidbody2D>();
        // The blade is tagged Arrow as well, but it has no controller, so Flying's null check
        // drops it.
        controller.blade = blade.transform;
        controller.blade_spr_rnd = blade.GetComponent<SpriteRenderer>();
        controller.point = Part("point", arrow.transform, 2, 0).transform;
        controller.mini_explosion = Host.Prefab("mini_explosion");
        return arrow;
    }

    // An archer with 2 hp: one arrow in the body (2 damage) kills it.
    static GameObject EnemyPrefab()
    {
        GameObject enemy = Host.Prefab("Enemy", typeof(Rigidbody2D), typeof(E_hp), typeof(E_dead), typeof(EnemyAimingD));
        E_hp hp = enemy.GetComponent<E_hp>();
        hp.hp = 2;
        // The empty arrays give the death nothing extra to animate or unhinge.
        hp.body_sprites = new SpriteRenderer[0];
        GameObject body = Part("body", enemy.transform, 0, 1.5f, typeof(BoxCollider2D), typeof(E_criticalPoint));
        body.tag = "Enemy";
        body.GetComponent<BoxCollider2D>().size = new Vector2(2, 6);
        body.GetComponent<E_criticalPoint>().hp = hp;
        body.GetComponent<E_criticalPoint>().damage_multiplier = 1;
        hp.body_trs = body.transform;
        E_dead dead = enemy.GetComponent<E_dead>();
        dead.rgd_bodies = new Rigidbody2D[0];
        dead.hinge_joins = new HingeJoint2D[0];
        dead.body_rgd = Body(enemy);
        dead.enemy_platform = Part("platform", enemy.transform, 0, -1, typeof(EnemyPlatform)).GetComponent<EnemyPlatform>();
        dead.enemy_platform.e_dead = dead;
        EnemyAimingD archer = enemy.GetComponent<EnemyAimingD>();
        archer.R_arm = Part("R_arm", enemy.transform, 0, 3).transform;
        archer.L_arm = Part("L_arm", enemy.transform, -0.3f, 3).transform;
        archer.R_arm_part = Part("R_arm_part", archer.R_arm, 0, -0.5f, typeof(SpriteRenderer), typeof(HingeJoint2D)).transform;
        // The hinge starts disabled, so the arm hangs from nothing until something enables it.
        archer.R_arm_part.GetComponent<HingeJoint2D>().enabled = false;
        Body(archer.R_arm_part.gameObject);
        archer.R_arm_spr_rnd = archer.R_arm_part.GetComponent<SpriteRenderer>();
        archer.L_arm_part = Part("L_arm_part", archer.L_arm, 0, -0.5f).transform;
        Body(archer.L_arm_part.gameObject);
        archer.head = Part("head", enemy.transform, 0, 4).transform;
        archer.bow = Part("bow", archer.L_arm, -1, 0, typeof(LineRenderer)).transform;
        Body(archer.bow.gameObject);
        archer.bowstring = archer.bow.GetComponent<LineRenderer>();
        archer.bow_point = Part("bow_point", archer.bow, 0, 0).transform;
        Body(archer.arrow = Part("arrow", enemy.transform, -1, 3));
        archer.bullet = Host.Prefab("EnemyArrow");
        return enemy;
    }

    // A press, a drag and a release with the mouse, at world points relative to the player.
    void Shoot(Vector2 from, Vector2 to)
    {
        // One frame after each phase lets the game's Update see the press, the drag and the
        // release separately.
        Vector2 p = player.transform.position;
        Host.Mouse(0, TouchPhase.Began, Camera.main.WorldToScreenPoint(p + from));
        Host.Frame();
        Host.Mouse(0, TouchPhase.Moved, Camera.main.WorldToScreenPoint(p + to));
        Host.Frame();
        Host.Mouse(0, TouchPhase.Ended, Camera.main.WorldToScreenPoint(p + to));
        Host.Frame();
    }

    static TutorialArrowController[] Flying()
    {
        // Finds every Arrow-tagged object and keeps only those whose controller still follows its
        // trajectory.
        return GameObject.FindGameObjectsWithTag("Arrow").Select(g => g.GetComponent<TutorialArrowController>())
            .Where(a => a != null && a.isFollowTrajectory).ToArray();
    }

    static void RunWhileFlying()
    {
        // Capped at 300 frames, so an arrow that never stops cannot hang a test.
        for (int i = 0; i < 300 && Flying().Length > 0; i++)
            Host.Frame();
    }

    [Fact]
    public void First_game_goes_through_the_tutorial_to_the_game_asked_for()
    {
        // 30 coins before and after show that tutorial kills give no coins and leave kills_count
        // at 0.
        PlayerPrefs.SetInt("money_count", 30);
        StartTutorial("level1");
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
        Assert.False(GlobalVariables.tutorial_is_completed);
        Assert.Equal(30, AimTips.instance.trajectoryPoints.Count);
        Assert.Same(GameObject.Find("Canvas").transform, tutorial.enemy_text.transform.parent);
        GameObject enemy = tutorial.enemy_instance;
        Assert.Equal(new Vector3(14, -9.74f, 0), enemy.transform.position);
        Assert.True(enemy.GetComponent<EnemyAimingD>().is_frozen);

        // The demo: the hand slides in and presses, drags, releases; its arrow kills the frozen enemy.
        Host.Run(1.3f);
        Assert.Equal("touch", tutorial.hand_spr_rnd.sprite.name);
        Host.Run(2.4f);
        Assert.Contains(AimTips.instance.trajectoryPoints, p => p.activeSelf);
        Assert.True(tutorial.player_aiming.arrow.activeSelf);
        Host.Run(0.7f);
        Assert.Single(Flying());
        Assert.False(tutorial.is_player_can_touch_screen);
        RunWhileFlying();
        Assert.True(enemy.GetComponent<E_hp>().isDead);
        Assert.True(tutorial.is_player_can_touch_screen);
        Assert.Equal(30, PlayerInventory.money_count);
        Assert.Equal(0, Player_statistics.kills_count);

        // The player takes over and kills the new enemy with the same shot.
        Shoot(press, aim);
        Assert.False(tutorial.hand.activeSelf);
        Assert.NotSame(enemy, tutorial.enemy_instance);
        RunWhileFlying();
        Assert.True(tutorial.enemy_instance.GetComponent<E_hp>().isDead);
        Assert.Equal("Excellent!", tutorial.how_to_play_text.text);
        // The next scene loads between 1.9 and 2.1 s after the kill, with completion saved and one
        // interstitial shown.
        Host.Run(1.9f);
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
        Host.Run(0.2f);
        Assert.Equal("level1", SceneManager.GetActiveScene().name);
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial_is_completed"));
        Assert.True(GlobalVariables.tutorial_is_completed);
        Assert.Equal(1, Interstitial.ShownCount);
        Assert.Equal(30, PlayerInventory.money_count);

        // With the tutorial completed, the next request goes straight to its game.
        SELNONO_ScenesLoader.Instance.Load_Scene("TwoPlayers", false);
        Host.Frame();
        Assert.Equal("TwoPlayers", SceneManager.GetActiveScene().name);
    }

    static void Near(Vector2 expected, Vector3 actual)
    {
        // A tolerance of 1e-3 allows for float error in the computed positions.
        Assert.True(Vector2.Distance(expected, actual) < 1e-3f, expected + " != " + actual);
    }

    [Fact]
    public void Start_places_the_hand_and_the_enemy_for_the_screen_shape()
    {
        // 4:3, then up to 1.534 (a shorter last drag step), each asked for again; wide is in the first test.
        foreach (var (width, hand_x, last_y) in new[] { (1440, -13f, -10.74f), (1620, -9f, -10.44f) })
        {
            StartTutorial("level1", width);
            // The enemy appears at x = 17 on these narrower screens, against 14 on 1920.
            Near(new Vector2(17, -9.74f), tutorial.enemy_instance.transform.position);
            Host.Run(1.3f);
            Near(new Vector2(hand_x, -8.74f), tutorial.hand.transform.position);
            Host.Run(2.8f);
            // Over the drag the hand moves 7 units left, and the last y depends on the screen
            // shape.
            Near(new Vector2(hand_x - 7, last_y), tutorial.hand.transform.position);
        }
    }

    [Fact]
    public void A_press_takes_over_only_after_the_first_kill_and_idling_brings_the_demo_back()
    {
        StartTutorial("level1");
        // A press before the demo's first kill is ignored: no arrow, and the hand stays.
        Shoot(press, aim);
        Assert.Empty(Flying());
        Assert.True(tutorial.hand.activeSelf);
        Host.Run(4.4f);
        RunWhileFlying();
        Assert.True(tutorial.is_player_can_touch_screen);

        // The enemy died: a press hides the hand and spawns a new one at once.
        GameObject dead = tutorial.enemy_instance;
        // The player's screen point, used for taps that should start no real shot.
        Vector2 screen = Camera.main.WorldToScreenPoint(player.transform.position);
        Host.Mouse(0, TouchPhase.Began, screen);
        Host.Frame();
        Host.Mouse(0, TouchPhase.Ended, screen);
        Host.Frame();
        Assert.False(tutorial.hand.activeSelf);
        // The dead enemy is destroyed at once and replaced by a living one.
        Assert.True(dead == null);
        GameObject enemy = tutorial.enemy_instance;
        Assert.False(enemy.GetComponent<E_hp>().isDead);

        // Five seconds without a press: the demo runs again and shoots; a press removes its arrow.
        Host.Run(4.9f);
        // The hand returns between 4.9 and 5.1 s, so 5 s without a press restarts the demo; its
        // release comes about 4.3 s after that.
        Assert.False(tutorial.hand.activeSelf);
        Host.Run(0.2f);
        Assert.True(tutorial.hand.activeSelf);
        Host.Run(4.3f);
        Assert.Single(Flying());
        Host.Mouse(0, TouchPhase.Began, screen);
        Host.Frame();
        Assert.Empty(Flying());
        Assert.Equal("", tutorial.enemy_text.text);
        Assert.False(tutorial.hand.activeSelf);
        // The press keeps the current enemy and clears its text.
        Assert.Same(enemy, tutorial.enemy_instance);
        Host.Mouse(0, TouchPhase.Ended, screen);
        Host.Frame();

        // A press just before the demo's release stops the release and its rerun too.
        Host.Run(9.15f);
        // At 9.15 s the demo, shown again near 5 s, has not yet released (about 9.3 s), so this
        // press stops it and nothing flies in the next 2.5 s.
        Host.Mouse(0, TouchPhase.Began, screen);
        Host.Frame();
        Host.Run(2.5f);
        Assert.Empty(Flying());
        Assert.False(tutorial.hand.activeSelf);
    }

    string Miss()
    {
        // The weak drag sends the arrow down to the ground destroyer, so it counts as a miss.
        Shoot(press, weak);
        RunWhileFlying();
        return tutorial.enemy_text.text;
    }

    [Fact]
    public void Hits_and_misses_show_their_lines()
    {
        string[] random_lines = { "You missed!", "Try again!", "Almost hit!", "I'm still here!" };
        StartTutorial("level1");
        Host.Run(4.4f);
        RunWhileFlying();

        // The taking-over shot falls short: a random taunt, hidden a second later.
        Assert.Contains(Miss(), random_lines);
        Host.Run(1.1f);
        Assert.Equal("", tutorial.enemy_text.text);

        // With 5 hit points, one body hit of 2 leaves the enemy alive at 3.
        tutorial.enemy_instance.GetComponent<E_hp>().hp = 5;
        Shoot(press, aim);
        RunWhileFlying();
        Assert.Equal("Finish him!", tutorial.tutorial_text.text);
        Assert.False(tutorial.enemy_instance.GetComponent<E_hp>().isDead);

        // After a hit a miss is silent, then the fixed lines; a miss within a second of a taunt is dropped.
        Assert.Equal("", Miss());
        Shoot(press, weak);
        Host.Run(0.2f);
        Assert.Equal("DO IT!", Miss());
        Host.Run(1.1f);
        Assert.Equal("", tutorial.enemy_text.text);
        // The fixed lines come in this order, each checked after its 1.1 s display has ended;
        // after them the lines are random again.
        foreach (string line in new[] { "COME ON!", "KIll ME!", "I AM HERE!" })
        {
            Assert.Equal(line, Miss());
            Host.Run(1.1f);
        }
        Assert.Contains(Miss(), random_lines);
        // While the player is still in the tutorial, the requested game is kept and completion is
        // not saved.
        Assert.Equal("level1", GlobalVariables.next_scene_after_tutorial);
        Assert.Equal(0, PlayerPrefs.GetInt("tutorial_is_completed"));
    }

    [Fact]
    public void Skip_reports_and_completes_the_tutorial_into_the_game_asked_for()
    {
        StartTutorial("TwoPlayers");
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
        // Skip logs its event, saves completion and loads the requested game within one frame.
        tutorial.Skip();
        Host.Frame();
        Assert.Contains("event Tutorial/Click/Skip/1", Tracker.Events);
        Assert.Equal("TwoPlayers", SceneManager.GetActiveScene().name);
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial_is_completed"));
        Assert.True(GlobalVariables.tutorial_is_completed);
    }
}
