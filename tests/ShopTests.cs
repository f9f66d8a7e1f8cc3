// The shop's helmets, spears and skills panels and the preview player's throw.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests the shop's helmet, spear and skill panels and the preview player's aiming. Each test calls
/// Shop to load the saved data and build the common scene, adds at most one panel, then calls Wake.
/// The fields below are filled by Shop and read by the assertions.
/// </summary>
public class ShopTests : GameTest
{
    GameObject root, player, spear, snow;
    Transform head, body;
    EquipOnPlayer equip;
    Animator anim;
    AimTips tips;
    ShopInventoryPanel coins;

    // The saved data loaded as the launch scene does it, then the shop's common part: coins, camera,
    // event system, aiming tips and the preview player; the panels are added before root wakes.
    void Shop(int money)
    {
        // The prefs are written and LoadInventory runs a frame before the shop is built, so
        // PlayerInventory already holds the saved values when the panels wake.
        PlayerPrefs.SetInt("money_count", money);
        Scenes.Obj("Init", null, typeof(LoadInventory)).SetActive(true);
        Host.Frame();
        root = Scenes.Obj("Shop");
        Scenes.Obj("Main Camera", root.transform, typeof(Camera)).tag = "MainCamera";
        Scenes.Obj("EventSystem", root.transform, typeof(EventSystem));
        coins = root.AddComponent<ShopInventoryPanel>();
        coins.money_count_text = Scenes.Ui<Text>("coins", root.transform);
        tips = Scenes.Obj("AimTips", root.transform, typeof(LineRenderer), typeof(AimTips)).GetComponent<AimTips>();
        tips.point_1 = Scenes.Obj("p1", tips.transform);
        tips.point_2 = Scenes.Obj("p2", tips.transform);
        tips.line_rnd = tips.GetComponent<LineRenderer>();

        player = Scenes.Obj("Player", root.transform, typeof(Animator), typeof(EquipOnPlayer), typeof(PlayerAimingSpear_0), typeof(PlayerWeaponController_0));
        PlayerWeaponController_0 ctrl = player.GetComponent<PlayerWeaponController_0>();
        ctrl.anim = anim = player.GetComponent<Animator>();
        ctrl.body = body = Scenes.Obj("body", player.transform).transform;
        ctrl.head = head = Scenes.Obj("head", body).transform;
        ctrl.spear = spear = Scenes.Obj("spear", body, typeof(SpriteRenderer));
        // One launch clip, so the throw test can expect exactly one played clip.
        ctrl.launching_arrow_sound = new[] { new AudioClip() };
        PlayerAimingSpear_0 aiming = player.GetComponent<PlayerAimingSpear_0>();
        aiming.player_weapon_controller = ctrl;
        aiming.trajectory_start_pos = spear;
        // A throw clip of length 1, matching the one second the throw test waits before expecting
        // the held spear back.
        aiming.spear_throw_anim = new AnimationClip { length = 1 };
        equip = player.GetComponent<EquipOnPlayer>();
        equip.player_aiming_spear_0 = aiming;
        equip.player_head = head;
        equip.snow = snow = Scenes.Obj("snow", root.transform);
        equip.player_spear_spr_rnd = spear.GetComponent<SpriteRenderer>();
        equip.player_spears_blade_spr_rnd = Scenes.Obj("blade", spear.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        // Spear and blade sprites are named spear0..spear14 and blade0..blade14 so that Armed can
        // tell which spear is drawn.
        equip.spears = Enumerable.Range(0, 15).Select(i => Scenes.Art("spear" + i)).ToArray();
        equip.spears_blade = Enumerable.Range(0, 15).Select(i => Scenes.Art("blade" + i)).ToArray();
        equip.current_skill = Scenes.Ui<Image>("skill", root.transform);
        equip.skill_sprites = Enumerable.Range(0, 6).Select(i => Scenes.Art("skill" + i)).ToArray();
        // For each of the 36 ids, a helmet prefab at y 0.4 and a spear prefab with a Rigidbody2D
        // are registered as resources under Prefabs/Helmets/Helmet_i and Prefabs/Spears/spear_i;
        // the buy test expects the worn helmet to keep local position (0, 0.4, 0) under the head.
        for (int i = 0; i < 36; i++)
        {
            GameObject hat = Host.Prefab("Helmet_" + i, typeof(HelmetController));
            hat.transform.position = new Vector3(0, 0.4f, 0);
            Host.SetResource("Prefabs/Helmets/Helmet_" + i, hat);
            Host.SetResource("Prefabs/Spears/spear_" + i, Host.Prefab("spear_" + i, typeof(Rigidbody2D)));
        }
    }

    /// <summary>
    /// Activates root only after the test has added its panel, then runs a frame so the startup
    /// code runs with the panel in place.
    /// </summary>
    void Wake()
    {
        root.SetActive(true);
        Host.Frame();
    }

    // Slot_N: 0-2 art, 3 the buy button (price text at 1), 4 the equip button (label at 0), 5 lock text, 6 lock.
    static GameObject[] Slots(Transform parent, int n)
    {
        // The child order is fixed because the helpers below address children by index; for
        // example, Label(slot, 3) finds the price text because the coin image under the buy button
        // has no Text.
        return Enumerable.Range(0, n).Select(i =>
        {
            Transform s = Scenes.Ui<Image>("Slot_" + i, parent).transform;
            for (int a = 0; a < 3; a++)
                Scenes.Ui<Image>("art", s);
            Transform buy = Scenes.Ui<Button>("buy", s).transform;
            Scenes.Ui<Image>("coin", buy);
            Scenes.Ui<Text>("price", buy);
            Transform eq = Scenes.Ui<Button>("equip", s).transform;
            eq.gameObject.AddComponent<Image>();
            Scenes.Ui<Text>("label", eq);
            Scenes.Ui<Text>("lock_text", s);
            Scenes.Ui<Image>("lock", s);
            return s.gameObject;
        }).ToArray();
    }

    static Button Btn(GameObject slot, int child) => slot.transform.GetChild(child).GetComponent<Button>();
    static bool On(GameObject slot, int child) => slot.transform.GetChild(child).gameObject.activeSelf;
    static string Label(GameObject slot, int child) => slot.transform.GetChild(child).GetComponentInChildren<Text>().text;
    /// <summary>
    /// Exact color match with the tint the shop gives the worn item's slot.
    /// </summary>
    static bool Green(Component c) => c.GetComponent<Image>().color == new Color32(189, 255, 195, 255);
    /// <summary>
    /// Checks that the equip button's Button and Image components are enabled, not whether its
    /// object is active; the spear tests use it in place of On(slot, 4).
    /// </summary>
    static bool Equip_shown(GameObject slot) => Btn(slot, 4).enabled && slot.transform.GetChild(4).GetComponent<Image>().enabled;
    /// <summary>
    /// Null when no helmet instance sits under the head.
    /// </summary>
    HelmetController Hat() => head.GetComponentInChildren<HelmetController>();

    /// <summary>
    /// Checks the coin count in memory, in prefs and on the panel text, the ownership pref key + id
    /// set to 1, and the current-item pref equal to id.
    /// </summary>
    void Saved(int money, string key, int id, string current)
    {
        Assert.Equal(money, PlayerInventory.money_count);
        Assert.Equal(money, PlayerPrefs.GetInt("money_count"));
        Assert.Equal("" + money, coins.money_count_text.text);
        Assert.Equal(1, PlayerPrefs.GetInt(key + id));
        Assert.Equal(id, PlayerPrefs.GetInt(current));
    }

    HelmetsPanel Helmets()
    {
        // Every helmet costs 100 except helmet 7 at 200. Locks: apples on slots 20 and 21 at 5 and
        // 10; best score on 2, 3, 4 and 23 at 50, 100, 150 and 200; headshots on 24 at 20.
        HelmetsPanel p = Scenes.Obj("Helmets", root.transform, typeof(HelmetsPanel)).GetComponent<HelmetsPanel>();
        p.equip_on_player = equip;
        p.slots = Slots(p.transform, 36);
        p.helmets_cost = Enumerable.Repeat(100, 36).ToArray();
        p.helmets_cost[7] = 200;
        p.lock_apples_slots = new[] { p.slots[20], p.slots[21] };
        p.target_apples_values = new[] { 5, 10 };
        p.lock_bestscore_slots = new[] { p.slots[2], p.slots[3], p.slots[4], p.slots[23] };
        p.target_bestscore_values = new[] { 50, 100, 150, 200 };
        p.lock_headshots_slots = new[] { p.slots[24] };
        p.target_headshots_values = new[] { 20 };
        return p;
    }

    [Fact]
    public void Buying_a_helmet_pays_saves_and_puts_it_on_the_preview()
    {
        Shop(250);
        HelmetsPanel panel = Helmets();
        Wake();
        GameObject slot = panel.slots[5];
        panel.Buy(Btn(slot, 3));
        Host.Frame();
        Saved(150, "helmet_", 5, "current_helmet_id");
        Assert.False(On(slot, 3));
        Assert.False(On(slot, 4));
        Assert.True(Green(slot.transform));
        Assert.Equal("Helmet_5(Clone)", Hat().name);
        Assert.True(Hat().is_on_player);
        Assert.True(Hat().transform.localPosition == new Vector3(0, 0.4f, 0));
        Assert.False(snow.activeSelf);
    }

    [Fact]
    public void Helmet_slots_follow_ownership_coins_and_locks()
    {
        // Helmet 3 is owned and the current helmet 9 is not. 7 apples open slot 20 (target 5) but
        // not slot 21 (target 10).
        PlayerPrefs.SetInt("helmet_3", 1);
        PlayerPrefs.SetInt("current_helmet_id", 9);
        PlayerPrefs.SetInt("total_apples_count", 7);
        PlayerPrefs.SetInt("best_score", 60);
        PlayerPrefs.SetInt("total_headshots_count", 4);
        Shop(150);
        HelmetsPanel panel = Helmets();
        Wake();
        GameObject[] s = panel.slots;
        // Start: the unowned current helmet falls back to 0, which the shop shows as worn.
        Assert.Equal(0, PlayerPrefs.GetInt("current_helmet_id"));
        Assert.True(Green(s[0].transform) && !On(s[0], 4));
        Assert.False(Green(s[9].transform));
        Assert.Null(Hat());
        Assert.True(!On(s[3], 3) && On(s[3], 4));
        Assert.True(On(s[9], 3) && !On(s[9], 4));
        Assert.Equal("100", Label(s[9], 3));
        Assert.Equal(new[] { false, true }, new[] { On(s[20], 6), On(s[21], 6) });
        Assert.Equal("Hit 7/10", Label(s[21], 5));
        // Best score 60 opens the first lock, owning helmet 3 the second.
        Assert.Equal(new[] { false, false, true, true }, new[] { 2, 3, 4, 23 }.Select(i => On(s[i], 6)));
        Assert.Equal("Best score: 60/150", Label(s[4], 5));
        // 4 of 20 headshots: slot 24 shows its lock text and hides its buy button.
        Assert.True(On(s[24], 5) && !On(s[24], 3));
        Assert.Equal("Make 4/20", Label(s[24], 5));

        // Helmet 7 costs 200 against 150 coins, so the purchase fails, and equipping the unowned
        // helmet leaves the current one at 0.
        panel.Buy(Btn(s[7], 3));
        panel.EquipHelmet(Btn(s[7], 4));
        Assert.Equal(150, PlayerInventory.money_count);
        Assert.Equal(0, PlayerPrefs.GetInt("helmet_7"));
        Assert.True(On(s[7], 3));
        Assert.Equal(0, PlayerInventory.current_helmet_id);

        panel.EquipHelmet(Btn(s[3], 4));
        Host.Frame();
        Assert.Equal(3, PlayerPrefs.GetInt("current_helmet_id"));
        Assert.True(Green(s[3].transform) && !On(s[3], 4));
        Assert.True(!Green(s[0].transform) && On(s[0], 4));
        Assert.Equal("Helmet_3(Clone)", Hat().name);

        // Buying helmet 35 for 100 leaves 50 coins and equips it, and with it the snow object is
        // active; equipping helmet 0 then removes the hat and hides the snow.
        panel.Buy(Btn(s[35], 3));
        Assert.True(snow.activeSelf);
        Assert.Equal(35, PlayerInventory.current_helmet_id);
        panel.EquipHelmet(Btn(s[0], 4));
        Host.Frame();
        Assert.Null(Hat());
        Assert.False(snow.activeSelf);
    }

    SpearsPanel Spears()
    {
        // Every spear costs 200, and best-score locks sit on slots 10 and 11 at 50 and 100.
        SpearsPanel p = Scenes.Obj("Spears", root.transform, typeof(SpearsPanel)).GetComponent<SpearsPanel>();
        p.equip_on_player = equip;
        p.slots = Slots(p.transform, 15);
        p.prices = Enumerable.Repeat(200, 15).ToArray();
        p.lock_bestscore_slots = new[] { p.slots[10], p.slots[11] };
        p.target_bestscore_values = new[] { 50, 100 };
        return p;
    }

    void Armed(int id)
    {
        Assert.Equal("spear" + id, spear.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("blade" + id, equip.player_spears_blade_spr_rnd.sprite.name);
        // The aiming component's bullet must be the same object as the registered spear prefab,
        // not a copy.
        Assert.Same(Resources.Load("Prefabs/Spears/spear_" + id), equip.player_aiming_spear_0.spear_bullet);
    }

    [Fact]
    public void Buying_a_spear_pays_saves_and_arms_the_preview()
    {
        Shop(300);
        SpearsPanel panel = Spears();
        Wake();
        GameObject slot = panel.slots[4];
        panel.Buy(Btn(slot, 3));
        Saved(100, "spear_", 4, "current_spear_id");
        Assert.False(On(slot, 3));
        Assert.True(Green(slot.transform) && !Equip_shown(slot));
        Assert.True(!Green(panel.slots[0].transform) && Equip_shown(panel.slots[0]));
        Armed(4);
    }

    [Fact]
    public void Spear_slots_follow_ownership_coins_and_locks()
    {
        // Spear 7 is owned and worn. With 100 coins, slot 4 shows a 200 price that cannot be paid,
        // and the failed buy leaves coins and the spear_4 pref unchanged. Best score 60 opens slot
        // 10 (target 50) but not slot 11 (target 100).
        PlayerPrefs.SetInt("spear_7", 1);
        PlayerPrefs.SetInt("current_spear_id", 7);
        PlayerPrefs.SetInt("best_score", 60);
        Shop(100);
        SpearsPanel panel = Spears();
        Wake();
        GameObject[] s = panel.slots;
        Assert.Equal("200", Label(s[4], 3));
        Assert.True(On(s[4], 3) && !Equip_shown(s[4]));
        // Slot 12 has its buy button hidden and its equip button shown without a saved purchase,
        // and equipping it below succeeds.
        Assert.True(!On(s[12], 3) && Equip_shown(s[12]));
        Assert.True(Green(s[7].transform) && !Equip_shown(s[7]));
        Armed(7);
        Assert.Equal(new[] { false, true }, new[] { On(s[10], 6), On(s[11], 6) });
        Assert.Equal("Best score: 60/100", Label(s[11], 5));

        panel.Buy(Btn(s[4], 3));
        Assert.Equal(100, PlayerInventory.money_count);
        Assert.Equal(0, PlayerPrefs.GetInt("spear_4"));
        Assert.True(On(s[4], 3));

        panel.EquipSpear(Btn(s[12], 4));
        Assert.Equal(12, PlayerPrefs.GetInt("current_spear_id"));
        Assert.True(Green(s[12].transform) && !Equip_shown(s[12]));
        Assert.True(!Green(s[7].transform) && Equip_shown(s[7]));
        Armed(12);
    }

    SkillsPanel Skills()
    {
        SkillsPanel p = Scenes.Obj("Skills", root.transform, typeof(SkillsPanel)).GetComponent<SkillsPanel>();
        p.equip_on_player = equip;
        p.slots_images = Enumerable.Range(0, 6).Select(i => Scenes.Ui<Image>("Slot_" + i, p.transform)).ToArray();
        p.buy_buttons_for_skills = p.slots_images.Select(i => Scenes.Ui<Button>("buy", i.transform)).ToArray();
        p.equip_buttons_for_skills = p.slots_images.Select(i => Scenes.Ui<Button>("equip", i.transform)).ToArray();
        // Skill 4 costs 500; the others cost 100.
        p.skills_cost = new[] { 100, 100, 100, 100, 500, 100 };
        return p;
    }

    [Fact]
    public void Buying_a_skill_pays_saves_and_shows_its_icon()
    {
        Shop(250);
        SkillsPanel panel = Skills();
        Wake();
        panel.Buy(2);
        Saved(150, "protective_skill_", 2, "current_protective_skill");
        Assert.False(panel.buy_buttons_for_skills[2].gameObject.activeSelf);
        Assert.False(panel.equip_buttons_for_skills[2].gameObject.activeSelf);
        Assert.True(Green(panel.slots_images[2]));
        Assert.Equal("skill2", equip.current_skill.sprite.name);
    }

    [Fact]
    public void Only_owned_skills_are_equipped_and_minus_one_is_none()
    {
        PlayerPrefs.SetInt("protective_skill_1", 1);
        Shop(400);
        SkillsPanel panel = Skills();
        Wake();
        Assert.Equal(-1, PlayerInventory.current_protective_skill);
        Assert.Null(equip.current_skill.sprite);
        Assert.True(panel.equip_buttons_for_skills[1].gameObject.activeSelf);
        Assert.False(panel.buy_buttons_for_skills[1].gameObject.activeSelf);

        panel.EquipSkill(3);
        panel.Buy(4);
        Assert.Equal(-1, PlayerInventory.current_protective_skill);
        Assert.Equal(400, PlayerInventory.money_count);
        Assert.Equal(0, PlayerPrefs.GetInt("protective_skill_4"));

        panel.EquipSkill(1);
        Assert.Equal(1, PlayerPrefs.GetInt("current_protective_skill"));
        Assert.Equal("skill1", equip.current_skill.sprite.name);
        Assert.True(Green(panel.slots_images[1]));
    }

    static void Touch(TouchPhase phase, float x, float y)
    {
        // A single touch with finger 0, followed by a frame so the aiming code reads it.
        Host.Touches(new Touch { fingerId = 0, position = new Vector2(x, y), phase = phase });
        Host.Frame();
    }

    /// <summary>
    /// Screen pixel to world point at z 0, used to compare touch positions with world-space
    /// objects.
    /// </summary>
    static Vector3 World_at(float x, float y) => Camera.main.ScreenToWorldPoint(new Vector3(x, y, 0));

    [Fact]
    public void Preview_player_throws_the_spear_after_a_long_drag()
    {
        // Aiming tip 2 and sound on; the thrown spear is the owned, current spear 3.
        GlobalVariables.aiming_tip = 2;
        GlobalVariables.sound = true;
        PlayerPrefs.SetInt("spear_3", 1);
        PlayerPrefs.SetInt("current_spear_id", 3);
        Shop(0);
        Wake();
        // A drag of (-300, -100) pixels aims up at atan(1/3).
        Touch(TouchPhase.Began, 1000, 540);
        // The drag from (1000, 540) to (700, 440) is (-300, -100), so head and body turn by
        // atan2(1, 3), about 18.435 degrees, and tip point 2 follows the finger.
        Touch(TouchPhase.Moved, 700, 440);
        float angle = Mathf.Atan2(1, 3) * Mathf.Rad2Deg;
        Assert.Equal(angle, head.localRotation.eulerAngles.z, 3);
        Assert.Equal(angle, body.rotation.eulerAngles.z, 3);
        Assert.True(tips.point_2.activeSelf);
        Assert.True((Vector2)tips.point_2.transform.position == (Vector2)World_at(700, 440));
        Touch(TouchPhase.Ended, 700, 440);
        Assert.Equal(new[] { "throw_spear" }, anim.triggers);

        // The message is sent by hand. Speed is 6 * 852 * 0.02 = 102.24 along the aim direction,
        // the held spear hides, one throw is counted and one clip plays.
        player.SendMessage("LaunchSimpleSpear");
        Rigidbody2D thrown = GameObject.Find("spear_3(Clone)").GetComponent<Rigidbody2D>();
        Vector2 dir = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
        Assert.True(thrown.velocity == dir * 6 * 852 * 0.02f);
        Assert.False(spear.activeSelf);
        Assert.Equal(1, Player_statistics.arrows_count);
        Assert.Single(Host.played_clips);
        // After the 1-second throw clip the held spear is shown again.
        Host.Run(1);
        Assert.True(spear.activeSelf);

        anim.triggers.Clear();
        // A drag of only (-20, -10) sets no trigger.
        Touch(TouchPhase.Began, 1000, 540);
        Touch(TouchPhase.Moved, 980, 530);
        Touch(TouchPhase.Ended, 980, 530);
        Assert.Empty(anim.triggers);
    }

    [Fact]
    public void Preview_bow_aims_with_the_mouse_and_ignores_a_press_over_the_ui()
    {
        Shop(0);
        PlayerBowShooting_0 bow = Scenes.Obj("Bow", root.transform, typeof(PlayerBowShooting_0)).GetComponent<PlayerBowShooting_0>();
        Transform t = bow.transform;
        bow.R_arm = Scenes.Obj("R_arm", t).transform;
        bow.L_arm = Scenes.Obj("L_arm", t).transform;
        bow.L_arm.position = new Vector3(-0.5f, 0, 0);
        bow.R_arm_part = Scenes.Obj("R_arm_part", bow.R_arm).transform;
        bow.L_arm_part = Scenes.Obj("L_arm_part", bow.L_arm).transform;
        bow.head = Scenes.Obj("head", t).transform;
        bow.bow = Scenes.Obj("bow", bow.L_arm_part).transform;
        bow.bow_point = Scenes.Obj("bow_point", bow.bow).transform;
        bow.bow_point.position = new Vector3(-2, 0, 0);
        bow.R_arm_spr_rnd = bow.R_arm_part.gameObject.AddComponent<SpriteRenderer>();
        bow.bowstring = bow.bow.gameObject.AddComponent<LineRenderer>();
        bow.arrow = Scenes.Obj("arrow", bow.R_arm_part);
        bow.bullet = Host.Prefab("arrow_bullet", typeof(Rigidbody2D));
        bow.lunching_arrow_sound = new[] { new AudioClip() };
        Wake();

        // The mouse is pressed at (1000, 540) and then drawn along one line through (850, 490) to
        // (700, 440).
        Host.Mouse(0, TouchPhase.Began, new Vector3(1000, 540, 0));
        Host.Frame();
        // A pull that grows along one line: the string and the power follow it.
        Host.Mouse(0, TouchPhase.Moved, new Vector3(850, 490, 0));
        Host.Frame();
        Host.Mouse(0, TouchPhase.Moved, new Vector3(700, 440, 0));
        Host.Frame();
        float angle = Mathf.Atan2(1, 3) * Mathf.Rad2Deg;
        float distance = Vector2.Distance(World_at(1000, 540), World_at(700, 440));
        // The right arm turns by the aim angle plus 90 and the head by the angle itself. The
        // bowstring's middle point sits at x = -0.4 - distance / 4, where distance is the world
        // length of the pull.
        Assert.Equal(angle + 90, bow.R_arm.rotation.eulerAngles.z, 3);
        Assert.Equal(angle, bow.head.rotation.eulerAngles.z, 3);
        Assert.Equal(-0.4f - distance / 4, bow.bowstring.positions[1].x, 4);
        Assert.True(bow.arrow.activeSelf);
        Host.Mouse(0, TouchPhase.Ended, new Vector3(700, 440, 0));
        Host.Frame();
        Assert.False(bow.arrow.activeSelf);
        Vector2 dir = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
        Rigidbody2D shot = GameObject.Find("arrow_bullet(Clone)").GetComponent<Rigidbody2D>();
        // Arrow speed grows with the square of the pull: distance * distance * 142 * 0.02, that is
        // 2.84 * distance^2 along the aim direction.
        Assert.True((shot.velocity - dir * distance * distance * 142 * 0.02f).magnitude < 0.01f);
        // Renaming the first arrow lets the Find below match only an arrow fired by the second
        // press.
        shot.name = "first";

        // With the pointer over the UI, the whole press, drag and release leaves the arm rotation
        // unchanged and fires nothing.
        Host.pointer_over_ui = true;
        Quaternion arm = bow.R_arm.rotation;
        Host.Mouse(0, TouchPhase.Began, new Vector3(1000, 540, 0));
        Host.Frame();
        Host.Mouse(0, TouchPhase.Moved, new Vector3(200, 200, 0));
        Host.Frame();
        Host.Mouse(0, TouchPhase.Ended, new Vector3(200, 200, 0));
        Host.Frame();
        Assert.True(bow.R_arm.rotation == arm);
        Assert.Null(GameObject.Find("arrow_bullet(Clone)"));
    }
}
