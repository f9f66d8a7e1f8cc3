/*
 * Buys the coin packs and the removal of ads through the store, and keeps whether the removal of
 * ads is still for sale. A paid pack goes to the cloud save (the keychain on iOS); a paid or
 * restored removal of ads goes to Unity_PurchaseButtonController.Set_VisibleButtons(3, ...).
 */
using UnityEngine;
using Billing;

public class Unity_PurchaiseIAP : MonoBehaviour
{
    public static Unity_PurchaiseIAP Instance { get; private set; }

    private string product_no_ads = "no_ads";
    private string status_NoADS = "status_noads";

    /// <summary>
    /// True while the removal of ads is still for sale; Inspection_NoADSButton sets it.
    /// </summary>
    public bool Status_Admob_Purchase { get; private set; }

    private void Awake()
    {
        if (Instance == false)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            Inspection_NoADSButton();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void Buy_5000coins()
    {
        Buy_Coins("coins_5000", 5000);
    }

    public void Buy_20000coins()
    {
        Buy_Coins("coins_20000", 20000);
    }

    public void Buy_50000coins()
    {
        Buy_Coins("coins_50000", 50000);
    }

    public void Buy_100000coins()
    {
        Buy_Coins("coins_100000", 100000);
    }

    public void Buy_500000coins()
    {
        Buy_Coins("coins_500000", 500000);
    }

    private void Buy_Coins(string product_id, int count_coins)
    {
        Store.Purchase(product_id, true, (bool paid) =>
        {
            if (paid)
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    SELNONO_iCloudSaved.Instance.Buy_CoinsPlayerPref(count_coins);
                }
                else
                {
                    Unity_SavedGame.Instance.Buy_CoinsPlayerPref(count_coins);
                }
            }
        });
    }

    public void Buy_no_ads()
    {
        Store.Purchase(product_no_ads, false, (bool paid) =>
        {
            if (paid)
            {
                Unity_PurchaseButtonController.Instance.Set_VisibleButtons(3, false);
            }
        });
    }

    public void RestorePurchases()
    {
        Store.Restore((string product_id) =>
        {
            if (product_id == product_no_ads)
            {
                Unity_PurchaseButtonController.Instance.Set_VisibleButtons(3, false);
            }
        });
    }

    public void Inspection_NoADSButton()
    {
        Status_Admob_Purchase = PlayerPrefs.GetInt(status_NoADS) != 1;
    }

    public void Bouth_ADS()
    {
        PlayerPrefs.SetInt(status_NoADS, 1);
        Inspection_NoADSButton();
        Start_Admob.Instance.DisableAdmob();
    }
}
