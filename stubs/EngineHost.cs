// The host side of the plain stand-in for the Unity engine (not Unity's API), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Drives the stand-in engine: steps frames, registers scenes, points Resources and
	/// persistentDataPath at folders, feeds input and resets the world between tests.</summary>
	public static class EngineHost
	{
		private static readonly List<GameObject> s_objects = new List<GameObject>();
		private static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
		private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		private static readonly List<KeyValuePair<Object, double>> s_pendingDestroy = new List<KeyValuePair<Object, double>>();
		private static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		private static readonly List<Action> s_sceneLoads = new List<Action>();
		private static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
		private static int s_buildingAssets;

		/// <summary>Where Resources.Load looks.</summary>
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>What Application.persistentDataPath returns.</summary>
		public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn");
		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested;
		/// <summary>Every Debug.Log/LogWarning/LogError message (and logged exception), in order.</summary>
		public static readonly List<string> Log = new List<string>();
		/// <summary>Also write each log line to the console.</summary>
		public static bool EchoLog;

		/// <summary>Frames stepped since the last Reset.</summary>
		public static int FrameCount { get; private set; }

		internal static double TimeNow { get { return Time.s_time; } }
		internal static bool BuildingAssets { get { return s_buildingAssets > 0; } }
		internal static List<GameObject> SceneObjects { get { return s_objects; } }

		/// <summary>Drops every scene object at once (no callbacks) and resets the engine's state.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_objects)
			{
				go.m_destroyed = true;
				foreach (Component c in go.m_components)
					c.m_destroyed = true;
			}
			s_objects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_pendingDestroy.Clear();
			s_scenes.Clear();
			s_sceneLoads.Clear();
			FrameCount = 0;
			Time.s_time = 0;
			Time.deltaTime = 0f;
			Time.unscaledDeltaTime = 0f;
			Time.timeScale = 1f;
			Input.Reset();
			Random.seed = 0;
			Application.s_logCallback = null;
			Application.isLoadingLevel = false;
			Log.Clear();
			QuitRequested = false;
			Screen.width = 1280;
			Screen.height = 720;
			QualitySettings.SetQualityLevel(QualitySettings.DefaultLevel);
			Resources.ClearCache();
			UnityEngine.EventSystems.EventSystem.current = null;
		}

		/// <summary>One frame: Start, Update, FixedUpdate, coroutines, LateUpdate, scene loads, destroys.</summary>
		public static void Step(float deltaTime = 0.02f)
		{
			FrameCount++;
			Time.unscaledDeltaTime = deltaTime;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.s_time += Time.deltaTime;

			for (int pass = 0; pass < 100; pass++)
			{
				bool any = false;
				foreach (Behaviour b in s_behaviours.ToArray())
				{
					if (b.m_started || !CanRun(b))
						continue;
					b.m_started = true;
					any = true;
					IEnumerator routine = CallMagic(b, "Start") as IEnumerator;
					if (routine != null && b is MonoBehaviour)
						((MonoBehaviour)b).StartCoroutine(routine);
				}
				if (!any)
					break;
			}
			CallAll("Update");
			CallAll("FixedUpdate");
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.Due)
					c.Advance();
			}
			s_coroutines.RemoveAll(c => c.m_done);
			CallAll("LateUpdate");

			if (s_sceneLoads.Count > 0)
			{
				while (s_sceneLoads.Count > 0)
				{
					Action[] loads = s_sceneLoads.ToArray();
					s_sceneLoads.Clear();
					foreach (Action build in loads)
					{
						try { build(); }
						catch (Exception e) { Debug.LogException(e); }
					}
				}
				Application.isLoadingLevel = false;
			}

			for (bool any = true; any; )
			{
				any = false;
				foreach (KeyValuePair<Object, double> entry in s_pendingDestroy.ToArray())
				{
					if (entry.Value > TimeNow + 1e-5)
						continue;
					s_pendingDestroy.Remove(entry);
					any = true;
					DestroyObject(entry.Key);
				}
			}
			RemoveDestroyed();
			Input.EndFrame();
		}

		/// <summary>A scene Application.LoadLevelAdditive can load; build creates its root object named like the scene.</summary>
		public static void RegisterScene(string name, Action build)
		{
			s_scenes[name] = build;
		}

		public static void KeyDown(KeyCode key) { Input.Press(key, true); }
		public static void KeyUp(KeyCode key) { Input.Press(key, false); }
		public static void MouseDown(int button) { Input.Press(KeyCode.Mouse0 + button, true); }
		public static void MouseUp(int button) { Input.Press(KeyCode.Mouse0 + button, false); }

		public static Vector3 MousePosition
		{
			get { return Input.mousePosition; }
			set { Input.mousePosition = value; }
		}

		/// <summary>The current touches, until set again (SetTouches() lifts every finger).</summary>
		public static void SetTouches(params Touch[] touches)
		{
			Input.s_touches = touches ?? new Touch[0];
		}

		public static void SetAxis(string name, float value)
		{
			Input.s_axes[name] = value;
		}

		/// <summary>Takes a test-built object out of the scene so it serves as an Instantiate template.</summary>
		public static void MakePrefab(GameObject go)
		{
			go.transform.Detach();
			MarkAsset(go);
			s_objects.RemoveAll(o => o.m_isAsset);
			s_behaviours.RemoveAll(b => b.m_gameObject.m_isAsset);
			s_coroutines.RemoveAll(c => c.m_owner.m_gameObject.m_isAsset);
		}

		private static void MarkAsset(GameObject go)
		{
			go.m_isAsset = true;
			foreach (Transform child in go.transform.m_children)
				MarkAsset(child.gameObject);
		}

		// ---- used by the other stand-in types ----

		/// <summary>While building prefabs and assets, new GameObjects stay out of the scene.</summary>
		internal static void BeginAssets() { s_buildingAssets++; }
		internal static void EndAssets() { s_buildingAssets--; }

		internal static void AddSceneObject(GameObject go) { s_objects.Add(go); }
		internal static void AddBehaviour(Behaviour b) { s_behaviours.Add(b); }
		internal static void AddCoroutine(Coroutine c) { s_coroutines.Add(c); }

		internal static void StopCoroutines(Behaviour owner)
		{
			foreach (Coroutine c in s_coroutines)
			{
				if (c.m_owner == (object)owner)
					c.Stop();
			}
		}

		internal static bool HasScene(string name) { return name != null && s_scenes.ContainsKey(name); }

		internal static void RequestSceneLoad(string name) { s_sceneLoads.Add(s_scenes[name]); }

		internal static void QueueDestroy(Object obj, float t)
		{
			s_pendingDestroy.Add(new KeyValuePair<Object, double>(obj, TimeNow + t));
		}

		/// <summary>OnDisable then OnDestroy down the hierarchy; the objects then compare equal to null.</summary>
		private static void DestroyObject(Object obj)
		{
			if (obj.m_destroyed)
				return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				if (go.activeInHierarchy)
					go.PropagateActive(false);
				DestroyTree(go);
				go.transform.Detach();
			}
			else if (comp is Transform)
			{
				Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
			}
			else if (comp != null)
			{
				DestroyComponent(comp);
				comp.m_gameObject.m_components.Remove(comp);
			}
			else
			{
				obj.m_destroyed = true;
			}
		}

		private static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
				DestroyComponent(c);
			go.m_destroyed = true;
			foreach (Transform child in go.transform.m_children.ToArray())
				DestroyTree(child.gameObject);
		}

		private static void DestroyComponent(Component c)
		{
			if (c.m_destroyed)
				return;
			Behaviour b = c as Behaviour;
			if (b != null && !c.m_gameObject.m_isAsset)
			{
				b.Deactivate();
				if (b.m_awoken)
					CallMagic(b, "OnDestroy");
			}
			c.m_destroyed = true;
		}

		private static void RemoveDestroyed()
		{
			s_objects.RemoveAll(o => o.m_destroyed);
			s_behaviours.RemoveAll(b => b.m_destroyed);
			s_coroutines.RemoveAll(c => c.m_done || c.m_owner.m_destroyed);
		}

		private static bool CanRun(Behaviour b)
		{
			return !b.m_destroyed && b.m_enabled && b.m_awoken && b.m_gameObject.activeInHierarchy;
		}

		private static void CallAll(string method)
		{
			foreach (Behaviour b in s_behaviours.ToArray())
			{
				if (b.m_started && CanRun(b))
					CallMagic(b, method);
			}
		}

		/// <summary>Calls a parameterless method of that name (any access) if the type has one; exceptions are
		/// logged as Unity does and the frame goes on.</summary>
		internal static object CallMagic(Behaviour b, string name)
		{
			MethodInfo m = FindMethod(b.GetType(), name, 0);
			if (m == null)
				return null;
			return Invoke(m, b, null);
		}

		/// <summary>SendMessage: the named method with the value, or without parameters. False when none.</summary>
		internal static bool CallMethod(Component c, string name, object value)
		{
			MethodInfo m = FindMethod(c.GetType(), name, 1);
			if (m != null)
			{
				Invoke(m, c, new object[] { value });
				return true;
			}
			m = FindMethod(c.GetType(), name, 0);
			if (m == null)
				return false;
			Invoke(m, c, null);
			return true;
		}

		private static object Invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		private static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			var key = (type, name, parameters);
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; found == null && t != null && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				}
			}
			s_methods[key] = found;
			return found;
		}
	}
}
