/*
 * Tests the two-player spear mode against a scene built by hand. Build makes the spear, helmet and
 * player prefabs, wires the spawner, bonus spawner, touch system, pause menu and weapon linking to
 * them, and then runs one frame. Each test feeds synthetic touches through Host.Touches and
 * Host.Frame and moves time forward with Host.Run. Aim turns a target into a pull-back drag on the
 * player's half of the screen, and Drag plays that drag over three frames. Release fires the throw
 * event and hands back the spear it spawned. The shared fields are only valid after Build has run.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TwoPlayersTests : GameTest
{
    /// <summary>
    /// Set by Build. p1 and p2 keep pointing at the first instances even after a respawn replaces
    /// them, so tests read touch.Player_1 and touch.Player_2 to get the current players.
    /// </summary>
    PlayerSpawner_TwoPlayers spawner;
    BonusSpawner_TwoPlayers bonus;
    Multi_Touch_System_K touch;
    LinkingScriptForWeapons linking;
    PlayerWeaponController_TwoPlayers p1, p2;

    /// <summary>
    /// Shorthand for GetComponent, used throughout the prefab wiring.
    /// </summary>
    static T C<T>(GameObject go) where T : Component
    {
        return go.GetComponent<T>();
    }

    /// <summary>
    /// Creates a named child of parent with the given components and places it at local (x, y, 0),
    /// so every offset below is relative to its parent.
    /// </summary>
    static GameObject Obj(string name, GameObject parent, float x, float y, params System.Type[] types)
    {
        GameObject go = Scenes.Obj(name, parent.transform, types);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    // A player prefab as the scene holds it: ragdoll parts, spear in hand, shield (off) and platform.
    static GameObject Player(int number, ParticleSystem fx)
    {
        // The root holds the Animator that the controller, aiming, HP and shield-owning components
        // below all share.
        GameObject p = Host.Prefab("Player_" + number, typeof(Animator));
        GameObject body = Obj("body", p, 0, 0, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(PlayerCriticalPointD));
        GameObject head = Obj("head", body, 0, 3, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(HingeJoint2D), typeof(PlayerCriticalPointD));
        GameObject arm = Obj("r_arm", body, 0, 0, typeof(Rigidbody2D), typeof(HingeJoint2D));
        // The spear sits 1.5 in front of its player: to the right for player 1 and to the left for
        // player 2, so each faces the other side.
        GameObject spear = Obj("spear", p, number == 1 ? 1.5f : -1.5f, 1, typeof(SpriteRenderer), typeof(Rigidbody2D));
        GameObject blade = Obj("blade", spear, 0, 0, typeof(SpriteRenderer));
        GameObject spear_2d = Obj("spear_for_2d_player", spear, 0, 0);
        GameObject platform = Obj("platform", p, 0, -3, typeof(SpriteRenderer));
        GameObject shield = Obj("shield", p, 0, 0, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(EnergyShield_TwoPlayers));
        C<BoxCollider2D>(body).size = new Vector2(2, 3.6f);
        // Body and head both carry the Player tag and a PlayerCriticalPointD, and the loop at the
        // end gives the head a multiplier of 2.
        body.tag = head.tag = "Player";
        C<Rigidbody2D>(spear).isKinematic = true;
        spear_2d.transform.localRotation = Quaternion.Euler(0, 0, 180);
        // The shield is a trigger circle of radius 4 that starts inactive; tests switch it on
        // through ActivateImmediately or a respawn.
        C<CircleCollider2D>(shield).radius = 4;
        C<CircleCollider2D>(shield).isTrigger = true;
        shield.SetActive(false);
        EnergyShield_TwoPlayers es = C<EnergyShield_TwoPlayers>(shield);
        // A life of 3 is why the first test waits 3.5 seconds after a respawn before it throws
        // again; the shield test raises hp to 3.
        es.life_time = 3;
        es.hp = 2;
        es.shield_coll = C<CircleCollider2D>(shield);
        es.use_for_player_2 = number == 2;
        // One particle system serves every shield effect.
        es.EffectOnCollision = es.EffectOnCollision_2 = es.collition_effect = es.collition_effect_2 = fx;

        Animator anim = C<Animator>(p);
        // The controller holds the animator, shield, body and head that Aim, Release and the
        // assertions read back.
        PlayerWeaponController_TwoPlayers c = p.AddComponent<PlayerWeaponController_TwoPlayers>();
        c.player_number = number;
        c.anim = anim;
        c.energy_shield = es;
        c.body = body.transform;
        c.head = head.transform;
        // The aiming component reaches the spear and the animator, and Release reads its private
        // spawned spear.
        PlayerAimingSpear_TwoPlayers a = p.AddComponent<PlayerAimingSpear_TwoPlayers>();
        a.player_weapon_controller = c;
        a.r_arm_part = arm.transform;
        a.head = head.transform;
        a.body = body.transform;
        a.spear = spear;
        a.spear_for_2d_player = spear_2d.transform;
        a.anim = anim;
        a.spear_throw_anim = new AnimationClip { length = 0.5f };
        // An hp of 100 matches the spear's damage of 100 in Build, so one body hit brings hp to
        // 100 - 100 = 0, which is the double death the first test expects.
        PlayerHPD hp = p.AddComponent<PlayerHPD>();
        hp.hp = 100;
        hp.use_in_two_players_mode = true;
        hp.body_trs = body.transform;
        hp.body_sprites = new[] { C<SpriteRenderer>(body) };
        hp.heal_Particle = fx;
        hp.anim = anim;
        // The ragdoll bodies and joint go to P_Dead; tests call Dead() on it directly to take a
        // heart away without a throw.
        P_Dead dead = p.AddComponent<P_Dead>();
        dead.rgd_bodies = new[] { C<Rigidbody2D>(body), C<Rigidbody2D>(head) };
        dead.hinge_joins = new[] { C<HingeJoint2D>(head) };
        dead.platform = platform;
        // The equipment gets the head and the spear renderers; the helmet test sets the helmet id
        // before Build.
        PlayerEquipment_TwoPlayers eq = p.AddComponent<PlayerEquipment_TwoPlayers>();
        eq.player_head = head.transform;
        eq.player_spear_spr_rnd = C<SpriteRenderer>(spear);
        eq.player_spears_blade_spr_rnd = C<SpriteRenderer>(blade);
        foreach (GameObject part in new[] { body, head })
        {
            C<PlayerCriticalPointD>(part).hp = hp;
            C<PlayerCriticalPointD>(part).damage_multiplier = part == head ? 2 : 1;
        }
        return p;
    }

    // The TwoPlayers scene with the objects its tests touch.
    void Build(int hearts_1, int hearts_2, float bonus_min = 20, float bonus_max = 30)
    {
        // A single particle prefab serves every effect slot in the scene.
        GameObject fx = Host.Prefab("fx", typeof(ParticleSystem));
        // Registered below as the resource "Prefabs/Spears/spear_0". Its trigger collider is a
        // child that carries the same Arrow tag; the third test checks that the spawned spear's
        // tag later becomes e_arrow.
        GameObject spear = Host.Prefab("spear_0", typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(ArrowControllerD));
        GameObject coll = Obj("collider", spear, 0, 0, typeof(BoxCollider2D));
        C<BoxCollider2D>(coll).size = new Vector2(3, 0.3f);
        C<BoxCollider2D>(coll).isTrigger = true;
        spear.tag = coll.tag = "Arrow";
        // The point sits at the tip (x 1.5) and the blade at x 1. The blood object starts hidden.
        GameObject point = Obj("point", spear, 1.5f, 0), blade = Obj("blade", spear, 1, 0, typeof(SpriteRenderer)), blood = Obj("blood", spear, 0, 0);
        blood.SetActive(false);
        ArrowControllerD arrow = C<ArrowControllerD>(spear);
        arrow.isSpear = true;
        arrow.point = point.transform;
        arrow.blade = blade.transform;
        arrow.blade_spr_rnd = C<SpriteRenderer>(blade);
        arrow.blood = blood;
        // This damage equals the players' hp of 100.
        arrow.damage = 100;
        Host.SetResource("Prefabs/Spears/spear_0", spear);
        // Registered as "Prefabs/Helmets/Helmet_1" with helmet_type 1 and 3 hp, for the helmet
        // test.
        GameObject helmet = Host.Prefab("Helmet_1", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(HelmetController));
        helmet.tag = "helmet";
        C<BoxCollider2D>(helmet).size = new Vector2(2, 2);
        C<Rigidbody2D>(helmet).isKinematic = true;
        HelmetController hc = C<HelmetController>(helmet);
        hc.helmet_type = 1;
        hc.helmet_hp = 3;
        hc.sparks = fx;
        Host.SetResource("Prefabs/Helmets/Helmet_1", helmet);
        // Both prefabs stay outside the scene. The copies made further down are the live players,
        // and the spawner keeps the prefabs for respawns.
        GameObject prefab_1 = Player(1, C<ParticleSystem>(fx)), prefab_2 = Player(2, C<ParticleSystem>(fx));

        GameObject root = Scenes.Obj("TwoPlayers");
        Transform canvas = Scenes.Obj("Canvas", root.transform).transform;
        // Creates an Image under the canvas and sets whether it starts shown.
        System.Func<string, bool, GameObject> ui = (name, on) =>
        {
            GameObject go = Scenes.Ui<Image>(name, canvas).gameObject;
            go.SetActive(on);
            return go;
        };
        GameObject cam = Obj("Main Camera", root, 0, 0, typeof(Camera));
        cam.tag = "MainCamera";
        C<Camera>(cam).orthographicSize = 15;
        GameObject music = Scenes.Obj("BackgroundMusic", root.transform, typeof(AudioSource), typeof(BackgroundMusic));
        C<BackgroundMusic>(music).audio_bg = C<AudioSource>(music);
        linking = Scenes.Obj("Linking", root.transform).AddComponent<LinkingScriptForWeapons>();
        linking.CurrentWeapon_TwoPlayers_1 = Scenes.Obj("CW_1", linking.transform).AddComponent<CurrentWeapon_TwoPlayers>();
        linking.CurrentWeapon_TwoPlayers_2 = Scenes.Obj("CW_2", linking.transform).AddComponent<CurrentWeapon_TwoPlayers>();
        EquipmentSprites sprites = Scenes.Obj("EquipmentSprites", root.transform).AddComponent<EquipmentSprites>();
        sprites.spears = new[] { Scenes.Art("spear_0") };
        sprites.spears_blade = new[] { Scenes.Art("blade_0") };
        Effects effects = Scenes.Obj("Effects", root.transform, typeof(SoundEffects)).AddComponent<Effects>();
        // The same fx fills all five blood and headshot slots.
        effects.blood_particles = effects.headshots = new[] { fx, fx, fx, fx, fx };
        effects.poison_effect = fx;
        // The second test reaches this through PauseGame.instance and calls Pause() twice, once to
        // pause and once to resume.
        PauseGame pause = canvas.gameObject.AddComponent<PauseGame>();
        pause.pause_panel = ui("pause_panel", false);
        pause.Shading = ui("Shading", false);
        pause.score_text = ui("score", true);
        pause.pause_button = ui("pause_button", true);
        pause.sound_img = Scenes.Ui<Image>("sound", canvas);
        pause.music_img = Scenes.Ui<Image>("music", canvas);
        // Live copies parented under the scene root; the shared fields p1 and p2 come from these.
        GameObject i1 = Object.Instantiate(prefab_1, root.transform), i2 = Object.Instantiate(prefab_2, root.transform);

        spawner = Scenes.Obj("PlayerSpawner", root.transform).AddComponent<PlayerSpawner_TwoPlayers>();
        bonus = Scenes.Obj("BonusSpawner", root.transform).AddComponent<BonusSpawner_TwoPlayers>();
        touch = Scenes.Obj("Multi_Touch", root.transform).AddComponent<Multi_Touch_System_K>();
        // The touch system starts with the first instances, and the first test reads replacements
        // back from these two fields.
        touch.Player_1 = p1 = C<PlayerWeaponController_TwoPlayers>(i1);
        touch.Player_2 = p2 = C<PlayerWeaponController_TwoPlayers>(i2);
        touch.player_spawner = spawner;
        spawner.bonus_spawner = bonus;
        spawner.multi_touch_system = touch;
        spawner.player_1_instance = i1;
        spawner.player_2_instance = i2;
        spawner.player_1_prefab = prefab_1;
        spawner.player_2_prefab = prefab_2;
        // The counts and the images must agree. Of the seven hearts per side, the first hearts_N
        // start shown: a count of 2 shows images 0 and 1, and dropping to 1 hides image 1.
        spawner.player_1_hearts_count = hearts_1;
        spawner.player_2_hearts_count = hearts_2;
        spawner.player_1_hearts = Enumerable.Range(0, 7).Select(i => ui("heart_1_" + i, i < hearts_1)).ToArray();
        spawner.player_2_hearts = Enumerable.Range(0, 7).Select(i => ui("heart_2_" + i, i < hearts_2)).ToArray();
        // The first heart's animator starts disabled; the first test expects it enabled once
        // player 2 is down to one heart.
        spawner.player_1_heart_1_anim = spawner.player_1_hearts[0].AddComponent<Animator>();
        spawner.player_2_heart_1_anim = spawner.player_2_hearts[0].AddComponent<Animator>();
        spawner.player_1_heart_1_anim.enabled = spawner.player_2_heart_1_anim.enabled = false;
        spawner.panel = pause.score_text;
        spawner.pause_game = pause.pause_button;
        spawner.game_over = ui("game_over", false);
        spawner.player_1_win_text = ui("player_1_wins", false);
        spawner.player_2_win_text = ui("player_2_wins", false);
        spawner.nobody_wins = ui("nobody_wins", false);
        spawner.spawn_particles = spawner.winner_particle = fx;
        // A delay of 1 second is why the first test runs 1 second after the double death before it
        // looks for new players.
        spawner.spawn_delay = 1;
        GameObject heart = Host.Prefab("BonusHeart", typeof(CircleCollider2D), typeof(BonusHeart));
        C<CircleCollider2D>(heart).isTrigger = true;
        C<BonusHeart>(heart).bonusHP_Particle = C<ParticleSystem>(fx);
        bonus.player_spawner = spawner;
        bonus.heart_bonus = heart;
        // The defaults of 20 to 30 seconds keep bonus hearts out of short tests; the first test
        // passes 1 to 2 and the bonus test passes 0.5 to 1.
        bonus.min_spawn_time = bonus_min;
        bonus.max_spawn_time = bonus_max;
        // Bonus hearts appear within x -6..6 and y 8..10.
        bonus.min_spawn_pos = new Vector2(-6, 8);
        bonus.max_spawn_pos = new Vector2(6, 10);
        // Activation comes last, after every reference above is assigned, and then one frame is
        // run.
        root.SetActive(true);
        Host.Frame();
    }

    // A finger on the player's half pulls back from the target.
    static (int finger, Vector2 from, Vector2 to) Aim(int finger, PlayerWeaponController_TwoPlayers p, Vector3 target)
    {
        // The drag direction is measured from the spear in hand, not from the body.
        Vector3 hand = p.GetComponent<PlayerAimingSpear_TwoPlayers>().spear.transform.position;
        // The direction to the target gets a fixed 0.6 upward bias and is then normalised. For
        // example, a target 10 straight to the right gives (10, 0.6) and roughly (0.998, 0.06).
        Vector2 dir = ((Vector2)(target - hand) + new Vector2(0, 0.6f)).normalized;
        // The drag starts at x 500 for player 1 and x 1420 for player 2, with y 540, one point on
        // each half of the 1920-wide screen also used in the third test.
        Vector2 start = new Vector2(p.player_number == 1 ? 500 : 1420, 540);
        // The finger ends 120 pixels opposite the target. With a direction of (1, 0) it goes from
        // (500, 540) to (380, 540).
        return (finger, start, start - dir * 120);
    }

    static Touch T(int finger, Vector2 pos, TouchPhase phase)
    {
        return new Touch { fingerId = finger, position = pos, phase = phase };
    }

    /// <summary>
    /// Each array is one frame's touches: they are handed to the host, then exactly one frame runs.
    /// </summary>
    static void Frames(params Touch[][] frames)
    {
        foreach (Touch[] touches in frames)
        {
            Host.Touches(touches);
            Host.Frame();
        }
    }

    // Each finger begins, moves and lifts over three frames.
    static void Drag(params (int finger, Vector2 from, Vector2 to)[] f)
    {
        // Every finger shares the same three frames: Began at from, Moved to to, and Ended at to,
        // so two drags passed together are simultaneous.
        Frames(f.Select(x => T(x.finger, x.from, TouchPhase.Began)).ToArray(), f.Select(x => T(x.finger, x.to, TouchPhase.Moved)).ToArray(),
            f.Select(x => T(x.finger, x.to, TouchPhase.Ended)).ToArray());
    }

    // The throw animation's event, as the engine fires it after the trigger.
    static GameObject Release(PlayerWeaponController_TwoPlayers p)
    {
        // Calls LaunchSimpleSpear on every component of the player. The spear it spawns is then
        // read from the aiming component's private spearInstance field through reflection.
        p.gameObject.SendMessage("LaunchSimpleSpear");
        return (GameObject)typeof(PlayerAimingSpear_TwoPlayers).GetField("spearInstance", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p.GetComponent<PlayerAimingSpear_TwoPlayers>());
    }

    [Fact]
    public void A_round_from_touches_costs_hearts_respawns_with_a_shield_and_ends_with_the_winner()
    {
        // Two hearts each, and a 1 to 2 second bonus window so a bonus heart is present by the
        // respawn check.
        Build(2, 2, 1, 2);
        // Both players aim at each other's body in the same frames.
        Drag(Aim(0, p1, p2.body.position), Aim(1, p2, p1.body.position));
        Assert.Equal(new[] { "throw_spear" }, p1.anim.triggers);
        Assert.Equal(new[] { "throw_spear" }, p2.anim.triggers);
        Release(p1);
        Release(p2);
        // Each spear deals 100 to a 100 hp body, so both players die.
        Host.Run(0.6f);
        Assert.True(p1.is_Dead && p2.is_Dead);
        Assert.Equal(1, spawner.player_2_hearts_count);
        Assert.False(spawner.player_2_hearts[1].activeSelf);
        Assert.True(spawner.player_2_heart_1_anim.enabled);

        // After the 1 second spawn delay, player 2's replacement stands mirrored across x = 0 on
        // the right, with its shield up.
        Host.Run(1);
        PlayerWeaponController_TwoPlayers q1 = touch.Player_1, q2 = touch.Player_2;
        Assert.True(q2 && q2 != p2 && !q2.is_Dead);
        Assert.True(q2.energy_shield.gameObject.activeSelf && q2.energy_shield.is_active);
        Assert.Equal(-q1.transform.position.x, q2.transform.position.x, 3);
        Assert.True(q2.transform.position.x > 0);
        Assert.NotNull(Object.FindObjectOfType<BonusHeart>());

        // Once the shield has closed, the last heart goes and player 1 wins.
        Host.Run(3.5f);
        // The old player 2 has been destroyed, so Unity's bool conversion gives false.
        Assert.False(p2);
        Drag(Aim(0, q1, q2.body.position));
        Release(q1);
        Host.Run(0.6f);
        Assert.True(q2.is_Dead);
        Assert.True(spawner.is_game_over);
        // During the ending, time runs at 0.3; 3.5 seconds later the panels show and the time
        // scale is back to 1.
        Assert.Equal(0.3f, Time.timeScale);
        Host.Run(3.5f);
        Assert.True(spawner.player_1_win_text.activeSelf);
        Assert.False(spawner.nobody_wins.activeSelf);
        Assert.True(spawner.game_over.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Object.FindObjectOfType<BonusHeart>());
    }

    [Fact]
    public void Touches_drive_their_side_only_follow_two_fingers_and_nothing_while_paused_or_over()
    {
        Build(3, 3);
        var a = Aim(0, p1, p2.body.position);
        // Player 2's aim point is far up and to the left of its own head.
        var b = Aim(1, p2, p2.head.position + new Vector3(-20, 15, 0));
        // A drag made while paused gives no trigger; the second Pause() call resumes the game.
        PauseGame.instance.Pause();
        Drag(a);
        Assert.Empty(p1.anim.triggers);
        PauseGame.instance.Pause();
        // Player 1 holds its aim while a finger on the right half is pulled leftwards and lifted.
        Touch held = T(0, a.to, TouchPhase.Stationary), left = T(1, b.from - new Vector2(200, 0), TouchPhase.Moved);
        // The left-drifted finger still ends at x 1220, on the right half.
        Frames(new[] { T(0, a.from, TouchPhase.Began) }, new[] { T(0, a.to, TouchPhase.Moved) }, new[] { held, T(1, b.from, TouchPhase.Began) },
            new[] { held, left }, new[] { held, T(1, left.position, TouchPhase.Ended) });
        Assert.Empty(p1.anim.triggers);
        Assert.Empty(p2.anim.triggers);
        // Player 2 aims; player 1 throws and touches again; player 2's finger is still followed.
        Touch held_2 = T(1, b.to, TouchPhase.Stationary), other = T(2, a.from, TouchPhase.Stationary);
        // flat is 120 pixels straight right of player 2's start, a horizontal pull, so the
        // asserted angle is 0.
        Vector2 flat = b.from + new Vector2(120, 0);
        // Finger 0 ends while finger 1 is held, so player 1 throws. Finger 2 then touches the left
        // half, and player 2 still throws from finger 1's release.
        Frames(new[] { held, T(1, b.from, TouchPhase.Began) }, new[] { held, T(1, b.to, TouchPhase.Moved) }, new[] { T(0, a.to, TouchPhase.Ended), held_2 },
            new[] { held_2 }, new[] { held_2, T(2, a.from, TouchPhase.Began) }, new[] { T(1, flat, TouchPhase.Moved), other }, new[] { T(1, flat, TouchPhase.Ended), other });
        Assert.Single(p1.anim.triggers);
        Assert.Single(p2.anim.triggers);
        Assert.Equal(0, p2.GetComponent<PlayerAimingSpear_TwoPlayers>().angle, 3);
        // Once the game is over, a fresh drag adds no trigger.
        spawner.is_game_over = true;
        Host.Run(0.5f);
        Drag(a);
        Assert.Single(p1.anim.triggers);
    }

    [Fact]
    public void A_player_registers_aims_mirrored_only_alive_and_unfrozen_and_its_spear_turns_hostile()
    {
        Build(3, 3);
        // Build's one frame is enough for each player to register its controller and shield object
        // with the linking object.
        Assert.Same(p1, linking.CurrentWeapon_TwoPlayers_1.player_weapon_controller);
        Assert.Same(p2, linking.CurrentWeapon_TwoPlayers_2.player_weapon_controller);
        Assert.Same(p1.energy_shield.gameObject, linking.player_1_energy_shield_obj);
        Assert.Same(p2.energy_shield.gameObject, linking.player_2_energy_shield_obj);
        // Freeze stops the animator and blocks aiming; UnFreeze restores speed 1.
        p1.Freeze();
        Assert.Equal(0, p1.anim.speed);
        var a = Aim(0, p1, p2.head.position + new Vector3(0, 12, 0));
        Drag(a);
        Assert.Empty(p1.anim.triggers);
        p1.UnFreeze();
        Assert.Equal(1, p1.anim.speed);
        p1.energy_shield.ActivateImmediately();
        // The second finger mirrors the first as 1920 - x, so 500 becomes 1420.
        Drag(a, (1, new Vector2(1920 - a.from.x, a.from.y), new Vector2(1920 - a.to.x, a.to.y)));
        GameObject s1 = Release(p1), s2 = Release(p2);
        Host.Frame();
        // Velocities are read one frame after release; player 2's is player 1's with only x
        // negated.
        Vector2 v1 = s1.GetComponent<Rigidbody2D>().velocity, v2 = s2.GetComponent<Rigidbody2D>().velocity;
        // Aiming 12 above player 2's head gives a fast, rising throw.
        Assert.True(v1.x > 50 && v1.y > 10);
        Assert.Equal(-v1.x, v2.x, 2);
        Assert.Equal(v1.y, v2.y, 2);
        Assert.Equal("Arrow", s1.tag);
        // Throwing turned off the thrower's own shield.
        Assert.False(p1.energy_shield.is_active);
        Host.Run(0.2f);
        // After 0.2 seconds the spear is tagged e_arrow.
        Assert.Equal("e_arrow", s1.tag);
        p2.KillPlayer();
        Assert.True(p2.is_Dead && !p2.anim.enabled);
        Host.Run(0.5f);
        Drag(Aim(1, p2, p1.body.position));
        // Player 2 already had one trigger from the mirrored drag, so Single shows that the dead
        // player's drag added none.
        Assert.Single(p2.anim.triggers);
    }

    [Fact]
    public void A_shield_blocks_then_reflects_the_other_players_spear_for_a_hit_point_each()
    {
        Build(3, 3);
        EnergyShield_TwoPlayers shield = p2.energy_shield;
        // With 3 hp, blocking the spear removes it and leaves 2.
        shield.hp = 3;
        shield.ActivateImmediately();
        Drag(Aim(0, p1, p2.body.position));
        GameObject s = Release(p1);
        Host.Run(0.6f);
        Assert.False(s);
        Assert.False(p2.is_Dead);
        Assert.Equal(2, shield.current_hp);
        shield.MakeReflecting();
        // An arrow that is its own collider is sent back too.
        GameObject whole = Host.Prefab("arrow", typeof(Rigidbody2D), typeof(BoxCollider2D));
        whole.tag = "e_arrow";
        C<BoxCollider2D>(whole).isTrigger = true;
        C<Rigidbody2D>(whole).gravityScale = 0;
        // The arrow starts 6 to the left at speed 20. It reaches the shield edge (radius 4) after
        // 2 / 20 = 0.1 seconds, well within the 0.3-second run.
        Rigidbody2D sent = C<Rigidbody2D>(Object.Instantiate(whole, p2.body.position + new Vector3(-6, 0, 0), Quaternion.identity));
        sent.velocity = new Vector2(20, 0);
        Host.Run(0.3f);
        Assert.True(sent.velocity.x < -17);
        // The reflecting shield sends player 1's own spear back: player 1 dies, its hearts go from
        // 3 to 2, and the shield ends inactive.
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
        // Player 1 has 6 hearts and player 2 has 7; a bonus window of 0.5 to 1 second guarantees a
        // heart after one second.
        Build(6, 7, 0.5f, 1);
        Host.Run(1);
        BonusHeart heart = Object.FindObjectOfType<BonusHeart>();
        // Shooting the heart gives player 1 a seventh heart and shows image 6.
        Drag(Aim(0, p1, heart.transform.position));
        Release(p1);
        Host.Run(0.6f);
        Assert.False(heart);
        Assert.Equal(7, spawner.player_1_hearts_count);
        Assert.True(spawner.player_1_hearts[6].activeSelf);
        // With both players at seven, no heart appears for two seconds. Player 2 losing one brings
        // a heart back within a second.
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
        // A kinematic trigger shell placed on player 1's body is gone after one frame and leaves
        // player 1 poisoned.
        GameObject shell = Scenes.Obj("shell", null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(PoisonedShell_Two_Players));
        C<Rigidbody2D>(shell).isKinematic = true;
        C<CircleCollider2D>(shell).isTrigger = true;
        C<PoisonedShell_Two_Players>(shell).poison_explosion = Host.Prefab("poison");
        shell.transform.position = p1.body.position;
        shell.SetActive(true);
        Host.Frame();
        Assert.False(shell);
        Assert.Equal(PlayerHPD.states.poisoned, p1.GetComponent<PlayerHPD>().current_state);
        // With both players on one heart, player 2's death ends the game. The time scale stays at
        // 1 here, unlike the 0.3 in the first test, and 1.3 seconds later nobody wins.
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
        // The helmet id is set before Build so that the players built there use Helmet_1.
        PlayerInventory.current_helmet_id = 1;
        Build(3, 3);
        PlayerHPD hp1 = p1.GetComponent<PlayerHPD>(), hp2 = p2.GetComponent<PlayerHPD>();
        // Both players start at 40 hp. Player 2 aims at player 1's head: player 1 ends at 100 and
        // player 2 stays at 40.
        hp1.hp = hp2.hp = 40;
        Drag(Aim(1, p2, p1.head.position));
        Release(p2);
        Host.Run(0.6f);
        Assert.Equal(100, hp1.hp);
        Assert.Equal(40, hp2.hp);
    }
}
