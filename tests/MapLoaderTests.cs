/*
 * Checks that MapLoader, on waking, instantiates the prefab at _resourcePath and destroys its own
 * object, and that it stays in place when no prefab exists there.
 */
using UnityEngine;
using Xunit;

public class MapLoaderTests
{
	[Fact]
	public void AwakeInstantiatesThePrefabUnderItsNameAndDestroysTheLoader()
	{
		var prefab = new GameObject("MapTest");
		Resources.Add("Maps/MapTest", prefab);
		new GameObject("Camera").transform.SetParent(prefab.transform);
		var loader = new GameObject("Loader");
		// The loader starts inactive so Awake runs only on activation, after _resourcePath is set.
		loader.SetActive(false);
		loader.AddComponent<MapLoader>()._resourcePath = "Maps/MapTest";

		loader.SetActive(true);

		var map = GameObject.Find("MapTest");
		Assert.NotNull(map);
		// The found object is a copy, named without any suffix, that keeps the prefab's child.
		Assert.NotSame(prefab, map);
		Assert.Equal("Camera", map.transform.GetChild(0).name);
		Assert.True(loader == null);
		PlayerLoop.Clear();
	}

	[Fact]
	public void AMissingPrefabLeavesTheLoaderInPlace()
	{
		var loader = new GameObject("Loader");
		loader.SetActive(false);
		loader.AddComponent<MapLoader>()._resourcePath = "Maps/None";
		loader.SetActive(true);
		Assert.False(loader == null);
		PlayerLoop.Clear();
	}
}
