/*
 * Tracks login state for the platform game services and reports achievements. On Awake it starts a
 * Countdown timer that fires every second for 15 loops. Each tick shows the offline indicator
 * until the local user is authenticated; then it stops all Countdown timers and, once achievement
 * descriptions load, asks the scene's AchievementHandler to send all achievements. The toggle
 * signs the user out or in depending on the current state. giveCloudAchievement reports an id at
 * 100 percent only when a user is authenticated.
 */
using UnityEngine;
using UnityEngine.UI;

using VoxelBusters.NativePlugins;

using DG.Tweening;

public class CloudAchievement : MonoBehaviour {
    public GameObject gameServicesOff;

    private Dialogue dialoguePanel;

    void Awake () {
        dialoguePanel = Dialogue.Instance();

        // Check every few seconds - might not be logged in due to slow login
	    var action = new System.Action<int>(val =>
	    {
	        // The indicator is switched on at every tick and cleared only when authentication is
	        // confirmed, so it always shows the result of the latest check.
	        gameServicesOff.SetActive(true);
	        if (NPBinding.GameServices.IsAvailable() &&
	            NPBinding.GameServices.LocalUser.IsAuthenticated)
	        {
	            gameServicesOff.SetActive(false);
	            // Stops every timer in Countdown's list, not only this one, which also ends
	            // further checks.
	            Countdown.stopTimer();
	            // Load achievements now we are online
	            var achievementHandler = FindObjectOfType(typeof(AchievementHandler)) as AchievementHandler;

	            if (achievementHandler != null)
	            {
	                NPBinding.GameServices.LoadAchievementDescriptions(
	                    (_descriptions, error) =>
	                    {
	                        // Achievements are sent only after descriptions arrive; if the
	                        // descriptions come back null, nothing is sent.
	                        if (_descriptions != null)
	                        {
	                            gameServicesOff.SetActive(false);
	                            GM.print("Got descriptions finished");
	                            achievementHandler.sendAllAchievements();
	                        }
	                    });
	            }
	        }
	    });
	    Countdown.initialiseTimer(1, 15, action);
	}

    #region Button Press

    public void gameCentreLoginToggle()
    {
        if (!NPBinding.GameServices.IsAvailable())
        {
            GM.error("Couldn't connect to game services.");
            return;
        }
        if (NPBinding.GameServices.LocalUser.IsAuthenticated)
        {
            cloudLogout();
        }
        else
        {
            cloudLogin();
        }

        

        // The achievements UI opens only if IsAuthenticated is true when this point is reached;
        // the callback only logs the dismissal and any error text.
        GameServices.GameServiceViewClosed _viewCloseCallback =
            _error =>
            {
                GM.print("Achievements view dismissed.");

                if (!string.IsNullOrEmpty(_error))
                {
                    GM.error(string.Format("Error= {0}.", _error));
                }
            };
        if (NPBinding.GameServices.LocalUser.IsAuthenticated)
            NPBinding.GameServices.ShowAchievementsUI(_viewCloseCallback);
    }

    public void cloudLogout()
    {
        LocalUser.SignOutCompletion _onCompletion =
            (success, error) =>
            {
                if (success)
                {
                    // A successful sign-out turns the offline indicator back on, matching the
                    // Awake check.
                    gameServicesOff.SetActive(true);
                    dialoguePanel.Info("<b>Logged Out</b>\n\nAchievements will not be saved to the cloud.", width: 430, height: 280);
                }
                else
                {
                    GM.error("Could not log out, error " + error);
                }
            };
        NPBinding.GameServices.LocalUser.SignOut(_onCompletion);
    }

    public void cloudLogin()
    {
        LocalUser.AuthenticationCompletion _onCompletion =
            (_success, _error) =>
            {
                if (_success)
                {
                    gameServicesOff.SetActive(false);
                }
                else
                {
                    // On failure only a dialogue is shown; the offline indicator is left as it
                    // was.
                    dialoguePanel.Info("<b>Login failed</b>\n\nTry logging in later.", width: 430, height: 280);
                }
            };
        NPBinding.GameServices.LocalUser.Authenticate(_onCompletion);
    }

    #endregion Button Press

    #region Achievements

    // Get cloud achievement for whatever id is provided
    public static void giveCloudAchievement(string id)
    {
        if (!NPBinding.GameServices.IsAvailable() ||
            !NPBinding.GameServices.LocalUser.IsAuthenticated)
        {
            GM.print("Achievement not given as not logged in - " + id);
            return;
        }
        // This method always reports the achievement as fully complete.
        double _percentCompleted = 100;
        NPBinding.GameServices.ReportProgressWithGlobalID(id, _percentCompleted, (status, error) =>
        {
            if (status)
            {
                GM.print("Achievement " + id + " given");
            }
            else
            {
                GM.error("Achievement " + id + " not given, error: " + error);
            }
        });
    }

    #endregion Achievements
}
