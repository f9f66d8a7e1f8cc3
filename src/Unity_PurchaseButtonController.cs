/*
 * Drives the main-menu purchase and reward buttons by passing each press to shared singletons for
 * purchases, ads, cloud data, sign-in and analytics. Awake keeps one static instance. Start then
 * sets the ad-removal button from the purchase singleton's flag and matches the reward buttons to
 * whether a rewarded video is loaded. All coin packs go through one helper that buys only while
 * the sign-in flag is set. Set_VisibleButtons with code 3 applies a finished ad removal: it saves
 * the flag, turns ads off and logs the event.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class Unity_PurchaseButtonController : MonoBehaviour {
    public GameObject           Button_BuyADS;

    public GameObject           Button_RewardON;
    public GameObject           Button_RewardOFF;

    public GameObject           Button_RestorePurchases;

    private string              status_NoADS = "status_noads";

    // Static singleton instance
    public static Unity_PurchaseButtonController Instance { get; set; }

    // Singleton
    void Awake() {
        // The first instance to wake becomes Instance, and any later copy destroys its whole
        // GameObject, so other components on that object are removed with it.
        if (!Instance) {
            Instance = this;
        } else {
            Destroy(gameObject);
        }
    }

    void Start() {
        if(SceneManager.GetActiveScene().name == "MainMenu") {
            // The button is active exactly when this purchase flag is true; outside the MainMenu
            // scene the button is left unchanged.
            if (Unity_PurchaiseIAP.Instance.Status_Admob_Purchase) {
                Button_BuyADS.SetActive(true);
            } else {
                Button_BuyADS.SetActive(false);
            }
        }

        State_ButtonShowReward();
    }  

    public void Buttton_ShowRewardVideo() {
        Start_Admob.Instance.ShowRewardVideo();
        My_GoogleAnalytics.Instance.Click_Show_Rewaerd_Video();
    }

    public void Buttton_Buy5000coins() {
        Button_BuyCoins("Buy_5000coins");
    }
    public void Buttton_Buy20000coins() {
        Button_BuyCoins("Buy_20000coins");
    }
    public void Buttton_Buy50000coins() {
        Button_BuyCoins("Buy_50000coins");
    }
    public void Buttton_Buy100000coins() {
        Button_BuyCoins("Buy_100000coins");
    }
    public void Buttton_Buy500000coins() {
        Button_BuyCoins("Buy_500000coins");
    }

    private void Button_BuyCoins(string str_version) {
        // Without sign-in, a press only asks the save singleton to restart its timer and buys
        // nothing, so the player must press again once the flag is set. An unknown product string
        // reaches default and also buys nothing.
        bool _SecurityLogGC = false;
        // Защита / была ли проведена авторизация в Game Center /
        if (Unity_SavedGame.Instance._is_AuthenticateLogin) {
            _SecurityLogGC = true;
        } else {
            // отправим запрос на повторное установление связи с Game Center
            Unity_SavedGame.Instance.Timer_Start();
        }

        // На данный момент полка покупок будет работать только после авторизации в Game Center
        if (_SecurityLogGC) {
            switch (str_version) {
                case "Buy_5000coins":
                    Unity_PurchaiseIAP.Instance.Buy_5000coins();
                    break;

                case "Buy_20000coins":
                    Unity_PurchaiseIAP.Instance.Buy_20000coins();
                    break;

                case "Buy_50000coins":
                    Unity_PurchaiseIAP.Instance.Buy_50000coins();
                    break;

                case "Buy_100000coins":
                    Unity_PurchaiseIAP.Instance.Buy_100000coins();
                    break;

                case "Buy_500000coins":
                    Unity_PurchaiseIAP.Instance.Buy_500000coins();
                    break;

                default:
                    break;
            }
        }
    }

    public void Button_Buy_no_ADS() {
        Unity_PurchaiseIAP.Instance.Buy_no_ads();
    }
    public void Click_Button_RestorePurchases() {
        // The cloud save check is started before purchases are restored.
        SELNONO_iCloudSaved.Instance.Inspection_SavedDataInCloud();
        Unity_PurchaiseIAP.Instance.RestorePurchases();
    }

    public void Set_VisibleButtons(int who, bool stat) {
        switch (who) {
            case 1:
                break;

            case 2:
                break;

            case 3:
                // The stat argument only sets the button, and only in MainMenu; status_noads is
                // always set to 1 whatever stat is.
                if(SceneManager.GetActiveScene().name == "MainMenu") {
                    Button_BuyADS.SetActive(stat);
                }

                PlayerPrefs.SetInt(status_NoADS, 1);
                Unity_PurchaiseIAP.Instance.Inspection_NoADSButton();
                Start_Admob.Instance.DisableAdmob();
                MainMenu.Instance.Set_Active_No_Ads_Button(false);

                My_GoogleAnalytics.Instance.Buy_ADS();
                break;

            default:

                break;
        }
    }

    public void State_ButtonShowReward() {
        // After this runs in MainMenu, exactly one of the ON and OFF buttons is active. Start
        // calls it once, so a video that loads later is shown only after another call.
        if (SceneManager.GetActiveScene().name == "MainMenu") {
            if (Start_Admob.Instance.RewardVideoIsLoaded()) {
                Debug.Log("------------ Button Show Ravard Video Eneblad ---------");
                Button_RewardON.SetActive(true);
                Button_RewardOFF.SetActive(false);
            } else {
                Debug.Log("------------ Button Show Ravard Video Disabled  ---------");
                Button_RewardON.SetActive(false);
                Button_RewardOFF.SetActive(true);
            }
        }
    }
}
