// The start: the host's part of the engine and no more. It points Resources and the data folder at
// folders, creates the "Client" object as the first scene would, runs frames until the game asks to
// quit or a frame limit is reached, and prints the log.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
		EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		EngineHost.PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CatCity");
		Directory.CreateDirectory(EngineHost.PersistentDataPath);

		GameObject client = new GameObject("Client");
		client.AddComponent<GameVersionUtility>();
		SceneManager sceneManager = client.AddComponent<SceneManager>();
		sceneManager.firstScene = SCENES.Splash;

		for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
		{
			EngineHost.Step(1f / 30f);
		}

		foreach (string line in EngineHost.Log)
		{
			Console.WriteLine(line);
		}
		return 0;
	}
}
