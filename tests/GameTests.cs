/*
 * xUnit tests that drive the whole game through Game's host. Each test launches with a seed, and
 * sometimes a level, through Play, steps to the Game scene, then advances with Until or Game.Run,
 * tapping at given scene times. The tests check the scripts' private fields, the scene's objects
 * and Engine.log. Launch resets the Engine's state, PlayerPrefs and the singletons, so every test
 * starts from the same point. Field reads go through Game.Field's reflection, so a renamed private
 * field fails only at run time, with a null reference from GetValue.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
	/// <summary>
	/// Steps untapped frames until Game is loaded. Game.Build answers a Home load by requesting
	/// Game, so Home lasts a single frame.
	/// </summary>
	internal static void ToGame()
	{
		while (Engine.scene != "Game")
			Game.Step(false);
	}

	/// <summary>
	/// Launch reseeds Random, so for a given seed every Random.Range draw repeats, and the fixed
	/// times and expectations below depend on that.
	/// </summary>
	static void Play(int seed, int level = 0)
	{
		Game.Launch(seed, level);
		ToGame();
	}

	/// <summary>Runs the game scene up to that time, tapping at the given scene times.</summary>
	static void Until(float sceneTime, params float[] taps) => Game.Run(taps, () => Engine.sceneTime >= sceneTime - 0.001f);

	/// <summary>
	/// Unboxes a private field as float, so a field of any other type makes the cast throw.
	/// </summary>
	static float Get(object target, string field) => (float)Game.Field(target, field).GetValue(target);
	static float Percent(Component c) => Game.Percent(c.gameObject);
	static string Lane(Component c) => Game.Lane(c.gameObject);
	/// <summary>How far ahead of the player, who drives toward lower percents.</summary>
	static float Ahead(GameObject thing) => (Percent(Game.player) - Game.Percent(thing) + 1) % 1;
	static bool Blinking => Game.indicatorFuel.GetComponent<Animator>().enabled;

	[Fact]
	public void RunWaitsInBeginForTheFirstTapWhichKeepsTheLane()
	{
		Play(7);
		var car = Game.player.transform.position;
		Until(2);
		Assert.Equal("begin", PlayerMoving.state);
		Assert.Equal(car, Game.player.transform.position);
		// Until(2.02f, 2) runs exactly one frame, the one that carries the tap, ending at 2.02 s.
		Until(2.02f, 2);
		Assert.Equal("play", PlayerMoving.state);
		Until(2.5f);
		Assert.Equal("test1", Lane(Game.player));
		Assert.InRange(Percent(Game.player), 0.9f, 0.99f);
	}

	[Fact]
	public void CarRunsTowardLowerPercentsSpeedsUpToItsCapAndChangesLaneOnATap()
	{
		Play(7);
		Until(0.52f, 0.5f);
		// The speed is negative, which matches the car driving toward lower percents.
		Assert.Equal(-0.101f, Get(Game.player, "kecepatan"));
		float last = Percent(Game.player);
		while (Engine.sceneTime < 3)
		{
			Game.Step(false);
			Assert.True(Percent(Game.player) < last || last == 0);
			last = Percent(Game.player);
		}
		Until(3.1f, 3);
		Assert.Equal("test2", Lane(Game.player));
		Until(3.6f);
		Assert.Equal(-0.35f, Get(Game.player, "kecepatan"));
	}

	[Fact]
	public void TapDuringALaneChangeIsIgnored()
	{
		Play(7);
		// The third tap comes 0.04 s, two frames, after the second, while that lane change is
		// still running. A single lane-change sound and a single switch to test2 show that it was
		// dropped.
		Until(3.2f, 0.5f, 3, 3.04f);
		Assert.Equal("test2", Lane(Game.player));
		Assert.Single(Engine.log, l => l.EndsWith("sound: lane change"));
	}

	[Fact]
	public void FuelDrainsAThirdALapBlinksLowAndAnEmptyTankEndsTheRun()
	{
		Play(7);
		Until(0.52f, 0.5f);
		float covered = 0, last = Get(Game.player, "persenPath");
		while (PlayerMoving.state == "play")
		{
			Game.Step(false);
			// The + 1 and % 1 count a wrap as a small step, so 0.01 to 0.99 adds 0.02 rather than
			// -0.98.
			covered += (last - Get(Game.player, "persenPath") + 1) % 1;
			last = Get(Game.player, "persenPath");
			float fuel = Get(Game.player, "bensinValue");
			// The bar's x follows the fuel in a straight line: 2.24 when full, where BuildGame
			// places it, down to 0.52 when empty.
			Assert.Equal(0.52f + 1.72f * fuel, Game.bensinParam.transform.position.x, 0.0001);
			Assert.Equal(fuel > 0 && fuel < 0.4f, Blinking);
			if (fuel > 0)
				Assert.Equal(1 - covered / 3, fuel, 0.003);
		}
		Assert.True(Get(Game.player, "kecepatan") >= 0);
		// A rival that touches the car once the run has ended changes nothing.
		Game.rivals[0].transform.position = Game.player.transform.position;
		Until(Engine.sceneTime + 0.6f);
		Assert.Equal("out of fuel", Game.SpriteName(Game.popUpCausing));
		// The pickup on the other lane was never taken: start-line passes placed no second one.
		Assert.Single(Engine.objects, o => o.name == "bensin");
	}

	[Fact]
	public void RefuellingAddsPointFourClampsAtFullAndStopsTheBlink()
	{
		Play(7);
		// Find sees only active objects, so the run stops on the frame the pickup is taken.
		Game.Run(new[] { 0.5f, 1.95f }, () => GameObject.Find("bensin") == null);
		// Full, less one frame's drain.
		Assert.InRange(Get(Game.player, "bensinValue"), 0.997f, 1);
		Until(4.5f, 2.15f);
		Assert.NotNull(GameObject.Find("bensin"));

		// With seed 3, tapping at 7.7 s reaches the pickup while the tank is low and blinking, so
		// the refuel can be measured from there.
		Play(3);
		Until(7.72f, 0.5f, 7.7f);
		float fuel = 0;
		while (GameObject.Find("bensin") != null)
		{
			Assert.True(Blinking);
			fuel = Get(Game.player, "bensinValue");
			Game.Step(false);
		}
		Assert.False(Blinking);
		// Less one frame's drain.
		Assert.Equal(fuel + 0.4f, Get(Game.player, "bensinValue"), 0.005);
		Assert.Contains(Engine.log, l => l.EndsWith("sound: refuel"));
	}

	[Fact]
	public void RivalsWaitForPlayThenDriveAndChangeLanesOnTheLeadsSecondPass()
	{
		Play(7);
		Until(0.1f);
		var start = Game.rivals.Select(r => Percent(r)).ToArray();
		Until(0.5f);
		// Until the first tap the rivals hold their start percents; afterwards they move toward
		// higher percents, against the player's direction.
		Assert.Equal(start, Game.rivals.Select(r => Percent(r)));
		Until(1.5f, 0.5f);
		Assert.All(Enumerable.Range(0, 3), i => Assert.True(Percent(Game.rivals[i]) > start[i]));
		Until(8.6f, 1.95f, 2.15f);
		Assert.All(Game.rivals, r => Assert.Equal("test2", Lane(r)));
		Until(9.9f);
		Assert.All(Game.rivals, r => Assert.Equal("test1", Lane(r)));
	}

	[Fact]
	public void LeadAndTailFollowTheirScriptedActionTables()
	{
		// Seed 0 fixes the tables' draws. Deactivating the player drops its collider from the
		// overlap tests and its scripts from the frame. Forcing the state to play lets the rivals
		// drive.
		Play(0);
		Game.Step(false);
		// The player stands aside so that the rivals drive alone.
		Game.player.gameObject.SetActive(false);
		PlayerMoving.state = "play";
		float Gap(int a, int b) => (Percent(Game.rivals[a]) - Percent(Game.rivals[b]) + 1) % 1;
		var seen = new List<string>();
		float last = Percent(Game.rivals[0]);
		// Between two "changestate" passes of the lead: lanes, then the gaps lead-middle and middle-tail.
		while (seen.Count < 20)
		{
			Game.Step(false);
			// A row is taken each time the lead's rising percent crosses 0.5. Example: a lead at
			// 0.52 and a middle car at 0.47 give a first gap of 0.05.
			if (last < 0.5f && Percent(Game.rivals[0]) >= 0.5f)
				seen.Add(string.Join(" ", Game.rivals.Select(r => Lane(r))) + $" {Gap(0, 1):0.00} {Gap(1, 2):0.00}");
			last = Percent(Game.rivals[0]);
		}
		Assert.Equal(new[] {
			"test2 test2 test2 0.05 0.05", "test1 test1 test1 0.05 0.05", "test2 test2 test2 0.05 0.05", "test2 test2 test2 0.12 0.05",
			"test2 test2 test2 0.05 0.05", "test2 test2 test2 0.12 0.05", "test1 test2 test2 0.12 0.05", "test2 test2 test2 0.12 0.05",
			"test2 test2 test2 0.05 0.05", "test2 test2 test2 0.05 0.12", "test2 test2 test2 0.05 0.05", "test2 test2 test2 0.05 0.12",
			"test2 test2 test1 0.05 0.12", "test2 test2 test2 0.05 0.12", "test2 test2 test2 0.05 0.05", "test2 test2 test2 0.12 0.12",
			"test2 test2 test2 0.12 0.12", "test1 test2 test1 0.12 0.12", "test2 test2 test2 0.12 0.12", "test2 test2 test2 0.12 0.12" }, seen);
	}

	[Fact]
	public void PassingEachRivalScoresOncePerPass()
	{
		Play(7);
		Until(3, 0.5f);
		// Show logs a value only when it changes, so passing three rivals gives exactly one line
		// for each score from 0 to 3.
		Assert.Equal(new[] { "0", "1", "2", "3" }, Engine.log.Where(l => l.Contains(" score: ")).Select(l => l.Split(": ")[1]));
	}

	[Fact]
	public void HittingARivalOrAConeEndsTheRun()
	{
		Play(7);
		// The first tap puts the car on test1; the second moves it to test2, where the rivals
		// drive.
		Game.Run(new[] { 0.5f, 1 }, () => PlayerMoving.state == "end");
		Assert.EndsWith("sound: crash", Engine.log.First(l => l.Contains("sound: crash")));
		Assert.Equal("crashed car", Game.SpriteName(Game.player.gameObject));
		Assert.Single(Game.rivals, r => Game.SpriteName(r.gameObject) == "crashed rival");
		Assert.False(Game.particle.particleSystem.isPaused);
		var rivals = Game.rivals.Select(r => r.transform.position).ToArray();
		Until(Engine.sceneTime + 1);
		// After the crash the rivals stand still.
		Assert.Equal(rivals, Game.rivals.Select(r => r.transform.position));
		Assert.Equal("hit a car", Game.SpriteName(Game.popUpCausing));

		// Level 1 with seed 3 and only the start tap ends on a cone.
		Play(3, 1);
		Game.Run(new[] { 0.5f }, () => Game.popUpCausing.activeSelf);
		Assert.Equal("hit a cone", Game.SpriteName(Game.popUpCausing));
	}

	[Fact]
	public void ResultShowsRecordOrScoreAndBestAndAnAdAfterEverySecondGame()
	{
		Play(7);
		Game.Run(new[] { 0.5f, 3 }, () => PlayerMoving.state == "end");
		Until(Engine.sceneTime + 0.4f);
		Assert.True(Game.particle.particleSystem.isPaused);
		Assert.False(Game.popUpCausing.activeSelf);
		Until(Engine.sceneTime + 0.2f);
		Assert.True(Game.popUpCausing.activeSelf);
		// Until(t + 0.02, t) taps on the very next frame, which swaps the cause popup for the
		// result popup.
		Until(Engine.sceneTime + 0.02f, Engine.sceneTime);
		Assert.True(Game.popUp.activeSelf);
		Assert.False(Game.popUpCausing.activeSelf);
		Assert.Equal("new record", Game.SpriteName(Game.popUp));
		Assert.Equal("record 3", Game.ResultTexts());
		Assert.Equal(3, PlayerPrefs.GetInt("highscore0", 0));
		Assert.Equal(3, SA_Singleton<GooglePlayManager>.instance.scores["leaderboard0"]);
		// PlayGame counts games since the last ad. It is 1 after the first game and back to 0 once
		// the second game shows the interstitial.
		Assert.Equal(1, PlayerPrefs.GetInt("PlayGame", 0));
		Until(Engine.sceneTime + 0.02f, Engine.sceneTime);
		Assert.Single(Engine.log, l => l.EndsWith("sound: result"));

		// Loading Game directly stands for a retry. Only Reset clears PlayerPrefs and the
		// singletons, so the stored best of 3 shows beside a score of 1.
		Engine.Load("Game");
		Game.Run(new[] { 0.5f, 1 }, () => Game.popUpCausing.activeSelf);
		Until(Engine.sceneTime + 0.02f, Engine.sceneTime);
		Assert.Equal("result", Game.SpriteName(Game.popUp));
		Assert.Equal("highscore 3, score 1", Game.ResultTexts());
		Assert.Single(Engine.log, l => l.EndsWith("interstitial shown"));
		Assert.Equal(0, PlayerPrefs.GetInt("PlayGame", -1));
	}

	[Fact]
	public void ScoreIsNotSubmittedWhenSignedOut()
	{
		Play(7);
		Until(0.1f);
		// Signing out at 0.1 s, after the scripts have started, means the score comes at a time
		// when the connection reports disconnected.
		Game.Set(SA_Singleton<GooglePlayConnection>.instance, "signedIn", false);
		Game.Run(new[] { 0.5f, 1 }, () => PlayerMoving.state == "end");
		Assert.Empty(SA_Singleton<GooglePlayManager>.instance.scores);
	}

	[Fact]
	public void OnLevelOnePassingTheLeadPlacesOneConeAheadOppositeThePickup()
	{
		Play(3, 1);
		var cones = new List<GameObject>();
		var pickups = new List<GameObject>();
		Game.Run(new[] { 0.5f, 1.64f, 1.92f, 2.82f, 4.2f, 4.86f, 6.2f, 8.64f }, () =>
		{
			var cone = GameObject.Find("cone");
			var pickup = GameObject.Find("bensin");
			// At no frame is there more than one cone object in the scene.
			Assert.True(Engine.objects.Count(o => o.name == "cone") <= 1);
			if (cone != null && !cones.Contains(cone))
			{
				cones.Add(cone);
				// Each new cone appears between 0.24 and 0.35 of a lap ahead of the player.
				Assert.InRange(Ahead(cone), 0.24f, 0.35f);
				Assert.NotEqual(Game.Lane(pickup), Game.Lane(cone));
			}
			if (pickup != null && !pickups.Contains(pickup))
			{
				pickups.Add(pickup);
				if (cone != null)
					Assert.NotEqual(Game.Lane(pickup), Game.Lane(cone));
			}
			return Engine.sceneTime >= 10.5f;
		});
		Assert.Equal(2, cones.Count);
		Assert.Equal(3, pickups.Count);

		// On level 0, passing all three rivals places no cone.
		Play(3);
		Until(3, 0.5f);
		Assert.Equal("3", Game.points.text);
		Assert.Null(GameObject.Find("cone"));
	}
}
