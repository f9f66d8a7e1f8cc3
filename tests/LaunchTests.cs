/*
 * Drives one full launch and checks it in three time steps. It seeds the saved preferences and a
 * cloud record under the test's data folder, then runs the Launch scene. Local values are loaded
 * within the first 0.1 s while sign-in is still pending. After two more seconds the cloud total
 * has been merged into the coins, and one second later the main menu is open with the persistent
 * singletons kept alive.
 */
using System;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LaunchTests : GameTest
{
    [Fact]
    public void Launch_loads_the_saved_data_reads_the_cloud_and_opens_the_main_menu()
    {
        PlayerPrefs.SetInt("money_count", 150);
        PlayerPrefs.SetInt("helmet_3", 1);
        PlayerPrefs.SetInt("spear_5", 1);
        PlayerPrefs.SetInt("protective_skill_2", 1);
        PlayerPrefs.SetInt("current_protective_skill", 2);
        PlayerPrefs.SetInt("total_kills", 42);
        PlayerPrefs.SetInt("invitation", 0);
        PlayerPrefs.SetFloat("local_savedCoins", 100);
        // The cloud holds a total of 300 coins bought, the local total is 100.
        Directory.CreateDirectory(Path.Combine(data_path, "savedgames"));
        // The record is the bytes 1 and 'A' followed by the four bytes of 300f from BitConverter.
        byte[] record = new byte[] { 1, (byte)'A' }.Concat(BitConverter.GetBytes(300f)).ToArray();
        File.WriteAllBytes(Path.Combine(data_path, "savedgames", "AutosavedTheSpearman"), record);

        Scenes.Launch(data_path);
        Host.Run(0.1f);
        Assert.Equal(150, PlayerInventory.money_count);
        Assert.Equal(1, PlayerInventory.helmets[3]);
        Assert.Equal(1, PlayerInventory.spears[5]);
        Assert.Equal(2, PlayerInventory.current_protective_skill);
        Assert.Equal(42, Player_statistics.total_kills);
        Assert.False(GlobalVariables.invitation);
        Assert.IsType<PlayGamesPlatform>(Social.Active);
        Assert.False(Unity_SavedGame.Instance._is_AuthenticateLogin);

        // After sign-in, the cloud's 300 minus the local 100 leaves 200 coins not yet counted
        // here. These are added to the saved 150, giving 350, and the local total becomes 300.
        Host.Run(2);
        Assert.True(Unity_SavedGame.Instance._is_AuthenticateLogin);
        Assert.Equal(350, PlayerInventory.money_count);
        Assert.Equal(350, PlayerPrefs.GetInt("money_count"));
        Assert.Equal(300f, PlayerPrefs.GetFloat("local_savedCoins"));
        Assert.Equal("Launch", SceneManager.GetActiveScene().name);

        // At 3.1 s in all, the menu scene is active.
        Host.Run(1);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.True(SELNONO_ScenesLoader.Instance);
        Assert.True(Unity_SavedGame.Instance);
        Assert.True(Start_Admob.Instance);
        Assert.True(BackgroundMusic.Instance);
        // The Init object does not survive the change to the menu.
        Assert.Null(GameObject.Find("Init"));
        // The shop's coin text is only read after one more short run.
        Host.Run(0.1f);
        Assert.Equal("350", Scenes.shop.money_count_text.text);
    }
}
