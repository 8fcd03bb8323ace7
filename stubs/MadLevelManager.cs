// A small working replacement for the Mad Level Manager asset, over src/levels.txt: only what Popwindows calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MadLevelManager
{
	public static class MadLevel
	{
		public enum Type { Other, Level }

		public static MadLevelConfiguration activeConfiguration = new MadLevelConfiguration (File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "src", "levels.txt")));
		static MadLevelConfiguration.Level current => activeConfiguration.FindLevelByName (SceneManager.active);
		static MadLevelConfiguration.Level NextInGroup (Type type) => activeConfiguration.levels
			.Where (l => l.groupId == current.groupId && l.type == type && l.order > current.order)
			.OrderBy (l => l.order).FirstOrDefault ();

		public static string arguments => current.arguments;
		public static string currentLevelName => current.name;
		public static string currentGroupName => activeConfiguration.groups[current.groupId].name;
		public static bool hasExtension => current.extension != null;
		public static bool CanContinue () => hasExtension;
		public static void Continue () => LoadLevelByName (current.extension);
		public static bool HasNextInGroup (Type type) => NextInGroup (type) != null;
		public static void LoadNextInGroup (Type type) => LoadLevelByName (NextInGroup (type).name);
		public static void LoadLevelByName (string name) => SceneManager.LoadScene (name);
	}

	public static class MadLevelProfile
	{
		public static void SetCompleted (string levelName, bool completed) => PlayerPrefs.SetInt (levelName + " completed", completed ? 1 : 0);
	}

	public class MadLevelConfiguration
	{
		public class Level { public string name, arguments, extension; public MadLevel.Type type; public int groupId, order; }
		public class Group { public int id; public string name; }

		public List<Level> levels = new List<Level> ();
		public List<Group> groups = new List<Group> ();

		// A level a line, in build order: name, type, group, arguments (the car), an optional extension scene.
		public MadLevelConfiguration (string text)
		{
			foreach (var line in text.Split ('\n').Where (l => l.Trim () != ""))
			{
				var word = line.Split (' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
				if (FindGroupByName (word[2]) == null)
					groups.Add (new Group { id = groups.Count, name = word[2] });
				levels.Add (new Level { name = word[0], type = Enum.Parse<MadLevel.Type> (word[1]), groupId = FindGroupByName (word[2]).id,
					order = levels.Count, arguments = word.ElementAtOrDefault (3), extension = word.ElementAtOrDefault (4) });
			}
		}

		public Level FindLevelByName (string name) => levels.Find (l => l.name == name);
		public Group FindGroupByName (string name) => groups.Find (g => g.name == name);
	}
}
