// A plain stand-in for the Unity engine's Resources, written for this project.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>Loads from EngineHost.ResourcesPath: &lt;path&gt;.txt as a TextAsset, &lt;path&gt;.prefab as a prefab
	/// GameObject and &lt;path&gt;.asset as a ScriptableObject (JSON files, see AssetLoader); prefabs and assets
	/// are built once per path. Anything else gives null.</summary>
	public static class Resources
	{
		private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			string file = Path.Combine(EngineHost.ResourcesPath, path);
			string name = Path.GetFileName(path);
			if (File.Exists(file + ".txt"))
			{
				TextAsset text = new TextAsset(File.ReadAllText(file + ".txt"));
				text.name = name;
				return text;
			}
			Object cached;
			if (s_cache.TryGetValue(path, out cached) && cached != null)
				return cached;
			Object loaded = null;
			if (File.Exists(file + ".prefab"))
				loaded = AssetLoader.LoadPrefab(file + ".prefab", name);
			else if (File.Exists(file + ".asset"))
				loaded = AssetLoader.LoadAsset(file + ".asset", name);
			if (loaded != null)
				s_cache[path] = loaded;
			return loaded;
		}

		internal static void ClearCache()
		{
			s_cache.Clear();
		}
	}
}
