/*
 * Checks how hits on enemies are scored and resolved: headshot streaks and their coin pay, ice
 * freezing and shattering, fire, poison, blasts and instant kills, a swordsman's attack rhythm,
 * and helmets and shields that soak up spears. Swordsman builds a swordsman prefab on Level1's
 * Enemy, with an optional shield whose tag picks its kind, and its parameterless public overload
 * lets other test classes spawn a shieldless one. Each test calls Build, fires missiles with Fly,
 * and after each flight reads hp, states, animator triggers, the coin text or Player_statistics.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Level1;

public class SingleGameHitsTests : GameTest
{
    /// <summary>
    /// The sword is a kinematic trigger 2.5 units left of the body, on the player's side, and its
    /// collider starts disabled. Both arm fields point at the body's own rigidbody.
    /// </summary>
    static GameObject Swordsman(string shield_tag, float shield_hp)
    {
        E_hp e = Enemy("swordsman", E_hp.types_of_enemies.swordsman, typeof(SwordsmanMove));
        SwordsmanMove move = e.GetComponent<SwordsmanMove>();
        move.L_arm_part = move.R_arm_part = e.body_trs.GetComponent<Rigidbody2D>();
        move.walk_speed = 1;
        move.run_speed = 4;
        Fill(move);
        GameObject sword = Obj("sword", e.body_trs, -2.5f, 0, typeof(Rigidbody2D), typeof(CapsuleCollider2D), typeof(SpriteRenderer), typeof(SwordController));
        move.sword_rgb = sword.GetComponent<Rigidbody2D>();
        move.sword_rgb.isKinematic = true;
        move.sword_capsule_coll_2d = sword.GetComponent<CapsuleCollider2D>();
        move.sword_capsule_coll_2d.isTrigger = true;
        move.sword_capsule_coll_2d.enabled = false;
        SwordController blade = sword.GetComponent<SwordController>();
        blade.swordRigidbody = move.sword_rgb;
        blade.point = Obj("point", sword.transform, -1, 0).transform;
        // The sword's sprite renderer is used as the blood mark. It starts hidden, and a kill by
        // the sword is expected to show it.
        blade.blood = sword.GetComponent<SpriteRenderer>();
        blade.blood.enabled = false;
        Fill(blade);
        // Given a tag, a shield part 0.4 by 2.5 is placed 1 unit in front of the body with
        // shield_hp. The tests pass "shield" for one that breaks and burns, and
        // "shield_indestructible" for one that holds.
        if (shield_tag != null)
        {
            GameObject shield = Part("shield", e.body_trs, -1, 0, 0.4f, 2.5f, shield_tag);
            Shield s = shield.AddComponent<Shield>();
            s.hp = shield_hp;
            s.swordsman_script = move;
            Fill(s);
            move.with_shield = true;
            move.shield_rgb = shield.GetComponent<Rigidbody2D>();
        }
        return e.gameObject;
    }

    public static GameObject Swordsman() { return Swordsman(null, 0); }

    [Fact]
    public void Headshot_streaks_multiply_coins_until_a_body_hit_or_a_miss_and_ice_headshots_pay()
    {
        // The coin text shows only this game's earnings. The 19 saved coins are joined with them
        // when the game ends.
        PlayerInventory.money_count = 19;
        Build(data_path);
        Host.Run(0.1f);
        GameObject ice = Missile("ice_spear", "Arrow", 4, 10, 2, true);
        E_hp first = Enemies()[0];
        // Coins as traced through the text: the first headshot pays 4, the second in a row 6 (10),
        // a body hit 1 and ends the streak (11), and a new first headshot 4 again (15). The
        // headshots_0 and headshots_1 clones follow Fill's name_i naming for GameObject arrays.
        Fly(spear_prefab, At(first, "head"));
        Assert.True(first.isDead);
        Assert.Equal(1, Player_statistics.headshots_in_row);
        Assert.Equal("4", inventory.money_count_text.text);
        Assert.NotNull(GameObject.Find("headshots_0(Clone)"));
        Fly(spear_prefab, At(Spawn(archer, 5, -9.74f), "head"));
        Assert.Equal("10", inventory.money_count_text.text);
        Assert.NotNull(GameObject.Find("headshots_1(Clone)"));
        Fly(spear_prefab, At(Spawn(archer, 8, -9.74f), "body"));
        Assert.Equal(0, Player_statistics.headshots_in_row);
        Assert.Equal("11", inventory.money_count_text.text);
        Fly(spear_prefab, At(Spawn(archer, 11, -9.74f), "head"));
        Assert.Equal("15", inventory.money_count_text.text);
        // A spear aimed at y -40 falls into the ObjectDestroyer zone that Build puts there. This
        // counts as a miss and resets the streak.
        Fly(spear_prefab, new Vector3(0, -40));
        Assert.Equal(0, Player_statistics.headshots_in_row);
        Assert.Equal(2, Player_statistics.total_headshots_combo);
        Assert.Equal(3, Player_statistics.headshots_count);

        // An ice hit that would kill freezes first; the next hit, here on the head, shatters.
        E_hp frozen = Spawn(archer, 14, -9.74f);
        // A body hit of 10 on the archer's 10 hp would kill, so the ice spear freezes it instead.
        // Its aim stops, and its first body sprite becomes ice_body_sprites_0, the first of Fill's
        // 15 ice sprites.
        Fly(ice, At(frozen, "body"));
        Assert.False(frozen.isDead);
        Assert.Equal(E_hp.states.frozen, frozen.current_state);
        Assert.True(frozen.GetComponent<EnemyAimingD>().is_frozen);
        Assert.Equal("ice_body_sprites_0", frozen.body_sprites[0].sprite.name);
        // The head hit that shatters the frozen archer pays another 4 (19) and disables its head
        // hinge joint.
        Fly(spear_prefab, At(frozen, "head"));
        Assert.True(frozen.isDead);
        Assert.False(frozen.GetComponent<E_dead>().hinge_joins[0].enabled);
        Assert.Equal("19", inventory.money_count_text.text);

        // An enemy arrow in the head ends the game; the 19 coins earned join the 19 saved.
        Fly(arrow, At(player.transform, "head"), -30);
        // The head takes 10 × 2 = 20, the player's whole hp from Build. The 5 kills are the first
        // archer and the ones at x 5, 8, 11 and 14.
        Host.Run(1.5f);
        Assert.True(game.isGameOver);
        Assert.Equal(38, PlayerPrefs.GetInt("money_count"));
        Assert.Equal(5, PlayerPrefs.GetInt("total_kills"));
    }

    [Fact]
    public void Fire_and_poison_kill_over_time_an_explosion_blasts_the_enemy_and_an_instant_kill_flies_on()
    {
        // At 1000 hp the player outlives everything this test fires.
        Build(data_path);
        player_hp.hp = 1000;
        Host.Run(0.1f);
        E_hp burnt = Spawn(archer, 4, -9.74f);
        E_hp poisoned = Spawn(archer, 8, -9.74f);
        // Both archers are at hp 15, which survives a 10-damage hit. Only the burn or poison that
        // follows, at Build's 5 per second, can finish them, and the 1.5 s run is long enough for
        // both.
        burnt.hp = poisoned.hp = 15;
        GameObject fire = Fly(Missile("fire_spear", "Arrow", 4, 10, 1, true), At(burnt, "body"));
        Fly(Missile("poison_spear", "Arrow", 4, 10, 3, true), At(poisoned, "body"));
        Assert.Equal(E_hp.states.on_fire, burnt.current_state);
        Assert.Equal(1, fire.GetComponent<ArrowControllerD>().particle_on_arrow.play_count);
        Assert.Equal(E_hp.states.poisoned, poisoned.current_state);
        Assert.NotNull(Child(poisoned, "poison_effect(Clone)"));
        Assert.False(burnt.isDead || poisoned.isDead);
        Host.Run(1.5f);
        Assert.True(burnt.isDead && poisoned.isDead);
        Assert.NotNull(Child(burnt, "fire(Clone)"));
        Assert.NotNull(GameObject.Find("poison_dead(Clone)"));
        Assert.NotNull(GameObject.Find("poison_bullets(Clone)"));

        // Fire thaws a frozen enemy before it burns.
        E_hp thawed = Spawn(archer, 16, -9.74f);
        // At hp 100 the thawed archer survives both hits. After ice and then fire, its animator
        // runs again and its aim is no longer frozen.
        thawed.hp = 100;
        Fly(Missile("ice_spear", "Arrow", 4, 10, 2, true), At(thawed, "body"));
        Fly(Missile("fire_spear", "Arrow", 4, 10, 1, true), At(thawed, "body"));
        Assert.Equal(E_hp.states.on_fire, thawed.current_state);
        Assert.True(thawed.anim.enabled && !thawed.GetComponent<EnemyAimingD>().is_frozen);

        // With the streak at 1, the kill by the bomb's blast must leave it at 0.
        Player_statistics.headshots_in_row = 1;
        E_hp target = Spawn(archer, 12, -9.74f);
        GameObject bomb_prefab = Missile("bomb", "Arrow", 4, 10, 4, true);
        // The bomb's explosion is Fill's placeholder, given a trigger collider and an Explosion
        // component. The bomb itself is destroyed on impact, and the blast kills the target within
        // 0.1 s.
        GameObject blast = bomb_prefab.GetComponent<ArrowControllerD>().explosion;
        blast.AddComponent<CircleCollider2D>().isTrigger = true;
        blast.AddComponent<Explosion>();
        GameObject bomb = Fly(bomb_prefab, At(target, "body"));
        Assert.False(bomb);
        Assert.NotNull(GameObject.Find("explosion(Clone)"));
        Host.Run(0.1f);
        Assert.True(target.isDead);
        Assert.Equal(0, Player_statistics.headshots_in_row);

        // The target is already dead from the blast. With its hp set back to 100, the killer
        // missile leaves it dead and is not parented to it.
        target.hp = 100;
        GameObject killer = Fly(Missile("killer", "Arrow", 4, 10, 6, true), At(target, "body"));
        Assert.True(target.isDead);
        Assert.Null(killer.transform.parent);
    }

    [Fact]
    public void A_swordsman_out_of_reach_attacks_once_a_second_through_a_broken_shield_and_none_while_frozen()
    {
        Build(data_path);
        // Archer spawns become a plain idle prefab, so only the swordsman acts.
        spawner.archer = Host.Prefab("idle");
        Host.Run(0.1f);
        // The swordsman is spawned 8 units right with a 30-hp wooden shield. Moving the sword to
        // local (4, 0) puts it on the side away from the player, so no cut lands, and only attack
        // triggers are counted.
        E_hp swordsman = Spawn(Swordsman("shield", 30), player.transform.position.x + 8, -9.75f);
        swordsman.GetComponentInChildren<SwordController>().transform.localPosition = new Vector3(4, 0, 0);
        // Counts the animator triggers starting with "attack" that are added during a run of the
        // given length.
        System.Func<float, int> attacks = seconds =>
        {
            int before = swordsman.anim.triggers.Count(t => t.StartsWith("attack"));
            Host.Run(seconds);
            return swordsman.anim.triggers.Count(t => t.StartsWith("attack")) - before;
        };
        // After 6 s the shield is broken. About one attack a second is then expected, which the
        // test checks as 3 to 5 in 4 s.
        Host.Run(6);
        swordsman.GetComponent<SwordsmanMove>().BreakShield();
        Assert.InRange(attacks(4), 3, 5);
        // Build's freezing_duration is 2 s, so there must be no attacks in the first 1.9 s. A
        // further 0.2 s passes the thaw before 2 to 4 attacks are expected in 3 s.
        swordsman.InstantlyFreezeEnemy();
        Assert.Equal(0, attacks(1.9f));
        Host.Run(0.2f);
        Assert.InRange(attacks(3), 2, 4);
        Assert.False(player_hp.isDead);
    }

    [Fact]
    public void Helmets_take_hits_then_fall_wooden_shields_stop_spears_break_and_burn_metal_shields_hold()
    {
        Build(data_path);
        player_hp.hp = 1000;
        // The archer's head carries a 1.4 by 0.8 part tagged helmet with helmet_hp 2, and E_dead
        // is also given the helmet.
        GameObject helmeted = Archer("archer_with_helmet");
        GameObject helmet = Part("helmet", Child(helmeted.transform, "head"), -0.2f, 0.2f, 1.4f, 0.8f, "helmet");
        HelmetController h = helmet.AddComponent<HelmetController>();
        h.helmet_hp = 2;
        Fill(h);
        helmeted.GetComponent<E_dead>().helmet = h;
        Host.Run(0.1f);
        E_hp archer = Spawn(helmeted, 4, -9.74f);
        HelmetController worn = archer.GetComponentInChildren<HelmetController>();
        // The first head hit takes the helmet to 1, and the second knocks it loose. The archer
        // keeps 10 hp both times.
        Fly(spear_prefab, At(archer, "head"));
        Assert.Equal(1, worn.helmet_hp);
        Assert.Equal(10, archer.hp);
        Fly(spear_prefab, At(archer, "head"));
        Assert.Null(worn.transform.parent);
        Assert.Equal(10, archer.hp);

        // One prefab with a 30-hp wooden shield is used for two spawns.
        GameObject wooden = Swordsman("shield", 30);
        E_hp swordsman = Spawn(wooden, 8, -9.75f);
        Shield shield = swordsman.GetComponentInChildren<Shield>();
        // The first spear sticks in the shield and leaves it at hp 10. The second breaks it, which
        // leaves a part_1 clone from Fill's array naming and a break_shield trigger, and the
        // swordsman is then dead.
        GameObject stuck = Fly(spear_prefab, At(swordsman, "shield"));
        Assert.Equal(10, shield.hp);
        Assert.Equal(shield.transform, stuck.transform.parent);
        Fly(spear_prefab, At(swordsman, "shield"));
        Assert.False(shield.gameObject.activeSelf);
        Assert.NotNull(GameObject.Find("part_1(Clone)"));
        Assert.True(swordsman.isDead);
        Assert.Contains("break_shield", swordsman.anim.triggers);

        E_hp burning = Spawn(wooden, 12, -9.75f);
        Shield burnt = burning.GetComponentInChildren<Shield>();
        // A fire spear keeps the wooden shield up at first, then burns it away within 2 s and
        // leaves small_fire. Half a second later the swordsman has a run trigger.
        Fly(Missile("fire_spear", "Arrow", 4, 10, 1, true), At(burning, "shield"));
        Assert.True(burnt.gameObject.activeSelf);
        Host.Run(2);
        Assert.False(burnt.gameObject.activeSelf);
        Assert.NotNull(GameObject.Find("small_fire(Clone)"));
        Host.Run(0.5f);
        Assert.Contains("run", burning.anim.triggers);

        // With the indestructible tag and 1000 hp, a spear at the body is stopped by the shield.
        // Neither hp changes, the spear is not stuck, and a clip named metal_impact_sounds is
        // played, the name that Clips gives a filled clip array field.
        E_hp guarded = Spawn(Swordsman("shield_indestructible", 1000), 16, -9.75f);
        GameObject blocked = Fly(spear_prefab, At(guarded, "body"));
        Assert.Equal(10, guarded.hp);
        Assert.Equal(1000, guarded.GetComponentInChildren<Shield>().hp);
        Assert.Null(blocked.transform.parent);
        Assert.Contains(Host.played_clips, c => c.name == "metal_impact_sounds");
    }
}
