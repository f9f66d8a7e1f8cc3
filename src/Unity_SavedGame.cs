/*
 * Keeps the player's total of purchased coins in step with a Google Play Games saved game,
 * crediting the player when the cloud total is higher than the local one. Start makes sure the
 * local total exists, and two seconds later Timer_Start signs in. A successful sign-in opens the
 * autosave, SavedGameOpened keeps the handle and reads its bytes, and SavedGameLoaded parses them
 * with Get_DATA and then writes any pending total. A purchase raises the local total, parks it in
 * a buffer key and runs the same open-and-read cycle, so its write always happens after a fresh
 * load. A successful write resets the buffer to 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.BasicApi;
using UnityEngine.SceneManagement;

public class Unity_SavedGame : MonoBehaviour
{
    /// <summary>
    /// Singleton reference set in Awake and used by other scripts to reach this component.
    /// </summary>
    public static Unity_SavedGame Instance;
    private SavedGameMetadataUpdate updatedMetadata;
    /// <summary>
    /// Name of the saved game that every automatic open, read and commit uses.
    /// </summary>
    private string mAutoSaveName = "AutosavedTheSpearman";
    private bool first_buildMetadata = true;

    private bool _is_Authenticate = false;
    public bool _is_AuthenticateLogin { get { return _is_Authenticate; } }

    /// <summary>
    /// A cloud record is 6 bytes: this version byte, the marker 'A', and the coin total as a 4-byte
    /// float.
    /// </summary>
    byte SaveGame_protocolVersion = 0x01;
    int length_save = 6;

    /// <summary>
    /// When a purchase is made, these hold the new total until the next successful load, and
    /// SavedGameLoaded then commits it.
    /// </summary>
    private bool is_buy;
    private float _sum_forWrite;

    /// <summary>
    /// Set only by a successful open; Saved_GameInCloud commits to _game and refuses to run until
    /// _status is Success.
    /// </summary>
    private SavedGameRequestStatus _status;
    private ISavedGameMetadata _game;

    byte local_SaveGame_protocolVersion;



    /// <summary>
    /// The first key holds the total of coins ever bought. The buffer key holds a total still
    /// waiting to reach the cloud, and 0 means nothing is pending.
    /// </summary>
    private string _Local_CountSavedCoins = "local_savedCoins";
    private string _BuffLocal_CountSavedCoins = "bufLocal_savedCoins";


    #region MonoBehaviour

    private void Awake()
    {
        // The first instance survives scene loads; any later copy destroys its own GameObject, so
        // only one sync runs.
        if (Instance == false)
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }


    private void Start()
    {
       Initialization_CoinsPlayerPrf();
        // Sign-in is delayed by two seconds and started by name through Invoke.
        Invoke("Timer_Start", 2f);
    }
    #endregion


    public void Timer_Start()
    {
        // Once sign-in has succeeded, later calls do nothing, so the platform is set up only once.
        if (_is_Authenticate == false)
        {
            try
            {
                PlayGamesClientConfiguration config =
                        new PlayGamesClientConfiguration.Builder()
                        .EnableSavedGames()
                        .Build();

                PlayGamesPlatform.InitializeInstance(config);
                PlayGamesPlatform.Activate();

                Social.localUser.Authenticate((bool success) =>
                {
                    if (success)
                    {
                        Debug.Log("< -------------- We Auteriset  SAVED GAME services ----------------- >");
                        _is_Authenticate = true;

                        Assets.All_Scripts.Status_Scene.Inst.Status_localUser_authenticated = true;

                        // A non-null name opens the autosave directly and skips the selection
                        // screen.
                        SaveToCloud(mAutoSaveName);
                    }
                    else
                    {
                        Debug.Log("< -------------- NO auterised SAVED GAME services ----------------- >");
                    }
                });

            }
            catch (Exception e)
            {
                Debug.Log(" ---- Exception Saved Game -----  " + e);

            }
        }
    }


    private void SaveToCloud(string filename)
    {
        // A null name shows the picker, and the chosen game is opened in SavedGameSelected.
        // Otherwise conflicts are resolved by keeping the copy with the longest playtime.
        if (filename == null)
        {
            ((PlayGamesPlatform)Social.Active).SavedGame.ShowSelectSavedGameUI("Save game progress", 4, true, true, SavedGameSelected);
        }
        else
            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, SavedGameOpened);
    }



    public void SavedGameSelected(SelectUIStatus status, ISavedGameMetadata game)
    {
        if (status == SelectUIStatus.SavedGameSelected)
        {
            string filename = game.Filename;
            Debug.Log("opening saved game:  " + game);
            if (filename == null || filename.Length == 0)
            {
                // A selected slot with no name gets one built from the current time, so the open
                // call always has a filename.
                filename = "save" + DateTime.Now.ToBinary();
            }
            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, SavedGameOpened);
        }
        else
        {
            Debug.LogWarning("< ------------------- Error selecting save game: " + status + " ---------------------->");
        }
    }


    public void SavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            _status = SavedGameRequestStatus.Success;
            _game = game;
            ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, SavedGameLoaded);

        }
        else
        {
            Debug.LogWarning("< ------ Error opening game: " + status + " -------- >");
        }
    }

    public void SavedGameLoaded(SavedGameRequestStatus status, byte[] data)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            Debug.Log("SaveGameLoaded, success=" + status);
            Get_DATA(data);
            // The purchase write waits until here so that it commits to a handle that has just
            // been opened and read, after any cloud excess was merged.
            if (is_buy)
            {
                is_buy = false;
                Saved_GameInCloud(_sum_forWrite);
            }
        }
        else
        {
            Debug.LogWarning("Error reading game: " + status);
        }
    }


    public void Saved_GameInCloud(float count_coins)
    {
        if (_status == SavedGameRequestStatus.Success)
        {
            first_buildMetadata = false;

            SavedGameMetadataUpdate.Builder builder;
            builder = new SavedGameMetadataUpdate.Builder();
            // Only the played time (kept as the opened game has it) and a timestamped description
            // are updated; the data itself is built by Send_DATA.
            builder = builder.WithUpdatedPlayedTime(_game.TotalTimePlayed);
            builder = builder.WithUpdatedDescription("Saved Game at " + DateTime.Now);
            updatedMetadata = builder.Build();

            ((PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate(_game, updatedMetadata, Send_DATA(count_coins), SavedGameWritten);
        }
        else
        {
            Debug.Log("< ----- Erorr Saved_GAmeInCloud ------>");
        }
    }

    public void SavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            Debug.Log("Game " + game.Description + " written");
            // The data reached the cloud, so the buffered total is cleared and
            // Start_BuffCoinsPlayerPref will not resend it.
            Set_BuffCoinsPlayerPref(0);
        }
        else
        {
            Debug.LogWarning("Error saving game: " + status);
        }
    }



    /// <summary>
    /// Deletion needs metadata, so the file is opened first and DeleteSavedGame removes it in the
    /// callback.
    /// </summary>
    private void DeleteGameData(string filename)
    {
        // Open the file to get the metadata.
        ISavedGameClient savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime, DeleteSavedGame);
    }

    public void DeleteSavedGame(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            (PlayGamesPlatform.Instance.SavedGame).Delete(game);

            Debug.Log("< -------------- Opened File Save data is Deleted ---------------->");
        }
        else
        {
            Debug.Log("< -------------- Opened File Save data --NO -- Deleted ---------------->");
        }
    }




    /// <summary>
    /// Example: 150 gives [0x01, 'A', then the four bytes of 150f in the platform's byte order], 6
    /// bytes in all, the length Get_DATA checks for.
    /// </summary>
    private byte[] Send_DATA(float count_coins = 77444)
    {
        float coins_E = count_coins;
        List<byte> result = new List<byte>(length_save);
        result.Add(SaveGame_protocolVersion);
        result.Add((byte)'A');
        result.AddRange(BitConverter.GetBytes(coins_E));
        byte[] send_array = result.ToArray();
        return send_array;
    }


    private void Get_DATA(byte[] data)
    {
        // If the header can't be read, this stays '\0', so the check below fails and no coins are
        // credited.
        char protocolChar = '\0';

        try
        {
            local_SaveGame_protocolVersion = data[0];
            protocolChar = (char)data[1];
        }
        catch (System.Exception)
        {
            Debug.Log("<<<<<<<<<<<<<< ОШИБКА РАСПАКОВКИ  ( Start ) ");
            if (data.Length == 0)
            {
                Debug.Log("< ------------------- Saved data = null --------------------- >");
            }
        }

        // A record is used only when the marker, the exact length of 6 and the version all match;
        // anything else is logged and skipped.
        if (protocolChar == 'A' && data.Length == length_save && local_SaveGame_protocolVersion == SaveGame_protocolVersion)
        {
            try
            {
                // Offset 2 skips the version byte and the marker.
                float value = BitConverter.ToSingle(data, 2);
                Debug.Log("<<<<<<<<<<<<<< МЫ получили данные о сохраненной игре  >>>>>>>>>>>>>>>" + value);
                // Every valid cloud record calls Unity_PurchaiseIAP.Instance.Bouth_ADS before the
                // coins are merged, even if no coins are credited.
                Unity_PurchaiseIAP.Instance.Bouth_ADS();

                GetValueFromCloud_CoinsPlayerPref(value);
            }
            catch (System.Exception e)
            {
                Debug.Log("<<<<<<<<<<<<<< ОШИБКА РАСПАКОВКИ  ( 'A' ) " + e.ToString() + " >>>>>>>>>>>>>>>");
            }
        }
        else
        {
            Debug.Log("<<<<<<<<<<<<<< ОШИБКА РАСПАКОВКИ  ( 'A' )  Нету совпадения в IF >>>>>>>>>>>>>>>");
        }

        // This runs whether or not parsing succeeded, so a pending buffered total is retried after
        // every load.
        Start_BuffCoinsPlayerPref();

    }


    private void Initialization_CoinsPlayerPrf()
    {
        if (!PlayerPrefs.HasKey(_Local_CountSavedCoins))
        {
            PlayerPrefs.SetFloat(_Local_CountSavedCoins, 0);
        }
    }


    private void GetValueFromCloud_CoinsPlayerPref(float val)
    {


        // Example: local total 100, cloud 250 gives 150 added to money_count and a local total of
        // 250. If the cloud total is equal or lower, nothing changes.
        float localSavedValue = PlayerPrefs.GetFloat(_Local_CountSavedCoins);

        if (localSavedValue < val) // если сохранение полученное из облака больше, чем локальное, мы его шмякаем
        {
            float local_deltaVal = val - localSavedValue;
            PlayerPrefs.SetFloat(_Local_CountSavedCoins, val);
            // The cast drops any fraction of the difference.
            PlayerInventory.money_count += (int)local_deltaVal;
            PlayerPrefs.SetInt("money_count", PlayerInventory.money_count);

            if (SceneManager.GetActiveScene().name == "MainMenu")
            {
                ShopInventoryPanel.instance.UpdateInventory();
            }
        }
    }


    public void Buy_CoinsPlayerPref(float buy_val = 1)
    {
        // Example: local total 100 and a purchase of 50 give 150. That value is stored locally,
        // buffered, and queued as _sum_forWrite.
        float buffVal = buy_val + PlayerPrefs.GetFloat(_Local_CountSavedCoins);
        PlayerPrefs.SetFloat(_Local_CountSavedCoins, buffVal);

        Set_BuffCoinsPlayerPref(buffVal); //Если сеть вылетит, то просто придется подождать пока она запуститься,чтобы синхронизировать
                                          //с облаком и закинуть эти данные, иначе,слетит прогресс


        _sum_forWrite = buffVal;
        is_buy = true;
        SaveToCloud(mAutoSaveName);
        // The coins are granted at once, without waiting for the cloud write to succeed.
        PlayerInventory.money_count += (int)buy_val;

        if (SceneManager.GetActiveScene().name == "MainMenu")
            ShopInventoryPanel.instance.UpdateInventory();
    }


    private void Start_BuffCoinsPlayerPref()// Метод, который запускиается в конце открытия записи гугловских данных, далее,узнает,требуется ли закидывать данные в облако
    {
        // A pending total is pushed only when it is above 0, sign-in has succeeded and no purchase
        // write follows in SavedGameLoaded. A missing buffer key is created as 0.
        if (PlayerPrefs.HasKey(_BuffLocal_CountSavedCoins))
        {
            float value = PlayerPrefs.GetFloat(_BuffLocal_CountSavedCoins);
            if (value > 0 && _is_Authenticate && !is_buy)
            {
                Saved_GameInCloud(value);
            }
        }
        else
        {
            Set_BuffCoinsPlayerPref(0);
        }
    }


    /// <summary>
    /// Public so that other scripts can set or clear the pending total directly.
    /// </summary>
    public void Set_BuffCoinsPlayerPref(float buffVal)
    {
        PlayerPrefs.SetFloat(_BuffLocal_CountSavedCoins, buffVal);

    }









}
