// The host plays Unity's part: it builds the scenes as the editor would, runs the frames and the commands of README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MadLevelManager;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Host
{
	/// <summary>
	/// Binding flags for the members of the game scripts that may be private, such as Update,
	/// Awake, the trigger handlers and the field argu.
	/// </summary>
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	/// <summary>
	/// Names of the fields whose objects Make marks with Enabled and creates hidden.
	/// </summary>
	static readonly string[] popups = { "correctIndi", "NoIndi", "NoSeat", "UseSeat", "RedLight", "GreenLight", "Collis", "Speed", "Illegal" };

	static void Main (string[] args)
	{
		// The first argument names the starting scene, MainMenu if none is given; each later line
		// of input is one command.
		Console.Write (Start (args.Length > 0 ? args[0] : "MainMenu"));
		// Reading stops at the end of input, or once a script has called Application.Quit.
		for (string line; !Application.quit && (line = Console.ReadLine ()) != null;)
			Console.Write (Run (line));
	}

	// The game as started: no saved preferences, the sound on, the scene loaded in the first frame.
	public static string Start (string scene)
	{
		// Time.now is not reset here, and coroutine waits count from whatever value it has.
		PlayerPrefs.saved.Clear ();
		AudioListener.volume = Time.timeScale = 1;
		Application.quit = false;
		SceneManager.next = scene;
		// One 0.1 s frame runs Update on the empty scene and then Load, so the returned text
		// already lists the new scene.
		return Run ("wait 0.1");
	}

	// Runs one command and its frames; returns what was printed, then what the screen shows.
	public static string Run (string command)
	{
		var console = Console.Out;
		var output = new StringWriter ();
		// Output is captured for the whole command, so what scripts print through Debug.Log lands
		// in the returned text.
		Console.SetOut (output);
		try
		{
			Do (command);
		}
		catch (Exception e)
		{
			// A failing command becomes one line, and the screen is still listed below it.
			Console.WriteLine ("Exception: " + e.GetBaseException ().Message);
		}
		Console.WriteLine ("scene " + SceneManager.active);
		foreach (var g in Object.scene.Where (g => g.activeSelf))
			Console.WriteLine ("  " + g.name + (g.GetComponent<Text> () is Text t ? ": " + t.text : "") + (g.GetComponent<Image> ()?.sprite is Sprite s ? " [" + s.name + "]" : ""));
		Console.WriteLine ("volume " + AudioListener.volume + "; prefs " + string.Join (", ", PlayerPrefs.saved.Select (p => p.Key + "=" + p.Value)));
		Console.SetOut (console);
		return output.ToString ();
	}

	static void Do (string command)
	{
		// The split gives at most three words, the last keeping its spaces: "click play Level2"
		// gives click, play and Level2. rest keeps everything after the first word, as "Lane 3"
		// for "enter Lane 3".
		var word = command.Split (' ', 3);
		var rest = command.Substring (word[0].Length).Trim ();
		int frames = 1;
		switch (word[0])
		{
		case "click":
			// DeclaredOnly matches only methods that a script's own class declares, so inherited
			// names such as print don't count; the first active script in scene order wins.
			var script = Object.active.FirstOrDefault (c => c.GetType ().GetMethod (word[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly) != null)
				?? throw new ArgumentException ("no script of this scene has " + word[1]);
			var method = script.GetType ().GetMethod (word[1]);
			// A method with a parameter gets the third word as its single string argument, or null
			// when there is no third word.
			method.Invoke (script, method.GetParameters ().Length > 0 ? new object[] { word.ElementAtOrDefault (2) } : null);
			break;
		case "key":
			Input.released = Enum.Parse<KeyCode> (rest);
			break;
		case "wait":
			// Seconds become frames of a tenth: "wait 10.5" gives 105 frames. Math.Round takes a
			// midpoint to the even number, so "wait 0.25" gives 2.
			frames = (int)Math.Round (double.Parse (rest) * 10);
			break;
		case "car":
			var car = Car ().GetComponent<RCC_CarControllerV3> ();
			car.speed = float.Parse (word[1]);
			car.indicatorsOn = Enum.Parse<RCC_CarControllerV3.Indicators> (word[2]);
			break;
		case "enter":
		case "exit":
			var zone = Object.scene.First (g => g.name == rest).GetComponent<Colliders> ();
			// The handler is called directly with the car's Collider, in place of the physics
			// engine.
			typeof (Colliders).GetMethod (word[0] == "enter" ? "OnTriggerEnter" : "OnTriggerExit", Any).Invoke (zone, new[] { Car ().GetComponent<Collider> () });
			break;
		default:
			throw new ArgumentException ("unknown command: " + command);
		}
		for (; frames > 0 && !Application.quit; frames--)
			Frame ();
	}

	// The car that the level drives: players[argu].
	static GameObject Car () => Popwindows.instance.players[(int)typeof (Popwindows).GetField ("argu", Any).GetValue (Popwindows.instance)];

	// A frame of 0.1 s: Update of every active script, the coroutines that are due, then a scene asked for.
	static void Frame ()
	{
		// With a timeScale of 0, deltaTime is 0 and Time.now stands still, so no WaitForSeconds
		// comes due while paused.
		Time.deltaTime = 0.1f * Time.timeScale;
		Time.now += Time.deltaTime;
		Call ("Update", Object.active);
		MonoBehaviour.Resume ();
		// The key counts as released for this one frame only.
		Input.released = KeyCode.None;
		if (SceneManager.next != null)
			Load (SceneManager.next);
	}

	static void Call (string method, IEnumerable<Component> scripts)
	{
		// The list is copied first, because a script that creates an object while being called
		// would change the scene list under the loop.
		foreach (var c in scripts.ToList ())
			c.GetType ().GetMethod (method, Any)?.Invoke (c, null);
	}

	// Unloads the scene and builds the next as the editor would have made it.
	static void Load (string scene)
	{
		// Marking every object and component unloaded makes old references compare equal to null.
		foreach (var g in Object.scene)
			g.components.Append<Object> (g).ToList ().ForEach (o => o.unloaded = true);
		Object.scene.Clear ();
		// Coroutines of the old scene are dropped, so none resumes against it.
		MonoBehaviour.routines.Clear ();
		SceneManager.active = scene;
		SceneManager.next = null;
		new GameObject ("Ads").AddComponent (typeof (SampleAd));
		if (scene == "MainMenu")
		{
			Setup ("MainMenu", typeof (MainMenu));
			Setup ("Promo", typeof (readTxtURL));
		}
		else if (MadLevel.activeConfiguration.FindLevelByName (scene)?.type == MadLevel.Type.Level)
		{
			// A scene counts as a level when the level list gives it the type Level; any other
			// scene gets only the Ads object.
			Setup ("Level", typeof (Popwindows));
			for (int i = 1; i <= 3; i++)
			{
				// Three trigger zones, Lane 1 to Lane 3, all given the same Lane1 and Lane2 names.
				var zone = (Colliders)new GameObject ("Lane " + i).AddComponent (typeof (Colliders));
				zone.Lane1 = "Lane 1";
				zone.Lane2 = "Lane 2";
			}
		}
		// Each Call evaluates this query again, so Start also reaches components added during
		// Awake; Awake runs on every script before any Start.
		var scripts = Object.scene.SelectMany (g => g.components);
		Call ("Awake", scripts);
		Call ("Start", scripts);
	}

	// A script with an object for each of its public fields that the editor would have set.
	static void Setup (string name, Type type)
	{
		var script = new GameObject (name).AddComponent (type);
		foreach (var f in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
		{
			var t = f.FieldType.IsArray ? f.FieldType.GetElementType () : f.FieldType;
			// Clips get a length of one second. Fields whose type is neither GameObject nor a UI
			// component stay unset.
			if (t == typeof (AnimationClip))
				f.SetValue (script, new AnimationClip { length = 1 });
			else if (t != typeof (GameObject) && t.Namespace != "UnityEngine.UI")
				continue;
			else if (f.FieldType.IsArray)
			{
				// players gets 7 objects, stars 3, and any other array 2, named as in "players 0".
				var array = Array.CreateInstance (t, f.Name == "players" ? 7 : f.Name == "stars" ? 3 : 2);
				for (int i = 0; i < array.Length; i++)
					array.SetValue (Make (f.Name + " " + i, t), i);
				f.SetValue (script, array);
			}
			else
				f.SetValue (script, Make (f.Name, t));
		}
	}

	static object Make (string name, Type type)
	{
		var g = new GameObject (name);
		g.AddComponent (typeof (Image));
		if (popups.Contains (name))
			g.AddComponent (typeof (Enabled));
		// The cars get the parts that the car, enter and exit commands and the tests read.
		if (name.StartsWith ("players"))
		{
			g.tag = "Player";
			foreach (var part in new[] { typeof (RCC_CarControllerV3), typeof (Rigidbody), typeof (Collider) })
				g.AddComponent (part);
		}
		g.SetActive (!popups.Contains (name) && name != "fadeIn" && !name.StartsWith ("stars"));
		// A GameObject field gets the object itself; a UI field gets a new component of its type,
		// next to the Image.
		return type == typeof (GameObject) ? g : g.AddComponent (type);
	}
}
