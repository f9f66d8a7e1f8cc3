/*
 * Static state shared by all scenes for the rest of the process: settings mirrored from
 * PlayerPrefs, the first-launch flag and tutorial progress. SetBool and GetBool store booleans in
 * PlayerPrefs as the integers 1 and 0.
 */
using UnityEngine;

public class GlobalVariables
{
    public static bool player_potision = false;

    public static bool sound;
    public static bool music;

    public static bool is_music_paused;

    public static int background_id;

    public static bool invitation = true;

    public static int aiming_tip;

    public static bool tutorial_is_completed;
    public static string next_scene_after_tutorial;

    /// <summary>
    /// Set by GameSettings after it first loads preferences, so later menus copy from these fields
    /// instead of reloading.
    /// </summary>
    public static bool is_first_launch;




    public static bool status_show_tutorial_scene = false;
    public static int deaths_from_first_enemy_count;
    public static bool is_exit_or_reload;

    public static void SetBool(string key, bool state)
    {
      if (state)
        PlayerPrefs.SetInt(key, 1);

      else
        PlayerPrefs.SetInt(key, 0);
    }

    public static bool GetBool(string key)
    {
      // Only exactly 1 reads as true; a missing key, which GetInt returns as 0, or any other
      // number reads as false.
      if (PlayerPrefs.GetInt(key) == 1)
        return true;

      else
        return false;
    }
}
