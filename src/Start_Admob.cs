/*
 * Runs the ads for every scene: the SDK is initialised once, a rewarded video is kept loaded, and
 * scene loads show an interstitial until the removal of ads is bought. A watched video pays the
 * scene that asked for it: the shop's coins in MainMenu, the game-over reward in a game.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using GoogleMobileAds.Api;

public class Start_Admob : MonoBehaviour
{
    public static Start_Admob Instance { get; private set; }

    public string app_id = "app-id";

    private RewardedVideo reward_video;
    private bool is_admob_enabled;

    private void Awake()
    {
        if (Instance == false)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);

            // Interstitials stay off after a restart once the removal of ads was bought.
            is_admob_enabled = PlayerPrefs.GetInt("status_noads") != 1;

            MobileAds.Initialize(app_id);

            reward_video = new RewardedVideo();
            reward_video.OnRewarded += HandleRewardVideoRewarded;
            reward_video.OnClosed += HandleRewardVideoClosed;
            reward_video.Load();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public bool RewardVideoIsLoaded()
    {
        return reward_video.IsLoaded;
    }

    public void ShowRewardVideo()
    {
        reward_video.Show();
    }

    public void ShowInterstitial()
    {
        if (is_admob_enabled)
        {
            Interstitial.Show();
        }
    }

    public void DisableAdmob()
    {
        is_admob_enabled = false;
    }

    private void HandleRewardVideoRewarded(object sender, Reward args)
    {
        if (SceneManager.GetActiveScene().name == "MainMenu")
        {
            ShopInventoryPanel.instance.AddCoins();
            ShopInventoryPanel.instance.SaveInventory();
        }
        else if (ScoreController.instance.coins_less_20)
        {
            GameInventoryPanel.instance.GiveReward(20);
            ScoreController.instance.HideRewardedButton();
        }
        else
        {
            GameInventoryPanel.instance.DoubleCoins();
            ScoreController.instance.DoubleMoney();
        }
    }

    private void HandleRewardVideoClosed(object sender, EventArgs args)
    {
        reward_video.Load();

        // The menu's reward buttons follow the video that was just loaded.
        if (SceneManager.GetActiveScene().name == "MainMenu")
        {
            Unity_PurchaseButtonController.Instance.State_ButtonShowReward();
        }
    }
}
