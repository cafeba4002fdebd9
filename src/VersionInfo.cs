/*
 * Shows the app's version and build once per session, then compares the version with the one on
 * the app's Google Play page and offers an update dialog when the store's is higher. Package info
 * arrives asynchronously through AndroidAppInfoLoader's event, whose handler starts the check.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

public class VersionInfo : MonoBehaviour {

    public Text version;
    string packagename = string.Empty;
    /// <summary>
    /// Static, so only the first instance loads package info; later instances blank the label.
    /// </summary>
    static bool FirstRun = false;
    void Start()
    {
        if (FirstRun)
        {
            version.text = string.Empty;
            return;
        }

        FirstRun = true;
        AndroidAppInfoLoader.ActionPacakgeInfoLoaded += OnPackageInfoLoaded;
        SA_Singleton<AndroidAppInfoLoader>.Instance.LoadPackageInfo();
    }

    void OnPackageInfoLoaded(PackageAppInfo info)
    {
        Debug.Log("Loaded info");
        // Unsubscribes first, so the handler runs once per load.
        AndroidAppInfoLoader.ActionPacakgeInfoLoaded -= OnPackageInfoLoaded;
        packagename = info.packageName;
        version.text = "v" + info.versionName + " build " + info.versionCode;
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // versionName must parse as a float with a dot, whatever the device's locale, e.g. "1.5";
            // "1.5.2" throws.
            StartCoroutine(VersionCheck(Convert.ToSingle(info.versionName, CultureInfo.InvariantCulture)));
        }
    }

    IEnumerator VersionCheck(float currentversion)
    {
        WWW playmarketsite = new WWW("https://play.google.com/store/apps/details?id=" + packagename);

        yield return playmarketsite;

        // Takes the text after "softwareVersion" up to the next closing div, then its first
        // digits.digits number.
        string versionnumber = Regex.Match(Regex.Match(playmarketsite.text, "softwareVersion.{1,10}</div>").Value, @"\d+\.\d+").Value;
        Debug.Log("Current version is " + currentversion);
        Debug.Log ("Available version is " + versionnumber);
        if (versionnumber.Length > 0)
        {
            // E.g. store 1.6 against current 1.5 differs by about 0.1, above Mathf.Epsilon, so the
            // dialog appears; equal versions show nothing.
            if (Convert.ToSingle(versionnumber, CultureInfo.InvariantCulture) - currentversion > Mathf.Epsilon)
            {
                Debug.Log("Update needed");
                AndroidDialog dialog = AndroidDialog.Create("Update available", "Please update app via Google Play", "Update", "Cancel");
                dialog.ActionComplete += onDialogClose;
            }
        }
        else
        {
            Debug.Log("Cannot parse version number " + Regex.Match(playmarketsite.text, "softwareVersion.{1,10}</div>").Value);
        }
        playmarketsite.Dispose();
    }

    void onDialogClose(AndroidDialogResult result)
    {
        switch (result)
        {
            case AndroidDialogResult.YES:
                // Only the confirm button opens the store page; any other result does nothing.
                Application.OpenURL("https://play.google.com/store/apps/details?id=" + packagename);

                break;

        }
    }
}
