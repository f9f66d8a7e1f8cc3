/*
 * Main menu controller exposed as a static Instance. At start it shows or hides the No_Ads object
 * from the purchase status, lets other code set that object directly, and forwards exit and button
 * clicks to My_GoogleAnalytics.Instance.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour {


    [SerializeField]
    private GameObject No_Ads;

    public static MainMenu Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start () {
        Get_Active_No_Ads_Button();
	}

    public void Play()
    {
    }

    public void Exit()
    {
        // The session stop is reported before the application quits.
        My_GoogleAnalytics.Instance.Button_Stop_Session();
        Application.Quit();
    }

    public void Get_Active_No_Ads_Button()
    {
        // The object is shown when Status_Admob_Purchase is true and hidden otherwise.
        if(Unity_PurchaiseIAP.Instance.Status_Admob_Purchase)
        {
            No_Ads.SetActive(true);
        }
        else
        {
            No_Ads.SetActive(false);
        }
    }

    public void Set_Active_No_Ads_Button(bool stat)
    {
        if (stat)
        {
            No_Ads.SetActive(true);
        }
        else
        {
            No_Ads.SetActive(false);
        }
    }

    public void Click_Button_No_Ads()
    {
        My_GoogleAnalytics.Instance.Click_Button_NO_ADS();
    }

}
