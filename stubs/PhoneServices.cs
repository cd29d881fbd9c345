// Stand-ins for the phone-services plug-in (Play Games sign-in and leaderboards, AdMob ads, local
// notifications): no real service is reached; each call prints one line of what the phone would do.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>One shared instance per type for the launch.</summary>
public class SA_Singleton<T> where T : new()
{
	public static T instance
	{
		get
		{
			if (!Engine.singletons.TryGetValue(typeof(T), out var o))
				Engine.singletons[typeof(T)] = o = new T();
			return (T)o;
		}
	}
}

public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }

public class GooglePlayConnection
{
	bool signedIn;
	public static GPConnectionState state => SA_Singleton<GooglePlayConnection>.instance.signedIn ? GPConnectionState.STATE_CONNECTED : GPConnectionState.STATE_DISCONNECTED;

	public void connect()
	{
		signedIn = true;
		Engine.Log("Play Games: signed in");
	}
}

public class GooglePlayManager
{
	public Dictionary<string, int> scores = new Dictionary<string, int>();

	public void SubmitScore(string leaderboardId, int score)
	{
		scores[leaderboardId] = score;
		Engine.Log($"Play Games: score {score} sent to {leaderboardId}");
	}
}

public enum GADBannerSize { SMART_BANNER }

public class GoogleMobileAdBanner
{
	public bool ShowOnLoad;
}

public class AndroidAdMobController
{
	/// <summary>Set by a test: the next load fails.</summary>
	public bool failNextLoad;
	Dictionary<string, Action> listeners = new Dictionary<string, Action>();

	public void Init(string bannerId, string interstitialId) => Engine.Log("ads: set up");

	public GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
	{
		Engine.Log($"ads: banner at {anchor}");
		return new GoogleMobileAdBanner();
	}

	public void addEventListener(string eventName, Action handler) => listeners[eventName] = handler;

	void Dispatch(string eventName)
	{
		Engine.Log("ads: " + eventName);
		if (listeners.TryGetValue(eventName, out var handler))
			handler();
	}

	public void LoadInterstitialAd()
	{
		bool fail = failNextLoad;
		failNextLoad = false;
		Dispatch(fail ? "on_interstitial_ad_failed_loading" : "on_interstitial_ad_loaded");
	}

	public void ShowInterstitialAd()
	{
		Engine.Log("ads: interstitial shown");
		// The closed event fires within this same call, whereas a real interstitial closes only
		// when the user dismisses it.
		Dispatch("on_interstitial_ad_closed");
	}

	public void StartInterstitialAd()
	{
		LoadInterstitialAd();
		ShowInterstitialAd();
	}
}

public class AndroidNotificationManager
{
	public List<(string title, string message, int seconds)> scheduled = new List<(string, string, int)>();

	public void CancelAllLocalNotifications()
	{
		scheduled.Clear();
		Engine.Log("notifications: all cancelled");
	}

	public void ScheduleLocalNotification(string title, string message, int seconds)
	{
		scheduled.Add((title, message, seconds));
		Engine.Log($"notifications: \"{title}\" in {seconds} s");
	}
}
