// The main menu's duel (ME_*).
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuDuelTests : GameTest
{
    /// <summary>
    /// The arrow prefab and the first enemy placed on each side of the duel.
    /// </summary>
    GameObject bullet;
    ME_HP left, right;
    /// <summary>
    /// Separate clips let Host.played_clips tell a wound from a death.
    /// </summary>
    AudioClip hit_clip = new AudioClip(), dead_clip = new AudioClip();

    static GameObject Obj(string name, Transform parent, float x, float y, params System.Type[] types)
    {
        GameObject go = Scenes.Obj(name, parent, types);
        // The position is local, so children sit relative to their parent.
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    // A box collider of w by h; a root is switched on.
    static GameObject Box(GameObject go, float w, float h, bool trigger, string tag = "Untagged")
    {
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        box.isTrigger = trigger;
        go.tag = tag;
        if (go.transform.parent == null)
            go.SetActive(true);
        return go;
    }

    // A menu enemy's prefab: the body that takes hits, arms, bow and arrow.
    GameObject Enemy(bool is_left, GameObject blood)
    {
        // The sign mirrors every x: the left enemy's bow is at +1.5, its arrow at +3 and its
        // target at +15, and the right enemy's are negated.
        float s = is_left ? 1 : -1;
        GameObject e = Host.Prefab("Enemy", typeof(ME_Aiming), typeof(ME_HP));
        e.tag = "Respawn";
        // The body is a solid 2 by 4 box tagged Enemy. A hit on it costs 100 hp, so the 150 set in
        // the wound test drops to 50.
        GameObject body = Box(Obj("body", e.transform, 0, 0, typeof(Rigidbody2D), typeof(ME_CriticalPoint), typeof(ME_Enemy_Destroyer)), 2, 4, false, "Enemy");
        ME_CriticalPoint part = body.GetComponent<ME_CriticalPoint>();
        part.damage = 100;
        part.sound_type = 2;
        part.blood_particle = blood;
        ME_Aiming a = e.GetComponent<ME_Aiming>();
        a.head = Obj("head", body.transform, 0, 2.5f).transform;
        a.R_arm = Obj("R_arm", body.transform, 0, 1).transform;
        a.R_arm_part = Obj("R_arm_part", a.R_arm, 0, -0.76f, typeof(Rigidbody2D), typeof(HingeJoint2D), typeof(SpriteRenderer)).transform;
        // The hinge stays off until death; after death the test expects it on.
        a.R_arm_part.GetComponent<HingeJoint2D>().enabled = false;
        a.R_arm_spr_rnd = a.R_arm_part.GetComponent<SpriteRenderer>();
        a.L_arm = Obj("L_arm", body.transform, 0, 1).transform;
        a.L_arm_part = Obj("L_arm_part", a.L_arm, 0, -0.76f, typeof(Rigidbody2D)).transform;
        a.bow = Obj("bow", e.transform, 1.5f * s, 1, typeof(Rigidbody2D), typeof(LineRenderer)).transform;
        a.bowstring = a.bow.GetComponent<LineRenderer>();
        a.bowstring.positionCount = 3;
        a.bow_point = Obj("bow_point", a.bow, 0, 0).transform;
        a.arrow = Obj("arrow", e.transform, 3 * s, 1, typeof(Rigidbody2D));
        a.bullet = bullet;
        a.target_x = 15 * s;
        a.target_y = -10.75f;
        a.is_left_enemy = is_left;
        a.lunching_arrow_sound = new[] { new AudioClip() };
        // Every rigidbody in the prefab starts kinematic, so the parts stay put until a death
        // makes the bow dynamic.
        foreach (Rigidbody2D r in e.GetComponentsInChildren<Rigidbody2D>())
            r.isKinematic = true;
        ME_HP hp = part.hp = e.GetComponent<ME_HP>();
        hp.hp = 100;
        hp.enemy_aiming = a;
        hp.body_rgd = body.GetComponent<Rigidbody2D>();
        hp.impact_sounds = new[] { hit_clip };
        hp.dead_sounds = new[] { dead_clip };
        return e;
    }

    // The menu's duel: the spawner with both prefabs, an enemy on each side, the ground.
    void Duel()
    {
        bullet = Host.Prefab("Bullet", typeof(Rigidbody2D), typeof(ME_Arrow));
        ME_Arrow arrow = bullet.GetComponent<ME_Arrow>();
        arrow.bulletRigidbody = bullet.GetComponent<Rigidbody2D>();
        // The arrow follows its trajectory, so its rotation tracks its velocity: flying straight
        // down gives -90.
        arrow.bulletRigidbody.mass = 3.9f;
        arrow.isFollowTrajectory = true;
        // The thin trigger tagged Arrow is what the tag searches find; the Rigidbody2D sits on its
        // parent.
        Box(Obj("Arrow", bullet.transform, 0, 0), 1, 0.1f, true, "Arrow");
        arrow.blade = Obj("blade", bullet.transform, 0.5f, 0, typeof(SpriteRenderer)).transform;
        arrow.blade_spr_rnd = arrow.blade.GetComponent<SpriteRenderer>();
        arrow.point = Obj("point", bullet.transform, 0.8f, 0).transform;
        arrow.mini_explosion = Host.Prefab("explosion");
        GameObject blood = Host.Prefab("blood");
        ME_Spawner spawner = Scenes.Obj("Spawner", null, typeof(ME_Spawner)).GetComponent<ME_Spawner>();
        spawner.enemies = new[] { Enemy(true, blood), Enemy(false, blood) };
        spawner.gameObject.SetActive(true);
        // Enemies stand at x ±18, y -9.75. The body's bottom is at -11.75, just above the ground's
        // top at -12.3 + 0.5 = -11.8.
        left = Object.Instantiate(spawner.enemies[0], new Vector3(-18, -9.75f, 0), Quaternion.identity).GetComponent<ME_HP>();
        right = Object.Instantiate(spawner.enemies[1], new Vector3(18, -9.75f, 0), Quaternion.identity).GetComponent<ME_HP>();
        Box(Obj("Ground", null, 0, -12.3f), 80, 1, false, "Ground");
    }

    static int EnemiesAt(float x)
    {
        // Exact equality works because the spawner puts a replacement at the same x as the enemy
        // it replaces.
        return GameObject.FindGameObjectsWithTag("Respawn").Count(g => g.transform.position.x == x);
    }

    ME_Arrow Shoot(float x, float y, float vx, float vy)
    {
        ME_Arrow a = Object.Instantiate(bullet, new Vector3(x, y, 0), Quaternion.identity).GetComponent<ME_Arrow>();
        a.bulletRigidbody.velocity = new Vector2(vx, vy);
        return a;
    }

    [Fact]
    public void Enemies_shoot_until_one_dies_and_it_is_replaced_two_seconds_later_at_its_side()
    {
        Duel();
        // The 3600-frame cap ends the loop even if neither enemy dies.
        for (int i = 0; i < 3600 && left.hp > 0 && right.hp > 0; i++)
            Host.Frame();
        ME_HP dead = left.hp <= 0 ? left : right;
        Assert.True(dead.hp <= 0);
        float x = dead == left ? -18 : 18;
        // The replacement appears between 1.9 and 2.1 s after the death, and the corpse is gone by
        // 4.1 s.
        Host.Run(1.9f);
        Assert.Equal(1, EnemiesAt(x));
        Host.Run(0.2f);
        Assert.Equal(2, EnemiesAt(x));
        Host.Run(2);
        Assert.True(dead == null);
        Assert.Equal(1, EnemiesAt(x));
    }

    [Fact]
    public void Each_enemy_waits_then_shoots_up_toward_the_other_again_and_again()
    {
        Duel();
        Host.Run(1);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Arrow"));
        var seen = new System.Collections.Generic.HashSet<GameObject>();
        int[] shots = new int[2];
        for (int i = 0; i < 480; i++)
        {
            Host.Frame();
            // seen.Add filters out arrows already counted, so each shot is counted once, in the
            // frame it first appears.
            foreach (GameObject shaft in GameObject.FindGameObjectsWithTag("Arrow").Where(seen.Add))
            {
                Rigidbody2D r = shaft.transform.parent.GetComponent<Rigidbody2D>();
                // Each new shot rises and moves toward the centre: x and vx have opposite signs.
                Assert.True(r.velocity.y > 0 && r.position.x * r.velocity.x < 0);
                shots[r.position.x < 0 ? 0 : 1]++;
            }
        }
        Assert.True(shots.Min() >= 2);
    }

    [Fact]
    public void Arrow_follows_its_flight_sticks_in_ground_glances_off_a_helmet_and_wounds_a_part()
    {
        Duel();
        // A shot straight down from y -10 turns to -90, then sticks in the ground. Physics and its
        // collider are switched off, and the blade is drawn behind at order -2.
        ME_Arrow down = Shoot(0, -10, 0, -10);
        Host.Run(0.1f);
        Assert.Equal(-90, down.bulletRigidbody.rotation, 1);
        Host.Run(0.3f);
        Assert.False(down.bulletRigidbody.simulated || down.GetComponentInChildren<Collider2D>().enabled);
        Assert.Equal(-2, down.blade_spr_rnd.sortingOrder);

        // An untagged solid box in the flight path: the arrow glances off, still simulated but
        // with its collider off.
        Box(Obj("Helmet", null, 0, 0), 1, 1, false);
        ME_Arrow glance = Shoot(-3, 0, 10, 0);
        Host.Run(0.3f);
        Assert.True(glance.bulletRigidbody.simulated && !glance.GetComponentInChildren<Collider2D>().enabled);

        GlobalVariables.sound = true;
        right.hp = 150;
        // A shot from x 13 moving right meets the right body, which spans x 17 to 19. It becomes
        // the body's child, takes 150 hp down to 50, plays the hit clip, and leaves blood as the
        // body's last child.
        ME_Arrow hit = Shoot(13, -9, 10, 0);
        Host.Run(0.5f);
        Transform body = right.transform.GetChild(0);
        Assert.Same(body, hit.transform.parent);
        Assert.Equal(50, right.hp);
        Assert.Contains(hit_clip, Host.played_clips);
        Assert.Equal("blood(Clone)", body.GetChild(body.childCount - 1).name);
        // By now the last arrow was fired 5.2 s ago, and all three are destroyed.
        Host.Run(4.7f);
        Assert.True(down == null && glance == null && hit == null);
    }

    [Fact]
    public void A_dead_enemy_drops_its_bow_shoots_no_more_sounds_with_sound_on_and_is_replaced_once()
    {
        Duel();
        // The left enemy dies while sound is still off. The right one then takes 60 three times,
        // and only the single death clip plays.
        left.TakeDamage(100);
        GlobalVariables.sound = true;
        ME_Aiming a = right.enemy_aiming;
        right.TakeDamage(60);
        // At the moment of death the bow is still attached; it is released 0.3 s later with the
        // arrow, turns dynamic, and the arm's hinge switches on.
        Assert.Same(right.transform, a.bow.parent);
        right.TakeDamage(60);
        right.TakeDamage(60);
        Assert.Equal(new[] { dead_clip }, Host.played_clips);
        Host.Run(0.3f);
        Assert.True(a.bow.parent == null && a.arrow.transform.parent == null);
        Assert.True(!a.bow.GetComponent<Rigidbody2D>().isKinematic && a.R_arm_part.GetComponent<HingeJoint2D>().enabled);

        // Under the ground: the destroyers of enemies and of arrows and ground pieces.
        Box(Obj("EnemyDestroyer", null, 0, -20), 80, 1, true);
        // ME_Destroyer removes arrows and Ground-tagged pieces falling into this trigger; the rock
        // and the shot below the ground test both.
        Box(Obj("Destroyer", null, 0, -25, typeof(ME_Destroyer)), 80, 1, true);
        GameObject rock = Box(Obj("rock", null, -5, -22, typeof(Rigidbody2D)), 1, 1, false, "Ground");
        ME_Arrow shot = Shoot(5, -22, 0, -10);
        Host.Run(1.2f);
        Assert.True(right == null && left == null && shot == null && rock == null);
        // About 3.6 s after the deaths, each side has exactly one replacement again.
        Host.Run(2.4f);
        Assert.True(EnemiesAt(18) == 1 && EnemiesAt(-18) == 1);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Arrow"));

        // The menu is left within two seconds of a death: the spawner is gone, and no archer follows.
        GameObject.FindGameObjectsWithTag("Respawn")[0].GetComponent<ME_HP>().TakeDamage(100);
        UnityEngine.SceneManagement.SceneManager.LoadScene("level1");
        Host.Run(2.1f);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Respawn"));
        // Exactly one MissingReferenceException is expected after the scene change. It is cleared
        // so that Dispose's check passes.
        Assert.IsType<MissingReferenceException>(Assert.Single(Host.errors));
        Host.errors.Clear();
    }
}
