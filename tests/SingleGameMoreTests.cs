/*
 * Covers the spearman's throw loop, a flying enemy's fireballs, helmets that add coin, apple and
 * trajectory bonuses, and level layout: the player's start spot, a pit that removes corpses,
 * poison shells, and missiles that miss. Spearman builds a spearman prefab on Level1's Enemy.
 * Throws steps the game frame by frame and answers every new animator trigger with
 * LaunchSimpleSpear. It keeps the count already answered for each enemy in the static handled map,
 * which the spearman test clears before anything else. Apple makes a shootable bonus apple at (0,
 * 5).
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Level1;

public class SingleGameMoreTests : GameTest
{
    // A spearman prefab: body, a plain head, an arm holding a spear turned to the left.
    static GameObject Spearman()
    {
        E_hp e = Enemy("spearman", E_hp.types_of_enemies.spearman, typeof(EnemySpearmanAiming));
        EnemySpearmanAiming s = e.GetComponent<EnemySpearmanAiming>();
        s.body = e.body_trs;
        s.head = Obj("head", e.body_trs, 0, 2).transform;
        s.r_arm_part = Part("r_arm_part", e.transform, -1.5f, 2.5f).transform;
        s.spear = Part("spear", s.r_arm_part, 0, 0);
        // Turning the spear 180° points it left, toward the player, and the spear's own transform
        // is the rotate point.
        s.spear.transform.localRotation = Quaternion.Euler(0, 0, 180);
        s.rotate_point = s.spear.transform;
        // The thrown missile is a spear-type Missile tagged e_arrow with damage 10.
        s.bullet = Missile("e_spear", "e_arrow", 3.9f, 10, 0, true);
        s.anim = e.anim;
        s.spear_throw_anim = new AnimationClip();
        // Equal min and max delays fix the wait between throws at 2.5.
        s.minShotDelay = s.maxShotDelay = 2.5f;
        Fill(s);
        return e.gameObject;
    }

    /// <summary>
    /// For each enemy, how many of its animator triggers Throws has already answered. Because it is
    /// static, it persists across calls and tests until it is cleared.
    /// </summary>
    static readonly Dictionary<E_hp, int> handled = new Dictionary<E_hp, int>();

    // Runs the game, firing the throw's animation event after each "throw_spear"; returns the throws.
    static int Throws(E_hp s, float seconds)
    {
        // Starts from the count answered in earlier calls, so no trigger is answered twice. Time
        // is counted in 1/60 s steps, about 180 frames for 3 s. Every trigger added since the last
        // frame gets one LaunchSimpleSpear, whatever its name.
        handled.TryGetValue(s, out int before);
        int seen = before;
        for (float t = 0; t < seconds; t += 1 / 60f)
        {
            Host.Frame();
            for (; seen < s.anim.triggers.Count; seen++)
                s.SendMessage("LaunchSimpleSpear");
        }
        handled[s] = seen;
        // Returns only the triggers that are new in this call.
        return seen - before;
    }

    [Fact]
    public void A_spearman_throws_until_his_spear_reaches_the_player_and_stops_while_frozen_when_dead_or_when_the_player_dies()
    {
        handled.Clear();
        Build(data_path);
        spawner.archer = Host.Prefab("idle");
        player_hp.hp = 1000;
        Host.Run(0.1f);
        E_hp s = Spawn(Spearman(), 2, -9.74f);
        // Up to 20 windows of 3 s are allowed, each of which must bring at least one throw, until
        // the player's hp first drops. A thrown spear is then found stuck in the player.
        for (int i = 0; i < 20 && player_hp.hp == 1000; i++)
            Assert.True(Throws(s, 3) > 0);
        Assert.True(player_hp.hp < 1000);
        Assert.Contains(player.GetComponentsInChildren<ArrowControllerD>(), a => a.name == "e_spear(Clone)");

        // A 6 s freeze must give no throw in 5.5 s, and throwing must resume within the next 3.5
        // s.
        CurrentWeapon.instance.freezing_duration = 6;
        s.hp = 100;
        Fly(Missile("ice_spear", "Arrow", 4, 10, 2, true), At(s, "body"));
        Assert.Equal(E_hp.states.frozen, s.current_state);
        Assert.Equal(0, Throws(s, 5.5f));
        Assert.True(Throws(s, 3.5f) > 0);

        // At hp 5 the 10-damage spear kills. His spear drops off the arm, and no throws follow in
        // the next 3.5 s.
        s.hp = 5;
        Fly(spear_prefab, At(s, "body"));
        Assert.True(s.isDead);
        Assert.Equal(0, Throws(s, 0.5f));
        Assert.Null(s.GetComponent<EnemySpearmanAiming>().spear.transform.parent);
        Assert.Equal(0, Throws(s, 3));

        // Frozen for half a second while his first aim waits: one throw chain goes on, not two.
        E_hp other = Spawn(Spearman(), 6, -9.74f);
        // A 0.5 s freeze. At 2.5 s per throw, one chain fits 8 / 2.5 = 3.2, so at most 4 throws in
        // 8 s, and throwing still goes on afterwards.
        CurrentWeapon.instance.freezing_duration = 0.5f;
        other.hp = 100;
        Fly(Missile("ice_spear", "Arrow", 4, 10, 2, true), At(other, "body"));
        Assert.True(Throws(other, 8) <= 4);
        Assert.True(Throws(other, 3) > 0);
        // A head arrow deals 10 × 2 against hp 10, so the player dies. The first 3 s after that
        // are not checked, and the next 5 s must bring no throw.
        player_hp.hp = 10;
        Fly(arrow, At(player.transform, "head"), -30);
        Assert.True(player_hp.isDead);
        Throws(other, 3);
        Assert.Equal(0, Throws(other, 5));
    }

    [Fact]
    public void A_flying_enemy_comes_in_and_its_fireballs_reach_the_player_or_burst_on_a_spear()
    {
        Build(data_path);
        spawner.archer = Host.Prefab("idle");
        player_hp.hp = 1000;
        // A fireball prefab built like the mage's, with a trigger shell child whose Fireball_child
        // points back at the controller.
        GameObject fireball = Host.Prefab("fireball", typeof(CircleCollider2D), typeof(Rigidbody2D));
        fireball.GetComponent<Rigidbody2D>().mass = 1.8f;
        fireball.GetComponent<CircleCollider2D>().isTrigger = true;
        FireballController ball = Fill(fireball.AddComponent<FireballController>());
        Fireball_child shell = Add<Fireball_child>("shell", fireball.transform);
        shell.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
        shell.fireball_controller = ball;
        Host.Run(0.1f);

        // A kinematic fireball is held still at (0, 5) and shot. The spear and the fireball are
        // both gone, and the burst sits at x ≈ 0. The burst is destroyed so the later search finds
        // only the flyer's explosion.
        GameObject still = Object.Instantiate(fireball, new Vector3(0, 5), Quaternion.identity);
        still.GetComponent<Rigidbody2D>().isKinematic = true;
        Assert.False(Fly(spear_prefab, new Vector3(0, 5)));
        Assert.False(still);
        GameObject burst = GameObject.Find("explosion(Clone)");
        Assert.Equal(0, burst.transform.position.x, 1);
        Object.Destroy(burst);

        // The flyer starts at (20, 11), is given the fireball prefab, fires from its own
        // transform, and is activated only after those fields are set.
        GameObject flyer = Obj("FlyingEnemy", null, 20, 11, typeof(FlyingEnemy_1));
        FlyingEnemy_1 f = Fill(flyer.GetComponent<FlyingEnemy_1>());
        f.fireball = fireball;
        f.fireball_spawn_point = flyer.transform;
        flyer.SetActive(true);
        Host.Run(0.55f);
        // After 0.55 s it is still within half a unit of height 11 and has moved left of 18.5.
        Assert.InRange(flyer.transform.position.y, 10.5f, 11.5f);
        Assert.InRange(flyer.transform.position.x, -0.5f, 18.5f);
        // Up to 40 runs of 0.5 s (20 s) are allowed for the first explosion, which must land
        // within 2 units of the player's x.
        for (int i = 0; i < 40 && GameObject.Find("explosion(Clone)") == null; i++)
            Host.Run(0.5f);
        float x = player.transform.position.x;
        Assert.InRange(GameObject.Find("explosion(Clone)").transform.position.x, x - 2, x + 2);
        Assert.Contains(Host.played_clips, c => c.name == "lunching_fireball_sound");
    }

    /// <summary>
    /// Steps one frame after activation, so the sprite the caller reads is the one present after
    /// that frame.
    /// </summary>
    static GameObject Apple()
    {
        GameObject apple = Obj("apple", null, 0, 5, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(BonusHP));
        Fill(apple.GetComponent<BonusHP>());
        apple.SetActive(true);
        Host.Frame();
        return apple;
    }

    [Theory]
    [InlineData(16)]
    [InlineData(32)]
    [InlineData(33)]
    [InlineData(35)]
    public void Helmet_bonuses_for_coins_apples_and_trajectory_last_until_the_helmet_is_knocked_off(int id)
    {
        // Each helmet is set up like helmet 10: registered before Build, worn 0.6 above the head,
        // and knocked off by one arrow. The asserts tie id 16 to gold, 32 and 33 to trajectories
        // of 15 and 11 points, and 35 to 50 extra coins and new_year sprites.
        PlayerInventory.current_helmet_id = id;
        GameObject helmet = Host.Prefab("Helmet_" + id, typeof(Rigidbody2D), typeof(BoxCollider2D));
        helmet.transform.position = new Vector3(0, 0.6f);
        helmet.tag = "helmet";
        helmet.GetComponent<Rigidbody2D>().isKinematic = true;
        Fill(helmet.AddComponent<HelmetController>()).helmet_hp = 1;
        Host.SetResource("Prefabs/Helmets/Helmet_" + id, helmet);
        Build(data_path);
        Host.Run(0.1f);
        int gold = id == 16 ? 1 : 0, new_year = id == 35 ? 50 : 0;
        AimTips tips = AimTips.instance;
        Assert.Equal(id == 32 || id == 33, tips.show_trajectory);
        if (tips.show_trajectory)
            Assert.Equal(id == 32 ? 15 : 11, tips.trajectoryPoints.Count);

        Fly(spear_prefab, At(Enemies()[0], "body"));
        Assert.Equal("" + (1 + gold), inventory.money_count_text.text);
        GameObject apple = Apple();
        string sprite = apple.GetComponent<SpriteRenderer>().sprite?.name;
        Assert.True(id == 16 ? sprite == "golden_apple_spr" : id == 35 ? sprite.StartsWith("new_year_spr_") : sprite == null);
        Fly(spear_prefab, new Vector3(0, 5));
        Assert.False(apple);
        // Coins with the helmet on are the kill's 1 plus 1 for gold, and the apple's 5 plus 10
        // more for gold, plus 50 for id 35. So id 16 gives 1 + 1 + 5 + 10 = 17, id 35 gives 1 + 5
        // + 50 = 56, and ids 32 and 33 give 6.
        int coins = 1 + gold + 5 + 10 * gold + new_year;
        Assert.Equal("" + coins, inventory.money_count_text.text);

        HelmetController worn = player.GetComponentInChildren<HelmetController>();
        // With the helmet off, the trajectory aid is hidden and back to 7 points, and the gold
        // bonus stops. Id 35 still gets its apple sprite and its 50.
        Fly(arrow, worn.transform.position, -30);
        Assert.Null(worn.transform.parent);
        Assert.False(tips.show_trajectory);
        Assert.Equal(7, tips.numOfTrajectoryPoints);
        Fly(spear_prefab, At(Spawn(archer, 5, -9.74f), "body"));
        apple = Apple();
        Assert.Equal(id == 35, apple.GetComponent<SpriteRenderer>().sprite != null);
        Fly(spear_prefab, new Vector3(0, 5));
        // For id 16 this is 17 + 1 + 5 = 23, and for id 35 it is 56 + 1 + 5 + 50 = 112.
        Assert.Equal("" + (coins + 1 + 5 + new_year), inventory.money_count_text.text);
        // The knocked-off helmet is destroyed within 3 s.
        Host.Run(3);
        Assert.False(worn);
    }

    [Fact]
    public void The_player_stands_at_the_left_edge_a_corpse_over_the_pit_goes_at_once_and_poison_shells_spread()
    {
        Build(data_path);
        // Every archer spawn becomes one whose body carries an EnemyDestroyer tied to its
        // platform. A 400-wide EnemyDestroyer trigger lies at y -14.
        GameObject over_pit = Archer("archer_over_pit");
        EnemyDestroyer pit = Child(over_pit.transform, "body").gameObject.AddComponent<EnemyDestroyer>();
        pit.enemy_platform = over_pit.GetComponent<E_dead>().enemy_platform;
        spawner.archer = over_pit;
        Zone("EnemyDestroyer", null, 0, -14, 400, 2).gameObject.SetActive(true);
        player_hp.hp = 1000;
        Host.Run(0.1f);
        // 12 is the camera's orthographic half-height from Build. Times 16/9 it is the half-width
        // of a 16:9 view, 21.33, so the player stands 9.7 units in from the left edge, at about
        // -11.63.
        Assert.Equal(-12 * 16 / 9f + 9.7f, player.transform.position.x, 3);
        Assert.Equal(-9.74f, player.transform.position.y, 3);

        E_hp first = Enemies()[0];
        // The dead archer is gone within 2.5 s, and the one enemy left is the next spawn.
        Fly(spear_prefab, At(first, "body"));
        Assert.True(first.isDead);
        Host.Run(2.5f);
        Assert.False(first);
        Assert.Single(Enemies());

        // The shell prefab is a 0.2-radius trigger tagged shell with PoisonedShell. poison_bullets
        // launches it and replaces the placeholder that Fill gave Effects.
        GameObject shell = Host.Prefab("shell", typeof(Rigidbody2D), typeof(CircleCollider2D));
        shell.tag = "shell";
        shell.GetComponent<CircleCollider2D>().isTrigger = true;
        shell.GetComponent<CircleCollider2D>().radius = 0.2f;
        Fill(shell.AddComponent<PoisonedShell>());
        GameObject bullets = Host.Prefab("poison_bullets");
        bullets.AddComponent<PoisonBullets>().poison_shell = shell.GetComponent<Rigidbody2D>();
        Effects.instance.poison_bullets = bullets;
        E_hp victim = Spawn(Spearman(), 4, -9.74f);
        // A spearman at hp 15 takes the spear's 10, and poison does the rest. Up to 200 frames
        // wait for the death, and one more frame lets the shells appear: 3 of them, all moving up.
        // The poison_bullets clone is gone 4 s later.
        victim.hp = 15;
        Fly(Missile("poison_spear", "Arrow", 4, 10, 3, true), At(victim, "body"));
        for (int i = 0; i < 200 && !victim.isDead; i++)
            Host.Frame();
        Host.Frame();
        GameObject[] shells = GameObject.FindGameObjectsWithTag("shell");
        Assert.Equal(3, shells.Length);
        Assert.All(shells, s => Assert.True(s.GetComponent<Rigidbody2D>().velocity.y > 0));
        Host.Run(4);
        Assert.Null(GameObject.Find("poison_bullets(Clone)"));

        E_hp target = Spawn(archer, 10, -9.74f);
        // One shell is dropped 1 unit above each head. The shell above the player neither poisons
        // him nor is used up, while the shell above the enemy is destroyed, poisons it and leaves
        // a poison_explosion.
        GameObject on_player = Object.Instantiate(shell, At(player.transform, "head") + Vector3.up, Quaternion.identity);
        GameObject on_enemy = Object.Instantiate(shell, At(target, "head") + Vector3.up, Quaternion.identity);
        Host.Run(0.6f);
        Assert.Equal(PlayerHPD.states.normal, player_hp.current_state);
        Assert.True(on_player);
        Assert.False(on_enemy);
        Assert.Equal(E_hp.states.poisoned, target.current_state);
        Assert.NotNull(GameObject.Find("poison_explosion(Clone)"));

        // A missed enemy arrow falls into the ObjectDestroyer; a spear through a BonusBox flies on.
        Assert.False(Fly(arrow, new Vector3(0, -40), -30));
        // The spear passes through the BonusBox trigger at (-5, -8) and is not parented to it.
        Zone("BonusBox", null, -5, -8, 1, 1).gameObject.AddComponent<BonusBox>().gameObject.SetActive(true);
        Assert.Null(Fly(spear_prefab, new Vector3(-5, -8)).transform.parent);
    }
}
