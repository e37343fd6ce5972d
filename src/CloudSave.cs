/*
 * Merges changes pushed from the cloud key-value store into local PlayerPrefs. While enabled, it
 * listens for external-change events and processes the changed keys in a coroutine, one key per
 * frame. Keys containing "Achievement" keep the higher of the cloud and local counts and refresh
 * the AchievementHandler. An "unlocked" value unlocks a pack and grants its store item. Other
 * values are '^'-separated per-level entries merged into the local copy. If any pack key changed,
 * GM reloads its preferences at the end.
 */
using UnityEngine;
using System;
using System.Collections;

using VoxelBusters.NativePlugins;
using Soomla.Store;
using Achievement = VoxelBusters.NativePlugins.Achievement;

public class CloudSave : MonoBehaviour {
	private AchievementHandler ah;

    #region EVENT_CALLBACKS

    void OnEnable()
    {
        // The handler is added in OnEnable and removed in OnDisable, so it only receives events
        // while this component is enabled.
        CloudServices.KeyValueStoreDidChangeExternallyEvent += OnKeyValueStoreChanged;
    }

    void OnDisable()
    {
        CloudServices.KeyValueStoreDidChangeExternallyEvent -= OnKeyValueStoreChanged;
    }

    #endregion EVENT_CALLBACKS

    #region EVENTS

    void OnKeyValueStoreChanged(eCloudDataStoreValueChangeReason _reason, string[] _changedKeys)
    {
        StartCoroutine(UpdateCloudProgress(_reason, _changedKeys));
    }

