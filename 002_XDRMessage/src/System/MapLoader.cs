/*
 * At Awake, swaps this object for an instance of the prefab at _resourcePath. An empty path or a
 * failed load leaves this object in place.
 */
using UnityEngine;

public class MapLoader : MonoBehaviour {
	public string _resourcePath = null;

	void Awake(){
		if( _resourcePath == null
		   || _resourcePath.Length == 0){
			return;
		}

		Object loader = Resources.Load(_resourcePath, typeof(GameObject) );
		if( loader == null){
			return;
		}

		GameObject obj = Instantiate(loader) as GameObject;

		obj.name = loader.name;
		DestroyImmediate(gameObject);
	}
}
