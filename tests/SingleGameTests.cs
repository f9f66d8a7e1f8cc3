using System;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Builds level1 as its scene holds it, with blank placeholders for the art.
public static class Level1
{
    public static SingleGameController_1 game;
    public static GameObject player, spear;
    public static PlayerHPD player_hp;
    public static EnemySpawner spawner;
    public static ScoreController score;
    public static GameInventoryPanel inventory;
    public static GameObject archer, arrow, spear_prefab;

    public static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, params Type[] types)
    {
        GameObject go = Scenes.Obj(name, parent, types);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    // A body part: a kinematic body with a box.
    public static GameObject Part(string name, Transform parent, float x, float y, float w, float h, string tag)
    {
        GameObject go = Obj(name, parent, x, y, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer));
        go.GetComponent<BoxCollider2D>().size = new Vector2(w, h);
        go.GetComponent<Rigidbody2D>().isKinematic = true;
        go.tag = tag;
        return go;
    }

    public static GameObject Fx(string name) { return Host.Prefab(name); }
    public static AudioClip[] Clips(string name) { return new[] { new AudioClip { name = name } }; }
    public static Sprite[] Arts(int n) { return Enumerable.Range(0, n).Select(i => Scenes.Art("art_" + i)).ToArray(); }

    // A flying arrow or spear: a body, a trigger blade and a point ahead of it.
    public static GameObject Missile(string name, string tag, float mass, float damage, int damage_type, bool is_spear)
    {
        GameObject go = Host.Prefab(name, typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(ArrowControllerD));
        go.tag = tag;
        go.layer = LayerMask.NameToLayer("arrow");
        go.GetComponent<Rigidbody2D>().mass = mass;
        ArrowControllerD a = go.GetComponent<ArrowControllerD>();
        GameObject blade = Obj("blade", go.transform, 1.2f, 0, typeof(BoxCollider2D), typeof(SpriteRenderer));
        blade.tag = tag;
        blade.layer = go.layer;
        blade.GetComponent<BoxCollider2D>().isTrigger = true;
        blade.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.2f);
        a.blade = blade.transform;
        a.blade_spr_rnd = blade.GetComponent<SpriteRenderer>();
        a.point = Obj("point", go.transform, 1.6f).transform;
        a.blood = Obj("blood", go.transform);
        a.blood.SetActive(false);
        a.smoke = Obj("smoke", go.transform);
        a.particle_on_arrow = Obj("fire", go.transform, 0, 0, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        a.explosion = Fx("explosion");
        a.damage = damage;
        a.damage_type = damage_type;
        a.isSpear = is_spear;
        return go;
    }

    // An archer prefab: body, head, arms, bow and arrow; hp and reward as given.
    public static GameObject Archer(string name, float hp, int reward)
    {
        GameObject go = Host.Prefab(name, typeof(Animator));
        go.AddComponent<E_hp>();
        E_dead dead = go.AddComponent<E_dead>();
        EnemyAimingD aim = go.AddComponent<EnemyAimingD>();
        E_hp e = go.GetComponent<E_hp>();
        e.enemy_type = E_hp.types_of_enemies.archer;
        e.hp = hp;
        e.anim = go.GetComponent<Animator>();
        GameObject body = Part("body", go.transform, 0, 1.5f, 1.2f, 3, "Enemy");
        GameObject head = Part("head", body.transform, 0, 2.1f, 1.2f, 1.2f, "Enemy");
        head.AddComponent<HingeJoint2D>();
        body.AddComponent<E_criticalPoint>().damage_multiplier = 1;
        head.AddComponent<E_criticalPoint>().damage_multiplier = 2;
        body.GetComponent<E_criticalPoint>().hp = head.GetComponent<E_criticalPoint>().hp = e;
        e.body_trs = body.transform;
        e.body_sprites = new[] { body.GetComponent<SpriteRenderer>(), head.GetComponent<SpriteRenderer>() };
        aim.R_arm = Obj("R_arm", body.transform, -0.3f, 0.8f).transform;
        aim.L_arm = Obj("L_arm", body.transform, -0.3f, 0.8f).transform;
        aim.R_arm_part = Obj("R_arm_part", aim.R_arm, 0, -0.5f, typeof(Rigidbody2D), typeof(HingeJoint2D)).transform;
        aim.L_arm_part = Obj("L_arm_part", aim.L_arm, 0, -0.5f, typeof(Rigidbody2D)).transform;
        aim.R_arm_part.GetComponent<Rigidbody2D>().isKinematic = aim.L_arm_part.GetComponent<Rigidbody2D>().isKinematic = true;
        aim.R_arm_spr_rnd = aim.R_arm_part.gameObject.AddComponent<SpriteRenderer>();
        aim.head = head.transform;
        aim.bow = Obj("bow", body.transform, -1.4f, 0.8f, typeof(Rigidbody2D), typeof(LineRenderer)).transform;
        aim.bow.GetComponent<Rigidbody2D>().isKinematic = true;
        aim.bowstring = aim.bow.GetComponent<LineRenderer>();
        aim.bow_point = Obj("bow_point", aim.bow, 0, 0).transform;
        aim.arrow = Obj("arrow", go.transform, -2.6f, 2.3f, typeof(Rigidbody2D));
        aim.arrow.GetComponent<Rigidbody2D>().isKinematic = true;
        aim.bullet = arrow;
        aim.minShotDelay = 1;
        aim.maxShotDelay = 2;
        aim.lunching_arrow_sound = Clips("bow");
        dead.body_rgd = body.GetComponent<Rigidbody2D>();
        dead.rgd_bodies = new[] { body.GetComponent<Rigidbody2D>(), head.GetComponent<Rigidbody2D>() };
        dead.hinge_joins = new[] { head.GetComponent<HingeJoint2D>() };
        dead.money_reward = reward;
        dead.enemy_platform = Obj("platform", go.transform, 0, -0.2f, typeof(EnemyPlatform)).GetComponent<EnemyPlatform>();
        dead.enemy_platform.e_dead = dead;
        return go;
    }

    public static void Build(string data_path)
    {
        Host.OpenScene("level1");
        GlobalVariables.sound = GlobalVariables.music = true;
        GlobalVariables.tutorial_is_completed = true;
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate(ok => { });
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

        arrow = Missile("e_arrow", "e_arrow", 3.9f, 10, 0, false);
        spear_prefab = Missile("spear_0", "Arrow", 4, 10, 0, true);
        Host.SetResource("Prefabs/Spears/spear_0", spear_prefab);
        archer = Archer("archer", 10, 1);

        GameObject root = Scenes.Obj("level1");
        GameObject cam = Obj("Main Camera", root.transform, 0, 0, typeof(Camera));
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        cam.GetComponent<Camera>().orthographicSize = 12;
        Obj("EventSystem", root.transform, 0, 0, typeof(UnityEngine.EventSystems.EventSystem));
        GameObject destroyer = Obj("ObjectDestroyer", root.transform, 0, -40, typeof(BoxCollider2D), typeof(ObjectDestroyer));
        destroyer.GetComponent<BoxCollider2D>().size = new Vector2(400, 2);
        destroyer.GetComponent<BoxCollider2D>().isTrigger = true;
        Transform canvas = Obj("Canvas", root.transform).transform;

        Effects fx = Obj("Effects", root.transform, 0, 0, typeof(Effects)).GetComponent<Effects>();
        fx.blood_particles = new[] { Fx("blood_0"), Fx("blood_1"), Fx("blood_2"), Fx("blood_3") };
        fx.headshots = new[] { Fx("hs_1"), Fx("hs_2"), Fx("hs_3"), Fx("hs_4"), Fx("hs_5") };
        fx.fire = Fx("fire");
        fx.instantly_burn_fire = Fx("burn");
        fx.poison_effect = Fx("poison");
        fx.poison_dead = Fx("poison_dead");
        fx.poison_bullets = Fx("poison_bullets");
        fx.small_fire = Fx("small_fire");
        fx.sparks = Fx("sparks");
        fx.wood_chips_1_3 = Fx("chips_small");
        fx.wood_chips_4_8 = Fx("chips_big");
        fx.ice_body_sprites = Arts(8);
        fx.body_sprites = Arts(8);
        SoundEffects sfx = Obj("SoundEffects", root.transform, 0, 0, typeof(SoundEffects)).GetComponent<SoundEffects>();
        sfx.impact_sounds = Clips("impact");
        sfx.dead_sounds = Clips("dead");
        sfx.ice_dead_sounds = Clips("ice_dead");
        sfx.metal_impact_sounds = Clips("metal");
        sfx.head_shot_sound = new AudioClip { name = "headshot" };
        CurrentWeapon weapon = Obj("CurrentWeapon", root.transform, 0, 0, typeof(CurrentWeapon)).GetComponent<CurrentWeapon>();
        weapon.fire_damage_per_second = 5;
        weapon.fire_damage_duration = 2;
        weapon.freezing_duration = 2;
        weapon.poison_damage_per_second = 5;
        weapon.poison_damage_duration = 2;
        AimTips tips = Obj("AimTips", root.transform, 0, 0, typeof(AimTips)).GetComponent<AimTips>();
        tips.point_1 = Obj("point_1", tips.transform);
        tips.point_2 = Obj("point_2", tips.transform);
        tips.line_rnd = tips.gameObject.AddComponent<LineRenderer>();
        tips.TrajectoryPointPrefeb = Fx("dot");
        tips.TrajectoryPointPrefeb_red = Fx("red_dot");

        PauseGame pause = canvas.gameObject.AddComponent<PauseGame>();
        pause.pause_panel = Obj("PausePanel", canvas);
        pause.Shading = Obj("Shading", canvas);
        pause.score_text = Scenes.Ui<Text>("ScoreText", canvas).gameObject;
        pause.pause_button = Scenes.Ui<Button>("PauseButton", canvas).gameObject;
        pause.sound_img = Scenes.Ui<Image>("sound", pause.pause_panel.transform);
        pause.music_img = Scenes.Ui<Image>("music", pause.pause_panel.transform);
        pause.background_text = Scenes.Ui<Text>("background", pause.pause_panel.transform);
        pause.pause_panel.SetActive(false);
        pause.Shading.SetActive(false);

        inventory = Obj("GameInventoryPanel", canvas, 0, 0, typeof(GameInventoryPanel)).GetComponent<GameInventoryPanel>();
        inventory.money_count_text = Scenes.Ui<Text>("coins", inventory.transform);
        inventory.player_weapons = inventory.gameObject.AddComponent<PlayerWeapons>();
        inventory.player_weapons.WeaponsPanel = Rect("WeaponsPanel", inventory.transform);
        inventory.player_weapons.Weapons_slots_canvas = Rect("Slots", inventory.transform);
        inventory.player_weapons.hand = Obj("hand", inventory.transform);

        score = Obj("ScoreController", root.transform, 0, 0, typeof(ScoreController), typeof(Leaderboard)).GetComponent<ScoreController>();
        score.leader_board = score.GetComponent<Leaderboard>();
        score.score_text_in_game = pause.score_text.GetComponent<Text>();
        score.GameOverCanvas = Obj("GameOverCanvas", root.transform);
        Transform over = score.GameOverCanvas.transform;
        score.score_text_in_game_over_panel = Scenes.Ui<Text>("score", over);
        score.best_score_text = Scenes.Ui<Text>("best", over);
        score.headshots_count_text = Scenes.Ui<Text>("headshots", over);
        score.shot_down_apples_count_text = Scenes.Ui<Text>("apples", over);
        score.released_arrows_count_text = Scenes.Ui<Text>("arrows", over);
        score.money_count_text = Scenes.Ui<Text>("money", over);
        score.accuracy_text = Scenes.Ui<Text>("accuracy", over);
        score.share_button = Scenes.Ui<Button>("share", over).gameObject;
        score.money = Rect("money_panel", over);
        score.rewarted_button = Rect("reward_x2", over);
        score.Rewarted_button_20_coins = Rect("reward_20", over);

        game = Obj("SingleGameController", root.transform, 0, 0, typeof(SingleGameController_1)).GetComponent<SingleGameController_1>();
        game.Canvas = canvas.gameObject;
        game.Skills_Canvas = Obj("Skills_Canvas", root.transform);
        game.PausePanel = pause.pause_panel;
        game.ScoreText = pause.score_text;
        game.camera_trs = cam.transform;

        // The player: body, head, arm with the spear in hand.
        player = Obj("Player", root.transform, 0, 0, typeof(Animator), typeof(PlayerAlignment), typeof(PlayerWeaponController),
            typeof(PlayerAimingSpear), typeof(PlayerHPD), typeof(P_Dead), typeof(PlayerEquipment));
        game.player = player;
        GameObject body = Part("body", player.transform, 0, 1, 1.2f, 3, "Player");
        GameObject head = Part("head", body.transform, 0, 2, 1, 1, "Player");
        GameObject arm = Obj("r_arm_part", body.transform, 0.5f, 0.5f, typeof(Rigidbody2D));
        arm.GetComponent<Rigidbody2D>().isKinematic = true;
        spear = Obj("spear", arm.transform, 0.5f, 0, typeof(Rigidbody2D), typeof(SpriteRenderer));
        spear.GetComponent<Rigidbody2D>().isKinematic = true;
        GameObject blade = Obj("spear_blade", spear.transform, 1, 0, typeof(SpriteRenderer));
        player_hp = player.GetComponent<PlayerHPD>();
        player_hp.hp = 20;
        player_hp.body_trs = body.transform;
        player_hp.body_sprites = new[] { body.GetComponent<SpriteRenderer>(), head.GetComponent<SpriteRenderer>() };
        player_hp.heal_Particle = Host.Prefab("heal", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        player_hp.heal_sound = new AudioClip { name = "heal" };
        foreach (GameObject part in new[] { body, head })
        {
            part.AddComponent<PlayerCriticalPointD>().hp = player_hp;
            part.GetComponent<PlayerCriticalPointD>().damage_multiplier = part == head ? 2 : 1;
        }
        P_Dead p_dead = player.GetComponent<P_Dead>();
        p_dead.rgd_bodies = new[] { body.GetComponent<Rigidbody2D>(), head.GetComponent<Rigidbody2D>() };
        p_dead.hinge_joins = new HingeJoint2D[0];
        PlayerWeaponController control = player.GetComponent<PlayerWeaponController>();
        control.anim = player.GetComponent<Animator>();
        control.launching_arrow_sound = Clips("throw");
        control.body = body.transform;
        control.head = head.transform;
        PlayerAimingSpear aiming = player.GetComponent<PlayerAimingSpear>();
        aiming.player_weapon_controller = control;
        aiming.anim = control.anim;
        aiming.r_arm_part = arm.transform;
        aiming.head = head.transform;
        aiming.body = body.transform;
        aiming.arrow = spear;
        aiming.spear = spear;
        aiming.spear_throw_anim = new AnimationClip { length = 1 };
        aiming.base_arrow_holding_time = 0.5f;
        aiming.second_base_arrow_holding_time = 0.5f;
        PlayerEquipment equipment = player.GetComponent<PlayerEquipment>();
        equipment.player_head = head.transform;
        equipment.player_hp = player_hp;
        equipment.player_aiming_spear = aiming;
        equipment.spears = Arts(15);
        equipment.spears_blade = Arts(15);
        equipment.player_spear_spr_rnd = spear.GetComponent<SpriteRenderer>();
        equipment.player_spears_blade_spr_rnd = blade.GetComponent<SpriteRenderer>();

        spawner = Obj("EnemySpawner", root.transform, 0, 0, typeof(EnemySpawner)).GetComponent<EnemySpawner>();
        spawner.player_hp = player_hp;
        spawner.archer = spawner.archer_with_apple = spawner.archer_with_helmet = spawner.archer_with_helmet_2 =
            spawner.archer_with_helmet_3 = spawner.spearman = spawner.spearman_with_helmet = archer;
        root.SetActive(true);
    }

    public static Touch Touch(TouchPhase phase, float x, float y)
    {
        return new Touch { fingerId = 0, position = new Vector2(x, y), phase = phase };
    }

    // A drag from (x, y) by (dx, dy) screen pixels, released.
    public static void Drag(float x, float y, float dx, float dy)
    {
        Host.Touches(Touch(TouchPhase.Began, x, y));
        Host.Frame();
        Host.Touches(Touch(TouchPhase.Moved, x + dx, y + dy));
        Host.Frame();
        Host.Touches(Touch(TouchPhase.Ended, x + dx, y + dy));
        Host.Frame();
    }

    public static E_hp Spawn(GameObject prefab, float x, float y)
    {
        return UnityEngine.Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity).GetComponent<E_hp>();
    }

    public static Transform Child(Component c, string part)
    {
        return c.GetComponentsInChildren<Transform>().First(t => t.name == part);
    }

    public static Vector3 At(Component c, string part)
    {
        return Child(c, part).position;
    }

    // A missile let fly level at target from 3 units away, left to right when speed > 0.
    public static GameObject Fly(GameObject prefab, Vector3 target, float speed = 30)
    {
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
        return GameObject.FindGameObjectsWithTag("Enemy").Select(g => g.GetComponent<E_criticalPoint>()).Where(c => c != null)
            .Select(c => c.hp).Distinct().ToArray();
    }
}

