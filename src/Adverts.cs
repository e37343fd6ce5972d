/*
 * Shows interstitial and rewarded video adverts and records what happened. showAdvert does nothing
 * when the player owns the no-adverts store item or the "adverts" countdown has not elapsed. A
 * finished or skipped interstitial restarts that countdown. tryRewardedAdvert asks for
 * confirmation in the dialogue before calling showRewardedAdvert, and only a finished rewarded
 * view grants 3 hints. Both result handlers count views in PlayerPrefs.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using UnityEngine.Advertisements;
using Soomla.Store;

public class Adverts : MonoBehaviour {

	public static void showAdvert () {
	    if (StoreInventory.GetItemBalance (StoreAssets.NO_ADVERTS.ID) > 0)
	        return;
        // The "adverts" timer must already be initialised elsewhere; otherwise getRemainingTime
        // returns 0, which is not below zero, so no advert is shown.
        if(!Countdown.isElapsed("adverts"))
            return;
	    if (Advertisement.IsReady ("video")) {
	        var options = new ShowOptions { resultCallback = HandleBasicResult };
	        Advertisement.Show ("video", options);
	    } else {
	        GM.print ("Advert: not ready");
		}
	}

	static void HandleBasicResult (ShowResult result)
	{
	    if (result == ShowResult.Finished || result == ShowResult.Skipped)
	    {
	        Countdown.reset("adverts", Countdown.StartTime.now);
	        var count = PlayerPrefs.GetInt("Award Basic Adverts", 0);
	        PlayerPrefs.SetInt("Award Basic Adverts", count + 1);
	    }
	    else {
	        GM.error ("Advert: failed to be shown.");
	    }
	}

    public static void tryRewardedAdvert ()
	{
	    var dialoguePanel = Dialogue.Instance ();
	    
	    if (Advertisement.IsReady ("rewardedVideo")) {
	        dialoguePanel.Choice ("Watch an advert to gain 3 hints?", () => {
	            showRewardedAdvert ();
	        }, width: 450, height: 200);
	        
	    } else {
	        dialoguePanel.Info ("<b>No advert to show</b><size=15>\n\n</size>Please try again later", width: 470, height: 260);
	    }
	}

	public static void showRewardedAdvert ()
	{
		var options = new ShowOptions { resultCallback = HandleRewardedResult };
		Advertisement.Show ("rewardedVideo", options);
	}

	static void HandleRewardedResult (ShowResult result)
	{
	    // A skipped or failed rewarded view grants nothing.
	    if (result == ShowResult.Finished)
	    {
	        GM.print("Advert: 3 hints given");
	        StoreInventory.GiveItem("Hints", 3);
	        var count = PlayerPrefs.GetInt("Award Rewarded Adverts", 0);
	        PlayerPrefs.SetInt("Award Rewarded Adverts", count + 1);
	    }
	    else {
	        GM.error ("Advert: skipped or failed");
	    }

	}
}
