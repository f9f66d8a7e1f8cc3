using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SingleGameEnemiesTests : GameTest
{
    [Fact]
    public void A_throw_needs_a_free_unpaused_finger_and_power_71_hits_at_once_and_spear_10_held_turns_to_power()
    {
        PlayerInventory.current_spear_id = 10;
        Level1.Build(data_path);
        Host.SetResource("Prefabs/Spears/spear_10", Level1.spear_prefab);
        Host.SetResource("Prefabs/Spears/PowerSpears/p_spear_10", Level1.Missile("p_spear_10", "Arrow", 4, 20, 0, true));
        Host.SetResource("Prefabs/Spears/Effects/PAAE_10", Host.Prefab("PAAE_10", typeof(ParticleSystem)).GetComponent<ParticleSystem>());
        Host.Run(0.1f);
        List<string> triggers = Level1.player.GetComponent<Animator>().triggers;
        Host.pointer_over_ui = true;
        Level1.Drag(1400, 600, -200, 0);
        Host.pointer_over_ui = false;
        PauseGame.instance.Pause();
        Level1.Drag(1400, 600, -200, 0);
        PauseGame.instance.Pause();
        Level1.Drag(1400, 600, -20, 0);
        Assert.Empty(triggers);

        Level1.Drag(1400, 600, -200, 0);
        Assert.Equal("throw_spear", Assert.Single(triggers));
        E_hp close = Level1.Spawn(Level1.archer, Level1.spear.transform.position.x + 0.8f, -9.74f);
        Level1.player.SendMessage("LaunchSimpleSpear");
        Assert.True(close.isDead);
        Assert.NotNull(GameObject.Find("spear_0(Clone)"));
        Host.Run(1);

        // Held for a second, steeply: the angle stops at 65 degrees and the power spear goes.
        Host.Touches(Level1.Touch(TouchPhase.Began, 1400, 600));
        Host.Frame();
        for (int i = 0; i < 70; i++)
        {
            Host.Touches(Level1.Touch(i == 0 ? TouchPhase.Moved : TouchPhase.Stationary, 1350, 300));
            Host.Frame();
        }
        ParticleSystem glow = Level1.spear.GetComponentInChildren<ParticleSystem>();
        Assert.True(glow.isPlaying);
        Host.Touches(Level1.Touch(TouchPhase.Ended, 1350, 300));
        Host.Frame();
        Assert.False(glow.isPlaying);
        Assert.Equal(65, Level1.player_hp.body_trs.eulerAngles.z, 2);
        Level1.player.SendMessage("LaunchSimpleSpear");
        Assert.NotNull(GameObject.Find("p_spear_10(Clone)"));
        Assert.Equal(2, Player_statistics.arrows_count);
    }

    [Fact]
    public void The_spawner_sends_one_archer_at_a_time_then_two_then_swordsmen_and_later_mages()
    {
        Level1.Build(data_path);
        Level1.player_hp.hp = 1e6f;
        EnemySpawner s = Level1.spawner;
        s.archer = s.archer_with_apple = s.archer_with_helmet = s.spearman = s.spearman_with_helmet = Host.Prefab("archer");
        s.swordsman = s.swordsman_with_shield = Host.Prefab("swordsman");
        s.mage = s.mage_wist_shield = s.mage_teleport = Host.Prefab("mage");
        foreach (GameObject p in new[] { s.archer, s.swordsman, s.mage })
            p.tag = "Enemy";
        int Count(string name) => GameObject.FindGameObjectsWithTag("Enemy").Count(g => g.name == name + "(Clone)");
        int Get(string field) => (int)typeof(EnemySpawner).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(s);
        Host.Run(0.1f);
        int two = Get("two_enemies_spawn_start_value");
        for (int kills = 0; Count("mage") == 0; kills++)
        {
            Assert.True(kills < 80);
            int spawned = Get("spawned_enemy_count");
            int before = Count("archer") + Count("mage");
            bool swordsmen = Count("swordsman") > 0;
            s.SpawnNextEnemy();
            Host.Run(3.1f);
            if (spawned < two)
                Assert.Equal(1, Count("archer") - before);
            if (spawned == two)
                Assert.Equal(2, Count("archer") - before);
            if (!swordsmen && Count("swordsman") > 0)
                Assert.True(Get("spawned_enemy_count") > Get("test"));
        }
        Assert.True(Count("swordsman") > 0);
        Assert.True(Get("spawned_enemy_count") > Get("mages_spawn_start_value"));
    }

    static E_hp Mage(bool shield)
    {
        GameObject go = Host.Prefab("mage", typeof(Animator), typeof(E_hp), typeof(E_dead), typeof(E_mageAttack));
        E_hp e = go.GetComponent<E_hp>();
        e.enemy_type = E_hp.types_of_enemies.mage;
        e.hp = 10;
        e.anim = go.GetComponent<Animator>();
        GameObject body = Level1.Part("body", go.transform, 0, 1.5f, 1.2f, 3, "Enemy");
        body.AddComponent<E_criticalPoint>().hp = e;
        e.body_trs = body.transform;
        E_dead dead = go.GetComponent<E_dead>();
        dead.body_rgd = body.GetComponent<Rigidbody2D>();
        dead.rgd_bodies = new[] { dead.body_rgd };
        dead.enemy_platform = Level1.Add<EnemyPlatform>("platform", go.transform);
        dead.enemy_platform.e_dead = dead;
        GameObject fireball = Host.Prefab("fireball", typeof(CircleCollider2D), typeof(Rigidbody2D));
        fireball.GetComponent<Rigidbody2D>().mass = 1.8f;
        fireball.GetComponent<CircleCollider2D>().isTrigger = true;
        Level1.Fill(fireball.AddComponent<FireballController>());
        E_mageAttack m = go.GetComponent<E_mageAttack>();
        m.fireball = fireball;
        m.fireball_spawn_point = body.transform;
        m.minShotDelay = m.maxShotDelay = 50;
        m.use_shield = shield;
        m.use_teleport = !shield;
        m.shield_life_time = 1;
        m.shield_reload_time = m.teleport_reload_time = 5;
        m.e_energy_shield = Level1.Fill(Level1.Add<E_EnergyShield>("shield", body.transform));
        m.e_energy_shield.hp = 3;
        m.e_energy_shield.transform.localScale = Vector3.zero;
        CircleCollider2D round = m.e_energy_shield.gameObject.AddComponent<CircleCollider2D>();
        round.radius = 2.5f;
        round.isTrigger = true;
        round.enabled = false;
        m.e_energy_shield.shield_coll = round;
        m.arrow_detector = Level1.Add<E_ArrowDetector>("detector", go.transform);
        m.arrow_detector.mage = m;
        m.arrow_detector.transform.localPosition = new Vector3(-4, 1.5f);
        BoxCollider2D zone = m.arrow_detector.gameObject.AddComponent<BoxCollider2D>();
        zone.size = new Vector2(4, 5);
        zone.isTrigger = true;
        Level1.Fill(m);
        return Level1.Spawn(go, 10, -4);
    }

    [Fact]
    public void Mages_shield_or_teleport_from_a_coming_spear_and_their_fireball_reaches_the_player()
    {
        Level1.Build(data_path);
        Host.Run(0.1f);
        E_hp guarded = Mage(true);
        Host.Run(0.1f);
        Player_statistics.headshots_in_row = 1;
        GameObject spear = Level1.Fly(Level1.spear_prefab, Level1.At(guarded, "body") - new Vector3(6, 0));
        Assert.False(spear);
        Assert.Equal(10, guarded.hp);
        Assert.Equal(2, guarded.GetComponent<E_mageAttack>().e_energy_shield.current_hp);
        Assert.Equal(0, Player_statistics.headshots_in_row);
        Assert.Contains("activate_shield", guarded.anim.triggers);

        E_hp jumper = Mage(false);
        Host.Run(0.1f);
        Level1.Fly(Level1.spear_prefab, Level1.At(jumper, "body") - new Vector3(6, 0));
        Assert.Equal(10, jumper.hp);
        Assert.NotEqual(-4, jumper.transform.position.y);
        Assert.NotNull(GameObject.Find("teleport_start_particles(Clone)"));

        jumper.SendMessage("Attack");
        Host.Run(2.5f);
        Assert.NotNull(GameObject.Find("explosion(Clone)"));
        Assert.Null(GameObject.Find("fireball(Clone)"));
    }

    [Fact]
    public void A_swordsman_walks_to_the_player_and_cuts_him_down_and_the_game_ends()
    {
        Level1.Build(data_path);
        Level1.spawner.archer = Host.Prefab("idle");
        Host.Run(0.1f);
        E_hp swordsman = Level1.Spawn(SingleGameHitsTests.Swordsman(), 30, -9.75f);
        Host.Run(12);
        Assert.Equal(Level1.player.transform.position.x + 3, swordsman.transform.position.x, 2);
        Assert.True(Level1.player_hp.isDead);
        Assert.True(Level1.game.isGameOver);
        Assert.Contains("run", swordsman.anim.triggers);
        Assert.True(swordsman.GetComponentInChildren<SwordController>().blood.enabled);
    }
}