public class SingleGameTests : GameTest
{
    [Fact]
    public void A_game_throws_kills_rewards_brings_the_next_enemy_and_ends_with_the_saved_game_over()
    {
        PlayerInventory.money_count = 50;
        PlayerPrefs.SetInt("money_count", 50);
        Level1.Build(data_path);
        Host.Run(0.1f);
        E_hp first = Assert.Single(Level1.Enemies());
        Assert.Equal(new Vector3(18, -9.74f, 0), first.transform.position);

        // Drag back and down-left: the throw goes up and right at about 11 degrees.
        Level1.Drag(1400, 600, -132.5f, -25.7f);
        Assert.Contains("throw_spear", Level1.player.GetComponent<Animator>().triggers);
        Level1.player.SendMessage("LaunchSimpleSpear");
        Assert.False(Level1.spear.activeSelf);
        Host.Run(1.5f);

        Assert.True(first.isDead);
        Assert.Equal("1", Level1.inventory.money_count_text.text);
        Assert.Equal("1", Level1.score.score_text_in_game.text);
        Assert.Contains(Level1.game.Canvas.GetComponentsInChildren<FloatingText>(), t => t.damageText.text == "+1");
        Assert.Equal(1, Player_statistics.kills_count);
        Assert.Equal(1, Player_statistics.arrows_count);
        Assert.Equal(1, Player_statistics.number_of_hits);
        Assert.True(Level1.spear.activeSelf);

        Host.Run(5);
        Assert.Single(Level1.Enemies(), e => e != first && !e.isDead);

        for (int i = 0; i < 60 && !Level1.game.isGameOver; i++)
            Host.Run(1);
        Assert.True(Level1.player_hp.isDead);
        Assert.True(Level1.score.GameOverCanvas.activeSelf);
        Assert.False(Level1.inventory.gameObject.activeSelf);
        Assert.Equal("Score: 1", Level1.score.score_text_in_game_over_panel.text);
        Assert.Equal("Best: 1", Level1.score.best_score_text.text);
        Assert.Equal(1, PlayerPrefs.GetInt("b_qar") + PlayerPrefs.GetInt("b_qar_k"));
        Assert.Equal(new long[] { 1 }, PlayGamesPlatform.ReportedScores["best_score"]);
        Assert.Equal("x 1", Level1.score.released_arrows_count_text.text);
        Assert.Equal(" 100%", Level1.score.accuracy_text.text);
        Assert.Equal(1, PlayerPrefs.GetInt("total_kills"));
        Assert.Equal(1, PlayerPrefs.GetInt("total_deaths"));
        Assert.Equal(1, PlayerPrefs.GetInt("total_money_earned"));
        Assert.Equal(51, PlayerPrefs.GetInt("money_count"));
        Assert.Equal(51, PlayerInventory.money_count);
    }
}
