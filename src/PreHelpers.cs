/*
 * Reads the SelectedLanguage pref, giving "en" when it is unset, and accepts a string as a URL
 * only when it is an absolute http or https address.
 */
using System;
using UnityEngine;

public static class PreHelpers
{
    public static string GetLanguageCode()
    {
        return PlayerPrefs.GetString("SelectedLanguage", "en");
    }

    public static bool IsValidURL(string url)
    {
        Uri uri;
        return Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }
}
