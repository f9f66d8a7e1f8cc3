/*
 * Plays the built level1 through whole encounters to check several things: throw input and the
 * charged power spear, the order in which the spawner brings enemy kinds, mage shields, teleports
 * and fireballs, a swordsman's walk-up kill, and the player's helmet, burning, apples and
 * freezing. Each test calls Build first, which fills Level1's shared static fields such as player,
 * spawner, archer and spear_prefab that the later steps read. Time only moves inside Host.Run,
 * Host.Frame, Drag and Fly, so each assert sees the state left by the step before it. A throw is
 * completed by the test sending LaunchSimpleSpear after the throw_spear trigger.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Level1;

public class SingleGameEnemiesTests : GameTest
{
    [Fact]
    public void A_throw_needs_a_free_unpaused_finger_and_power_71_hits_at_once_and_spear_10_held_turns_to_power()
    {
        // Spear 10 is chosen before Build. Its prefab, power spear and PAAE_10 effect are
        // registered after Build but before the first Host.Run.
        PlayerInventory.current_spear_id = 10;
        Build(data_path);
        Host.SetResource("Prefabs/Spears/spear_10", spear_prefab);
        // The power spear is a spear-type Missile tagged Arrow with mass 4 and damage 20, twice
        // the 10 of Build's spear_0. It is later found by its clone name p_spear_10(Clone).
        Host.SetResource("Prefabs/Spears/PowerSpears/p_spear_10", Missile("p_spear_10", "Arrow", 4, 20, 0, true));
        Host.SetResource("Prefabs/Spears/Effects/PAAE_10", Host.Prefab("PAAE_10", typeof(ParticleSystem)).GetComponent<ParticleSystem>());
        Host.Run(0.1f);
        var triggers = player.GetComponent<Animator>().triggers;
        // Three drags that must give no trigger: one over UI, one while paused, and one only 20
        // pixels long. Pause is called a second time before the short drag, and the full drag
        // after it does throw, so the second call undoes the first.
        Host.pointer_over_ui = true;
        Drag(1400, 600, -200, 0);
        Host.pointer_over_ui = false;
        PauseGame.instance.Pause();
        Drag(1400, 600, -200, 0);
        PauseGame.instance.Pause();
        Drag(1400, 600, -20, 0);
        Assert.Empty(triggers);

        // A full 200-pixel pull now gives exactly one trigger, throw_spear.
        Drag(1400, 600, -200, 0);
        Assert.Equal("throw_spear", Assert.Single(triggers));
        // The archer stands 0.8 units past the spear's x at the ground height -9.74 used for every
        // archer. It is close enough that the launch kills it without any Host.Run.
        E_hp close = Spawn(archer, spear.transform.position.x + 0.8f, -9.74f);
        player.SendMessage("LaunchSimpleSpear");
        Assert.True(close.isDead);
        // One second passes between the plain throw and the hold below.
        Host.Run(1);

        // Held for a second, steeply: the angle stops at 65 degrees and the power spear goes.
        Host.Touches(Touch(TouchPhase.Began, 1400, 600));
        Host.Frame();
        // One Moved frame to (1350, 300) and then 69 Stationary frames at that point make 70
        // frames of hold. The pull is 50 pixels left and 300 down, and atan(300/50) ≈ 80.5° is
        // past the 65° the body angle is asserted to stop at.
        for (int i = 0; i < 70; i++)
        {
            Host.Touches(Touch(i == 0 ? TouchPhase.Moved : TouchPhase.Stationary, 1350, 300));
            Host.Frame();
        }
        // The particle system under the spear plays while the hold lasts and stops on the Ended
        // frame.
        ParticleSystem glow = spear.GetComponentInChildren<ParticleSystem>();
        Assert.True(glow.isPlaying);
        Host.Touches(Touch(TouchPhase.Ended, 1350, 300));
        Host.Frame();
        Assert.False(glow.isPlaying);
        // The z angle is compared to 2 decimal places.
        Assert.Equal(65, player_hp.body_trs.eulerAngles.z, 2);
        player.SendMessage("LaunchSimpleSpear");
        Assert.NotNull(GameObject.Find("p_spear_10(Clone)"));
        // Two launches have been counted: the plain spear and the power spear.
        Assert.Equal(2, Player_statistics.arrows_count);
    }

    [Fact]
    public void The_spawner_sends_one_archer_at_a_time_then_two_then_swordsmen_and_later_mages()
    {
        // Every spawn slot is given one of three plain prefabs named archer, swordsman or mage, so
        // the kind of each spawn is told apart by its clone name.
        Build(data_path);
        // The hp of 1e6 keeps the player alive through up to 80 rounds of spawning.
        player_hp.hp = 1e6f;
        EnemySpawner s = spawner;
        s.archer = s.archer_with_apple = s.archer_with_helmet = s.spearman = s.spearman_with_helmet = Host.Prefab("archer");
        s.swordsman = s.swordsman_with_shield = Host.Prefab("swordsman");
        s.mage = s.mage_wist_shield = s.mage_teleport = Host.Prefab("mage");
        // Count finds clones by the Enemy tag, so each of the three prefabs needs that tag.
        foreach (GameObject p in new[] { s.archer, s.swordsman, s.mage })
            p.tag = "Enemy";
        int Count(string name) => GameObject.FindGameObjectsWithTag("Enemy").Count(g => g.name == name + "(Clone)");
        // Reads a private int field of the spawner by reflection. If the field is renamed,
        // GetField returns null and the call throws a NullReferenceException.
        int Get(string field) => (int)typeof(EnemySpawner).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(s);
        Host.Run(0.1f);
        int two = Get("two_enemies_spawn_start_value");
        // The loop ends when the first mage clone appears. The counter fails the test if 80 rounds
        // pass without one.
        for (int kills = 0; Count("mage") == 0; kills++)
        {
            Assert.True(kills < 80);
            // spawned is read before SpawnNextEnemy. Below two_enemies_spawn_start_value each call
            // must add one archer, and at exactly that value it must add two. The 3.1 s run gives
            // each call time to produce its enemies.
            int spawned = Get("spawned_enemy_count");
            int before = Count("archer") + Count("mage");
            bool swordsmen = Count("swordsman") > 0;
            s.SpawnNextEnemy();
            Host.Run(3.1f);
            if (spawned < two)
                Assert.Equal(1, Count("archer") - before);
            if (spawned == two)
                Assert.Equal(2, Count("archer") - before);
            // The round in which the first swordsman shows up must come after spawned_enemy_count
            // has passed swordsmans_spawn_start_value.
            if (!swordsmen && Count("swordsman") > 0)
                Assert.True(Get("spawned_enemy_count") > Get("swordsmans_spawn_start_value"));
        }
        Assert.True(Count("swordsman") > 0);
        Assert.True(Get("spawned_enemy_count") > Get("mages_spawn_start_value"));
    }

    /// <summary>
    /// Builds a mage spawned at (10, -4) that either shields or teleports, since use_teleport is
    /// always set to the opposite of use_shield. Its fireball prefab is a trigger with
    /// FireballController, fired from the body. The shield zone starts disabled and scaled to zero,
    /// with hp 3. The arrow detector is a 4 by 5 trigger centred 4 units left of the mage, the side
    /// that Fly's spears come from. Fill runs last, so every field set by hand is kept, because
    /// Fill only writes fields that are null.
    /// </summary>
    static E_hp Mage(bool shield)
    {
        E_hp e = Enemy("mage", E_hp.types_of_enemies.mage, typeof(E_mageAttack));
        GameObject fireball = Host.Prefab("fireball", typeof(CircleCollider2D), typeof(Rigidbody2D));
        fireball.GetComponent<Rigidbody2D>().mass = 1.8f;
        fireball.GetComponent<CircleCollider2D>().isTrigger = true;
        Fill(fireball.AddComponent<FireballController>());
        E_mageAttack m = e.GetComponent<E_mageAttack>();
        m.fireball = fireball;
        m.fireball_spawn_point = e.body_trs;
        // Both shot delays are 50, well beyond the few seconds the test runs. The test starts the
        // one fireball it checks by sending Attack.
        m.minShotDelay = m.maxShotDelay = 50;
        m.use_shield = shield;
        m.use_teleport = !shield;
        m.shield_life_time = 1;
        m.shield_reload_time = m.teleport_reload_time = 5;
        BoxCollider2D round = Zone("shield", e.body_trs, 0, 0, 5, 5);
        round.enabled = false;
        round.transform.localScale = Vector3.zero;
        m.e_energy_shield = Fill(round.gameObject.AddComponent<E_EnergyShield>());
        m.e_energy_shield.hp = 3;
        m.e_energy_shield.shield_coll = round;
        m.arrow_detector = Zone("detector", e.transform, -4, 1.5f, 4, 5).gameObject.AddComponent<E_ArrowDetector>();
        m.arrow_detector.mage = m;
        Fill(m);
        return Spawn(e.gameObject, 10, -4);
    }

    [Fact]
    public void Mages_shield_or_teleport_from_a_coming_spear_and_their_fireball_blasts_the_player()
    {
        Build(data_path);
        Host.Run(0.1f);
        E_hp guarded = Mage(true);
        Host.Run(0.1f);
        Player_statistics.headshots_in_row = 1;
        // The target is 6 units left of the body, and Fly starts 3 units further back, so the
        // spear begins 9 units left of the body. At 30 units a second, the 0.3 s run covers those
        // 9 units and passes through the detector zone at x -6 to -2 on the way.
        GameObject spear = Fly(spear_prefab, At(guarded, "body") - new Vector3(6, 0));
        // The shield destroys the spear. The mage keeps 10 hp, the shield drops from 3 to 2, and
        // the headshot streak goes from 1 to 0.
        Assert.False(spear);
        Assert.Equal(10, guarded.hp);
        Assert.Equal(2, guarded.GetComponent<E_mageAttack>().e_energy_shield.current_hp);
        Assert.Equal(0, Player_statistics.headshots_in_row);
        Assert.Contains("activate_shield", guarded.anim.triggers);

        E_hp jumper = Mage(false);
        Host.Run(0.1f);
        Fly(spear_prefab, At(jumper, "body") - new Vector3(6, 0));
        Assert.Equal(10, jumper.hp);
        // A y other than the spawn height -4 shows that the non-shielding mage has moved away.
        Assert.NotEqual(-4, jumper.transform.position.y);
        Assert.NotNull(GameObject.Find("teleport_start_particles(Clone)"));

        // The explosion is the placeholder prefab that Fill made for FireballController. A trigger
        // collider and an Explosion component are added so that it can hit something.
        GameObject blast = jumper.GetComponent<E_mageAttack>().fireball.GetComponent<FireballController>().explosion;
        blast.AddComponent<CircleCollider2D>().isTrigger = true;
        blast.AddComponent<Explosion>();
        jumper.SendMessage("Attack");
        // Within 2.5 s the fireball must be gone, its explosion must be present, and the player's
        // 20 hp must be spent.
        Host.Run(2.5f);
        Assert.NotNull(GameObject.Find("explosion(Clone)"));
        Assert.Null(GameObject.Find("fireball(Clone)"));
        Assert.True(player_hp.isDead);
    }

    [Fact]
    public void A_swordsman_walks_to_the_player_and_cuts_him_down_and_the_game_ends()
    {
        Build(data_path);
        // The spawner's archer slot is swapped for a plain idle prefab, which leaves the swordsman
        // as the only attacker set up.
        spawner.archer = Host.Prefab("idle");
        Host.Run(0.1f);
        E_hp swordsman = Spawn(SingleGameHitsTests.Swordsman(), 30, -9.75f);
        Host.Run(12);
        // With walk speed 1 and run speed 4 from x 30, 12 s is enough for the swordsman to arrive.
        // He stops 3 units right of the player, checked to 2 decimals, and his sword's blood mark
        // is then shown.
        Assert.Equal(player.transform.position.x + 3, swordsman.transform.position.x, 2);
        Assert.True(player_hp.isDead);
        Assert.True(game.isGameOver);
        Assert.Contains("run", swordsman.anim.triggers);
        Assert.True(swordsman.GetComponentInChildren<SwordController>().blood.enabled);
    }

    [Fact]
    public void The_player_wears_a_health_helmet_burns_is_healed_or_paid_by_apples_and_an_icy_death_freezes_first()
    {
        // Helmet 10 is registered before Build. Its own position (0, 0.6) becomes the offset above
        // the head where it is worn, as checked below, and helmet_hp 1 lets one arrow knock it
        // off.
        PlayerInventory.current_helmet_id = 10;
        GameObject helmet = Host.Prefab("Helmet_10", typeof(Rigidbody2D), typeof(BoxCollider2D));
        helmet.transform.position = new Vector3(0, 0.6f);
        helmet.tag = "helmet";
        helmet.GetComponent<Rigidbody2D>().isKinematic = true;
        Fill(helmet.AddComponent<HelmetController>()).helmet_hp = 1;
        Host.SetResource("Prefabs/Helmets/Helmet_10", helmet);
        Build(data_path);
        Host.Run(0.1f);
        Fly(spear_prefab, At(Enemies()[0], "head"));
        // The helmet raises Build's 20 hp to a maximum of 22.
        Assert.Equal(22, player_hp.max_hp);
        HelmetController worn = player.GetComponentInChildren<HelmetController>();
        Assert.Equal(At(player.transform, "head") + new Vector3(0, 0.6f), worn.transform.position);
        // An enemy arrow flown from the right at speed -30 into the helmet knocks it loose without
        // touching the player's 22 hp.
        Fly(arrow, worn.transform.position, -30);
        Assert.Null(worn.transform.parent);
        Assert.False(game.is_helmet_on_player);
        Assert.Equal(22, player_hp.hp);

        // A fire arrow on the body sets on_fire. The 2.1 s run outlasts Build's 2 s
        // fire_damage_duration, after which the state is normal and hp is about 8.
        Fly(Missile("fire_arrow", "e_arrow", 3.9f, 10, 1, false), At(player.transform, "body"), -30);
        Assert.Equal(PlayerHPD.states.on_fire, player_hp.current_state);
        Host.Run(2.1f);
        Assert.Equal(8, player_hp.hp, 1);
        Assert.Equal(PlayerHPD.states.normal, player_hp.current_state);
        // Two apples placed in turn at (0, 5) are shot down. They bring hp back to the 22 maximum,
        // and neither spear is left stuck in the player.
        for (int i = 0; i < 2; i++)
        {
            GameObject apple = Obj("apple", null, 0, 5, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(BonusHP));
            Fill(apple.GetComponent<BonusHP>());
            apple.SetActive(true);
            Fly(spear_prefab, new Vector3(0, 5));
        }
        Assert.Equal(22, player_hp.hp);
        Assert.Empty(player.GetComponentsInChildren<ArrowControllerD>());
        Assert.Equal(2, Player_statistics.apples_count);
        Assert.Equal("9", inventory.money_count_text.text);

        // Fire thaws the frozen player.
        player_hp.hp = 100;
        // At hp 100 neither hit can kill. The fire arrow that follows the ice arrow leaves the
        // player on fire and not frozen, and the 2.1 s run lets the burn end.
        GameObject ice = Missile("ice_arrow", "e_arrow", 3.9f, 10, 2, false);
        Fly(ice, At(player.transform, "body"), -30);
        Fly(Missile("fire_arrow", "e_arrow", 3.9f, 10, 1, false), At(player.transform, "body"), -30);
        Assert.Equal(PlayerHPD.states.on_fire, player_hp.current_state);
        Assert.False(player.GetComponent<PlayerWeaponController>().is_frozen);
        Host.Run(2.1f);

        // At hp 5, the ice arrow's 10 damage would kill, so the player is frozen instead and stays
        // alive. A drag gives no trigger while frozen. After Build's 2 s freezing_duration, the
        // 3.5 s run finds the player dead and the game over.
        player_hp.hp = 5;
        Fly(ice, At(player.transform, "body"), -30);
        Assert.Equal(PlayerHPD.states.frozen, player_hp.current_state);
        Assert.False(player_hp.isDead);
        Drag(1400, 600, -200, 0);
        Assert.Empty(player.GetComponent<Animator>().triggers);
        Host.Run(3.5f);
        Assert.True(player_hp.isDead && game.isGameOver);
    }
}
