// Stand-in for the Android native plugin's rate-us dialog (AndroidRateUsPopUp, AndroidDialogResult):
// Create shows the dialog and keeps it open until the player answers; the player's answer is the
// host's/tests' call Answer, which closes the dialog and raises OnComplete with the result.
using System;
using UnityEngine;

public enum AndroidDialogResult
{
    RATED,
    REMIND,
    DECLINED
}

public class AndroidRateUsPopUp
{
    /// <summary>For the host/tests: the dialog on screen, or null.</summary>
    public static AndroidRateUsPopUp current;

    public string title;
    public string message;
    public string url;

    public event Action<AndroidDialogResult> OnComplete;

    AndroidRateUsPopUp(string title, string message, string url)
    {
        this.title = title;
        this.message = message;
        this.url = url;
    }

    public static AndroidRateUsPopUp Create(string title, string message, string url)
    {
        var popup = new AndroidRateUsPopUp(title, message, url);
        current = popup;
        Debug.Log("[RateUs] " + title + ": " + message);
        return popup;
    }

    /// <summary>For the host/tests: the player answers the dialog on screen. False when none is.</summary>
    public static bool Answer(AndroidDialogResult result)
    {
        AndroidRateUsPopUp popup = current;
        if (popup == null) return false;
        current = null;
        if (popup.OnComplete != null) popup.OnComplete(result);
        return true;
    }
}
