/*
 * Serves the game's scripts through a static Instance set in Awake. Each pop-up is a new copy of
 * the dialog-box prefab, filled by the SetPopUpDetails overload that matches the texts given.
 * Rewarded videos and purchases go to the ad and billing services, and their outcomes come back
 * through the two events. The class also sends analytics events and loads scenes by build index.
 */
using System;
using Ads;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's pop-ups, ads, purchases, analytics events and scene loads.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public static AdsManager Instance;

    public event Action<bool, string> OnItemPurchased;
    public event Action<RewardVideoResults, RewardType, int> OnRewardedVideoCallBack;

    public DialogBox dialogBox;
    public GameObject loadingScreen;

    void Awake()
    {
        Instance = this;
    }

    // No negative text: the single-button pop-up; no instruction either: the heading-only one.
    public void ShowPopUp(string popUpName, string heading, string positiveButtonText, string negativeButtonText, string instruction, Sprite image)
    {
        // Each call makes a new copy, so earlier pop-ups stay open and the prefab itself is never
        // filled.
        DialogBox popUp = Instantiate(dialogBox);

        if (!string.IsNullOrEmpty(negativeButtonText))
        {
            popUp.SetPopUpDetails(popUpName, heading, positiveButtonText, negativeButtonText, instruction, image);
        }
        else if (!string.IsNullOrEmpty(instruction))
        {
            popUp.SetPopUpDetails(popUpName, heading, positiveButtonText, instruction, image);
        }
        else
        {
            popUp.SetPopUpDetails(popUpName, heading, positiveButtonText, image);
        }
    }

    public void ShowUnityAds_RewardedVideo(RewardType type, int value)
    {
        // The cast relies on RewardVideoResults listing Finished, Skipped and Failed in the same
        // order as ShowResult.
        Advertisement.Show("rewardedVideo", result => OnRewardedVideoCallBack?.Invoke((RewardVideoResults)result, type, value));
    }

    public void PurchaseProduct(string sku)
    {
        // The sku is passed back with the result, so listeners can tell which product was paid
        // for.
        Billing.Store.Purchase(sku, result => OnItemPurchased?.Invoke(result, sku));
    }

    public void OnLoading()
    {
        loadingScreen.SetActive(true);
    }

    public void OnReplayButton()
    {
        Advertisement.Show("interstitial", null);
    }

    public void SetEvent(string eventName)
    {
        Analytics.Events.Send(eventName);
    }

    public void LoadScene(int index)
    {
        SceneManager.LoadScene(index);
    }
}
