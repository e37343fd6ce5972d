/*
 * Provides two kinds of timer. A named interval timer lives in PlayerPrefs as three keys: a start
 * date string under id, the interval under id+"_interval" and a pause flag under id+"_pause".
 * initialise must run before reset, and reset before the query methods. Looping callback timers
 * are DOTween sequences kept in a static list and identified by increasing ids.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class Countdown {

    public enum StartTime
    {
        now,
        midnight
    }

    static List<Sequence> counters = new List<Sequence>();
    static int lastId;
	

	// Interval timers, with a number key
	public static void initialise (string id, int mins, StartTime start = StartTime.now) {

		// The interval is rewritten on every call, but an existing start time is kept, so a
		// running timer survives re-initialisation.
		TimeSpan interval = new TimeSpan(0, mins, 0);
		PlayerPrefs.SetString(id + "_interval", interval.ToString());
		if (!PlayerPrefs.HasKey (id))
			reset (id, start);
	}


    public static int initialiseTimer(int seconds, int loops, Action<int> callback)
    {
        var seq = DOTween.Sequence();
        seq.AppendInterval(seconds);
        seq.SetLoops(loops);
        // After each interval wait, the callback receives the sequence's elapsed time, rounded to
        // an int.
        seq.AppendCallback(() => { callback(Convert.ToInt32(Math.Round(seq.Elapsed()))); });
        seq.Play();
        counters.Add(seq);
        seq.SetId(++lastId);
        return (int)seq.id;
    }

    public static void stopTimer(int id = -1)
    {
        GM.print("Stopped timers " + counters.Count);
        // A non-negative id kills just that sequence; the default of -1 kills and forgets every
        // tracked sequence.
        if (id >= 0)
        {
            DOTween.Kill(id);
            counters.RemoveAll(c => Equals(c.id, id));
        }
        else
        {

            foreach (var c in counters)
            {
                c.Kill();
            }
            counters.Clear();
        }
    }

	public static void reset (string id, StartTime start = StartTime.now) {
		if ( !PlayerPrefs.HasKey(id + "_interval") ) {
			Debug.LogError ("Timer not initialised : " + id);
			return;
		}

		var now = DateTime.Now;
		if (start == StartTime.midnight) {
			// A midnight start backdates the timer to the start of the current local day, so it
			// elapses sooner by the time already passed today.
			now = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, DateTimeKind.Local);
		}

		PlayerPrefs.SetString (id, now.ToString ());
		PlayerPrefs.SetInt (id + "_pause", 0);
	}

	public static bool isElapsed (string id) {
		return  getRemainingTime(id) < 0;
	}

	public static bool isPaused (string id) {
		return PlayerPrefs.GetInt (id + "_pause", 0) == 1;
	}

	// Get time remainingg in minutes
	public static double getRemainingTime (string id) {
		if ( !PlayerPrefs.HasKey(id) ) {
			Debug.LogError ("Timer not initialised : " + id);
			return 0;
		}

		TimeSpan elapsed;
		if (isPaused (id)) {
            // While paused, the key holds the used TimeSpan rather than a date, so the remaining
            // time stays frozen.
            elapsed = TimeSpan.Parse(PlayerPrefs.GetString(id));
		}
		else {
			DateTime lastDate = DateTime.Parse ( PlayerPrefs.GetString (id) );
			elapsed = DateTime.Now - lastDate;
		}
		TimeSpan interval = TimeSpan.Parse( PlayerPrefs.GetString (id + "_interval") );
		// Positive minutes mean time is left. For example, a 30 minute interval started 40 minutes
		// ago gives -10, which isElapsed treats as done.
		return (interval - elapsed).TotalMinutes;
	}

	public static void setPause (string id, bool pause) {
		if ( !PlayerPrefs.HasKey(id) ) {
			Debug.LogError ("Timer not initialised : " + id);
			return;
		}

		// Only change if the states do not match
		if (isPaused (id) == pause)
			return;

		if (pause) {
			try 
			{
				// Convert from last 
				var past = DateTime.Parse(PlayerPrefs.GetString(id));
				// Pausing replaces the stored start date with the time already used. If parsing
				// fails, the full interval is stored instead, so resuming leaves no time
				// remaining.
				var elapsedPause = DateTime.Now.Subtract(past);
				// Save time that has already been used
				PlayerPrefs.SetString(id, elapsedPause.ToString());
			}
			catch (FormatException e)
			{
				GM.error(e.Message);
				// Assume time has already been used and ready to fill again
				PlayerPrefs.SetString(id, PlayerPrefs.GetString(id + "_interval"));
			}

			PlayerPrefs.SetInt (id + "_pause", 1);
		} else {
			try
			{
				//Lower now available, so reduce start link by the amount already used
				var elapsedPause = TimeSpan.Parse(PlayerPrefs.GetString(id));
				// Resuming backdates the start by the used time; for example, 12 minutes used
				// gives a start 12 minutes before now.
				var newDate = DateTime.Now.Subtract(elapsedPause);
				PlayerPrefs.SetString(id, newDate.ToString());


			}
			catch (FormatException e)
			{
				GM.error(e.Message);
				// If all fails - assume time as reset
				PlayerPrefs.SetString(id, DateTime.Now.ToString());
			}
			PlayerPrefs.SetInt (id + "_pause", 0);
		}
	}
}
