using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;

/// <summary>
/// Gives each test a fresh world: the engine stand-in emptied, a new data folder, and every static
/// of the game back to its first value (the game keeps its managers and tables in statics).
/// </summary>
public static class TestWorld
{
	static readonly string s_root = Path.Combine(Path.GetTempPath(), "cat-city-tests-" + Environment.ProcessId);

	public static void Reset()
	{
		EngineHost.Reset();
		if (Directory.Exists(s_root))
		{
			Directory.Delete(s_root, true);
		}
		Directory.CreateDirectory(s_root);
		// The game joins paths with '\', which is part of a file name here: keep those files in s_root.
		EngineHost.PersistentDataPath = Path.Combine(s_root, "data");
		Directory.CreateDirectory(EngineHost.PersistentDataPath);
		EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

		Assembly game = typeof(SceneManager).Assembly;
		foreach (Type type in game.GetTypes().Where(t => !t.ContainsGenericParameters))
		{
			ResetStatics(type);
			// Generic bases such as Singleton<T> keep one set of statics per closed type.
			for (Type b = type.BaseType; b != null; b = b.BaseType)
			{
				if (b.IsGenericType && b.Assembly == game)
				{
					ResetStatics(b);
				}
			}
		}
	}

	static void ResetStatics(Type type)
	{
		foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		{
			if (!field.IsLiteral && !field.IsInitOnly)
			{
				field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
			}
		}
		if (type.TypeInitializer != null)
		{
			// Reflection's Invoke does not run a type initializer again on .NET 10 (the fields stay
			// null); a call emitted in a DynamicMethod does.
			DynamicMethod rerun = new DynamicMethod("Rerun" + type.Name, null, Type.EmptyTypes, type.Module, true);
			ILGenerator il = rerun.GetILGenerator();
			il.Emit(OpCodes.Call, type.TypeInitializer);
			il.Emit(OpCodes.Ret);
			((Action)rerun.CreateDelegate(typeof(Action)))();
		}
	}

	/// <summary>Runs the given number of frames.</summary>
	public static void Step(int frames = 1, float deltaTime = 0.02f)
	{
		for (int i = 0; i < frames; i++)
		{
			EngineHost.Step(deltaTime);
		}
	}
}
