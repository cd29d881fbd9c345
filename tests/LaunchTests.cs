/*
 * Drives the game's startup through static Game and Engine state and checks what a launch
 * produces: loading-screen fades and timing, rescheduled reminders, sign-in and interstitial ads.
 * Every test starts with Game.Launch(0, 0), advances with Game.Step and reads shared static state
 * such as Engine.log, so the assembly turns off parallel test runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LaunchTests
{
	[Fact]
	public void LoadingScreenFadesInHoldsThenFadesOutAndLoadsHome()
	{
		Game.Launch(0, 0);
		var alpha = new Dictionary<int, float>();
		// Steps until the scene is no longer "Loading", storing the drawn alpha by frame count so
		// that the asserts below can check single frames.
		while (Engine.scene == "Loading")
		{
			Game.Step(false);
			alpha[Engine.frames] = GUI.drawnAlpha;
		}
		Assert.True(alpha[1] > 0.95f);
		Assert.Equal(0, alpha[55]);
		Assert.Equal(0, alpha[195]);
		Assert.InRange(alpha[225], 0.4f, 0.6f);
		Assert.InRange(Engine.time, 4.9f, 5.2f);
		Assert.Single(Engine.log, l => l.EndsWith("scene: Home"));
	}

	[Fact]
	public void EachLaunchCancelsOldRemindersAndSchedulesSix()
	{
		Game.Launch(0, 0);
		var notifications = SA_Singleton<AndroidNotificationManager>.instance;
		notifications.ScheduleLocalNotification("old", "old", 60);
		Game.Step(false);
		// 86400 seconds is one day, so the six reminders fall 1 to 6 days out; the "old" reminder
		// scheduled before this step must no longer be in the list.
		Assert.Equal(Enumerable.Range(1, 6).Select(i => ("Try Again!", "Don't Crash Challange You!", i * 86400)), notifications.scheduled);
	}

	[Fact]
	public void SignsInOnSceneStartOnlyWhenNotConnected()
	{
		Game.Launch(0, 0);
		Assert.Equal(GPConnectionState.STATE_DISCONNECTED, GooglePlayConnection.state);
		GameTests.ToGame();
		Game.Step(false);
		Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.state);
		Assert.Single(Engine.log, l => l.EndsWith("signed in"));
	}

	[Fact]
	public void OneAdManagerPerLaunchKeepsAnInterstitialLoaded()
	{
		Game.Launch(0, 0);
		Assert.Equal(0, PlayerPrefs.GetInt("PlayGame", -1));
		Assert.True(Iklan.banner.ShowOnLoad);
		Assert.True(Iklan.isLoaded());
		Assert.Equal("loaded", Iklan.getKet());
		GameTests.ToGame();
		Game.Step(false);
		Assert.Equal("Iklan", Assert.Single(Engine.objects, o => o.GetComponent<Iklan>() != null).name);
		Assert.Single(Engine.log, l => l.EndsWith("banner at LowerCenter"));
	}

	[Fact]
	public void ShownAdIsReplacedAndAFailedLoadIsRetried()
	{
		Game.Launch(0, 0);
		Engine.log.Clear();
		Iklan.ShowIklan();
		Assert.Equal(new[] { "interstitial shown", "on_interstitial_ad_closed", "on_interstitial_ad_loaded" }, AdLines());
		Assert.True(Iklan.isLoaded());

		Engine.log.Clear();
		// Makes the reload after closing fail once; the expected lines then show a retry that
		// loads.
		SA_Singleton<AndroidAdMobController>.instance.failNextLoad = true;
		Iklan.ShowIklan();
		Assert.Equal(new[] { "interstitial shown", "on_interstitial_ad_closed", "on_interstitial_ad_failed_loading", "on_interstitial_ad_loaded" }, AdLines());
		Assert.Equal("loaded", Iklan.getKet());
	}

	/// <summary>
	/// Keeps the text after "ads: " in each log line, so every line logged since the last clear
	/// must contain that marker or indexing [1] throws.
	/// </summary>
	static IEnumerable<string> AdLines() => Engine.log.Select(l => l.Split("ads: ")[1]);
}
