// Plays the engine's part for the scenes that the start opens: it builds the launch scene and, when the
// loader asks for it, the main menu, with the objects and wiring that the scenes would hold and blank
// placeholders for the art.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The three panel fields stay null until BuildMainMenu runs, which happens only when MainMenu is
/// loaded; Program reads them after the frames have run.
/// </summary>
public static class Scenes
{
    public static MainMenuStatistics statistics;
    public static ShopInventoryPanel shop;
    public static GameSettings settings;

    // A new world with its saved data in data_path, the launch scene open and built.
    public static void Launch(string data_path)
    {
        Host.Reset(data_path);
        Host.OpenScene("Launch");
        // The handler is attached before BuildLaunch wakes any launch component, so a MainMenu
        // load asked for at any point afterwards gets its objects built.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            // Loads of any other scene name build nothing here.
            if (scene.name == "MainMenu")
                BuildMainMenu();
        };
        BuildLaunch();
    }

    // A root is built inactive and switched on once its tree is wired, as a scene wakes with its
    // fields set; a child is built under an inactive parent.
    public static GameObject Obj(string name, Transform parent = null, params Type[] components)
    {
        // An inactive root keeps Unity from calling Awake on the components added below until
        // SetActive(true), so they wake with their fields already assigned.
        GameObject go = new GameObject(name);
        if (parent == null)
            go.SetActive(false);
        else
            go.transform.SetParent(parent, false);
        foreach (Type t in components)
            go.AddComponent(t);
        return go;
    }

    public static T Ui<T>(string name, Transform parent) where T : Component
    {
        // UI elements get a RectTransform at creation, and are parented with their local layout
        // kept.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    public static Sprite Art(string name)
    {
        // Only the name is set; the sprite carries no image.
        return new Sprite { name = name };
    }

    public static void BuildLaunch()
    {
        // FloatingTextController.Initialize loads "Prefabs/FloatingText" as a FloatingText, so
        // this prefab must carry that component and be registered under exactly that path.
        GameObject text_prefab = Host.Prefab("FloatingText", typeof(RectTransform));
        text_prefab.AddComponent<FloatingText>().damageText = text_prefab.AddComponent<Text>();
        text_prefab.GetComponent<FloatingText>().life_time = 1;
        Host.SetResource("Prefabs/FloatingText", text_prefab);

        GameObject root = Obj("Launch");
        // The Init child wakes only at the last line of this method, when its root is switched on.
        Obj("Init", root.transform, typeof(Init_Controller), typeof(LoadInventory), typeof(GPGS_Init));
        foreach (Type t in new[] { typeof(SELNONO_ScenesLoader), typeof(Unity_SavedGame), typeof(Unity_PurchaiseIAP),
            typeof(Start_Admob), typeof(My_GoogleAnalytics), typeof(SELNONO_iCloudSaved) })
        {
            // Persistent singletons keep their own root object across loads.
            Obj(t.Name, null, t).SetActive(true);
        }
        GameObject music = Obj("BackgroundMusic", null, typeof(AudioSource), typeof(BackgroundMusic));
        music.GetComponent<BackgroundMusic>().audio_bg = music.GetComponent<AudioSource>();
        // The music starts before its object is switched on.
        music.GetComponent<AudioSource>().Play();
        GameObject backdrop = Obj("Background", null, typeof(SpriteRenderer), typeof(Background));
        backdrop.GetComponent<Background>().sprite_renderer = backdrop.GetComponent<SpriteRenderer>();
        // Four blank placeholders fill the backdrop's sprite choices.
        backdrop.GetComponent<Background>().background_sprites = new[] { Art("bg_1"), Art("bg_2"), Art("bg_3"), Art("bg_4") };
        music.SetActive(true);
        backdrop.SetActive(true);
        // The launch root is switched on last, so Init_Controller, LoadInventory and GPGS_Init
        // wake only after every singleton, the music and the backdrop exist.
        root.SetActive(true);
    }

    public static void BuildMainMenu()
    {
        GameObject root = Obj("MainMenu");
        GameObject cam = Obj("Main Camera", root.transform, typeof(Camera), typeof(CameraController));
        // The MainCamera tag lets Camera.main find this camera, which FloatingTextController and
        // PlayerWeaponController_0 use to turn screen and world points into each other.
        cam.tag = "MainCamera";
        cam.GetComponent<CameraController>().cam = cam.GetComponent<Camera>();
        cam.GetComponent<CameraController>().colors = new[] { new Color(0.5f, 0.7f, 1f), new Color(1f, 0.8f, 0.6f) };
        Obj("EventSystem", root.transform, typeof(UnityEngine.EventSystems.EventSystem));
        // The object is named "Canvas" so that GameObject.Find("Canvas") in
        // FloatingTextController.GetCanvas finds it once the root is active.
        Transform canvas = Obj("Canvas", root.transform).transform;

        // All three panels sit on the canvas object, and each Text or Image they need is a child
        // created and assigned before the root wakes.
        statistics = canvas.gameObject.AddComponent<MainMenuStatistics>();
        statistics.best_score = Ui<Text>("best_score", canvas);
        statistics.best_score_2 = Ui<Text>("best_score_2", canvas);
        statistics.headshots = Ui<Text>("headshots", canvas);
        statistics.headshots_combo = Ui<Text>("headshots_combo", canvas);
        statistics.apples = Ui<Text>("apples", canvas);
        statistics.arrows = Ui<Text>("arrows", canvas);
        statistics.accuracy = Ui<Text>("accuracy", canvas);
        statistics.kills = Ui<Text>("kills", canvas);
        statistics.deaths = Ui<Text>("deaths", canvas);
        statistics.money_earned = Ui<Text>("money_earned", canvas);

        shop = canvas.gameObject.AddComponent<ShopInventoryPanel>();
        // This coins text is what Program prints as the coin count.
        shop.money_count_text = Ui<Text>("coins", canvas);

        settings = canvas.gameObject.AddComponent<GameSettings>();
        settings.sound_img = Ui<Image>("sound", canvas);
        settings.music_img = Ui<Image>("music", canvas);
        settings.background_text = Ui<Text>("background", canvas);
        settings.player_potision_text = Ui<Text>("hand", canvas);
        settings.left_img = Ui<Image>("left", canvas);
        settings.right_img = Ui<Image>("right", canvas);
        settings.invitation_text = Ui<Text>("invitation", canvas);
        settings.invitation_img = Ui<Image>("invitation_img", canvas);
        settings.aiming_tip_text = Ui<Text>("aiming_tip", canvas);
        settings.aiming_tip_img = Ui<Image>("aiming_tip_img", canvas);
        settings.sound_on = Art("sound_on");
        settings.sound_off = Art("sound_off");
        settings.music_on = Art("music_on");
        settings.music_off = Art("music_off");
        settings.player_potision_spr = Art("hand");
        settings.player_potision_empty_spr = Art("empty");
        settings.invitation_spr_on = Art("invitation_on");
        settings.invitation_spr_off = Art("invitation_off");
        settings.aiming_tip_spr_1 = Art("tip_1");
        settings.aiming_tip_spr_2 = Art("tip_2");

        MainMenu menu = canvas.gameObject.AddComponent<MainMenu>();
        GameObject no_ads = Ui<Image>("No_Ads", canvas).gameObject;
        // No_Ads is a non-public instance field of MainMenu, so it is set through reflection; if
        // MainMenu had no such field, GetField would give null and this line would throw.
        typeof(MainMenu).GetField("No_Ads", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(menu, no_ads);
        Unity_PurchaseButtonController buttons = canvas.gameObject.AddComponent<Unity_PurchaseButtonController>();
        buttons.Button_BuyADS = Ui<Button>("Button_BuyADS", canvas).gameObject;
        buttons.Button_RewardON = Ui<Button>("Button_RewardON", canvas).gameObject;
        buttons.Button_RewardOFF = Ui<Button>("Button_RewardOFF", canvas).gameObject;
        buttons.Button_RestorePurchases = Ui<Button>("Button_RestorePurchases", canvas).gameObject;
        // The menu root is switched on last, so every panel and button controller wakes with its
        // fields set.
        root.SetActive(true);
    }
}
