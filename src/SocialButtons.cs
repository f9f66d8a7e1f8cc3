/*
 * Manages promotion buttons for four other apps and a set of external link buttons. Start records
 * an app as installed in PlayerPrefs when the Android package manager can launch it. It then shows
 * the first of the four buttons whose flag is still unset, or none if all are set. Opening an app
 * page sets its flag, hides its button and adds coins to the saved total, after which Start no
 * longer shows that button.
 */
using UnityEngine;

public class SocialButtons : MonoBehaviour {

    public GameObject app1_bt;
    public GameObject app2_bt;
    public GameObject app3_bt;
    public GameObject app4_bt;

    /// <summary>
    /// Each is true when the matching flag is set; at most one button is visible, chosen in fixed
    /// order 1 to 4.
    /// </summary>
    bool hide_app1_icon;
    bool hide_app2_icon;
    bool hide_app3_icon;
    bool hide_app4_icon;

    void Start()
    {
        // Uses Unity's null check: setup stops only when the first three buttons are all
        // unassigned.
        if (!app1_bt && !app2_bt && !app3_bt)
        {
            return;
        }

        // A flag is set to 1 once its app is found installed; a flag already set is not checked
        // against the device again.
        if (PlayerPrefs.GetInt("TheVikings") == 0 && IsAppInstalled("com.selnono.TheVikings"))
        {
            PlayerPrefs.SetInt("TheVikings", 1);
        }
        if (PlayerPrefs.GetInt("TheCatapult") == 0 && IsAppInstalled("com.selnono.TheCatapult"))
        {
            PlayerPrefs.SetInt("TheCatapult", 1);
        }
        if (PlayerPrefs.GetInt("TheArchers2") == 0 && IsAppInstalled("com.selnono.TheArchers2"))
        {
            PlayerPrefs.SetInt("TheArchers2", 1);
        }
        if (PlayerPrefs.GetInt("TheNinja") == 0 && IsAppInstalled("com.selnono.TheNinja"))
        {
            PlayerPrefs.SetInt("TheNinja", 1);
        }

        // Flags are read back through GlobalVariables.GetBool after the install checks, so an
        // install detected just now already hides its button.
        hide_app1_icon = GlobalVariables.GetBool("TheVikings");
        hide_app2_icon = GlobalVariables.GetBool("TheCatapult");
        hide_app3_icon = GlobalVariables.GetBool("TheArchers2");
        hide_app4_icon = GlobalVariables.GetBool("TheNinja");

        // With no flags set the first button shows, the same result as the next branch.
        if (!hide_app1_icon && !hide_app2_icon && !hide_app3_icon && !hide_app4_icon)
        {
            app1_bt.SetActive(true);
            app2_bt.SetActive(false);
            app3_bt.SetActive(false);
            app4_bt.SetActive(false);
        }
        else if (!hide_app1_icon)
        {
            app1_bt.SetActive(true);
            app2_bt.SetActive(false);
            app3_bt.SetActive(false);
            app4_bt.SetActive(false);
        }
        else if (!hide_app2_icon)
        {
            app1_bt.SetActive(false);
            app2_bt.SetActive(true);
            app3_bt.SetActive(false);
            app4_bt.SetActive(false);
        }
        else if (!hide_app3_icon)
        {
            app1_bt.SetActive(false);
            app2_bt.SetActive(false);
            app3_bt.SetActive(true);
            app4_bt.SetActive(false);
        }
        else if (!hide_app4_icon)
        {
            app1_bt.SetActive(false);
            app2_bt.SetActive(false);
            app3_bt.SetActive(false);
            app4_bt.SetActive(true);
        }
        else
        {
            app1_bt.SetActive(false);
            app2_bt.SetActive(false);
            app3_bt.SetActive(false);
            app4_bt.SetActive(false);
        }
    }

    public void OpenApp1()
	{
        Application.OpenURL("market://details?id=com.selnono.TheVikings");
        // Setting the flag keeps this button hidden on later Starts.
        PlayerPrefs.SetInt("TheVikings", 1);
        app1_bt.SetActive(false);

        // The first button credits 999 coins and the other three 499 each; the new total is saved
        // at once.
        PlayerInventory.money_count += 999;
        PlayerPrefs.SetInt("money_count", PlayerInventory.money_count);
    }

    public void OpenApp2()
    {
        Application.OpenURL("market://details?id=com.selnono.TheCatapult");
        PlayerPrefs.SetInt("TheCatapult", 1);
        app2_bt.SetActive(false);

        PlayerInventory.money_count += 499;
        PlayerPrefs.SetInt("money_count", PlayerInventory.money_count);
    }

    public void OpenApp3()
	{
        Application.OpenURL("market://details?id=com.selnono.TheArchers2");
        PlayerPrefs.SetInt("TheArchers2", 1);
        app3_bt.SetActive(false);

        PlayerInventory.money_count += 499;
        PlayerPrefs.SetInt("money_count", PlayerInventory.money_count);
    }

    public void OpenApp4()
    {
        Application.OpenURL("market://details?id=com.selnono.TheNinja");
        PlayerPrefs.SetInt("TheNinja", 1);
        app4_bt.SetActive(false);

        PlayerInventory.money_count += 499;
        PlayerPrefs.SetInt("money_count", PlayerInventory.money_count);
    }

    private bool IsAppInstalled(string bundleID)
    {
        // Asks the current Android activity's PackageManager for a launch intent; a package with
        // none counts as not installed.
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
        Debug.Log(" ********LaunchOtherApp ");
        AndroidJavaObject launchIntent = null;
        try
        {
            launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
        }
        catch (System.Exception ex)
        {
            // A failed Java call is logged and leaves launchIntent null, so the method returns
            // false.
            Debug.Log("exception" + ex.Message);
        }

        if (launchIntent == null)
            return false;
        else
            return true;
    }

    // Ссылки на другие приложения
    public void bt_MoreApp()
    {
        // на страницу всех наших приложений
        Application.OpenURL("market://search?q=pub:SELNONO");
    }

    public void bt_RateApp()
    {
        // на страницу нашего приложения
        Application.OpenURL("market://details?id=com.selnono.TheSpearman");
    }

    public void bt_Facebook()
    {
        Application.OpenURL("https://www.facebook.com/TelmeTorGames");
    }

    public void bt_Twitter()
    {
        Application.OpenURL("https://twitter.com/TelmeTorApps");
    }

    public void bt_Vk()
    {
        Application.OpenURL("https://vk.com/telmetorgames");
    }

    public void bt_G_plus()
    {
        Application.OpenURL("https://plus.google.com/u/1/100000000000000000001/posts");
    }


}
