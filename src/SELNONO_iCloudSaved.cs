/*
 * Keeps unlocked helmets, spears and protective skills, and the purchased coin total, in step
 * between PlayerPrefs and the iOS keychain. Inspection_SavedDataInCloud merges each unlock flag as
 * a union, copies the merged flags into PlayerInventory, and then reconciles coins. A higher
 * keychain total credits the difference to the player, and a higher local total is written back to
 * the keychain. Keychain values are stored as decimal strings through ICloud_Read and
 * ICloud_Write, which log and swallow errors.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

public class SELNONO_iCloudSaved : MonoBehaviour
{
    /// <summary>
    /// Singleton reference set in Awake.
    /// </summary>
    public static SELNONO_iCloudSaved Instance;
    /// <summary>
    /// Keychain key for the coin total. The PlayerPrefs key is the same string Unity_SavedGame
    /// uses, so both classes read and write one local total.
    /// </summary>
    private string _MoneyKeyName = "countCoins";
    private string _Local_CountSavedCoins = "local_savedCoins";

    #region MonoBehaviour

    private void Awake()
    {
        // Only the first instance is kept across scene loads; later copies destroy themselves.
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

    void Start()
    {
    }
    #endregion

    #region INIT


    void Initialization_CoinsPlayerPrf()
    {
        if (!PlayerPrefs.HasKey(_Local_CountSavedCoins))
        {
            PlayerPrefs.SetFloat(_Local_CountSavedCoins, 0);
        }
    }

    /// <summary>
    /// Loop bounds of 35 helmets, 13 spears and 6 skills are also used as indexes into the
    /// PlayerInventory arrays below, so they must stay within those arrays.
    /// </summary>
    public void Inspection_SavedDataInCloud() // Метод для проверки всех данных в облаке
    {

        // --------------------------------------------------Шлем и Забираем helmets данные------------------------------------------
        for (int i = 0; i < 35; i++)
        {
            int localValue = PlayerPrefs.GetInt("helmet_" + i);
            int cloudValue = ICloud_Read("helmet_" + i);

            // Union rule: local 0 and keychain 1 sets local to 1; local non-zero and keychain 0
            // writes 1 to the keychain. An unlock is never cleared on either side.
            if (localValue == 0)
            {
                if (cloudValue == 1)
                    PlayerPrefs.SetInt("helmet_" + i, 1);
            }
            else
            {
                if (cloudValue == 0)
                    ICloud_Write("helmet_" + i, 1);
            }
        }
        // -------------------------------------------------------------------------------------------------------------------


        // --------------------------------------------------Шлем Спины данные ------------------------------------------
        for (int i = 0; i < 13; i++)
        {
            int localValue = PlayerPrefs.GetInt("spear_" + i);
            int cloudValue = ICloud_Read("spear_" + i);

            if (localValue == 0)
            {
                if (cloudValue == 1)
                    PlayerPrefs.SetInt("spear_" + i, 1);
            }
            else
            {
                if (cloudValue == 0)
                    ICloud_Write("spear_" + i, 1);
            }
        }
        // -------------------------------------------------------------------------------------------------------------------

        for (int i = 0; i < 6; i++)
        {
            int localValue = PlayerPrefs.GetInt("protective_skill_" + i);
            int cloudValue = ICloud_Read("protective_skill_" + i);

            if (localValue == 0)
            {
                if (cloudValue == 1)
                    PlayerPrefs.SetInt("protective_skill_" + i, 1);
            }
            else
            {
                if (cloudValue == 0)
                    ICloud_Write("protective_skill_" + i, 1);
            }
        }
        // -------------------------------------------------------------------------------------------------------------------

        for (int i = 0; i < 35; i++)
        {
            // The arrays are loaded only after all the merges, so they reflect the union.
            PlayerInventory.helmets[i] = PlayerPrefs.GetInt("helmet_" + i);
        }
        for (int i = 0; i < 13; i++)
        {
            PlayerInventory.spears[i] = PlayerPrefs.GetInt("spear_" + i);
        }
        for (int i = 0; i < 6; i++)
        {
            PlayerInventory.protective_skills[i] = PlayerPrefs.GetInt("protective_skill_" + i);
        }

        // --------------------------------------------------Монеты ------------------------------------------
        if (ICloud_Read(_MoneyKeyName) == 0) // Если в облаке 0
        {
            Debug.Log("--------- 1  getValue ------> 0 ");
            // Записать локальные
            int localMoney = (int)PlayerPrefs.GetFloat(_Local_CountSavedCoins, 0);
            if (localMoney > 0)
                ICloud_Write(_MoneyKeyName, localMoney);
        }
        else // Если в облаке что-то есть
        {
            // Забрать облачные
            int cloudValue = ICloud_Read(_MoneyKeyName);
            // This is read before the merge, so the comparison below uses the pre-merge local
            // total.
            int localMoney = (int)PlayerPrefs.GetFloat(_Local_CountSavedCoins, 0);

            // Example: keychain 300 and local 200 credit 100 coins. Local 400 and keychain 300
            // credit nothing, and 400 is written back below.
            GetValueFromCloud_CoinsPlayerPref(cloudValue);

            if (localMoney > cloudValue)
            {
                ICloud_Write(_MoneyKeyName, localMoney);
            }
        }
        // -------------------------------------------------------------------------------------------------------------------
    }



    /// <summary>
    /// Unlike the Android version, Bouth_ADS runs only when the keychain total is higher, and
    /// money_count is also saved to PlayerPrefs.
    /// </summary>
    void GetValueFromCloud_CoinsPlayerPref(float val)
    {
        float localSavedValue = PlayerPrefs.GetFloat(_Local_CountSavedCoins);

        if (localSavedValue < val) // если сохранение полученное из облака больше, чем локальное, мы его шмякаем
        {
            float local_deltaVal = val - localSavedValue;
            PlayerPrefs.SetFloat(_Local_CountSavedCoins, val);

            Unity_PurchaiseIAP.Instance.Bouth_ADS();
            

            PlayerInventory.money_count += (int)local_deltaVal;
            PlayerPrefs.SetInt("money_count", PlayerInventory.money_count);
            
            Debug.Log("-------------- SAVED  in THE Cloud --------------");

            if (SceneManager.GetActiveScene().name == "MainMenu")
            {
                ShopInventoryPanel.instance.UpdateInventory();
                
            }
        }
    }


    public void Buy_CoinsPlayerPref(float buy_val = 1)
    {
        // Example: local total 100 and a purchase of 50 give 150. If the keychain holds less than
        // 150, it is updated at once.
        float buffVal = buy_val + PlayerPrefs.GetFloat(_Local_CountSavedCoins);

        PlayerPrefs.SetFloat(_Local_CountSavedCoins, buffVal);
        int cloudValue = ICloud_Read(_MoneyKeyName);
        int localMoney = (int)PlayerPrefs.GetFloat(_Local_CountSavedCoins);

        if (cloudValue < localMoney)
        {
            ICloud_Write(_MoneyKeyName, localMoney);
        }

        // The purchase is added to money_count whether or not the keychain write succeeded.
        PlayerInventory.money_count += (int)buy_val;

        if (SceneManager.GetActiveScene().name == "MainMenu")
            ShopInventoryPanel.instance.UpdateInventory();
    }
    #endregion

    #region Read/Write

    /// <summary>
    /// This returns 0 when the key holds an empty string or when reading or parsing throws.
    /// </summary>
    int ICloud_Read(string keyNameR)
    {
        int return_value = 0;

        try
        {
            string value = FSG.iOSKeychain.Keychain.GetValue(keyNameR);

            if (value != string.Empty)
            {
                return_value = int.Parse(FSG.iOSKeychain.Keychain.GetValue(keyNameR));
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("----------------> Произошла ошибка получения данных от ICloud <---------------" + e.ToString());
        }

        return return_value;
    }


    public void ICloud_Write(string keyNameW, int value = 0)
    {
        try
        {
            // The int is stored as its decimal string; the default writes "0".
            string val = string.Empty + value;
            FSG.iOSKeychain.Keychain.SetValue(keyNameW, val);
        }
        catch (System.Exception e)
        {
            Debug.Log("----------------> Произошла ошибка записи данных в ICloud <---------------" + e.ToString());
        }
    }
    #endregion
}
