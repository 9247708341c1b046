using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a new run of the game: an empty scene, no saved settings, Config as at launch.
/// </summary>
public abstract class GameTest
{
	protected readonly StringWriter log = new StringWriter();

	protected GameTest()
	{
		Engine.scene.ToList().ForEach(UnityEngine.Object.Destroy);
		PlayerPrefs.DeleteAll();
		NewRun();
		Config.AudioTime = 0;
		Application.levelToLoad = null;
		Application.platform = RuntimePlatform.Android;
		Console.SetOut(log);
	}

	/// <summary>
	/// Config as at launch, so that the next StartUp sets the game up again.
	/// </summary>
	protected static void NewRun()
	{
		Config.isInitailzed = false;
		Config.FictifWidth = 800f;
		Config.FictifHeight = 480f;
		Config.Tablette = Config.MiniTablette = Config.Mini = false;
	}

	protected static void Start()
	{
		Host.Start(1280, 720, 320);
	}

	protected static T Get<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}
}
