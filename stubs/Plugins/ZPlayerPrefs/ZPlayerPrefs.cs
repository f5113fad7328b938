// Stand-in for the ZPlayerPrefs plug-in (encrypted PlayerPrefs): passes straight through to PlayerPrefs, unencrypted.
using UnityEngine;

public static class ZPlayerPrefs
{
    public static void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);
    public static int GetInt(string key) => PlayerPrefs.GetInt(key);
}
