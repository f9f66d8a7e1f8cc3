/*
 * Tests how the game reconciles coins and unlocks with the cloud autosave and the keychain. Each
 * test seeds PlayerPrefs, the autosave file or the keychain, launches the scenes and runs the host
 * for a few seconds. It then checks coins, the shown text, the stored totals and flags. Read_cloud
 * replays the open-and-read path for a given record, so one launch can be fed many records in
 * turn.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Billing;
using FSG.iOSKeychain;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using Xunit;

public class CloudTests : GameTest
{
    // The autosave now holds `record`, and the code opens and reads it as after a sign-in.
    void Read_cloud(byte[] record)
    {
        // Overwriting the file first means the open below reads these bytes rather than an earlier
        // record.
        File.WriteAllBytes(Scenes9.Autosave(data_path), record);
        PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution("AutosavedTheSpearman", DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime, Unity_SavedGame.Instance.SavedGameOpened);
    }

    [Fact]
    public void Sign_in_reads_the_autosave_and_sends_the_pending_total()
    {
        // A purchase made offline raised the local total to 400 and left it pending; the cloud holds 300.
        PlayerPrefs.SetFloat("local_savedCoins", 400);
        // bufLocal_savedCoins holds the pending total; the last assert expects it zeroed once the
        // total has been sent.
        PlayerPrefs.SetFloat("bufLocal_savedCoins", 400);
        PlayerPrefs.SetInt("money_count", 80);
        Directory.CreateDirectory(Path.GetDirectoryName(Scenes9.Autosave(data_path)));
        File.WriteAllBytes(Scenes9.Autosave(data_path), Scenes9.Record(1, 'A', 300f));
        Scenes.Launch(data_path);
        // At 1.9 s the purchase-status flag is still set. By 2.1 s it has been cleared while
        // money_count stays 80, so comparing 400 with 300 rewrote the autosave to 400 without
        // crediting coins.
        Host.Run(1.9f);
        Assert.True(Unity_PurchaiseIAP.Instance.Status_Admob_Purchase);
        Host.Run(0.2f);
        Assert.Equal(80, PlayerInventory.money_count);
        Assert.False(Unity_PurchaiseIAP.Instance.Status_Admob_Purchase);
        Assert.Equal(Scenes9.Record(1, 'A', 400f), File.ReadAllBytes(Scenes9.Autosave(data_path)));
        Assert.Equal(0f, PlayerPrefs.GetFloat("bufLocal_savedCoins"));
    }

    [Fact]
    public void Only_a_valid_record_counts_and_only_a_higher_total_credits_coins()
    {
        PlayerPrefs.SetFloat("local_savedCoins", 300);
        Scenes.Launch(data_path);
        Host.Run(3.1f);
        byte[] good = Scenes9.Record(1, 'A', 900f);
        // There are five rejected inputs: first argument 2 instead of 1, 'B' instead of 'A', the
        // good record cut to 5 bytes, the good record with one extra byte, and a single byte.
        // Though each carries 900, none credits coins, changes the local 300 or sets status_noads.
        foreach (byte[] bad in new[] { Scenes9.Record(2, 'A', 900f), Scenes9.Record(1, 'B', 900f), good.Take(5).ToArray(), good.Concat(new byte[1]).ToArray(), new byte[] { 1 } })
        {
            Read_cloud(bad);
        }
        Assert.Equal(0, PlayerInventory.money_count);
        Assert.Equal(300f, PlayerPrefs.GetFloat("local_savedCoins"));
        Assert.False(PlayerPrefs.HasKey("status_noads"));

        // Valid records at or below the local 300 credit nothing, yet a valid one sets
        // status_noads to 1.
        Read_cloud(Scenes9.Record(1, 'A', 300f));
        Read_cloud(Scenes9.Record(1, 'A', 200f));
        Assert.Equal(0, PlayerInventory.money_count);
        Assert.Equal(300f, PlayerPrefs.GetFloat("local_savedCoins"));
        Assert.Equal(1, PlayerPrefs.GetInt("status_noads"));
        // Against the local 300, a total of 450 credits the 150 difference to money_count and the
        // shop text, and raises the local total to 450.
        Read_cloud(Scenes9.Record(1, 'A', 450f));
        Assert.Equal(150, PlayerPrefs.GetInt("money_count"));
        Assert.Equal("150", Scenes.shop.money_count_text.text);
        Assert.Equal(450f, PlayerPrefs.GetFloat("local_savedCoins"));

        // DeleteGameData is non-public, so it is called by reflection; afterwards the autosave
        // file must be gone.
        typeof(Unity_SavedGame).GetMethod("DeleteGameData", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(Unity_SavedGame.Instance, new object[] { "AutosavedTheSpearman" });
        Assert.False(File.Exists(Scenes9.Autosave(data_path)));
    }

    [Fact]
    public void Restore_purchases_merges_unlocks_and_coins_with_the_keychain()
    {
        PlayerPrefs.SetInt("helmet_3", 1);
        PlayerPrefs.SetInt("protective_skill_2", 1);
        PlayerPrefs.SetFloat("local_savedCoins", 300);
        PlayerPrefs.SetInt("money_count", 40);
        Keychain.SetValue("helmet_4", "1");
        Keychain.SetValue("spear_7", "1");
        Keychain.SetValue("countCoins", "800");
        Scenes.Launch(data_path);
        Host.Run(3.1f);
        // Unlocks from the keychain are expected in PlayerPrefs and the inventory, and local
        // unlocks in the keychain. Coins become 40 + (800 - 300) = 540, and the local total rises
        // to 800.
        Unity_PurchaseButtonController.Instance.Click_Button_RestorePurchases();
        Assert.Equal(1, PlayerPrefs.GetInt("helmet_4"));
        Assert.Equal(1, PlayerPrefs.GetInt("spear_7"));
        Assert.Equal(new[] { 1, 1, 1 }, new[] { PlayerInventory.helmets[3], PlayerInventory.helmets[4], PlayerInventory.spears[7] });
        Assert.Equal("1", Keychain.GetValue("helmet_3"));
        Assert.Equal("1", Keychain.GetValue("protective_skill_2"));
        Assert.Equal(540, PlayerPrefs.GetInt("money_count"));
        Assert.Equal("540", Scenes.shop.money_count_text.text);
        Assert.Equal(800f, PlayerPrefs.GetFloat("local_savedCoins"));
        Assert.Equal("800", Keychain.GetValue("countCoins"));
        Assert.Equal(1, PlayerPrefs.GetInt("status_noads"));
    }

    [Fact]
    public void Keychain_sync_never_clears_an_unlock_and_writes_back_the_higher_local_total()
    {
        PlayerPrefs.SetInt("helmet_5", 1);
        PlayerPrefs.SetInt("helmet_6", 1);
        PlayerPrefs.SetFloat("local_savedCoins", 300);
        // Keychain values other than "1", here "0" and "x", must not clear local unlocks; they are
        // overwritten with "1", while "x" for helmet_8 leaves the local value at 0.
        Keychain.SetValue("helmet_5", "0");
        Keychain.SetValue("helmet_6", "x");
        Keychain.SetValue("helmet_8", "x");
        Scenes.Launch(data_path);
        Host.Run(3.1f);
        SELNONO_iCloudSaved sync = SELNONO_iCloudSaved.Instance;
        sync.Inspection_SavedDataInCloud();
        Assert.Equal(new[] { 1, 1, 0 }, new[] { PlayerPrefs.GetInt("helmet_5"), PlayerPrefs.GetInt("helmet_6"), PlayerPrefs.GetInt("helmet_8") });
        Assert.Equal("1", Keychain.GetValue("helmet_5"));
        Assert.Equal("1", Keychain.GetValue("helmet_6"));
        // Nothing in the keychain: the local total is written.
        Assert.Equal("300", Keychain.GetValue("countCoins"));
        // With the local total higher (900, then 950 over an unreadable "x"), the keychain takes
        // the local value and no coins are credited.
        PlayerPrefs.SetFloat("local_savedCoins", 900);
        sync.Inspection_SavedDataInCloud();
        Assert.Equal("900", Keychain.GetValue("countCoins"));
        Keychain.SetValue("countCoins", "x");
        PlayerPrefs.SetFloat("local_savedCoins", 950);
        sync.Inspection_SavedDataInCloud();
        Assert.Equal("950", Keychain.GetValue("countCoins"));
        Assert.Equal(0, PlayerInventory.money_count);
        Assert.False(PlayerPrefs.HasKey("status_noads"));

        // A pack bought on iOS goes to the keychain.
        Store.Paid = true;
        // On iOS the 5000 pack adds to both totals, 950 + 5000 = 5950, while money_count goes from
        // 0 to 5000.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Unity_PurchaseButtonController.Instance.Buttton_Buy5000coins();
        Assert.Equal("5950", Keychain.GetValue("countCoins"));
        Assert.Equal(5950f, PlayerPrefs.GetFloat("local_savedCoins"));
        Assert.Equal(5000, PlayerPrefs.GetInt("money_count"));
        Assert.Equal("5000", Scenes.shop.money_count_text.text);
    }
}
