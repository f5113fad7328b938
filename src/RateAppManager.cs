/*
 * Shows and hides a rate-the-app panel. Clicking rate sets both preference keys to 1, hides the
 * panel and opens a market link built from the package name. Cancel only hides the panel and
 * leaves the keys unset.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenrovan;

public class RateAppManager : Singleton<RateAppManager> {

    public GameObject rateAppUI;

    public const string RateAppPrefsKey = "AppRatedEnd3";
    public const string RateAppPrefsKey2 = "AppRatedEnd6";
    private const string wPStoreAppID = "";
    private const string androidPackageName = "YOUR_ANDROID_PACKAGE_NAME";
    private const string iOSStoreAppID = "YOUR_IOS_STORE_APP_ID";
    /// <summary>
    /// To View the Rate It UI
    /// </summary>
    public void ShowRateAppUI()
    {
        rateAppUI.SetActive(true);
    }

    /// <summary>
    ///  To be called when the rate app button is clicked on
    /// </summary>
    public void OnRateAppClicked()
    {
        PlayerPrefs.SetInt(RateAppPrefsKey, 1);
        PlayerPrefs.SetInt(RateAppPrefsKey2, 1);
        rateAppUI.SetActive(false);

            // The market URL is built from the app's package name and opened on every platform.
            string appPath = string.Empty;
            {
                appPath = "market://details?id=" + Application.identifier;
            }
            Application.OpenURL(appPath);
    }

    /// <summary>
    ///  To be called when the cancel Button is Clicked
    /// </summary>
    public void OnCancel()
    {
        rateAppUI.SetActive(false);
    }
}
