// The host's part, what Unity would do for the game's scenes: build the GameObjects and components
// in code, set their serialized fields, run frames, and print what the scripts produce.
using System;
using UnityEngine;

static partial class Program
{
	static void Main()
	{
		MapLoaderScene();
		DownloadScene();
		LogNCrashScene();
		PatchScene();
		HolyEvolutionScene();
	}

	// A scene object carrying MapLoader, and the prefab its path names in Resources.
	static void MapLoaderScene()
	{
		Console.WriteLine("== MapLoader");
		var prefab = new GameObject("MapMountain");
		Resources.Add("Maps/MapMountain", prefab);
		new GameObject("Camera").transform.SetParent(prefab.transform);

		var loader = new GameObject("Loader");
		loader.SetActive(false);
		loader.AddComponent<MapLoader>()._resourcePath = "Maps/MapMountain";
		loader.SetActive(true);
		PlayerLoop.Frame();

		var map = GameObject.Find("MapMountain");
		Console.WriteLine("loaded: " + (map != null ? map.name + " with child " + map.transform.GetChild(0).name : "nothing"));
		Console.WriteLine("loader destroyed: " + (loader == null));
		PlayerLoop.Clear();
	}
}
