using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TwoPlayersTests : GameTest
{
    PlayerSpawner_TwoPlayers spawner;
    BonusSpawner_TwoPlayers bonus;
    Multi_Touch_System_K touch;
    LinkingScriptForWeapons linking;

    static GameObject Fx(string name)
    {
        return Host.Prefab(name, typeof(ParticleSystem));
    }

    // A player prefab as the scene holds it: ragdoll parts, spear in hand, shield (off) and platform.
    static GameObject Player(int number)
    {
        float side = number == 1 ? 1 : -1;
        GameObject p = Host.Prefab("Player_" + number, typeof(Animator));
        GameObject body = Scenes.Obj("body", p.transform, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(PlayerCriticalPointD));
        body.GetComponent<BoxCollider2D>().size = new Vector2(2, 3.6f);
        GameObject head = Scenes.Obj("head", body.transform, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(HingeJoint2D), typeof(PlayerCriticalPointD));
        head.transform.localPosition = new Vector3(0, 3, 0);
        body.tag = head.tag = "Player";
        GameObject arm = Scenes.Obj("r_arm", body.transform, typeof(Rigidbody2D), typeof(HingeJoint2D));
        GameObject spear = Scenes.Obj("spear", p.transform, typeof(SpriteRenderer), typeof(Rigidbody2D));
        spear.transform.localPosition = new Vector3(1.5f * side, 1, 0);
        spear.GetComponent<Rigidbody2D>().isKinematic = true;
        GameObject blade = Scenes.Obj("blade", spear.transform, typeof(SpriteRenderer));
        GameObject spear_2d = Scenes.Obj("spear_for_2d_player", spear.transform);
        spear_2d.transform.localRotation = Quaternion.Euler(0, 0, 180);
        GameObject platform = Scenes.Obj("platform", p.transform, typeof(SpriteRenderer));
        platform.transform.localPosition = new Vector3(0, -3, 0);
        GameObject shield = Scenes.Obj("shield", p.transform, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(EnergyShield_TwoPlayers));
        shield.GetComponent<CircleCollider2D>().radius = 4;
        shield.GetComponent<CircleCollider2D>().isTrigger = true;
        shield.SetActive(false);
        EnergyShield_TwoPlayers es = shield.GetComponent<EnergyShield_TwoPlayers>();
        es.life_time = 3;
        es.hp = 2;
        es.shield_coll = shield.GetComponent<CircleCollider2D>();
        es.use_for_player_2 = number == 2;
        es.EffectOnCollision = Fx("ripple").GetComponent<ParticleSystem>();
        es.EffectOnCollision_2 = Fx("ripple_2").GetComponent<ParticleSystem>();
        es.collition_effect = Fx("block").GetComponent<ParticleSystem>();
        es.collition_effect_2 = Fx("reflect").GetComponent<ParticleSystem>();

        Animator anim = p.GetComponent<Animator>();
        PlayerWeaponController_TwoPlayers c = p.AddComponent<PlayerWeaponController_TwoPlayers>();
        c.player_number = number;
        c.anim = anim;
        c.energy_shield = es;
        c.body = body.transform;
        c.head = head.transform;
        PlayerAimingSpear_TwoPlayers a = p.AddComponent<PlayerAimingSpear_TwoPlayers>();
        a.player_weapon_controller = c;
        a.r_arm_part = arm.transform;
        a.head = head.transform;
        a.body = body.transform;
        a.spear = spear;
        a.spear_for_2d_player = spear_2d.transform;
        a.anim = anim;
        a.spear_throw_anim = new AnimationClip { length = 0.5f };
        PlayerHPD hp = p.AddComponent<PlayerHPD>();
        hp.hp = 100;
        hp.use_in_two_players_mode = true;
        hp.body_trs = body.transform;
        hp.body_sprites = new[] { body.GetComponent<SpriteRenderer>() };
        hp.heal_Particle = Fx("heal").GetComponent<ParticleSystem>();
        hp.anim = anim;
        P_Dead dead = p.AddComponent<P_Dead>();
        dead.rgd_bodies = new[] { body.GetComponent<Rigidbody2D>(), head.GetComponent<Rigidbody2D>() };
        dead.hinge_joins = new[] { head.GetComponent<HingeJoint2D>() };
        dead.platform = platform;
        PlayerEquipment_TwoPlayers eq = p.AddComponent<PlayerEquipment_TwoPlayers>();
        eq.player_head = head.transform;
        eq.player_spear_spr_rnd = spear.GetComponent<SpriteRenderer>();
        eq.player_spears_blade_spr_rnd = blade.GetComponent<SpriteRenderer>();
        body.GetComponent<PlayerCriticalPointD>().hp = hp;
        body.GetComponent<PlayerCriticalPointD>().damage_multiplier = 1;
        head.GetComponent<PlayerCriticalPointD>().hp = hp;
        head.GetComponent<PlayerCriticalPointD>().damage_multiplier = 2;
        return p;
    }

    static GameObject[] Hearts(Transform parent, int count)
    {
        GameObject[] hearts = Enumerable.Range(0, 7).Select(i => Scenes.Obj("heart_" + i, parent, typeof(Image))).ToArray();
        hearts[0].AddComponent<Animator>().enabled = false;
        for (int i = count; i < 7; i++)
            hearts[i].SetActive(false);
        return hearts;
    }

    // The TwoPlayers scene with the objects its jobs touch.
    void Build(int hearts_1, int hearts_2, float bonus_min = 20, float bonus_max = 30)
    {
        GameObject spear = Host.Prefab("spear_0", typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(ArrowControllerD));
        GameObject coll = Scenes.Obj("collider", spear.transform, typeof(BoxCollider2D));
        coll.GetComponent<BoxCollider2D>().size = new Vector2(3, 0.3f);
        coll.GetComponent<BoxCollider2D>().isTrigger = true;
        spear.tag = coll.tag = "Arrow";
        GameObject point = Scenes.Obj("point", spear.transform);
        point.transform.localPosition = new Vector3(1.5f, 0, 0);
        GameObject blade = Scenes.Obj("blade", spear.transform, typeof(SpriteRenderer));
        GameObject blood = Scenes.Obj("blood", spear.transform);
        blood.SetActive(false);
        ArrowControllerD arrow = spear.GetComponent<ArrowControllerD>();
        arrow.isSpear = true;
        arrow.point = point.transform;
        arrow.blade = blade.transform;
        arrow.blade_spr_rnd = blade.GetComponent<SpriteRenderer>();
        arrow.blood = blood;
        arrow.damage = 100;
        Host.SetResource("Prefabs/Spears/spear_0", spear);
        GameObject helmet = Host.Prefab("Helmet_1", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(HelmetController));
        helmet.tag = "helmet";
        helmet.GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
        helmet.GetComponent<Rigidbody2D>().isKinematic = true;
        helmet.GetComponent<HelmetController>().helmet_type = 1;
        helmet.GetComponent<HelmetController>().helmet_hp = 3;
        helmet.GetComponent<HelmetController>().sparks = Host.Prefab("sparks");
        Host.SetResource("Prefabs/Helmets/Helmet_1", helmet);
        GameObject prefab_1 = Player(1), prefab_2 = Player(2);
        GameObject fx = Host.Prefab("fx");

        GameObject root = Scenes.Obj("TwoPlayers");
        GameObject cam = Scenes.Obj("Main Camera", root.transform, typeof(Camera));
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        cam.GetComponent<Camera>().orthographicSize = 15;
        GameObject music = Scenes.Obj("BackgroundMusic", root.transform, typeof(AudioSource), typeof(BackgroundMusic));
        music.GetComponent<BackgroundMusic>().audio_bg = music.GetComponent<AudioSource>();
        linking = Scenes.Obj("Linking", root.transform, typeof(LinkingScriptForWeapons)).GetComponent<LinkingScriptForWeapons>();
        linking.CurrentWeapon_TwoPlayers_1 = Scenes.Obj("CW_1", linking.transform, typeof(CurrentWeapon_TwoPlayers)).GetComponent<CurrentWeapon_TwoPlayers>();
        linking.CurrentWeapon_TwoPlayers_2 = Scenes.Obj("CW_2", linking.transform, typeof(CurrentWeapon_TwoPlayers)).GetComponent<CurrentWeapon_TwoPlayers>();
        EquipmentSprites sprites = Scenes.Obj("EquipmentSprites", root.transform, typeof(EquipmentSprites)).GetComponent<EquipmentSprites>();
        sprites.spears = new[] { Scenes.Art("spear_0") };
        sprites.spears_blade = new[] { Scenes.Art("blade_0") };
        Effects effects = Scenes.Obj("Effects", root.transform, typeof(Effects), typeof(SoundEffects)).GetComponent<Effects>();
        effects.blood_particles = new[] { fx, fx, fx, fx };
        effects.headshots = new[] { fx, fx, fx, fx, fx };
        effects.poison_effect = fx;
        Transform canvas = Scenes.Obj("Canvas", root.transform).transform;
        PauseGame pause = canvas.gameObject.AddComponent<PauseGame>();
        pause.pause_panel = Scenes.Ui<Image>("pause_panel", canvas).gameObject;
        pause.Shading = Scenes.Ui<Image>("Shading", canvas).gameObject;
        pause.score_text = Scenes.Ui<Text>("score", canvas).gameObject;
        pause.pause_button = Scenes.Ui<Button>("pause_button", canvas).gameObject;
        pause.sound_img = Scenes.Ui<Image>("sound", canvas);
        pause.music_img = Scenes.Ui<Image>("music", canvas);
        pause.pause_panel.SetActive(false);
        pause.Shading.SetActive(false);
        GameObject p1 = Object.Instantiate(prefab_1, root.transform);
        GameObject p2 = Object.Instantiate(prefab_2, root.transform);

        spawner = Scenes.Obj("PlayerSpawner", root.transform, typeof(PlayerSpawner_TwoPlayers)).GetComponent<PlayerSpawner_TwoPlayers>();
        bonus = Scenes.Obj("BonusSpawner", root.transform, typeof(BonusSpawner_TwoPlayers)).GetComponent<BonusSpawner_TwoPlayers>();
        touch = Scenes.Obj("Multi_Touch", root.transform, typeof(Multi_Touch_System_K)).GetComponent<Multi_Touch_System_K>();
        touch.Player_1 = p1.GetComponent<PlayerWeaponController_TwoPlayers>();
        touch.Player_2 = p2.GetComponent<PlayerWeaponController_TwoPlayers>();
        touch.player_spawner = spawner;
        spawner.bonus_spawner = bonus;
        spawner.multi_touch_system = touch;
        spawner.player_1_instance = p1;
        spawner.player_2_instance = p2;
        spawner.player_1_prefab = prefab_1;
        spawner.player_2_prefab = prefab_2;
        spawner.player_1_hearts_count = hearts_1;
        spawner.player_2_hearts_count = hearts_2;
        spawner.player_1_hearts = Hearts(canvas, hearts_1);
        spawner.player_2_hearts = Hearts(canvas, hearts_2);
        spawner.player_1_heart_1_anim = spawner.player_1_hearts[0].GetComponent<Animator>();
        spawner.player_2_heart_1_anim = spawner.player_2_hearts[0].GetComponent<Animator>();
        spawner.panel = pause.score_text;
        spawner.pause_game = pause.pause_button;
        spawner.game_over = Scenes.Ui<Image>("game_over", canvas).gameObject;
        spawner.player_1_win_text = Scenes.Ui<Text>("player_1_wins", canvas).gameObject;
        spawner.player_2_win_text = Scenes.Ui<Text>("player_2_wins", canvas).gameObject;
        spawner.nobody_wins = Scenes.Ui<Text>("nobody_wins", canvas).gameObject;
        foreach (GameObject go in new[] { spawner.game_over, spawner.player_1_win_text, spawner.player_2_win_text, spawner.nobody_wins })
            go.SetActive(false);
        spawner.spawn_particles = Host.Prefab("spawn_particles");
        spawner.winner_particle = fx;
        spawner.spawn_delay = 1;
        GameObject heart = Host.Prefab("BonusHeart", typeof(CircleCollider2D), typeof(BonusHeart));
        heart.GetComponent<CircleCollider2D>().isTrigger = true;
        heart.GetComponent<BonusHeart>().bonusHP_Particle = Fx("heart_fx").GetComponent<ParticleSystem>();
        bonus.player_spawner = spawner;
        bonus.heart_bonus = heart;
        bonus.min_spawn_time = bonus_min;
        bonus.max_spawn_time = bonus_max;
        bonus.min_spawn_pos = new Vector2(-6, 8);
        bonus.max_spawn_pos = new Vector2(6, 10);
        root.SetActive(true);
        Host.Frame();
    }

    static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
    }

    // A finger that begins on the player's half and pulls back from the target, so the spear
    // leaves the hand towards it.
    static (int finger, Vector2 from, Vector2 to) Aim(int finger, PlayerWeaponController_TwoPlayers p, Vector3 target)
    {
        Vector3 hand = p.GetComponent<PlayerAimingSpear_TwoPlayers>().spear.transform.position;
        Vector2 dir = ((Vector2)(target - hand) + new Vector2(0, 0.6f)).normalized;
        Vector2 start = new Vector2(p.player_number == 1 ? 500 : 1420, 540);
        return (finger, start, start - dir * 120);
    }

    static Touch T(int finger, Vector2 pos, TouchPhase phase)
    {
        return new Touch { fingerId = finger, position = pos, phase = phase };
    }

    // Each finger begins, moves and lifts over three frames.
    static void Drag(params (int finger, Vector2 from, Vector2 to)[] fingers)
    {
        Host.Touches(fingers.Select(f => T(f.finger, f.from, TouchPhase.Began)).ToArray());
        Host.Frame();
        Host.Touches(fingers.Select(f => T(f.finger, f.to, TouchPhase.Moved)).ToArray());
        Host.Frame();
        Host.Touches(fingers.Select(f => T(f.finger, f.to, TouchPhase.Ended)).ToArray());
        Host.Frame();
    }

    // The throw animation's event, as the engine fires it after the trigger.
    static GameObject Release(PlayerWeaponController_TwoPlayers p)
    {
        p.gameObject.SendMessage("LaunchSimpleSpear");
        return Field<GameObject>(p.GetComponent<PlayerAimingSpear_TwoPlayers>(), "spearInstance");
    }

    [Fact]
    public void A_round_from_touches_costs_hearts_respawns_with_a_shield_and_ends_with_the_winner()
    {
        Build(2, 2, 1, 2);
        PlayerWeaponController_TwoPlayers p1 = touch.Player_1, p2 = touch.Player_2;
        Drag(Aim(0, p1, p2.body.position), Aim(1, p2, p1.body.position));
        Assert.Equal(new[] { "throw_spear" }, p1.anim.triggers);
        Assert.Equal(new[] { "throw_spear" }, p2.anim.triggers);
        Release(p1);
        Release(p2);
        Host.Run(0.6f);
        Assert.True(p1.is_Dead && p2.is_Dead);
        Assert.Equal(1, spawner.player_1_hearts_count);
        Assert.Equal(1, spawner.player_2_hearts_count);
        Assert.False(spawner.player_2_hearts[1].activeSelf);
        Assert.True(spawner.player_2_heart_1_anim.enabled);

        Host.Run(1);
        PlayerWeaponController_TwoPlayers q1 = touch.Player_1, q2 = touch.Player_2;
        Assert.True(q2 && q2 != p2 && !q2.is_Dead);
        Assert.True(q2.energy_shield.gameObject.activeSelf && q2.energy_shield.is_active);
        Assert.Equal(-q1.transform.position.x, q2.transform.position.x, 3);
        Assert.True(q2.transform.position.x > 0);
        Assert.NotNull(Object.FindObjectOfType<BonusHeart>());

        // Once the shield has closed, the last heart goes and player 1 wins.
        Host.Run(3.5f);
        Assert.False(p2);
        Drag(Aim(0, q1, q2.body.position));
        Release(q1);
        Host.Run(0.6f);
        Assert.True(q2.is_Dead);
        Assert.True(spawner.is_game_over);
        Assert.Equal(0.3f, Time.timeScale);
        Host.Run(3.5f);
        Assert.True(spawner.player_1_win_text.activeSelf);
        Assert.False(spawner.nobody_wins.activeSelf);
        Assert.True(spawner.game_over.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Object.FindObjectOfType<BonusHeart>());
    }

    [Fact]
    public void Touches_drive_their_side_only_and_nothing_while_paused_or_over()
    {
        Build(3, 3);
        PlayerWeaponController_TwoPlayers p1 = touch.Player_1, p2 = touch.Player_2;
        var a = Aim(0, p1, p2.body.position);
        PauseGame.instance.Pause();
        Drag(a);
        Assert.Empty(p1.anim.triggers);
        PauseGame.instance.Pause();
        // Player 1 holds its aim while a finger on the right half is pulled leftwards and lifted.
        Vector2 right = new Vector2(1500, 540), left = new Vector2(1300, 540);
        foreach (Touch t in new[] { T(0, a.from, TouchPhase.Began), T(0, a.to, TouchPhase.Moved), T(1, right, TouchPhase.Began), T(1, left, TouchPhase.Moved), T(1, left, TouchPhase.Ended) })
        {
            Host.Touches(t.fingerId == 0 ? new[] { t } : new[] { T(0, a.to, TouchPhase.Stationary), t });
            Host.Frame();
        }
        Assert.Empty(p1.anim.triggers);
        Assert.Empty(p2.anim.triggers);
        Host.Touches(T(0, a.to, TouchPhase.Ended));
        Host.Frame();
        Assert.Single(p1.anim.triggers);
        spawner.is_game_over = true;
        Drag(Aim(1, p2, p1.body.position));
        Assert.Empty(p2.anim.triggers);
    }

    [Fact]
    public void A_player_registers_aims_mirrored_only_alive_and_unfrozen_and_its_spear_turns_hostile()
    {
        Build(3, 3);
        PlayerWeaponController_TwoPlayers p1 = touch.Player_1, p2 = touch.Player_2;
        Assert.Same(p1, linking.CurrentWeapon_TwoPlayers_1.player_weapon_controller);
        Assert.Same(p2, linking.CurrentWeapon_TwoPlayers_2.player_weapon_controller);
        Assert.Same(p1.energy_shield.gameObject, linking.player_1_energy_shield_obj);
        Assert.Same(p2.energy_shield.gameObject, linking.player_2_energy_shield_obj);
        Assert.Same(p2.energy_shield, linking.player_2_energy_shield);
        p1.Freeze();
        Assert.Equal(0, p1.anim.speed);
        var a = Aim(0, p1, p2.head.position + new Vector3(0, 12, 0));
        Drag(a);
        Assert.Empty(p1.anim.triggers);
        p1.UnFreeze();
        Assert.Equal(1, p1.anim.speed);
        p1.energy_shield.ActivateImmediately();
        Drag(a, (1, new Vector2(1920 - a.from.x, a.from.y), new Vector2(1920 - a.to.x, a.to.y)));
        GameObject s1 = Release(p1), s2 = Release(p2);
        Host.Frame();
        Vector2 v1 = s1.GetComponent<Rigidbody2D>().velocity, v2 = s2.GetComponent<Rigidbody2D>().velocity;
        Assert.True(v1.x > 50 && v1.y > 10);
        Assert.Equal(-v1.x, v2.x, 2);
        Assert.Equal(v1.y, v2.y, 2);
        Assert.Equal("Arrow", s1.tag);
        Assert.False(p1.energy_shield.is_active);
        Host.Run(0.2f);
        Assert.Equal("e_arrow", s1.tag);
        p2.KillPlayer();
        Assert.True(p2.is_Dead && !p2.anim.enabled);
        Host.Run(0.5f);
        Drag(Aim(1, p2, p1.body.position));
        Assert.Single(p2.anim.triggers);
    }

    [Fact]
    public void A_shield_blocks_then_reflects_the_other_players_spear_for_a_hit_point_each()
    {
        Build(3, 3);
        PlayerWeaponController_TwoPlayers p1 = touch.Player_1, p2 = touch.Player_2;
        EnergyShield_TwoPlayers shield = p2.energy_shield;
        shield.ActivateImmediately();
        Drag(Aim(0, p1, p2.body.position));
        GameObject s = Release(p1);
        Host.Run(0.6f);
        Assert.False(s);
        Assert.False(p2.is_Dead);
        Assert.Equal(1, shield.current_hp);
        shield.MakeReflecting();
        Drag(Aim(0, p1, p2.body.position));
        Release(p1);
        Host.Run(1);
        Assert.True(p1.is_Dead);
        Assert.False(p2.is_Dead);
        Assert.False(shield.is_active);
        Assert.Equal(2, spawner.player_1_hearts_count);
    }

    [Fact]
    public void A_bonus_heart_goes_to_the_side_that_shot_it_and_none_comes_while_both_have_seven()
    {
        Build(6, 7, 0.5f, 1);
        PlayerWeaponController_TwoPlayers p1 = touch.Player_1, p2 = touch.Player_2;
        Host.Run(1);
        BonusHeart heart = Object.FindObjectOfType<BonusHeart>();
        Drag(Aim(0, p1, heart.transform.position));
        Release(p1);
        Host.Run(0.6f);
        Assert.False(heart);
        Assert.Equal(7, spawner.player_1_hearts_count);
        Assert.True(spawner.player_1_hearts[6].activeSelf);
        Host.Run(2);
        Assert.Null(Object.FindObjectOfType<BonusHeart>());
        p2.GetComponent<P_Dead>().Dead();
        Assert.Equal(6, spawner.player_2_hearts_count);
        Host.Run(1);
        Assert.NotNull(Object.FindObjectOfType<BonusHeart>());
    }

    [Fact]
    public void A_poisoned_shell_poisons_and_a_poisoned_survivor_on_its_last_heart_leaves_no_winner()
    {
        Build(1, 1);
        PlayerWeaponController_TwoPlayers p1 = touch.Player_1, p2 = touch.Player_2;
        GameObject shell = Scenes.Obj("shell", null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(PoisonedShell_Two_Players));
        shell.GetComponent<Rigidbody2D>().isKinematic = true;
        shell.GetComponent<CircleCollider2D>().isTrigger = true;
        shell.GetComponent<PoisonedShell_Two_Players>().poison_explosion = Host.Prefab("poison_explosion");
        shell.transform.position = p1.body.position;
        shell.SetActive(true);
        Host.Frame();
        Assert.False(shell);
        Assert.Equal(PlayerHPD.states.poisoned, p1.GetComponent<PlayerHPD>().current_state);
        p2.GetComponent<P_Dead>().Dead();
        Assert.True(spawner.is_game_over);
        Assert.Equal(1f, Time.timeScale);
        Host.Run(1.3f);
        Assert.True(spawner.nobody_wins.activeSelf);
        Assert.False(spawner.player_1_win_text.activeSelf);
    }

    [Fact]
    public void A_healing_helmet_hit_from_the_other_side_heals_its_wearer_only()
    {
        PlayerInventory.current_helmet_id = 1;
        Build(3, 3);
        PlayerWeaponController_TwoPlayers p1 = touch.Player_1, p2 = touch.Player_2;
        PlayerHPD hp1 = p1.GetComponent<PlayerHPD>(), hp2 = p2.GetComponent<PlayerHPD>();
        hp1.hp = hp2.hp = 40;
        Drag(Aim(1, p2, p1.head.position));
        Release(p2);
        Host.Run(0.6f);
        Assert.Equal(100, hp1.hp);
        Assert.Equal(40, hp2.hp);
        Assert.False(p1.is_Dead);
    }
}