    IEnumerator UpdateCloudProgress(eCloudDataStoreValueChangeReason _reason, string[] _changedKeys)
    {
        var clock = Time.unscaledTime;
        GM.print("Cloud key-value START - " + clock);
        GM.print(string.Format("Reason: {0}.", _reason));
        bool updatePrefs = false;

        if (_changedKeys != null)
        {
            GM.print(string.Format("Total keys length changed: {0}.", _changedKeys.Length));

            foreach (string _currentKey in _changedKeys)
            {
                // Yields a frame before each key so that a large batch of changes is spread over
                // several frames.
                yield return null;
                GM.print("Cloud key-value CHECK - " + (Time.unscaledTime - clock));

                if (_currentKey.Contains("Achievement"))
                {
                    GM.print("Achievement updated: " + _currentKey);
					updateAchievement(_currentKey);
                }
                else {

                    string cloudStore = NPBinding.CloudServices.GetString(_currentKey);
                    string currentStore = PlayerPrefs.GetString(_currentKey, string.Empty);

                    // Equal values need no work; a key missing locally reads as empty, so any
                    // non-empty cloud value counts as a change.
                    if (cloudStore != currentStore)
                    {
                        if (cloudStore.Equals("unlocked"))
                        {
                            GM.print("Unlock pack " + _currentKey);
                            PlayerPrefs.SetString(_currentKey, cloudStore);
                            StoreInventory.GiveItem(_currentKey, 1);

                            // Find pack dpending on key
                            var newpack = -1;
                            // Finds the pack whose buyCode equals the key. With no match, newpack
                            // stays -1 and the menu is not updated, but the pref and the item are
                            // still set.
                            for (var k = 0; k < GM.instance.packs.Count; k++)
                            {
                                if (GM.instance.packs[k].buyCode == _currentKey)
                                {
                                    newpack = k;
                                    break;
                                }
                            }

                            if (newpack != -1)
                            {
                                var mh = FindObjectOfType<MenuHandler>();
                                if (mh)
                                    mh.packUnlock(newpack);
                            }

                            updatePrefs = true;
                        }
                        else if (cloudStore.Contains("completed"))
                        {
                            // Completing pack

                            string[] oldPack = currentStore.Split('^');
                            string[] newPack = cloudStore.Split('^');
                            var changedPack = string.Empty ;

                            // On a length mismatch the cloud string is taken whole. An empty local
                            // value splits to one element, so it triggers this case.
                            if (newPack.Length != oldPack.Length) {
                                changedPack = cloudStore;
                            }
                            else {
                                for (var j = 0; j < newPack.Length; j++)
                                {
                                    // Only promotes levels to completed: a cloud "1" marks the
                                    // local level, and a local "1" is never cleared. For example,
                                    // local "0^1^0" and cloud "1^0^0" merge to "1^1^0".
                                    if (newPack[j] == "1" && (oldPack[j] != "1"))
                                    {
                                        GM.print(string.Format("Completed {0} level {1}/{2}", _currentKey, j, newPack.Length));
                                        oldPack[j] = "1";
                                    }
                                }

                                changedPack = string.Join("^", oldPack);    
                            }


                            PlayerPrefs.SetString(_currentKey, changedPack);
                            updatePrefs = true;
                        }
                        else {
                            // Pack progress

                            string[] oldPack = currentStore.Split('^');
                            string[] newPack = cloudStore.Split('^');
                            var changedPack = string.Empty;
                            GM.print(string.Format("New pack length {0}, old pack length {1}", newPack.Length, oldPack.Length));

                            // This will only trigger with rejoined cloud - otherwise the amounts will match
                            if (newPack.Length != oldPack.Length) {
                                changedPack = cloudStore;
                            }
                            else {
                                for (var j = 0; j < newPack.Length; j++)
                                {
                                    GM.print(string.Format("Pack {0} \nnew {1}\ncurrent {2}", j, oldPack[j], newPack[j]));
                                    // A cloud entry overwrites the local one only when they differ
                                    // and isEmpty rejects it, so all-zero cloud progress cannot
                                    // wipe local progress. For example, local "2,1" with cloud
                                    // "0,0" keeps "2,1", while cloud "3,1" replaces it.
                                    if (!oldPack[j].Equals(newPack[j]) && !isEmpty(newPack[j]))
                                    {
                                        GM.print(string.Format("Progress for {0} level {1}/{2}", _currentKey, j, newPack.Length));
                                        oldPack[j] = newPack[j];
                                    }
                                }

                                changedPack = string.Join("^", oldPack);
                            }
                            
                            PlayerPrefs.SetString(_currentKey, changedPack);
                            updatePrefs = true;
                        }

                    }
                }

            }
            GM.print("Cloud key-value END - " + (Time.unscaledTime - clock));
            GM.print(string.Format("Update prefs? {0}", updatePrefs));
            // Reloads once after the loop rather than once per key; changes to achievement keys
            // alone do not trigger a reload.
            if (updatePrefs)
                GM.instance.loadPrefs();
        }
    }

    private void updateAchievement(string changedKey)
    {
        // The cloud value is a long cast to int. A higher local value is kept, so this method
        // never lowers a stored count.
        var newCloud = (int)NPBinding.CloudServices.GetLong(changedKey);
        var currentVal = PlayerPrefs.GetInt(changedKey, 0);
        GM.print(string.Format("newCloud {0}, currentVal {1}", newCloud, currentVal));
        // We always want the AchievementHandler to see the highest value
        if (newCloud > currentVal)
            PlayerPrefs.SetInt(changedKey, newCloud);

        // The handler is searched for until one is found, then cached. While none exists, the pref
        // is still updated but shield values are not refreshed.
        if (!ah)
            ah = FindObjectOfType<AchievementHandler>();

        if (ah) {
            GM.print(string.Format("Updating achievement {0}", changedKey));
			ah.initialiseShieldValues();
        }
    }
    #endregion EVENTS

    /// <summary>
    /// Treats a comma-separated progress entry as empty when every part is blank or "0". For
    /// example, "0,0," and "" are empty, but "0,2" is not.
    /// </summary>
    private bool isEmpty(string progress)
    {
        string[] numbers = progress.Split(',');
        var value = true;
        for (var n = 0; n < numbers.Length; n++) {
            if (numbers[n] != string.Empty && numbers[n] != "0")
            {
                value = false;
                break;
            }
        }
        return value;
    }
}
