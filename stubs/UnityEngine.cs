// A stand-in for the Unity engine: only the members that the game's scripts call, so that they run on .NET.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool unloaded;
		internal static List<GameObject> scene = new List<GameObject> ();

		// As in Unity, an object of a scene that has been unloaded counts as null.
		static bool Alive (Object o) => !(o is null) && !o.unloaded;
		public static bool operator == (Object a, Object b) => Alive (a) ? ReferenceEquals (a, b) : !Alive (b);
		public static bool operator != (Object a, Object b) => !(a == b);
		public static implicit operator bool (Object o) => Alive (o);

		internal static IEnumerable<Component> active => scene.Where (g => g.activeSelf).SelectMany (g => g.components);
		public static Object FindObjectOfType (Type type) => active.FirstOrDefault (type.IsInstanceOfType);
		public static T FindObjectOfType<T> () where T : Object => (T)FindObjectOfType (typeof (T));
	}

	public class GameObject : Object
	{
		public string tag;
		public bool activeSelf = true;
		internal List<Component> components = new List<Component> ();

		public GameObject (string name) { this.name = name; scene.Add (this); }
		public void SetActive (bool value) => activeSelf = value;
		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();
		public Component AddComponent (Type type)
		{
			var c = (Component)Activator.CreateInstance (type);
			c.gameObject = this;
			components.Add (c);
			return c;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public T GetComponent<T> () => gameObject.GetComponent<T> ();
	}

	public class MonoBehaviour : Component
	{
		internal static List<(IEnumerator routine, Func<bool> due)> routines = new List<(IEnumerator, Func<bool>)> ();

		public IEnumerator StartCoroutine (string method) => StartCoroutine ((IEnumerator)GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke (this, null));
		// Yielded, it waits until the routine has run to its end.
		public IEnumerator StartCoroutine (IEnumerator routine)
		{
			Step (routine);
			return routine;
		}
		static void Step (IEnumerator routine)
		{
			if (!routine.MoveNext ())
				return;
			var wait = routine.Current;
			double at = Time.now + ((wait as WaitForSeconds)?.seconds ?? 0);
			routines.Add ((routine, () => Time.now >= at && ((wait as WWW)?.isDone ?? true) && !routines.Any (r => r.routine == wait)));
		}
		internal static void Resume ()
		{
			foreach (var r in routines.ToList ())
				if (r.due () && routines.Remove (r))
					Step (r.routine);
		}
		public static void print (object message) => Debug.Log (message);
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds (float seconds) => this.seconds = seconds;
	}

	public class HideInInspector : Attribute { }
	public class Collider : Component { }
	public class Rigidbody : Component { public RigidbodyConstraints constraints; }
	[Flags] public enum RigidbodyConstraints { None, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112 }
	public class AnimationClip : Object { public float length; }
	public struct Vector2 { public Vector2 (float x, float y) { } }
	public struct Rect { public Rect (float x, float y, float width, float height) { } }
	public class Texture2D : Object { public int width, height; }
	public class Sprite : Object
	{
		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture.name };
	}

	// The game ships no art here: a blank sprite of the name asked for.
	public static class Resources
	{
		/// <summary>
		/// Unity returns null for a path that has no asset. This stub never does: it returns a
		/// fresh empty object named after the path.
		/// </summary>
		public static T Load<T> (string path) where T : Object, new () => new T { name = path };
	}

	// Kept in memory for the run.
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> saved = new Dictionary<string, object> ();
		public static int GetInt (string key) => saved.GetValueOrDefault (key) as int? ?? 0;
		public static string GetString (string key) => saved.GetValueOrDefault (key) as string ?? "";
		public static void SetInt (string key, int value) => saved[key] = value;
		public static void SetString (string key, string value) => saved[key] = value;
	}

	public enum ScreenOrientation { Portrait, LandscapeLeft }
	public static class Screen { public static ScreenOrientation orientation; }

	public static class Time
	{
		public static float timeScale = 1, deltaTime;
		internal static double now;
	}

	public enum KeyCode { None, Escape }
	// As in Unity, a key is up in the one frame where it is let go.
	public static class Input
	{
		internal static KeyCode released;
		public static bool GetKeyUp (KeyCode key) => key == released;
	}

	public static class AudioListener { public static float volume = 1; }
	public static class Mathf { public static float Floor (float f) => MathF.Floor (f); }
	public static class Random
	{
		static readonly System.Random random = new System.Random ();
		public static int Range (int min, int max) => random.Next (min, max);
	}

	public static class Debug
	{
		public static void Log (object message) => Console.WriteLine (message);
		public static void LogError (object message) => Console.WriteLine ("Error: " + message);
	}

	public static class Application
	{
		internal static bool quit;
		// The build list is the game's level list.
		static List<string> build => MadLevelManager.MadLevel.activeConfiguration.levels.Select (l => l.name).ToList ();
		public static int loadedLevel => build.IndexOf (SceneManager.active);
		public static void LoadLevel (string name) => SceneManager.LoadScene (name);
		public static void LoadLevel (int index) => SceneManager.LoadScene (build[index]);
		public static void OpenURL (string url) => Debug.Log ("OpenURL " + url);
		public static void Quit ()
		{
			Debug.Log ("Quit");
			quit = true;
		}
	}

	// A real HTTP GET, done when made. STUDIO_SERVER (host:port) sends what names the studio's server to another.
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds (10) };
		public string text, error;
		public int bytesDownloaded;
		public bool isDone;
		public Texture2D texture;

		/// <summary>
		/// Unity's WWW starts the download and returns at once, with isDone false until it ends.
		/// This constructor blocks until the answer or the failure, and sets isDone before
		/// returning.
		/// </summary>
		public WWW (string url)
		{
			var got = new byte[0];
			try
			{
				var answer = client.GetAsync (url.Replace ("www.studio.example", Environment.GetEnvironmentVariable ("STUDIO_SERVER") ?? "www.studio.example")).Result;
				got = answer.Content.ReadAsByteArrayAsync ().Result;
				if (!answer.IsSuccessStatusCode)
					error = (int)answer.StatusCode + " " + answer.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.GetBaseException ().Message;
			}
			text = Encoding.UTF8.GetString (got);
			bytesDownloaded = got.Length;
			// Unity decodes the downloaded image into the texture. Here it is an empty 0 by 0
			// texture named after the URL given, which this Sprite.Create passes on as the
			// sprite's name.
			texture = new Texture2D { name = url };
			isDone = true;
		}
	}
}

namespace UnityEngine.UI
{
	public class Button : Component { public bool interactable = true; }
	public class Image : Component { public Sprite sprite; }
	public class Text : Component { public string text; }
}

namespace UnityEngine.SceneManagement
{
	// A scene asked for loads at the end of the frame.
	public static class SceneManager
	{
		internal static string active, next;
		public static void LoadScene (string name) => next = name;
	}
}

namespace UnityEngine.EventSystems { }
