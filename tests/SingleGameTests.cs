/*
 * Level1 assembles the level1 scene from code. Build opens the scene, makes the persistent
 * singletons, the enemy arrow, the spear_0 prefab and the test archer, then builds the camera,
 * canvas UI, effects, score, game controller, player and spawner under one root. It activates that
 * root last and leaves references in Level1's static fields for the tests. The other helpers build
 * prefabs (Missile, Enemy, Archer), give placeholders to empty component fields (Fill), drive
 * touches (Drag) and shoot missiles at points (Fly). SingleGameTests plays one game from the first
 * kill to the saved game-over results.
 */
using System;
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Level1;

// Builds level1 as its scene holds it, with blank placeholders for the art.
public static class Level1
{
    /// <summary>
    /// Shared by every test. Each Build overwrites them, and they point at the last build until the
    /// next one.
    /// </summary>
    public static SingleGameController_1 game;
    public static GameObject player, spear;
    public static PlayerHPD player_hp;
    public static EnemySpawner spawner;
    public static ScoreController score;
    public static GameInventoryPanel inventory;
    /// <summary>
    /// arrow is the enemy arrow prefab that Archer gives each archer as its bullet, so Build makes
    /// it before the archer.
    /// </summary>
    public static GameObject archer, arrow, spear_prefab;

