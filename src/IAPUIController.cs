/*
 * Runs the in-game store UI: a chapter-unlock menu and a hints menu whose product buttons are
 * rebuilt from prefabs each time a menu opens, plus a rewarded-video button capped at two views
 * per calendar day. Start shows the store entry button only in the "Hub" scene, and only while
 * infinite hints or the level-80 purchase is still missing; it also loads the saved ad count and
 * date. Listeners wired in CreateIAPButton send purchase results to OnPurchaseComplete,
 * OnPurchaseFailed or ShowNetworkError, and all of these fill one shared message box. When that
 * box is dismissed, OnShowHintsPurchasedComplete closes the menus and, outside the Hub, deals hint
 * cards. The ShowMenu call that opened a menu sets purchaseCompleteCallback, and CloseMenu clears
 * it.
 */
using Zenrovan.AnalyticData;
using Zenrovan.Audio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IAPUIController : MonoBehaviour
{
    /// <summary>
    /// The same zone id serves both the readiness check and Advertisement.Show.
    /// </summary>
    const string RewardedVideoZoneID = "rewardedVideo";
    /// <summary>
    /// Daily cap, compared with adsWatched both when the menu is drawn and when the ad button is
    /// pressed.
    /// </summary>
    const int AdsPerDay = 2;
    const string LastAdsDatePrefsKey = "LastAdsDate";
    const string AdsWatchedPrefsKey = "AdsWatched";
    /// <summary>
    /// Dates are stored at day granularity, so "same day" is a plain string comparison and the ad
    /// counter resets at local midnight; a view at 23:59 and one at 00:01 give different strings.
    /// </summary>
    const string DateTimeFormat = "dd/MM/yyyy";

    const string HintsPurchasedStringID = "IAP_PURCHASE_HINT";
    const string UnlockFullGamePurchasedStringID = "IAP_UNLOCK_SUCCESSFUL";
    const string CountdownFormat = @"hh\:mm\:ss";
    const string NetworkErrorStringID = "ERR_NETWORK";

    [SerializeField]
    private GameObject iapButton;

    [SerializeField]
    private GameObject iapButtonNoEntry;

    [SerializeField]
    private GameObject rewardedVideoButtonPrefab;

    [SerializeField]
    private GameObject buttonPrefab;

    [SerializeField]
    private GameObject hintsPrefab;

    [SerializeField]
    private Transform chapterUnlockButtonParent;

    [SerializeField]
    private Transform hintsButtonParent;

    [SerializeField]
    private Transform adsButtonParent;

    [SerializeField]
    private GameObject chapterUnlockMenu;

    [SerializeField]
    private GameObject hintsMenu;

    [SerializeField]
    private CustomAnalytics videoWatchedAnalytics;

    [SerializeField]
    private AnalyticsManager fullGameUnlocked;

    [SerializeField]
    private CustomAnalytics numberOfHintsPurchased;

    [SerializeField]
    private GameObject messageBox;

    [SerializeField]
    private TextMeshProUGUI messageText;

    [SerializeField]
    private Image messageImage;

    [SerializeField]
    private Sprite chapterUnlockImage;

    [SerializeField]
    private Sprite hintImage1;

    [SerializeField]
    private Sprite hintImage5;

    [SerializeField]
    private Sprite hintImage12;

    [SerializeField]
    private Sprite hintImage25;

    [SerializeField]
    private Sprite hintImageInfinite;

    // Ads Button
    [SerializeField]
    private Button rewardedAdsButton;

    [SerializeField]
    private GameObject playIcon;

    [SerializeField]
    private GameObject waitIcon;

    [SerializeField]
    private Text timerText;

    [SerializeField]
    private GameObject adsGlow;

    [SerializeField]
    private GameObject messageboxGlow;

    [SerializeField]
    private GameObject errorCloseButton;

    [SerializeField]
    private GameObject confirmCloseButton;

    [SerializeField]
    private GameObject hintCard;

    [SerializeField]
    private AudioPlayer audioPlayer;

    [SerializeField]
    private AudioClip purchaseSuccessfulAudio;

    [SerializeField]
    private GameObject cardDealSound;

    [SerializeField]
    private BackButtonEventHandler backButtonEventHandler;

    [SerializeField]
    private AudioClip enabledButtonAudio;

    [SerializeField]
    private AudioClip disabledButtonAudio;

    /// <summary>
    /// Invoked after a successful purchase. CloseMenu nulls it, so a purchase that completes after
    /// the menu has closed does not run it.
    /// </summary>
    public Action purchaseCompleteCallback;

    /// <summary>
    /// Only meaningful together with lastTimeWatchedAds, the day on which this count was reached.
    /// </summary>
    int adsWatched = 0;

    string lastTimeWatchedAds = "";

    GameObject previousFocusedObject = null;

    /// <summary>
    /// Kept so that each resume restarts the delayed network check instead of stacking a second
    /// one.
    /// </summary>
    Coroutine updateNetworkStatusCoroutine = null;

    /// <summary>
    /// Countdown started when the daily ad cap is reached; CloseMenu stops it.
    /// </summary>
    Coroutine timerCoroutine = null;


    public void Start()
    {
        // The store entry button exists only in the Hub, and only while something is left to buy.
        if(SceneManager.GetActiveScene().name == "Hub")
        {
            if (Zenrovan.Singleton<GameSaveManager>.Instance.GetInt("InfiniteHints", 0) == 0 || Zenrovan.Singleton<GameSaveManager>.Instance.GetInt("PurchasedLevel", 0) < 80)
            {
                iapButton.SetActive(true);

                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    iapButtonNoEntry.SetActive(true);
                }
                else
                {
                    iapButtonNoEntry.SetActive(false);
                }
            }
            else
                iapButton.SetActive(false);
        }
        else
            iapButton.SetActive(false);

        adsWatched = Zenrovan.Singleton<GameSaveManager>.Instance.GetInt(AdsWatchedPrefsKey, 0);
        // Defaults to today when no date is saved, so a first run counts as the same day as the
        // stored count.
        lastTimeWatchedAds = Zenrovan.Singleton<GameSaveManager>.Instance.GetString(LastAdsDatePrefsKey, DateTime.Now.ToString(DateTimeFormat));

        rewardedAdsButton.onClick.AddListener(ShowRewardedAds);

        var m = IAPManager.Instance;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // A false pauseStatus means the app is resuming, when connectivity may have changed.
        if (!pauseStatus)
        {
            if (updateNetworkStatusCoroutine != null)
                StopCoroutine(updateNetworkStatusCoroutine);
            updateNetworkStatusCoroutine = StartCoroutine(UpdateNetworkStatus());
        }
    }

    IEnumerator UpdateNetworkStatus()
    {
        // Waits five real seconds, unaffected by timeScale, before sampling reachability.
        yield return new WaitForSecondsRealtime(5);
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            iapButtonNoEntry.SetActive(true);
        }
        else
        {
            iapButtonNoEntry.SetActive(false);
        }

        // Asks every child button to refresh its label; with DontRequireReceiver, children that
        // have no UpdateText raise no error.
        chapterUnlockButtonParent.BroadcastMessage("UpdateText", SendMessageOptions.DontRequireReceiver);
        hintsButtonParent.BroadcastMessage("UpdateText", SendMessageOptions.DontRequireReceiver);
    }


    public void ShowMenu()
    {
        // Shows the chapter-unlock menu until PurchasedLevel reaches 80, then the hints menu, with
        // no completion callback in either case.
        iapButtonNoEntry.SetActive(false);

        if (Zenrovan.Singleton<GameSaveManager>.Instance.GetInt("PurchasedLevel", 0) < 80)
            ShowMenu(null);
        else
            ShowHintsMenu(null);
    }

    public void ShowMenu(Action onPurchaseCompleteCallback)
    {
        var cursorController = FindObjectOfType<CursorController>();
        if (cursorController != null)
            cursorController.EnterIAP();

        // Replaces any earlier callback; only the most recent opener is notified.
        purchaseCompleteCallback = onPurchaseCompleteCallback;
        chapterUnlockMenu.SetActive(true);

        LoadButtons();
    }

    public void ShowHintsMenu(Action onPurchaseCompleteCallback)
    {
        var cursorController = FindObjectOfType<CursorController>();
        if (cursorController != null)
            cursorController.EnterIAP();

        purchaseCompleteCallback = onPurchaseCompleteCallback;
        hintsMenu.SetActive(true);

        LoadHintsMenu();
    }

    public void CloseMenu()
    {
        // Stopping the countdown here keeps it from writing timer text while the menu is hidden.
        if (timerCoroutine != null)
        {
            StopCoroutine(timerCoroutine);
            timerCoroutine = null;
        }

        var cursorController = FindObjectOfType<CursorController>();
        if (cursorController != null)
            cursorController.ExitIAP();

        purchaseCompleteCallback = null;
        chapterUnlockMenu.SetActive(false);
        hintsMenu.SetActive(false);
    }

    public void LoadHintsMenu()
    {
        // Clears the buttons from the last opening. Iterating backwards keeps the child indices
        // valid while they are removed.
        for (int i = hintsButtonParent.childCount - 1; i >= 0; i--)
            Destroy(hintsButtonParent.GetChild(i).gameObject);

        adsGlow.SetActive(false);
        // A stored date other than today resets the in-memory count. The reset is saved only at
        // the next ad view.
        if (lastTimeWatchedAds != DateTime.Now.ToString(DateTimeFormat))
            adsWatched = 0;

        // The ads button, when it is clickable; the product row uses it as the target for up and
        // down navigation.
        Selectable firstOne = null;


        // Ads
        if (Advertisement.IsReady(RewardedVideoZoneID))
        {
            // There are three states. Ready and under the cap shows the play icon and glow. Ready
            // with the cap reached shows a countdown to midnight. Not ready shows the wait icon.
            if (adsWatched < AdsPerDay)
            {
                adsGlow.SetActive(true);
                playIcon.SetActive(true);
                timerText.gameObject.SetActive(false);
                waitIcon.SetActive(false);
                firstOne = rewardedAdsButton;
            }
            else
            {
                playIcon.SetActive(false);
                timerText.gameObject.SetActive(true);
                waitIcon.SetActive(false);
                timerCoroutine = StartCoroutine(TimerCountdown());
            }
        }
        else
        {
            playIcon.SetActive(false);
            timerText.gameObject.SetActive(false);
            waitIcon.SetActive(true);
        }

        // Products
        List<Selectable> all = new List<Selectable>();
        all.Add(CreateIAPButton("com.marker.samsara.hints5", hintsButtonParent, hintsPrefab, hintImage5).GetComponent<Selectable>());
        all.Add(CreateIAPButton("com.marker.samsara.hints12", hintsButtonParent, hintsPrefab, hintImage12).GetComponent<Selectable>());
        all.Add(CreateIAPButton("com.marker.samsara.hints25", hintsButtonParent, hintsPrefab, hintImage25).GetComponent<Selectable>());
        all.Add(CreateIAPButton("com.marker.samsara.hints_infinite_new", hintsButtonParent, hintsPrefab, hintImageInfinite).GetComponent<Selectable>());

        // Builds a wrap-around left/right ring over the product buttons. With four buttons, left
        // from button 0 goes to button 3 and right from button 3 goes to button 0.
        for (int i = 0; i < all.Count; i++)
        {
            var current = all[i];
            Navigation nav = current.navigation;
            if (i == 0)
                nav.selectOnLeft = all[all.Count - 1];
            else
                nav.selectOnLeft = all[i - 1];
            if (i == all.Count - 1)
                nav.selectOnRight = all[0];
            else
                nav.selectOnRight = all[i + 1];
            // When the ads button is usable, up and down from every product lead to it, and its
            // own up and down lead back to the first product.
            if (firstOne != null)
            {
                nav.selectOnDown = firstOne;
                nav.selectOnUp = firstOne;
                if (i == 0)
                {
                    Navigation nav2 = firstOne.navigation;
                    nav2.selectOnUp = current;
                    nav2.selectOnDown = current;
                    firstOne.navigation = nav2;
                }
            }
            // Navigation is a struct, so the edited copy must be assigned back to take effect.
            current.navigation = nav;
        }
    }


    public void LoadButtons()
    {
        // Stores whatever had UI focus before the menu rebuilt its buttons.
        previousFocusedObject = EventSystem.current.currentSelectedGameObject;

        for (int i = chapterUnlockButtonParent.childCount - 1; i >= 0; i--)
            Destroy(chapterUnlockButtonParent.GetChild(i).gameObject);

        CreateIAPButton("com.marker.samsara.wheel1.chapter_3_4_5_6_7_8_9", chapterUnlockButtonParent, buttonPrefab);
    }

    public void ShowRewardedAds()
    {
        // Without an ad ready or an ad left for today, the press only plays the disabled sound.
        if (Advertisement.IsReady(RewardedVideoZoneID) && adsWatched < AdsPerDay)
        {
            audioPlayer.PlayWorldAudio(enabledButtonAudio);

            // The count and date are saved before the ad plays, so a skipped or failed ad still
            // uses up a daily view. Going from 1 to 2 reaches the cap.
            adsWatched++;
            videoWatchedAnalytics.Increment(1);
            lastTimeWatchedAds = DateTime.Now.ToString(DateTimeFormat);
            Zenrovan.Singleton<GameSaveManager>.Instance.SetInt(AdsWatchedPrefsKey, adsWatched);
            Zenrovan.Singleton<GameSaveManager>.Instance.SetString(LastAdsDatePrefsKey, lastTimeWatchedAds);

            var options = new ShowOptions { resultCallback = HandleRewardedAdsResult };
            Advertisement.Show(RewardedVideoZoneID, options);
        }
        else
        {
            audioPlayer.PlayWorldAudio(disabledButtonAudio);
        }
    }

    /// <summary>
    /// Only a finished ad grants a hint (one). The menu closes whatever the result.
    /// </summary>
    private void HandleRewardedAdsResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                HintsManager.AddHints(1);
                // Shows the one-hint sprite, which later makes OnShowHintsPurchasedComplete deal a
                // single card.
                ShowHintsPurchased(1);
                break;
            case ShowResult.Skipped:
                Debug.LogWarning("Video was skipped.");
                break;
            case ShowResult.Failed:
                Debug.LogWarning("Video failed to show.");
                break;
        }
        CloseMenu();
    }

    /// <summary>
    /// Instantiates the prefab under parent and configures each active IAPStoreButton inside it
    /// with the product id, the sprite and the purchase listeners. Returns the first button of
    /// Purchase type, or null if there is none.
    /// </summary>
    GameObject CreateIAPButton(string productID, Transform parent, GameObject prefab, Sprite itemSprite = null)
    {
        var temp = Instantiate(prefab, Vector3.zero, Quaternion.identity, parent);
        // Resets the local transform so the instance sits at the parent's origin with unit scale,
        // whatever the parent's own transform.
        temp.transform.localPosition = Vector3.zero;
        temp.transform.localScale = Vector3.one;
        temp.transform.localEulerAngles = Vector3.zero;

        // Passing false skips inactive children, so disabled buttons in the prefab are left
        // unconfigured.
        var products = temp.GetComponentsInChildren<IAPStoreButton>(false);
        for (int i = 0; i < products.Length; i++)
        {
            var product = products[i];
            product.productId = productID;

            // The item sprite goes only onto Purchase-type buttons that have an image slot.
            if (itemSprite != null && product.itemImage != null && product.buttonType == IAPStoreButton.ButtonType.Purchase)
                product.itemImage.sprite = itemSprite;

            product.onPurchaseComplete.AddListener(OnPurchaseComplete);
            product.onPurchaseFailed.AddListener(OnPurchaseFailed);
            product.onNetworkError.AddListener(ShowNetworkError);

            // Refreshes the label now that productId has been set.
            product.UpdateText();

            var button = product.GetComponent<Button>();
            if (button != null)
                button.onClick.AddListener(PlayButtonClickSound);
        }

        // A second pass, so that every button is wired before one is returned.
        for (int i = 0; i < products.Length; i++)
        {
            var product = products[i];
            if (product.buttonType == IAPStoreButton.ButtonType.Purchase)
            {
                return product.gameObject;
            }
        }
        return null;
    }

    void PlayButtonClickSound()
    {
        audioPlayer.PlayWorldAudio(enabledButtonAudio);
    }


    /// <summary>
    /// Dispatches on product id. Both chapter ids count as the full-game unlock, and the
    /// infinite-hints product uses -1 as its amount for both analytics and the message.
    /// </summary>
    void OnPurchaseComplete(Product product)
    {
        Debug.Log("Purchased " + product.metadata.localizedTitle);

        if (product.definition.id == "com.marker.samsara.wheel1.chapter_3_4_5_6_7_8_9" ||
            product.definition.id == "com.marker.samsara.wheel1.chapter_3_4_5_6_7_8_9_unlock")
        {
            fullGameUnlocked.Send();
            ShowGameUnlock();
        }

        if (product.definition.id == "com.marker.samsara.hints5")
        {
            numberOfHintsPurchased.Set(5);
            ShowHintsPurchased(5);
        }
        if (product.definition.id == "com.marker.samsara.hints12")
        {
            numberOfHintsPurchased.Set(12);
            ShowHintsPurchased(12);
        }

        if (product.definition.id == "com.marker.samsara.hints25")
        {
            numberOfHintsPurchased.Set(25);
            ShowHintsPurchased(25);
        }

        if (product.definition.id == "com.marker.samsara.hints_infinite_new")
        {
            numberOfHintsPurchased.Set(-1);
            ShowHintsPurchased(-1);
        }

        // Runs after the success message has been set up.
        if (purchaseCompleteCallback != null)
            purchaseCompleteCallback();
    }

    /// <summary>
    /// Shows the error layout: close button only, with no glow and no image. The hidden image is
    /// what OnShowHintsPurchasedComplete later reads as "error".
    /// </summary>
    void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        messageBox.SetActive(true);
        errorCloseButton.SetActive(true);
        confirmCloseButton.SetActive(false);
        messageboxGlow.SetActive(false);

        messageImage.gameObject.SetActive(false);

        // The enum name is the localization key; for example, a reason of UserCancelled looks up
        // "UserCancelled".
        messageText.SetText(Zenrovan.Singleton<LocalizationManager>.Instance.GetLocalizedString(reason.ToString()));

        Debug.LogWarning(String.Format("Purchase Failed, Product: {0}, Reason: {1}", product.definition.id, reason.ToString()));
    }

    void ShowNetworkError()
    {
        messageBox.SetActive(true);
        errorCloseButton.SetActive(true);
        confirmCloseButton.SetActive(false);
        messageboxGlow.SetActive(false);

        messageImage.gameObject.SetActive(false);

        messageText.SetText(Zenrovan.Singleton<LocalizationManager>.Instance.GetLocalizedString(NetworkErrorStringID));
    }

    /// <summary>
    /// If the message box is already open, the success message is delayed three seconds and then
    /// overwrites the box rather than queueing.
    /// </summary>
    public void ShowHintsPurchased(int amount)
    {
        if (messageBox.activeSelf)
        {
            StartCoroutine(DelayShowHintsPurchased(3, amount));
        }
        else
        {
            messageImage.gameObject.SetActive(true);
            messageboxGlow.SetActive(true);
            errorCloseButton.SetActive(false);
            confirmCloseButton.SetActive(true);

            // For an amount of 12, "(x)" becomes "12"; for -1 it becomes "∞".
            if (amount > 0)
                messageText.SetText(Zenrovan.Singleton<LocalizationManager>.Instance.GetLocalizedString(HintsPurchasedStringID).Replace("(x)", amount.ToString()));
            else
                messageText.SetText(Zenrovan.Singleton<LocalizationManager>.Instance.GetLocalizedString(HintsPurchasedStringID).Replace("(x)", "∞"));

            // The chosen sprite also records the amount: OnShowHintsPurchasedComplete reads it
            // back to decide how many cards to deal. Any other amount keeps the previous sprite.
            switch (amount)
            {
                case 1:
                    messageImage.sprite = hintImage1;
                    break;
                case 5:
                    messageImage.sprite = hintImage5;
                    break;
                case 12:
                    messageImage.sprite = hintImage12;
                    break;
                case 25:
                    messageImage.sprite = hintImage25;
                    break;
                case -1:
                    messageImage.sprite = hintImageInfinite;
                    break;
            }

            messageBox.SetActive(true);
            audioPlayer.PlayLocalAudio(purchaseSuccessfulAudio);
        }
    }

    /// <summary>
    /// Same layout as ShowHintsPurchased, after a wait scaled by timeScale. It does not check again
    /// whether the box is still open.
    /// </summary>
    IEnumerator DelayShowHintsPurchased(float delayTime, int amount)
    {
        yield return new WaitForSeconds(delayTime);

        messageImage.gameObject.SetActive(true);
        messageboxGlow.SetActive(true);
        errorCloseButton.SetActive(false);
        confirmCloseButton.SetActive(true);

        if (amount > 0)
            messageText.SetText(Zenrovan.Singleton<LocalizationManager>.Instance.GetLocalizedString(HintsPurchasedStringID).Replace("(x)", amount.ToString()));
        else
            messageText.SetText(Zenrovan.Singleton<LocalizationManager>.Instance.GetLocalizedString(HintsPurchasedStringID).Replace("(x)", "∞"));

        switch (amount)
        {
            case 1:
                messageImage.sprite = hintImage1;
                break;
            case 5:
                messageImage.sprite = hintImage5;
                break;
            case 12:
                messageImage.sprite = hintImage12;
                break;
            case 25:
                messageImage.sprite = hintImage25;
                break;
            case -1:
                messageImage.sprite = hintImageInfinite;
                break;
        }

        messageBox.SetActive(true);
        audioPlayer.PlayLocalAudio(purchaseSuccessfulAudio);
    }

    /// <summary>
    /// Closes the store menus before showing the unlock message, or does so three seconds later if
    /// a message is already showing.
    /// </summary>
    public void ShowGameUnlock()
    {
        if (messageBox.activeSelf)
        {
            StartCoroutine(DelayShowGameUnlock(3));
        }
        else
        {
            // Closing first also nulls purchaseCompleteCallback. The callback has still run,
            // because OnPurchaseComplete invokes it after this returns.
            CloseMenu();

            messageImage.gameObject.SetActive(true);
            messageboxGlow.SetActive(true);
            errorCloseButton.SetActive(false);
            confirmCloseButton.SetActive(true);

            messageText.SetText(Zenrovan.Singleton<LocalizationManager>.Instance.GetLocalizedString(UnlockFullGamePurchasedStringID));
            messageImage.sprite = chapterUnlockImage;

            messageBox.SetActive(true);
            audioPlayer.PlayLocalAudio(purchaseSuccessfulAudio);
        }
    }

    IEnumerator DelayShowGameUnlock(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        CloseMenu();

        messageImage.gameObject.SetActive(true);
        messageboxGlow.SetActive(true);
        errorCloseButton.SetActive(false);
        confirmCloseButton.SetActive(true);

        messageText.SetText(Zenrovan.Singleton<LocalizationManager>.Instance.GetLocalizedString(UnlockFullGamePurchasedStringID));
        messageImage.sprite = chapterUnlockImage;

        messageBox.SetActive(true);
        audioPlayer.PlayLocalAudio(purchaseSuccessfulAudio);
    }

    /// <summary>
    /// Handles dismissal of the shared message box. For an error it returns focus to the open menu
    /// and leaves it open. For a success it closes the menus, deals cards and rechecks the store
    /// button.
    /// </summary>
    public void OnShowHintsPurchasedComplete()
    {
        // The error close button is visible only in the error layouts.
        if (errorCloseButton.activeSelf)
        {
            if (chapterUnlockMenu.activeSelf)
                backButtonEventHandler.SetFocuse(chapterUnlockMenu);
            else
                backButtonEventHandler.SetFocuse(hintsMenu);
        }

        // The image is hidden only for errors, so the menu stays open for a retry.
        if (!messageImage.gameObject.activeSelf)
            return;

        CloseMenu();

        int hintReceived = 0;
        // The sprite maps back to a card count: hintImage12 gives 12, the infinite sprite is
        // capped at 25, and chapterUnlockImage matches nothing and gives 0.
        if (messageImage.sprite == hintImage1)
            hintReceived = 1;
        else if (messageImage.sprite == hintImage5)
            hintReceived = 5;
        else if (messageImage.sprite == hintImage12)
            hintReceived = 12;
        else if (messageImage.sprite == hintImage25)
            hintReceived = 25;
        else if (messageImage.sprite == hintImageInfinite)
            hintReceived = 25;

        if (hintReceived > 0)
        {
            // Cards are dealt only in a level scene, never in the Hub.
            if (SceneManager.GetActiveScene().name != "Hub")
                StartCoroutine(SpawnCards(hintReceived));
        }

        // Repeats the rule from Start, because the purchase may have changed both saved values.
        if(SceneManager.GetActiveScene().name == "Hub")
        {
            if (Zenrovan.Singleton<GameSaveManager>.Instance.GetInt("InfiniteHints", 0) == 0 || Zenrovan.Singleton<GameSaveManager>.Instance.GetInt("PurchasedLevel", 0) < 80)
                iapButton.SetActive(true);
            else
                iapButton.SetActive(false);
        }
        else
            iapButton.SetActive(false);


    }

    /// <summary>
    /// Keeps the deal-sound object active while cards spawn under this object 0.1 s apart. Five
    /// cards take 0.5 s, and a further 0.5 s follows whenever there is more than one card.
    /// </summary>
    IEnumerator SpawnCards(int numberOfCards)
    {
        cardDealSound.SetActive(true);
        for (int i = 0; i < numberOfCards; i++)
        {
            var card = Instantiate(hintCard, transform);
            card.SetActive(true);
            yield return new WaitForSeconds(0.1f);
        }

        if (numberOfCards > 1)
            yield return new WaitForSeconds(0.5f);

        cardDealSound.SetActive(false);
    }

    void OnDestroy()
    {
        // Removes the listener that Start added.
        rewardedAdsButton.onClick.RemoveListener(ShowRewardedAds);
    }

    /// <summary>
    /// Shows the time left until local midnight, when the ad cap resets, refreshed every real
    /// second until CloseMenu stops it. At 21:15:30 it shows "-02:44:30".
    /// </summary>
    IEnumerator TimerCountdown()
    {
        StringBuilder sb = new StringBuilder();

        while (true)
        {
            TimeSpan countdown = TimeSpan.FromDays(1);
            TimeSpan ts = countdown.Subtract(System.DateTime.Now.TimeOfDay);

            // Reuses one builder instead of allocating a new string buffer on each tick.
            sb.Remove(0, sb.Length);
            sb.Append("-");
            sb.AppendFormat("{0:00}", ts.Hours);
            sb.Append(":");
            sb.AppendFormat("{0:00}", ts.Minutes);
            sb.Append(":");
            sb.AppendFormat("{0:00}", ts.Seconds);

            timerText.text = sb.ToString();

            yield return new WaitForSecondsRealtime(1);
        }
    }

}
