/*
 * Keeps one scene-wide controller instance and ensures the patch worker exists; it runs in edit
 * mode too. The singleton getter falls back to finding a GameObject named "Patch Controller".
 */
using UnityEngine;

[ExecuteInEditMode()]
public class PatchController : PatchBehaviour
{
	public static bool available {
		get {
			return PatchController._instance != null;
		}
	}

	public static PatchController singleton {
		get {
			if (PatchController._instance == null) {
				var go = GameObject.Find("Patch Controller");
				if (go != null) {
					PatchController._instance = go.GetComponent<PatchController>();
				}
			}
			return PatchController._instance;
		}
	}

	void Awake()
	{
		// A second controller destroys only its own component, not its GameObject.
		if (PatchController._instance != null && PatchController._instance != this) {
			DestroyImmediate(this);
		}
		else {
			PatchController._instance = this;
			PatchWorker.Instantiate();
		}
	}

	void OnEnable()
	{
		// Enabling always takes over the instance, even from an earlier controller.
		PatchController._instance = this;
		PatchWorker.Instantiate();
	}

	void OnDisable()
	{
	}

	static PatchController _instance;
}