    /// <summary>
    /// Coordinates are local to parent. With a null parent they are world positions.
    /// </summary>
    public static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, params Type[] types)
    {
        GameObject go = Scenes.Obj(name, parent, types);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    public static T Add<T>(string name, Transform parent) where T : Component
    {
        return Obj(name, parent, 0, 0, typeof(T)).GetComponent<T>();
    }

    // A body part: a kinematic body with a box.
    public static GameObject Part(string name, Transform parent, float x, float y, float w = 0.2f, float h = 0.2f, string tag = "Untagged")
    {
        // Parts are kinematic so they hold their place, with a 0.2 by 0.2 box unless a size is
        // given. Enemies() finds enemy parts by the Enemy tag.
        GameObject go = Obj(name, parent, x, y, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer));
        go.GetComponent<BoxCollider2D>().size = new Vector2(w, h);
        go.GetComponent<Rigidbody2D>().isKinematic = true;
        go.tag = tag;
        return go;
    }

    /// <summary>
    /// A trigger box: objects pass through and are only detected.
    /// </summary>
    public static BoxCollider2D Zone(string name, Transform parent, float x, float y, float w, float h)
    {
        BoxCollider2D box = Obj(name, parent, x, y, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        box.isTrigger = true;
        return box;
    }

    public static GameObject Fx(string name) { return Host.Prefab(name); }
    /// <summary>
    /// A one-element array holding a clip named exactly name, which is how tests find played clips
    /// in Host.played_clips.
    /// </summary>
    public static AudioClip[] Clips(string name) { return new[] { new AudioClip { name = name } }; }

    // Placeholders for the unset art, sounds, effect prefabs and texts that a component names.
    public static T Fill<T>(T c, Transform ui = null) where T : Component
    {
        // Walks the public fields of T, the static type rather than the runtime one, and sets only
        // those that are null, so fields assigned before Fill keep their values and value types
        // are never touched. Each placeholder is named after its field: GameObject arrays get
        // name_0 to name_4 and Sprite arrays name_0 to name_14, which is where clone names like
        // headshots_0(Clone) come from. Text, Image and RectTransform fields are filled only when
        // a ui parent is given. Returns c so calls can be chained.
        foreach (FieldInfo f in typeof(T).GetFields().Where(f => f.GetValue(c) == null))
        {
            Type t = f.FieldType;
            object v = t == typeof(GameObject) ? Fx(f.Name)
                : t == typeof(GameObject[]) ? Enumerable.Range(0, 5).Select(i => Fx(f.Name + "_" + i)).ToArray()
                : t == typeof(AudioClip) ? new AudioClip { name = f.Name }
                : t == typeof(AudioClip[]) ? Clips(f.Name)
                : t == typeof(Sprite) ? Scenes.Art(f.Name)
                : t == typeof(Sprite[]) ? Enumerable.Range(0, 15).Select(i => Scenes.Art(f.Name + "_" + i)).ToArray()
                : t == typeof(ParticleSystem) ? Host.Prefab(f.Name, typeof(ParticleSystem)).GetComponent<ParticleSystem>()
                : ui == null ? null
                : t == typeof(Text) ? Scenes.Ui<Text>(f.Name, ui)
                : t == typeof(Image) ? Scenes.Ui<Image>(f.Name, ui)
                : t == typeof(RectTransform) ? (object)Rect(f.Name, ui) : null;
            if (v != null)
                f.SetValue(c, v);
        }
        return c;
    }

    // A flying arrow or spear: a body, a trigger blade and a point ahead of it.
    public static GameObject Missile(string name, string tag, float mass, float damage, int damage_type, bool is_spear)
    {
        // The blade is a 0.8 by 0.2 trigger centred 1.2 ahead of the body, and point is at 1.6,
        // ahead of the blade. Both the body and the blade carry the missile's tag.
        GameObject go = Host.Prefab(name, typeof(Rigidbody2D), typeof(SpriteRenderer));
        go.tag = tag;
        go.GetComponent<Rigidbody2D>().mass = mass;
        GameObject blade = Zone("blade", go.transform, 1.2f, 0, 0.8f, 0.2f).gameObject;
        blade.tag = tag;
        ArrowControllerD a = go.AddComponent<ArrowControllerD>();
        a.blade = blade.transform;
        a.blade_spr_rnd = blade.AddComponent<SpriteRenderer>();
        a.point = Obj("point", go.transform, 1.6f).transform;
        a.blood = Obj("blood", go.transform);
        a.blood.SetActive(false);
        a.smoke = Obj("smoke", go.transform);
        a.particle_on_arrow = Add<ParticleSystem>("fire", go.transform);
        // Fill comes after the hand-set parts so it adds only what is still null. Damage, damage
        // type and isSpear are value fields, set afterwards.
        Fill(a);
        a.damage = damage;
        a.damage_type = damage_type;
        a.isSpear = is_spear;
        return go;
    }

    // An enemy prefab: its hp, death and attack script, a body and the platform it stands on.
    public static E_hp Enemy(string name, E_hp.types_of_enemies type, Type attack)
    {
        // The attack script type is added with the others, so callers get it back with
        // GetComponent.
        E_hp e = Host.Prefab(name, typeof(Animator), typeof(E_hp), typeof(E_dead), attack).GetComponent<E_hp>();
        e.enemy_type = type;
        e.hp = 10;
        e.anim = e.GetComponent<Animator>();
        // The body is a 1.2 by 3 box 1.5 up, tagged Enemy, with damage multiplier 1. Archer's head
        // uses 2.
        GameObject body = Part("body", e.transform, 0, 1.5f, 1.2f, 3, "Enemy");
        body.AddComponent<E_criticalPoint>().hp = e;
        body.GetComponent<E_criticalPoint>().damage_multiplier = 1;
        e.body_trs = body.transform;
        e.body_sprites = new[] { body.GetComponent<SpriteRenderer>() };
        E_dead dead = e.GetComponent<E_dead>();
        dead.body_rgd = body.GetComponent<Rigidbody2D>();
        dead.rgd_bodies = new[] { dead.body_rgd };
        // No joints by default. Archer adds the head's hinge, which a shattering kill disables.
        dead.hinge_joins = new HingeJoint2D[0];
        // A plain kill pays this 1 coin, the "1" shown after the first kill.
        dead.money_reward = 1;
        dead.enemy_platform = Add<EnemyPlatform>("platform", e.transform);
        dead.enemy_platform.e_dead = dead;
        return e;
    }

    // An archer prefab: body, head, arms, bow and arrow.
    public static GameObject Archer(string name)
    {
        E_hp e = Enemy(name, E_hp.types_of_enemies.archer, typeof(EnemyAimingD));
        EnemyAimingD aim = e.GetComponent<EnemyAimingD>();
        GameObject body = e.body_trs.gameObject;
        // The head sits 2.1 above the body's centre. Its multiplier 2 turns a 10-damage hit into
        // 20.
        GameObject head = Part("head", e.body_trs, 0, 2.1f, 1.2f, 1.2f, "Enemy");
        head.AddComponent<HingeJoint2D>();
        head.AddComponent<E_criticalPoint>().damage_multiplier = 2;
        head.GetComponent<E_criticalPoint>().hp = e;
        e.body_sprites = new[] { body.GetComponent<SpriteRenderer>(), head.GetComponent<SpriteRenderer>() };
        aim.R_arm = aim.L_arm = Obj("arm", body.transform, -0.3f, 0.8f).transform;
        aim.R_arm_part = Part("R_arm_part", aim.R_arm, 0, -0.5f).transform;
        aim.R_arm_part.gameObject.AddComponent<HingeJoint2D>();
        aim.L_arm_part = aim.bow = Part("bow", body.transform, -1.4f, 0.8f).transform;
        aim.R_arm_spr_rnd = aim.R_arm_part.GetComponent<SpriteRenderer>();
        aim.head = head.transform;
        aim.bowstring = aim.bow.gameObject.AddComponent<LineRenderer>();
        aim.bowstring.positionCount = 3;
        aim.bow_point = aim.bow;
        aim.arrow = Part("arrow", e.transform, -2.6f, 2.3f);
        aim.bullet = arrow;
        aim.minShotDelay = 1;
        aim.maxShotDelay = 2;
        Fill(aim);
        E_dead dead = e.GetComponent<E_dead>();
        // Body and head both go into E_dead's rigidbodies, and the head hinge is the only joint
        // listed.
        dead.rgd_bodies = new[] { dead.body_rgd, head.GetComponent<Rigidbody2D>() };
        dead.hinge_joins = new[] { head.GetComponent<HingeJoint2D>() };
        return e.gameObject;
    }

    public static void Build(string data_path)
    {
        // Sound, music and a finished tutorial are set before any component exists. The
        // authentication callback ignores its result.
        Host.OpenScene("level1");
        GlobalVariables.sound = GlobalVariables.music = true;
        GlobalVariables.tutorial_is_completed = true;
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate(ok => { });
        // The FloatingText prefab, with a 1 s life, is registered under Prefabs/FloatingText
        // before FloatingTextController.Initialize runs.
        GameObject text_prefab = Host.Prefab("FloatingText", typeof(RectTransform));
        text_prefab.AddComponent<FloatingText>().damageText = text_prefab.AddComponent<Text>();
        text_prefab.GetComponent<FloatingText>().life_time = 1;
        Host.SetResource("Prefabs/FloatingText", text_prefab);
        FloatingTextController.Initialize();
        // The persistent singletons that the launch scene made.
        foreach (Type t in new[] { typeof(My_GoogleAnalytics), typeof(Start_Admob) })
            Scenes.Obj(t.Name, null, t).SetActive(true);
        GameObject music = Scenes.Obj("BackgroundMusic", null, typeof(AudioSource), typeof(BackgroundMusic));
        music.GetComponent<BackgroundMusic>().audio_bg = music.GetComponent<AudioSource>();
        music.SetActive(true);

        // Enemy arrows are tagged e_arrow and the player's spear Arrow. The spear is registered as
        // spear_0 so the player can load it.
        arrow = Missile("e_arrow", "e_arrow", 3.9f, 10, 0, false);
        spear_prefab = Missile("spear_0", "Arrow", 4, 10, 0, true);
        Host.SetResource("Prefabs/Spears/spear_0", spear_prefab);
        archer = Archer("archer");

        Transform root = Scenes.Obj("level1").transform;
        GameObject cam = Obj("Main Camera", root, 0, 0, typeof(Camera));
        cam.tag = "MainCamera";
        // The camera is at z -10 with orthographic size 12, a view 24 units tall. The player's
        // start x in the pit test is derived from this size.
        cam.transform.position = new Vector3(0, 0, -10);
        cam.GetComponent<Camera>().orthographicSize = 12;
        Add<UnityEngine.EventSystems.EventSystem>("EventSystem", root);
        // A 400-wide destroyer at y -40. Tests shoot at (0, -40) to make a miss.
        Zone("ObjectDestroyer", root, 0, -40, 400, 2).gameObject.AddComponent<ObjectDestroyer>();
        Transform canvas = Obj("Canvas", root).transform;
        Fill(Add<Effects>("Effects", root));
        Fill(Add<SoundEffects>("SoundEffects", root));
        CurrentWeapon weapon = Add<CurrentWeapon>("CurrentWeapon", root);
        // 5 per second for 2 s means fire or poison deals 10 after its hit, and a freeze lasts 2 s
        // unless a test changes freezing_duration.
        weapon.fire_damage_per_second = weapon.poison_damage_per_second = 5;
        weapon.fire_damage_duration = weapon.poison_damage_duration = weapon.freezing_duration = 2;
        AimTips tips = Fill(Add<AimTips>("AimTips", root));
        tips.line_rnd = tips.gameObject.AddComponent<LineRenderer>();

        // PauseGame lives on the canvas. Its UI placeholders are filled under the panel, and the
        // panel and shading start hidden.
        PauseGame pause = canvas.gameObject.AddComponent<PauseGame>();
        pause.pause_panel = Obj("PausePanel", canvas);
        pause.Shading = Obj("Shading", canvas);
        pause.score_text = Scenes.Ui<Text>("ScoreText", canvas).gameObject;
        pause.pause_button = Scenes.Ui<Button>("PauseButton", canvas).gameObject;
        Fill(pause, pause.pause_panel.transform);
        pause.pause_panel.SetActive(false);
        pause.Shading.SetActive(false);
        // Inventory and weapon UI fields get Text, Image and RectTransform placeholders under the
        // canvas.
        inventory = Fill(Add<GameInventoryPanel>("GameInventoryPanel", canvas), canvas);
        inventory.player_weapons = Fill(inventory.gameObject.AddComponent<PlayerWeapons>(), canvas);

        score = Add<ScoreController>("ScoreController", root);
        score.leader_board = score.gameObject.AddComponent<Leaderboard>();
        score.score_text_in_game = pause.score_text.GetComponent<Text>();
        // The score's game-over texts are filled under GameOverCanvas, where the last test reads
        // them.
        score.GameOverCanvas = Obj("GameOverCanvas", root);
        score.share_button = Obj("share", score.GameOverCanvas.transform);
        Fill(score, score.GameOverCanvas.transform);

        game = Add<SingleGameController_1>("SingleGameController", root);
        game.Canvas = canvas.gameObject;
        game.Skills_Canvas = Obj("Skills_Canvas", root);
        game.PausePanel = pause.pause_panel;
        game.ScoreText = pause.score_text;
        game.camera_trs = cam.transform;

        // The player: body, head, arm with the spear in hand.
        player = Obj("Player", root, 0, 0, typeof(Animator), typeof(PlayerAlignment), typeof(PlayerWeaponController),
            typeof(PlayerAimingSpear), typeof(PlayerHPD), typeof(P_Dead), typeof(PlayerEquipment));
        // One object carries every player script. Its body and head get damage multipliers 1 and 2
        // below.
        game.player = player;
        GameObject body = Part("body", player.transform, 0, 1, 1.2f, 3, "Player");
        GameObject head = Part("head", body.transform, 0, 2, 1, 1, "Player");
        GameObject arm = Part("r_arm_part", body.transform, 0.5f, 0.5f);
        spear = Part("spear", arm.transform, 0.5f, 0);
        player_hp = Fill(player.GetComponent<PlayerHPD>());
        // 20 hp, so one head arrow at 10 × 2 is lethal.
        player_hp.hp = 20;
        player_hp.body_trs = body.transform;
        player_hp.body_sprites = new[] { body.GetComponent<SpriteRenderer>(), head.GetComponent<SpriteRenderer>() };
        foreach (GameObject part in new[] { body, head })
        {
            part.AddComponent<PlayerCriticalPointD>().hp = player_hp;
            part.GetComponent<PlayerCriticalPointD>().damage_multiplier = part == head ? 2 : 1;
        }
        P_Dead p_dead = player.GetComponent<P_Dead>();
        p_dead.rgd_bodies = new[] { body.GetComponent<Rigidbody2D>(), head.GetComponent<Rigidbody2D>() };
        p_dead.hinge_joins = new HingeJoint2D[0];
        PlayerWeaponController control = Fill(player.GetComponent<PlayerWeaponController>());
        control.anim = player.GetComponent<Animator>();
        PlayerAimingSpear aiming = player.GetComponent<PlayerAimingSpear>();
        aiming.player_weapon_controller = control;
        aiming.anim = control.anim;
        aiming.r_arm_part = arm.transform;
        aiming.head = head.transform;
        aiming.body = body.transform;
        aiming.arrow = aiming.spear = spear;
        aiming.spear_throw_anim = new AnimationClip();
        aiming.base_arrow_holding_time = aiming.second_base_arrow_holding_time = 0.5f;
        Fill(aiming);
        PlayerEquipment equipment = Fill(player.GetComponent<PlayerEquipment>());
        equipment.player_head = head.transform;
        equipment.player_hp = player_hp;
        equipment.player_aiming_spear = aiming;
        equipment.player_spear_spr_rnd = spear.GetComponent<SpriteRenderer>();
        equipment.player_spears_blade_spr_rnd = arm.GetComponent<SpriteRenderer>();

        // Every archer and spearman slot starts as the test archer. Tests swap slots after Build
        // and before the first Run.
        spawner = Add<EnemySpawner>("EnemySpawner", root);
        spawner.player_hp = player_hp;
        spawner.archer = spawner.archer_with_apple = spawner.archer_with_helmet = spawner.archer_with_helmet_2 =
            spawner.archer_with_helmet_3 = spawner.spearman = spawner.spearman_with_helmet = archer;
        // Activating the root last means every field above is set before the scene's components
        // become active.
        root.gameObject.SetActive(true);
    }

    public static Touch Touch(TouchPhase phase, float x, float y)
    {
        // Every touch uses fingerId 0, so all of them read as the same finger.
        return new Touch { fingerId = 0, position = new Vector2(x, y), phase = phase };
    }

    // A drag from (x, y) by (dx, dy) screen pixels, released.
    public static void Drag(float x, float y, float dx, float dy)
    {
        // One frame per phase: Began at (x, y), Moved to (x + dx, y + dy), and Ended at that
        // point.
        Host.Touches(Touch(TouchPhase.Began, x, y));
        Host.Frame();
        Host.Touches(Touch(TouchPhase.Moved, x + dx, y + dy));
        Host.Frame();
        Host.Touches(Touch(TouchPhase.Ended, x + dx, y + dy));
        Host.Frame();
    }

    public static E_hp Spawn(GameObject prefab, float x, float y)
    {
        // Returns the clone's E_hp, which is null if the prefab has none.
        return UnityEngine.Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity).GetComponent<E_hp>();
    }

    public static Transform Child(Component c, string part)
    {
        // The first transform with that name among c and all its children. First throws if none
        // matches.
        return c.GetComponentsInChildren<Transform>().First(t => t.name == part);
    }

    public static Vector3 At(Component c, string part)
    {
        return Child(c, part).position;
    }

    // A missile let fly level at target from 3 units away, left to right when speed > 0.
    public static GameObject Fly(GameObject prefab, Vector3 target, float speed = 30)
    {
        // Starts 3 units before target along the direction of travel, rotated 0° or 180°. At the
        // default 30 it reaches the target in 0.1 s, and the 0.3 s run leaves time for the hit.
        // The returned object may already be destroyed, which tests check with Assert.False.
        GameObject go = UnityEngine.Object.Instantiate(prefab, target - new Vector3(Mathf.Sign(speed) * 3, 0, 0), Quaternion.Euler(0, 0, speed > 0 ? 0 : 180));
        go.GetComponent<Rigidbody2D>().velocity = new Vector2(speed, 0);
        Host.Run(0.3f);
        return go;
    }

    public static RectTransform Rect(string name, Transform parent)
    {
        return (RectTransform)Scenes.Ui<Image>(name, parent).transform;
    }

    public static E_hp[] Enemies()
    {
        // Body and head are both tagged Enemy and point to the same E_hp, so Distinct gives one
        // entry per enemy. Dead enemies are included while their objects remain.
        return GameObject.FindGameObjectsWithTag("Enemy").Select(g => g.GetComponent<E_criticalPoint>()).Where(c => c != null)
            .Select(c => c.hp).Distinct().ToArray();
    }
}

