/*
 * Shows short floating texts ("+1", "+20") on the scene's Canvas. Initialize loads the prefab
 * once at launch; GetCanvas runs at the start of each game scene.
 */
using UnityEngine;

public static class FloatingTextController
{
    private static FloatingText popup_text;
    private static GameObject canvas;

    public static void Initialize()
    {
        popup_text = Resources.Load<FloatingText>("Prefabs/FloatingText");
    }

    public static void GetCanvas()
    {
        canvas = GameObject.Find("Canvas");
    }

    public static void CreateFloatingText(string text, Vector2 location)
    {
        ShowText(text, Camera.main.WorldToScreenPoint(location));
    }

    public static void FloatingMoneyText(string text)
    {
        ShowText(text, GameInventoryPanel.instance.money_count_text.transform.position);
    }

    private static void ShowText(string text, Vector3 screen_position)
    {
        FloatingText instance = Object.Instantiate(popup_text);
        instance.transform.SetParent(canvas.transform, false);
        instance.transform.position = screen_position;
        instance.SetText(text);
    }
}
