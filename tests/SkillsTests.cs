// The protective skills in the game: PlayerSkills with its buttons and the player's
// energy, bow and flying shields, against enemy arrows (a body with a child collider tagged e_arrow).
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SkillsTests : GameTest
{
    /// <summary>
    /// Set by Level, so every test calls Level before it reads any of these fields.
    /// </summary>
    PlayerSkills skills;
    EnergyShield energy;
    BowShield bow;
    FlyingShield flying;
    EnergyBall ball;

    /// <summary>
    /// Loads a named prefab that has a ParticleSystem through Host.Prefab and returns that
    /// component; the bow shield and the ball reuse the energy shield's first two effects.
    /// </summary>
    static ParticleSystem Effect(string name)
    {
        return Host.Prefab(name, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
    }

    static Image Ui(string name, Transform parent)
    {
        return Scenes.Ui<Image>(name, parent);
    }

    // The skills panel and the player's three shields, hidden until PlayerSkills shows the equipped one.
    void Level(int skill)
    {
        // This is set before anything is activated, because PlayerSkills reads the equipped skill
        // when it starts.
        PlayerInventory.current_protective_skill = skill;
        GameObject root = Scenes.Obj("Level");
        Transform canvas = Scenes.Obj("Canvas", root.transform).transform;
        skills = canvas.gameObject.AddComponent<PlayerSkills>();
        skills.SkillsPanel = (RectTransform)Ui("SkillsPanel", canvas).transform;
        skills.energy_shield_bt = Ui("EnergyShieldBt", skills.SkillsPanel).gameObject;
        skills.bow_shield_bt = Ui("BowShieldBt", skills.SkillsPanel).gameObject;
        skills.flying_shield_bt = Ui("FlyingShieldBt", skills.SkillsPanel).gameObject;
        skills.energy_shield_icon = Ui("Icon", skills.energy_shield_bt.transform);
        skills.energy_shield_reload_img = Ui("Reload", skills.energy_shield_bt.transform);
        skills.bow_shield_icon = Ui("Icon", skills.bow_shield_bt.transform);
        skills.bow_shield_reload_img = Ui("Reload", skills.bow_shield_bt.transform);
        skills.flying_shield_icon = Ui("Icon", skills.flying_shield_bt.transform);
        skills.flying_shield_reload_img = Ui("Reload", skills.flying_shield_bt.transform);
        skills.energy_shield_reflecting_sprite = Scenes.Art("energy_reflecting");
        skills.bow_shield_reflecting_sprite = Scenes.Art("bow_reflecting");
        skills.flying_shield_reflecting_sprite = Scenes.Art("flying_reflecting");
        skills.deactive_color = new Color32(90, 90, 90, 255);
        // The icon takes deactive_color while its shield is in use; the energy and flying tests
        // compare against it.
        skills.wail_color = new Color32(255, 60, 60, 160);
        // Both reload times start at 2, and the reflecting variants 3 and 4 raise them to 12.
        skills.energy_shield_reload_time = 2;
        skills.bow_shield_reload_time = 2;

        Transform player = Scenes.Obj("Player", root.transform).transform;
        GameObject es = Scenes.Obj("EnergyShield", player, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(EnergyShield));
        energy = es.GetComponent<EnergyShield>();
        energy.shield_coll = es.GetComponent<CircleCollider2D>();
        // The radius is 1 around the player's origin. An arrow made at x = 6 and flying at 20
        // units/s reaches the edge after about (6 - 1) / 20 = 0.25 s, inside the 0.4 s each test
        // waits.
        es.GetComponent<CircleCollider2D>().radius = 1;
        // With three hit points, the third arrow in the first test uses the shield up.
        energy.hp = 3;
        energy.life_time = 5;
        energy.is_player_shield = true;
        energy.playe_skills = skills;
        energy.reflecting_sprite = Scenes.Art("energy_shield_2");
        energy.impact_sounds = new[] { new AudioClip() };
        energy.collition_effect = Effect("hit");
        energy.collition_effect_2 = Effect("hit_2");
        energy.EffectOnCollision = Effect("ripple");
        energy.EffectOnCollision_2 = Effect("ripple_2");

        GameObject bs = Scenes.Obj("BowShield", player, typeof(SpriteRenderer), typeof(PolygonCollider2D), typeof(BowShield));
        bow = bs.GetComponent<BowShield>();
        bow.life_time = 3;
        bow.is_player_shield = true;
        bow.playe_skills = skills;
        bow.reflecting_sprite = Scenes.Art("bow_shield_2");
        bow.impact_sounds = energy.impact_sounds;
        bow.collition_effect = energy.collition_effect;
        bow.collition_effect_2 = energy.collition_effect_2;

        GameObject fs = Scenes.Obj("FlyingShield", player, typeof(FlyingShield));
        flying = fs.GetComponent<FlyingShield>();
        flying.rotation_speed = 90;
        flying.accelerate_rate = 3;
        flying.accelerate_duraction = 0.5f;
        flying.reload_time = 2;
        GameObject eb = Scenes.Obj("EnergyBall", fs.transform, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(EnergyBall));
        // The ball sits 2 units right of the flying shield's centre, and the flying test makes its
        // arrow at this spot.
        eb.transform.localPosition = new Vector3(2, 0, 0);
        ball = eb.GetComponent<EnergyBall>();
        ball.reflecting_sprite = Scenes.Art("ball_2");
        ball.impact_sounds = energy.impact_sounds;
        ball.collition_effect = energy.collition_effect;
        ball.collition_effect_2 = energy.collition_effect_2;

        // The energy and bow shields start shrunk to nothing, with disabled trigger colliders, so
        // only an activation makes them catch arrows; the first test checks that the scale reaches
        // one.
        foreach (GameObject shield in new[] { es, bs })
        {
            shield.transform.localScale = Vector3.zero;
            shield.GetComponent<Collider2D>().isTrigger = true;
            shield.GetComponent<Collider2D>().enabled = false;
        }
        eb.GetComponent<Collider2D>().isTrigger = true;
        // All three shields start inactive, so the Start test's check that only the equipped one
        // is active shows that PlayerSkills turned it on.
        es.SetActive(false);
        bs.SetActive(false);
        fs.SetActive(false);
        skills.energy_shield = energy;
        skills.bow_shield = bow;
        skills.flying_shield = flying;
        // The root is activated last, so Awake and Start run with every field above already set.
        root.SetActive(true);
        // Two frames let Start run and then the first Update.
        Host.Run(2 * Host.FrameTime);
    }

    // An enemy arrow flying left from at; whole: its own collider, with no child.
    static Rigidbody2D Arrow(Vector3 at, bool whole = false)
    {
        GameObject arrow = Scenes.Obj("EnemyArrow", null, typeof(Rigidbody2D));
        arrow.transform.position = at;
        Rigidbody2D body = arrow.GetComponent<Rigidbody2D>();
        // With gravity off the arrow stays on y = 0 and flies straight at the shields. A reflected
        // arrow is recognised by a velocity.x above 17, close to its 20 going back.
        body.gravityScale = 0;
        body.velocity = new Vector2(-20, 0);
        // By default the collider and the e_arrow tag go on a child Tip, not on the body that has
        // the Rigidbody2D. With whole, both go on the body itself.
        GameObject tip = whole ? arrow : Scenes.Obj("Tip", arrow.transform);
        tip.AddComponent<BoxCollider2D>().isTrigger = true;
        tip.tag = "e_arrow";
        arrow.SetActive(true);
        return body;
    }

    [Fact]
    public void Energy_shield_blocks_arrows_until_its_hit_points_run_out_then_reloads()
    {
        // Sound is on so impact clips reach Host.played_clips: three hits give three clips.
        GlobalVariables.sound = true;
        Level(0);
        Assert.True(skills.energy_shield_bt.activeSelf && energy.gameObject.activeSelf);
        Assert.False(skills.bow_shield_bt.activeSelf || skills.flying_shield_bt.activeSelf);
        Assert.False(bow.gameObject.activeSelf || flying.gameObject.activeSelf);

        // Shield1 activates the energy shield, refills current_hp to hp and greys the icon.
        skills.Shield1();
        Assert.True(energy.is_active && energy.shield_coll.enabled);
        Assert.Equal(3, energy.current_hp);
        Assert.Equal((Color)skills.deactive_color, skills.energy_shield_icon.color);
        Host.Run(0.3f);
        Assert.Equal(Vector3.one, energy.transform.localScale);
        // Each arrow is destroyed, not sent back, and the hit points go 3, 2, 1, 0. At 0 the
        // shield closes without waiting for its life time.
        for (int hits = 1; hits <= 3; hits++)
        {
            Rigidbody2D arrow = Arrow(new Vector3(6, 0, 0));
            Host.Run(0.4f);
            Assert.True(arrow == null);
            Assert.Equal(3 - hits, energy.current_hp);
        }
        Assert.False(energy.is_active);
        Assert.Equal(3, Host.played_clips.Count);
        Host.Run(0.3f);
        Assert.False(energy.shield_coll.enabled);
        Assert.Equal(Color.white, skills.energy_shield_reload_img.color);

        skills.Shield1();
        Assert.False(energy.is_active);
        // By now more than 2 s have passed since the shield broke, so the reload is over and a
        // press works.
        Host.Run(1.8f);
        Assert.Equal(Color.white, skills.energy_shield_icon.color);
        skills.Shield1();
        Assert.True(energy.is_active);
        Assert.Equal(3, energy.current_hp);
        // The first activation's timer no longer closes it.
        Host.Run(1.5f);
        Assert.True(energy.is_active);
    }

    [Fact]
    public void Start_shows_the_equipped_skill_and_makes_3_4_and_5_reflect()
    {
        // Skills 0 to 2 are the plain energy, bow and flying shields and 3 to 5 their reflecting
        // variants, so skill % 3 picks the shield. For example, skill 4 shows the bow shield,
        // gives its icon a sprite, raises its life time from 3 to 5 and raises its reload from 2
        // to 12.
        for (int skill = 0; skill < 6; skill++)
        {
            Host.Reset(data_path);
            // Odd skills set player_potision, which turns the panel's x scale from -1 to 1.
            GlobalVariables.player_potision = skill % 2 == 1;
            Level(skill);
            GameObject[] buttons = { skills.energy_shield_bt, skills.bow_shield_bt, skills.flying_shield_bt };
            MonoBehaviour[] shields = { energy, bow, flying };
            Image[] icons = { skills.energy_shield_icon, skills.bow_shield_icon, skills.flying_shield_icon };
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(i == skill % 3, buttons[i].activeSelf);
                Assert.Equal(i == skill % 3, shields[i].gameObject.activeSelf);
                Assert.Equal(i == skill - 3, icons[i].sprite != null);
            }
            Assert.Equal(skill == 3, energy.is_reflects_arrows);
            Assert.Equal(skill == 3 ? 8 : 5, energy.life_time);
            Assert.Equal(skill == 3 ? 12 : 2, skills.energy_shield_reload_time);
            Assert.Equal(skill == 4, bow.is_reflects_arrows);
            Assert.Equal(skill == 4 ? 5 : 3, bow.life_time);
            Assert.Equal(skill == 4 ? 12 : 2, skills.bow_shield_reload_time);
            Assert.Equal(skill == 5, ball.is_reflects_arrows);
            // The flying variant 5 shortens the reload, from 2 to 1.
            Assert.Equal(skill == 5 ? 1 : 2, flying.reload_time);
            Assert.Equal(skill % 2 == 1 ? 1 : -1, skills.SkillsPanel.localScale.x);
        }
    }

    [Fact]
    public void Reflecting_energy_shield_sends_arrows_back_closes_on_its_timer_and_reloads_for_12_s()
    {
        Level(3);
        skills.Shield1();
        Host.Run(0.3f);
        Rigidbody2D arrow = Arrow(new Vector3(6, 0, 0));
        Host.Run(0.4f);
        Assert.True(arrow != null && arrow.velocity.x > 17);
        // A reflected arrow still costs a hit point: 3 becomes 2.
        Assert.Equal(2, energy.current_hp);
        // At 0.3 + 0.4 + 7.2 = 7.9 s after activation the shield is still open. At 8.1 s the 8 s
        // life time has closed it.
        Host.Run(7.2f);
        Assert.True(energy.is_active);
        Host.Run(0.2f);
        Assert.False(energy.is_active);

        // While it shrinks it still sends arrows back, at no cost.
        arrow = Arrow(new Vector3(1.5f, 0, 0));
        Host.Run(0.1f);
        Assert.True(arrow.velocity.x > 17);
        Assert.Equal(2, energy.current_hp);
        // The shield closed between 7.9 and 8.1 s. After 0.1 + 11.5 s more, the 12 s reload is not
        // over; after another 0.5 s it is.
        Host.Run(11.5f);
        skills.Shield1();
        Assert.False(energy.is_active);
        Host.Run(0.5f);
        skills.Shield1();
        Assert.True(energy.is_active);
    }

    [Fact]
    public void Bow_shield_blocks_or_reflects_every_arrow_for_its_life_time_then_reloads()
    {
        foreach (int skill in new[] { 1, 4 })
        {
            Host.Reset(data_path);
            Level(skill);
            skills.Shield2();
            Assert.True(bow.is_active && bow.GetComponent<PolygonCollider2D>().enabled);
            Host.Run(0.3f);
            for (int i = 0; i < 4; i++)
            {
                // The fourth arrow carries its collider on its body, so both arrow shapes are
                // tested.
                Rigidbody2D arrow = Arrow(new Vector3(6, 0, 0), i == 3);
                Host.Run(0.4f);
                Assert.True(skill == 4 ? arrow.velocity.x > 17 : arrow == null);
            }
            // So far 0.3 + 4 × 0.4 = 1.9 s have passed, so this run ends 0.2 s before the life
            // time (2.8 s of 3 for skill 1), and the next 0.3 s passes it.
            Host.Run(bow.life_time - 2.1f);
            Assert.True(bow.is_active);
            Host.Run(0.3f);
            Assert.False(bow.is_active || bow.GetComponent<PolygonCollider2D>().enabled);
            // The reload time is read back because skill 4 changes it to 12.
            float reload = skills.bow_shield_reload_time;
            // This stops about 0.2 s short of the reload, so the press fails; 0.4 s later the
            // reload is over.
            Host.Run(reload - 0.3f);
            skills.Shield2();
            Assert.False(bow.is_active);
            Host.Run(0.4f);
            skills.Shield2();
            Assert.True(bow.is_active);
        }
    }

    [Fact]
    public void Flying_shield_reverses_faster_waits_its_reload_and_its_ball_stops_arrows()
    {
        foreach (int skill in new[] { 2, 5 })
        {
            Host.Reset(data_path);
            Level(skill);
            // The arrow is made on the ball itself, so one frame is enough for the hit.
            Rigidbody2D arrow = Arrow(ball.transform.position);
            Host.Frame();
            Assert.True(skill == 5 ? arrow.velocity.x > 17 : arrow == null);

            skills.Shield3();
            // The press reverses the spin and multiplies it by accelerate_rate: 90 becomes -270.
            Assert.Equal(-270, flying.rotation_speed);
            Assert.Equal((Color)skills.deactive_color, skills.flying_shield_icon.color);
            Host.Run(0.6f);
            // After the 0.5 s accelerate_duraction the speed is back to 90, still reversed.
            Assert.Equal(-90, flying.rotation_speed);
            skills.Shield3();
            Assert.Equal(-90, flying.rotation_speed);

            // The right mouse button reverses it too, once the reload (1 s shorter on skill 5) is over.
            Host.Run(0.5f);
            Host.Mouse(1, TouchPhase.Began, Vector3.zero);
            Host.Frame();
            // At 1.1 s the 1 s reload of skill 5 is over, so it reverses to 270. Skill 2's 2 s
            // reload is not over, so it stays at -90.
            Assert.Equal(skill == 5 ? 270 : -90, flying.rotation_speed);
            Host.Run(1.2f);
            Host.Mouse(1, TouchPhase.Began, Vector3.zero);
            Host.Frame();
            // At 2.3 s both can reverse again. Skill 2 goes from -90 to 270. Skill 5, pressed 1.2
            // s ago with its boost over, goes from 90 to -270.
            Assert.Equal(skill == 5 ? -270 : 270, flying.rotation_speed);
        }
    }
}
