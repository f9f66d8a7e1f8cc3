// The start: plays the engine's part for the launch scene and the main menu, runs four seconds of
// frames, and prints what the main menu shows. The saved data stays in the folder given as the first
// argument (by default saved-data in the current folder), so a second run shows what the first saved.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        string data_path = Path.GetFullPath(args.Length > 0 ? args[0] : "saved-data");
        Console.WriteLine("Saved data: " + data_path);
        Scenes.Launch(data_path);
        Host.Run(4);

        Console.WriteLine();
        Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
        Console.WriteLine("Coins: " + Scenes.shop.money_count_text.text);
        MainMenuStatistics s = Scenes.statistics;
        Console.WriteLine(s.best_score.text + ", headshots " + s.headshots.text + ", headshot combo " + s.headshots_combo.text
            + ", apples " + s.apples.text + ", arrows " + s.arrows.text + ", accuracy " + s.accuracy.text
            + ", kills " + s.kills.text + ", deaths " + s.deaths.text + ", coins earned " + s.money_earned.text);
        GameSettings g = Scenes.settings;
        Console.WriteLine("Settings: " + g.player_potision_text.text + ", " + g.aiming_tip_text.text + ", " + g.background_text.text
            + ", " + g.invitation_text.text + ", sound " + (g.sound ? "on" : "off") + ", music " + (g.music ? "on" : "off"));
    }
}
