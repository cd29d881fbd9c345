// The host's part, which Unity would do: this start lays out each scene's objects with the scripts'
// serialized fields set, runs the stand-in engine's frames, feeds the user's taps and prints what the
// screen and the phone would show.
// Usage: dotnet run --project example -- [--level N] [--seed N] [TAP SECONDS...] [next TAP SECONDS...]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Game
{
	public static int level;
	public static PlayerMoving player;
	/// <summary>The lead car (no nextEnemy), the middle car, the tail car (no prevEnemy).</summary>
	public static EnemyMove[] rivals;
	public static GameObject bensinParam, indicatorFuel, popUp, popUpCausing, particle;
	public static TextMesh points;
	static Dictionary<string, string> shown = new Dictionary<string, string>();

	public static void Main(string[] args)
	{
		int seed = 0;
		var games = new List<List<float>> { new List<float>() };
		for (int i = 0; i < args.Length; i++)
			if (args[i] == "--level")
				level = int.Parse(args[++i]);
			else if (args[i] == "--seed")
				seed = int.Parse(args[++i]);
			else if (args[i] == "next")
				games.Add(new List<float>());
			else
				games[games.Count - 1].Add(float.Parse(args[i], CultureInfo.InvariantCulture));

		Launch(seed, level);
		while (Engine.scene != "Game")
			Step(false);
		for (int game = 0; game < games.Count; game++)
		{
			// "next" stands for the result screen's retry, which has no code here.
			if (game > 0)
				Engine.Load("Game");
			Run(games[game], () => !player.enabled || PlayerMoving.state == "end" && popUpCausing.activeSelf);
		}
	}

	/// <summary>
	/// Runs the scene with taps at these seconds from its start until the taps are used and done
	/// holds, or for 300 s at most. done is asked before each frame.
	/// </summary>
	public static void Run(IList<float> taps, Func<bool> done)
	{
		int next = 0;
		while (!(done() && next == taps.Count) && Engine.sceneTime < 300)
		{
			bool tap = next < taps.Count && taps[next] < Engine.sceneTime + 0.01f;
			if (tap)
				next++;
			Step(tap);
		}
	}

	public static void Launch(int seed, int startLevel)
	{
		Engine.Reset(seed);
		level = startLevel;
		Engine.build = Build;
		Engine.Load("Loading");
	}

	/// <summary>Runs one frame and prints what changed on the screen.</summary>
	public static void Step(bool tap)
	{
		Engine.Frame(tap);
		if (Engine.scene == "Loading" && (Engine.sceneFrames % 25 == 0 || Engine.sceneFrames == 1))
			Engine.Log($"black overlay alpha {GUI.drawnAlpha:0.00}");
		if (Engine.scene != "Game" || Engine.sceneFrames == 0)
			return;
		Show("state", PlayerMoving.state);
		Show("score", points.text);
		Show("player lane", Lane(player.gameObject));
		for (int i = 0; i < rivals.Length; i++)
			Show($"rival {i + 1} lane", Lane(rivals[i].gameObject));
		Show("fuel pickup", Where("bensin"));
		Show("cone", Where("cone"));
		Show("fuel blink", indicatorFuel.GetComponent<Animator>().enabled ? "on" : "off");
		Show("cause popup", popUpCausing.activeSelf ? SpriteName(popUpCausing) : "hidden");
		Show("result popup", popUp.activeSelf ? SpriteName(popUp) + ": " + ResultTexts() : "hidden");
		if (Engine.sceneFrames % 50 == 0)
			Engine.Log($"status: {PlayerMoving.state}, player {Lane(player.gameObject)} {Percent(player.gameObject):0.00}, fuel bar x {bensinParam.transform.position.x:0.00}, score {points.text}, rivals "
				+ string.Join(" ", rivals.Select(r => $"{Lane(r.gameObject)} {Percent(r.gameObject):0.00}")));
	}

	public static string SpriteName(GameObject thing) => thing.GetComponent<SpriteRenderer>().sprite.name;

	/// <summary>The result popup's texts that are shown.</summary>
	public static string ResultTexts() => string.Join(", ",
		popUp.transform.children.Where(c => c.gameObject.activeSelf).Select(c => c.gameObject.name + " " + c.GetComponent<TextMesh>().text));

	static void Show(string what, string value)
	{
		if (shown.TryGetValue(what, out var old) && old == value)
			return;
		shown[what] = value;
		Engine.Log(what + ": " + value);
	}

	/// <summary>The lane a car is on, read from its distance to the centre.</summary>
	public static string Lane(GameObject car) => car.transform.position.magnitude > 4.5f ? "test1" : "test2";

	/// <summary>How far round the loop a thing stands, as a path percent.</summary>
	public static float Percent(GameObject car) => (float)((Math.Atan2(car.transform.position.y, car.transform.position.x) / (2 * Math.PI) + 1) % 1);

	static string Where(string name)
	{
		var thing = GameObject.Find(name);
		return thing == null ? "none" : $"{Lane(thing)} at {Percent(thing):0.00}";
	}

	/// <summary>Lays out a scene as the engine's scene loader would.</summary>
	static void Build(string scene)
	{
		if (scene == "Home")
		{
			// The menu has no code in this project: it stands for picking the level and playing.
			PlayerPrefs.SetInt("level", level);
			Application.LoadLevel("Game");
			return;
		}
		if (scene == "Loading")
			Set(Add("loading", typeof(LoadingScene)).components[0], "black", new Texture("black"));
		else
			BuildGame();
		Add("ads", typeof(Iklan));
		Add("google", typeof(GoogleManager));
	}

	static void BuildGame()
	{
		shown.Clear();
		// Two lanes, circles of radius 5 and 4 with nodes at the same angles, so their percents match.
		for (int lane = 1; lane <= 2; lane++)
		{
			var path = (iTweenPath)Add("test" + lane, typeof(iTweenPath)).components[0];
			path.pathName = "test" + lane;
			path.nodes = Enumerable.Range(0, 33).Select(i => At(lane == 1 ? 5 : 4, i / 32f)).ToArray();
		}
		Line("GarisStart", 0);
		Line("changestate", 0.6f);

		var car = Add("player", typeof(PlayerMoving), typeof(SpriteRenderer), typeof(AudioSource), typeof(Collider2D));
		car.audio.clip = new AudioClip("lane change");
		car.GetComponent<SpriteRenderer>().sprite = new Sprite("car");
		player = car.GetComponent<PlayerMoving>();
		indicatorFuel = Add("fuel indicator", typeof(Animator), typeof(SpriteRenderer));
		indicatorFuel.GetComponent<Animator>().enabled = false;
		bensinParam = Add("fuel bar");
		bensinParam.transform.position = new Vector3(2.24f, 0, 0);
		points = Add("points", typeof(TextMesh)).GetComponent<TextMesh>();
		points.text = "0";
		popUp = Add("result popup", typeof(SpriteRenderer), typeof(AudioSource));
		popUp.audio.clip = new AudioClip("result");
		popUp.SetActive(false);
		foreach (var text in new[] { "highscore", "score", "record" })
			popUp.transform.children.Add(New(text, typeof(TextMesh)).transform);
		popUpCausing = Add("cause popup", typeof(SpriteRenderer));
		popUpCausing.SetActive(false);
		particle = Add("particles", typeof(ParticleSystem));
		var bensinPrefab = New("bensin", typeof(AudioSource), typeof(Collider2D));
		bensinPrefab.audio.clip = new AudioClip("refuel");
		Set(player, "popUpSprite", Sprites("result", "new record"), "backgrounds", Sprites("city", "beach", "forest"),
			"crash", Sprites("crashed car", "crashed rival"), "indicatorFuelSprite", new Sprite("fuel indicator"),
			"indicatorFuel", indicatorFuel, "background", Add("background", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>(),
			"difLuarDalem", 0f, "textPoint", points, "popUp", popUp, "popUpCausingSprite", Sprites("out of fuel", "hit a car", "hit a cone"),
			"popUpCausing", popUpCausing, "particle", particle, "tabrakanSound", new AudioClip("crash"),
			"bensinPrefab", bensinPrefab, "bensinParam", bensinParam, "conePrefab", New("cone", typeof(Collider2D)));

		// Chained as EnemyMove's comment says, 0.05 apart on test2, ahead of the player.
		rivals = Enumerable.Range(0, 3).Select(i => Add("enemy", typeof(EnemyMove), typeof(SpriteRenderer), typeof(Collider2D)).GetComponent<EnemyMove>()).ToArray();
		for (int i = 0; i < 3; i++)
		{
			rivals[i].GetComponent<SpriteRenderer>().sprite = new Sprite("rival car");
			Set(rivals[i], "player", player, "nextEnemy", i > 0 ? rivals[i - 1] : null, "prevEnemy", i < 2 ? rivals[i + 1] : null,
				"kecepatan", 0.05f, "percepatan", 0.03f, "maxKecepatan", 0.15f, "pathPercent", 0.55f - 0.05f * i, "pathDistPercent", 0f, "pathName", "test2");
		}
	}

	/// <summary>A trigger across both lanes at that percent.</summary>
	static void Line(string name, float percent)
	{
		var line = Add(name, typeof(Collider2D));
		line.transform.position = At(4.5f, percent);
		line.GetComponent<Collider2D>().radius = 0.8f;
	}

	static Vector3 At(float radius, float percent) =>
		new Vector3(radius * (float)Math.Cos(2 * Math.PI * percent), radius * (float)Math.Sin(2 * Math.PI * percent), 0);

	static Sprite[] Sprites(params string[] names) => names.Select(n => new Sprite(n)).ToArray();

	/// <summary>An object outside the scene, such as a prefab or a child.</summary>
	static GameObject New(string name, params Type[] components)
	{
		var thing = new GameObject(name);
		foreach (var type in components)
			thing.AddComponent(type);
		return thing;
	}

	static GameObject Add(string name, params Type[] components)
	{
		var thing = New(name, components);
		Engine.objects.Add(thing);
		return thing;
	}

	public static FieldInfo Field(object target, string name) =>
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

	/// <summary>Sets serialized fields, given as name and value pairs.</summary>
	public static void Set(object target, params object[] fields)
	{
		for (int i = 0; i < fields.Length; i += 2)
			Field(target, (string)fields[i]).SetValue(target, fields[i + 1]);
	}
}
