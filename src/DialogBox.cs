/*
 * Drives a reusable popup: a SetPopUpDetails overload fills in the texts, image and button labels,
 * hides whatever that variant does not use, and stores popUpName as the GameObject name. The two
 * button handlers switch on that name to pick an action: open the store page, start a purchase,
 * show a rewarded video, or just close. Each then sets Time.timeScale to 1 and destroys the popup.
 * Purchase and rewarded-video results come back through AdsManager events. The popup subscribes to
 * these right before each request. The reward handler always unsubscribes, while the purchase
 * handler unsubscribes only after a successful remove_ads result.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class DialogBox : MonoBehaviour 
{
    /// <summary>
    /// Inspector references; Start and every SetPopUpDetails overload use them without null checks,
    /// so each must be assigned.
    /// </summary>
    public Text headingText, instructionText;
    public Image displayImage;
    public Button positiveButton,negativeButton;
    /// <summary>
    /// When true, Start schedules destruction two seconds later, whether or not a button was
    /// pressed.
    /// </summary>
    public bool autoDestroy;
    void Start()
    {
        // The handlers read gameObject.name when clicked, so the name passed to SetPopUpDetails
        // decides what each click does.
        positiveButton.onClick.AddListener(delegate { PositiveButtonCallBack(); });
        negativeButton.onClick.AddListener(delegate { NegativeButtonCallBack(); });
        if (autoDestroy)
        {
            Destroy(gameObject, 2);
        }
        
    }

    /// <summary>
    /// Two-button variant. With a null image, the image object is hidden and the heading and
    /// instruction move to anchored x = 0 while keeping their y.
    /// </summary>
    public void SetPopUpDetails(string popUpName, string heading, string positiveButtonText, string negativeButtonText, string instruction, Sprite image)
    {
        gameObject.name = popUpName;
        headingText.text = heading;
        if (image != null)
        {
            displayImage.overrideSprite = image;
            // SetNativeSize resizes the Image to the sprite's own pixel size, so the layout
            // follows each sprite.
            displayImage.SetNativeSize();
        }
        else
        {
            displayImage.gameObject.SetActive(false);
            instructionText.rectTransform.anchoredPosition = new Vector3(0, instructionText.rectTransform.anchoredPosition.y, 0);
            headingText.rectTransform.anchoredPosition = new Vector3(0, headingText.rectTransform.anchoredPosition.y, 0);
        }
        instructionText.text = instruction;
        // Each label is the first Text found among the button's children, so each button needs a
        // Text child.
        positiveButton.GetComponentInChildren<Text>().text = positiveButtonText;
        negativeButton.GetComponentInChildren<Text>().text = negativeButtonText;
    }
    /// <summary>
    /// One-button variant: hides the negative button and moves the positive one to anchored x = 0,
    /// keeping its y.
    /// </summary>
    public void SetPopUpDetails(string popUpName, string heading, string positiveButtonText,string instruction, Sprite image)
    {
        gameObject.name = popUpName;
        headingText.text = heading;
        instructionText.text = instruction;
        if (image != null)
        {
            displayImage.overrideSprite = image;
            displayImage.SetNativeSize();
        }
        else
        {
            displayImage.gameObject.SetActive(false);
            instructionText.rectTransform.anchoredPosition = new Vector3(0, instructionText.rectTransform.anchoredPosition.y, 0);
            headingText.rectTransform.anchoredPosition = new Vector3(0, headingText.rectTransform.anchoredPosition.y, 0);
        }

        negativeButton.gameObject.SetActive(false);
        positiveButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(0,positiveButton.GetComponent<RectTransform>().anchoredPosition.y);
        positiveButton.GetComponentInChildren<Text>().text = positiveButtonText;
    }

    /// <summary>
    /// Heading-only variant: the same as the one-button form, but it also hides the instruction
    /// text.
    /// </summary>
    public void SetPopUpDetails(string popUpName, string heading, string positiveButtonText, Sprite image)
    {
        gameObject.name = popUpName;
        headingText.text = heading;

        if (image != null)
        {
            displayImage.overrideSprite = image;
            displayImage.SetNativeSize();
        }
        else
        {
            displayImage.gameObject.SetActive(false);
            instructionText.rectTransform.anchoredPosition = new Vector3(0, instructionText.rectTransform.anchoredPosition.y, 0);
            headingText.rectTransform.anchoredPosition = new Vector3(0, headingText.rectTransform.anchoredPosition.y, 0);
        }

        instructionText.gameObject.SetActive(false);
        negativeButton.gameObject.SetActive(false);
        positiveButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, positiveButton.GetComponent<RectTransform>().anchoredPosition.y);
        positiveButton.GetComponentInChildren<Text>().text = positiveButtonText;
    }

    /// <summary>
    /// Picks the action from gameObject.name. A name that matches no case only destroys the popup
    /// and leaves Time.timeScale unchanged.
    /// </summary>
    private void PositiveButtonCallBack()
    {
        switch (gameObject.name) 
        {
            case "RateUsPopUp":
                {
                    // Opens the store listing built from this app's identifier and records
                    // RateUsClicked as the string "true".
                    Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
                    PlayerPrefs.SetString("RateUsClicked", "true");
                    Time.timeScale = 1;
                    break;
                }
            case "RemoveAdsPopUp":
                {
                    if (AdsManager.Instance)
                    {
                        // Subscribes before requesting, so the result event has a listener.
                        // Without AdsManager.Instance the popup simply closes.
                        AdsManager.Instance.OnItemPurchased += Instance_OnPurchaseSucceedCallBack;
                        AdsManager.Instance.PurchaseProduct("remove_ads");
                    }
                    Time.timeScale = 1;
                    break;
                }
            case "MediPack":
                {
                    if (AdsManager.Instance)
                    {
                        // Requests a Health reward with amount 2; RewardedVideoCallBack later
                        // receives the result, type and amount.
                        AdsManager.Instance.OnRewardedVideoCallBack += RewardedVideoCallBack;
                        AdsManager.Instance.ShowUnityAds_RewardedVideo(RewardType.Health, 2);
                    }
                    Time.timeScale = 1;
                    break;
                }
            case "Armor":
                {
                    if (AdsManager.Instance)
                    {
                        AdsManager.Instance.OnRewardedVideoCallBack += RewardedVideoCallBack;
                        AdsManager.Instance.ShowUnityAds_RewardedVideo(RewardType.Armor, 2);
                    }
                    Time.timeScale = 1;
                    break;
                }

            case "Congrats":
                {
                    Time.timeScale = 1;
                    break;
                }
             
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Every listed case breaks without acting, so any name ends the same way: Time.timeScale is
    /// set to 1 and the popup is destroyed.
    /// </summary>
    private void NegativeButtonCallBack()
    {
        switch (gameObject.name)
        {
            case "RateUsPopUp":
                {
                    break;
                }
            case "RemoveAdsPopUp":
                {
                    break;
                }
            case "Armor":
                {
                    break;
                }
            case "MediPack":
                {
                    break;
                }

            case "Congrats":
                {
                    break;
                }
        }
        Time.timeScale = 1;
        Destroy(gameObject);
    }

    /// <summary>
    /// Writes RemoveAds = "true" only for a successful remove_ads result; otherwise the handler
    /// stays subscribed.
    /// </summary>
    private void Instance_OnPurchaseSucceedCallBack(bool result, string sku)
    {
        if (result && sku == "remove_ads")
        {
            PlayerPrefs.SetString("RemoveAds", "true");
            AdsManager.Instance.OnItemPurchased -= Instance_OnPurchaseSucceedCallBack;
        }
    }

    /// <summary>
    /// Adds val armor or health only when the video finished, then opens an imageless Congrats
    /// popup through AdsManager. It unsubscribes on every result, including skipped or failed
    /// videos.
    /// </summary>
    private void RewardedVideoCallBack(RewardVideoResults result, RewardType type, int val)
    {
        if (result == RewardVideoResults.Finished && type == RewardType.Armor)
        {
            GameController.instance.AddArmourToPlayer(val);
            // The name "Congrats" sends this popup's positive click into the case that only sets
            // Time.timeScale to 1.
            AdsManager.Instance.ShowPopUp("Congrats", "Congrats", "Ok", string.Empty, "You have earned two Armor kit ", null);
        }
        else if (result == RewardVideoResults.Finished && type == RewardType.Health)
        {
            GameController.instance.AddPlayerHealth(val);
            AdsManager.Instance.ShowPopUp("Congrats", "Congrats", "Ok", string.Empty, "You have earned two Health kit ", null);
        }
        AdsManager.Instance.OnRewardedVideoCallBack -= RewardedVideoCallBack;
    }
}