public class SingleGameTests : GameTest
{
    [Fact]
    public void A_game_throws_kills_rewards_brings_the_next_enemy_and_ends_with_the_saved_game_over()
    {
        // 50 coins are saved in both places, and the end expects 51.
        PlayerInventory.money_count = 50;
        PlayerPrefs.SetInt("money_count", 50);
        GlobalVariables.aiming_tip = 2;
        Build(data_path);
        Host.Run(0.1f);
        E_hp first = Assert.Single(Enemies());
        // The first archer stands at x 18, at the height -9.74 where the tests spawn archers.
        Assert.Equal(new Vector3(18, -9.74f, 0), first.transform.position);

        // Drag back and down-left: the throw goes up and right at about 11 degrees.
        Drag(1400, 600, -132.5f, -25.7f);
        // The drag goes 132.5 back and 25.7 down, and atan(25.7 / 132.5) ≈ 11°.
        Assert.False(AimTips.instance.point_1.activeSelf);
        Assert.Contains("throw_spear", player.GetComponent<Animator>().triggers);
        // The spear in hand is hidden once launched and is shown again after the 1.5 s run.
        player.SendMessage("LaunchSimpleSpear");
        Assert.False(spear.activeSelf);
        Host.Run(1.5f);

        Assert.True(first.isDead);
        Assert.Equal("1", inventory.money_count_text.text);
        Assert.Equal("1", score.score_text_in_game.text);
        Assert.Contains(game.Canvas.GetComponentsInChildren<FloatingText>(), t => t.damageText.text == "+1");
        Assert.Equal(1, Player_statistics.kills_count);
        Assert.Equal(1, Player_statistics.arrows_count);
        Assert.Equal(1, Player_statistics.number_of_hits);
        Assert.True(spear.activeSelf);

        // 5 more seconds bring exactly one new living enemy.
        Host.Run(5);
        Assert.Single(Enemies(), e => e != first && !e.isDead);

        // Up to 60 s are allowed for the game to end. The asserts after the loop fail if it did
        // not.
        for (int i = 0; i < 60 && !game.isGameOver; i++)
            Host.Run(1);
        Assert.True(player_hp.isDead);
        Assert.True(score.GameOverCanvas.activeSelf);
        Assert.False(inventory.gameObject.activeSelf);
        Assert.Equal("Score: 1", score.score_text_in_game_over_panel.text);
        Assert.Equal("Best: 1", score.best_score_text.text);
        Assert.Equal(1, PlayerPrefs.GetInt("b_qar") + PlayerPrefs.GetInt("b_qar_k"));
        Assert.Equal(new long[] { 1 }, PlayGamesPlatform.ReportedScores["best_score"]);
        Assert.Equal("x 1", score.released_arrows_count_text.text);
        // 1 hit from 1 released arrow reads as 100%.
        Assert.Equal(" 100%", score.accuracy_text.text);
        Assert.Equal(1, PlayerPrefs.GetInt("total_kills"));
        Assert.Equal(1, PlayerPrefs.GetInt("total_deaths"));
        Assert.Equal(1, PlayerPrefs.GetInt("total_money_earned"));
        // 50 saved plus 1 earned.
        Assert.Equal(51, PlayerPrefs.GetInt("money_count"));
        Assert.Equal(51, PlayerInventory.money_count);
        // The share button shows up within one second after the game-over panel.
        Host.Run(1);
        Assert.True(score.share_button.activeSelf);
    }
}
