/*
 * Registers default Remote Config values at startup and starts a fetch without waiting for it.
 * Each lookup activates whatever has been fetched so far and then reads one key, so a read made
 * before the fetch completes returns the defaults set here.
 */
using System.Collections.Generic;
using UnityEngine;
using Firebase.RemoteConfig;

public class FirebaseManager : SingletonMonoBehaviour<FirebaseManager> {

    public static readonly string CONFIG_KEY_LANG_VERSION = "lang_version";
    public static readonly string CONFIG_KEY_APP_VERSION_CODE = "app_version";

    private void Start() {
        var defaults = new Dictionary<string, object>();
        defaults.Add(CONFIG_KEY_LANG_VERSION, 1);
        defaults.Add(CONFIG_KEY_APP_VERSION_CODE, "0.1.0");
        FirebaseRemoteConfig.SetDefaults(defaults);
        FirebaseRemoteConfig.FetchAsync();
    }

    public ConfigValue getRemoteConfigValue(string key) {
        FirebaseRemoteConfig.ActivateFetched();
        return FirebaseRemoteConfig.GetValue(key);
    }
}
